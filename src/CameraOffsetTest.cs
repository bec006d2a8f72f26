/*
 * Two UI sliders drive the scene's CameraPreview. The offset slider sets its vertical offset and
 * copies the resulting zoom level back to the zoom slider. The zoom slider sets the zoom directly.
 */
using UnityEngine;
using UnityEngine.UI;

public class CameraOffsetTest : MonoBehaviour {

	public Slider offsetSlider;
	public Slider zoomSlider;

	CameraPreview mCameraPreview;
	// Start is called before the first frame update
	public void Start() {
		offsetSlider.onValueChanged.AddListener(a =>
		{
			OffsetValueChangeCheck();
		});

		zoomSlider.onValueChanged.AddListener(a =>
		{
			ZoomValueChangeCheck();
		});

		mCameraPreview = FindObjectOfType<CameraPreview>(); 
	}

	public void OffsetValueChangeCheck() {
		Debug.Log(offsetSlider.value); 

		if (mCameraPreview) {
			mCameraPreview.SetVOffset(offsetSlider.value); 
		}

		// Assigning a different value fires the zoom slider's listener, so SetZoomLevel runs again
		// with the read-back level.
		if (mCameraPreview && zoomSlider) {
			zoomSlider.value = mCameraPreview.GetCurrentZoomLevel(); 
		}
	}

	public void ZoomValueChangeCheck() {
		Debug.Log(zoomSlider.value);

		if (mCameraPreview) {
			mCameraPreview.SetZoomLevel(zoomSlider.value, true); 
		}
	}
}
