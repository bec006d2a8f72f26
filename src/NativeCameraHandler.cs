/*
 * Moves the camera preview into and out of an aiming position. GoToAim and DropAim check whether
 * the current weapon is a sniper rifle, using whichever game manager OnAwake found. They then
 * tween tweeningValue toward 1 or 0 over 0.3 seconds and set the preview's vertical offset on each
 * step. For a sniper rifle the zoom changes after the tween: to levelOfZoom when aiming, and back
 * to 1 when dropping.
 */
using DG.Tweening;
using DG.Tweening.Core;
using UnityEngine;

public class NativeCameraHandler : IZSingleton<NativeCameraHandler>
{
    public bool isSniper;
    private bool isHeadShot;
    public CameraPreview cameraPreview;

    private bool istweening;
    private float tweeningValue;

    GameManager gminstance;
    HeadshotGameManager hsgmInstance;

    /// <summary>
    /// Multiplied by the tween value: at 0.5, the offset is 0.0235 with the default 0.047.
    /// </summary>
    public float verticalOffset = .047f;
    public float levelOfZoom = 1;

    public float faceDetectionPointX = 0.5f;
    public float faceDetectionPointY = 0.5f;
    public override void OnAwake()
    {
        gminstance = FindObjectOfType<GameManager>();
        hsgmInstance = FindObjectOfType<HeadshotGameManager>();
    }

    // Use this for initialization
    void Start()
    {
        cameraPreview = GetComponentInChildren<CameraPreview>();
    }

    /// <summary>
    /// Reports the preview's face detection result as a headshot.
    /// </summary>
    public bool IsHeadShot()
    {
        Debug.Log("[vit] is face detected " + cameraPreview.FaceDetected());
        return cameraPreview.FaceDetected();
    }

    public void GoToAim()
    {
        if (cameraPreview == null)
        {
            // Looked up again here in case aiming is requested before Start has run.
            cameraPreview = GetComponentInChildren<CameraPreview>();
        }
        if (gminstance != null)
        {
            isSniper = GameManager.playerManager.CurrentWeapon.isSniperRifle;
        }
        else if (hsgmInstance != null)
        {
            isSniper = HeadshotGameManager.playerManager.CurrentWeapon.isSniperRifle;
        }
        else
        {
            isSniper = false;
        }
        if (isSniper)
        {
            // The tween starts from the current tweeningValue, so aiming during a drop continues
            // from the present offset instead of jumping back to 0.
            DOTween.To(y => { tweeningValue = y; cameraPreview.SetVOffset(y * verticalOffset); }, tweeningValue, 1, 0.3f).OnComplete(() => { istweening = false; cameraPreview.SetZoomLevel(levelOfZoom, true); });
        }
        else
        {
            istweening = true;
            DOTween.To(y => { tweeningValue = y; cameraPreview.SetVOffset(y * verticalOffset); }, tweeningValue, 1, 0.3f).OnComplete(() => { istweening = false; });
        }
    }

    public void DropAim()
    {
        if (cameraPreview == null)
        {
            cameraPreview = GetComponentInChildren<CameraPreview>();
        }
        if (gminstance != null)
        {
            isSniper = GameManager.playerManager.CurrentWeapon.isSniperRifle;
        }
        else if (hsgmInstance != null)
        {
            isSniper = HeadshotGameManager.playerManager.CurrentWeapon.isSniperRifle;
        }
        else
        {
            isSniper = false;
        }
        if (isSniper)
        {
            DOTween.To(y => { tweeningValue = y; cameraPreview.SetVOffset(y * verticalOffset); }, tweeningValue, 0, 0.3f).OnComplete(() => { istweening = false; cameraPreview.SetZoomLevel(1, true); });
        }
        else
        {
            istweening = true;
            DOTween.To(y => { tweeningValue = y; cameraPreview.SetVOffset(y * verticalOffset); }, tweeningValue, 0, 0.3f).OnComplete(() => { istweening = false; });
        }
    }
}
