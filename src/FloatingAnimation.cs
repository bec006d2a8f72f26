/*
 * Bobs a child transform on a sine wave and spins it around its own up axis each frame. When
 * useOffsets is set, the local position captured in Awake is added in world space after the bob.
 */
using UnityEngine;

public class FloatingAnimation : MonoBehaviour
{
    #region Fields

    [SerializeField]
    private Transform floatingParent;
    private Vector3 offsets = Vector3.zero;
    [SerializeField]
    private bool useOffsets;

    [SerializeField]
    private float frequency = 2.5f;
    [SerializeField]
    private float amplitude = 0.4f;
    [SerializeField]
    private float rotationSpeed = 10;
    
    private Vector3 floatingParentPos;
    private Transform t;

    #endregion

    #region MonoBehaviour

    private void Awake()
    {
        t = transform;
        // The starting local position is captured once and used later as a world-space offset.
        offsets = floatingParent.localPosition;
    }

    private void Update()
    {
        UpdateFloating();
    }

    #endregion

    #region Private Methods

    private void UpdateFloating()
    {
        // With frequency 2.5 and amplitude 0.4, y swings between -0.4 and 0.4 with a period of
        // 2π/2.5, about 2.51 s.
        floatingParentPos.y = Mathf.Sin(Time.timeSinceLevelLoad * frequency) * amplitude;
        // Only y of floatingParentPos is ever written, so this also forces local x and z to zero
        // each frame.
        floatingParent.localPosition = floatingParentPos;

        floatingParent.Rotate(Vector3.up, Time.deltaTime * rotationSpeed);

        if (useOffsets)
        {
            // The local position is reset just above, so adding the offset each frame does not
            // build up.
            floatingParent.transform.position = floatingParent.transform.position + offsets;
        }
    }

    #endregion
}
