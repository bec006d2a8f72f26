/*
 * Shows a point-of-interest marker made of a pole and an icon, and ExecuteInEditMode makes it run
 * in the editor too. Start caches this transform and the main camera's, then picks the per-frame
 * icon behaviour from iconAnimationMode as a delegate. Each Update turns the pole holder toward a
 * camera position flattened to the pole's height, then calls that delegate to spin the icon or
 * face it at the camera.
 */
using UnityEngine;

public enum IconAnimationMode
{
    ROTATION,
    BILLBOARD
}

[ExecuteInEditMode]
public class InterestPoint : MonoBehaviour
{
    private delegate void VoidDelegate();

    public IconAnimationMode iconAnimationMode = default(IconAnimationMode);
    public Vector3 rotationVector = Vector3.up;
    public float speed = 2f;
    public float poleHeight = 1f;

    private Transform interestPointTransform = null;

    private Transform billboardCameraTransform = null;

    [SerializeField]
    private Transform poleHolderTransform = null;

    [SerializeField]
    private Transform iconHolderTransform = null;

    private Vector3 flattedCameraPosition = default(Vector3);
    private Vector3 poleLocalScale = default(Vector3);
    private InterestPoint.VoidDelegate updateDelegate;

    private void Start()
    {
        if (interestPointTransform == null)
        {
            interestPointTransform = transform;
        }
        if (billboardCameraTransform == null)
        {
            // Camera.main is null without an enabled camera tagged MainCamera; SetBillboardCamera
            // can swap the target later.
            billboardCameraTransform = Camera.main.transform;
        }
        SetIconAnimationMode(iconAnimationMode);
    }

    private void Update()
    {
        flattedCameraPosition = billboardCameraTransform.position;
        flattedCameraPosition.y = poleHolderTransform.position.y;
        // z is mirrored before LookAt: a camera at (3, 10, 5) with the pole at y 0 gives the
        // target (3, 0, -5).
        flattedCameraPosition.z *= -1f;
        poleHolderTransform.LookAt(flattedCameraPosition);
        updateDelegate();
    }

    private void UpdateRotation()
    {
        // Turns speed degrees per second about rotationVector in local space; at the default 2 and
        // 60 fps that is about 0.033 degrees per frame.
        iconHolderTransform.Rotate(rotationVector, speed * Time.deltaTime);
    }

    private void UpdateBillboard()
    {
        iconHolderTransform.LookAt(billboardCameraTransform.position);
    }

    private void SetIconAnimationMode(IconAnimationMode newAnimationMode)
    {
        switch (newAnimationMode)
        {
            case IconAnimationMode.ROTATION:
                updateDelegate = UpdateRotation;
                break;
            case IconAnimationMode.BILLBOARD:
                updateDelegate = UpdateBillboard;
                break;
        }
    }

    private void SetPoleHeight()
    {
        // Scale changes first because both reposition steps read the new localScale.y; poleHeight
        // 3 puts the pole centre 1.5 and the icon 3 units above the point.
        poleLocalScale = poleHolderTransform.localScale;
        poleLocalScale.y = poleHeight;
        poleHolderTransform.localScale = poleLocalScale;
        RepositionPole();
        RepositionIcon();
    }

    private void RepositionPole()
    {
        poleHolderTransform.position = interestPointTransform.position + new Vector3(0f, poleHolderTransform.localScale.y * 0.5f, 0f);
    }

    private void RepositionIcon()
    {
        iconHolderTransform.position = interestPointTransform.position + new Vector3(0f, poleHolderTransform.localScale.y, 0f);
    }

    public void SetBillboardCamera(Camera newCamera)
    {
        billboardCameraTransform = newCamera.GetComponent<Transform>();
    }
}
