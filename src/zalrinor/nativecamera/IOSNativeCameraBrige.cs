/*
 * Binds the iOS camera bridge to functions linked into the app binary, reached through the
 * "__Internal" import name. Calls are made directly on the calling thread rather than queued as
 * render events. Several members differ from the bridge interface: the two face detection flags
 * collapse into one switch, preview size cannot be set, sensor orientation is fixed, the texture
 * is always reported as changed, and pause, resume, close and stats do nothing.
 */
using UnityEngine;
using System;
using System.Runtime.InteropServices;

namespace zalrinor.nativecamera
{
	public class IOSNativeCameraBrige : INativeCameraBrige
	{
		[DllImport("__Internal")]
		private static extern void _startCameraPreview();

		[DllImport("__Internal")]
		private static extern void _updateTexture();

		[DllImport("__Internal")]
		private static extern bool _isInitialized();

		[DllImport("__Internal")]
		private static extern bool _isPointingHead();

		[DllImport("__Internal")]
		private static extern void _setFaceDetection(bool enable);

		[DllImport("__Internal")]
		private static extern void _setFaceDetectionPoint(float x, float y);

		[DllImport("__Internal")]
		private static extern void _setFaceDetectionOverscan(int overscan);

		[DllImport("__Internal")]
		private static extern int _getNativeTextureId();

		[DllImport("__Internal")]
		private static extern int _getPreviewSizeWidth();

		[DllImport("__Internal")]
		private static extern int _getPreviewSizeHeight();

		[DllImport("__Internal")]
		private static extern void _setLensPosition(float position);

		[DllImport("__Internal")]
		private static extern void _setLightEstimation(bool enable);

		[DllImport("__Internal")]
		private static extern float _getCameraLuminance();

		[DllImport("__Internal")]
		private static extern void _setReadBrightness(bool enable);

		[DllImport("__Internal")]
		private static extern float _getBrightness();


		public void StartCameraPreview()
		{
			_startCameraPreview();
		}

		public void UpdateTexture()
		{
			_updateTexture();
		}

		public bool IsInitialized()
		{
			return _isInitialized();
		}

		public bool IsPointingHead()
		{
			return _isPointingHead();
		}

		public void SetFaceDetection(bool enableBuiltInFaceDetection, bool enableVisionFaceDetection)
		{
			// The native side takes a single switch, so either flag turns face detection on.
			_setFaceDetection(enableBuiltInFaceDetection || enableVisionFaceDetection);
		}

		public void SetFaceDetectionPoint(float x, float y)
		{
			_setFaceDetectionPoint(x, y);
		}

		public void SetFaceDetectionOverscan(int faceDetectionOverscan)
		{
			_setFaceDetectionOverscan(faceDetectionOverscan);
		}

		/// <summary>
		/// The requested size is dropped; CameraPreview learns the real size from
		/// GetPreviewSizeWidth and GetPreviewSizeHeight.
		/// </summary>
		public void SetCameraPreviewSize(int width, int height)
		{
			// not supported
		}

		public int GetPreviewSizeWidth()
		{
			return _getPreviewSizeWidth();
		}

		public int GetPreviewSizeHeight()
		{
			return _getPreviewSizeHeight();
		}

		public int GetSensorOrientation()
		{
			// Fixed at 90, so RepositionPlane always takes its non-270 branch on iOS.
			return 90;
		}

		public void SetLensPosition(float position)
		{
			_setLensPosition(position);
		}

		public int GetNativeTextureId()
		{
			return _getNativeTextureId();
		}

		public bool GetTextureChanged()
		{
			// Always true, so callers treat every frame as a new image.
			return true;
		}

		public void PauseCamera()
		{
			// not supported on iOS
		}

		public void ResumeCamera()
		{
			// not supported on iOS
		}

		public void CloseCamera()
		{
			// not supported on iOS
		}

		public void SetLightEstimation(bool enable)
		{
			_setLightEstimation(enable);
		}

		public float GetCameraLuminance()
		{
			return _getCameraLuminance();
		}

		public void SetReadBrightness(bool enable)
		{
			_setReadBrightness(enable);
		}

		public float GetBrightness()
		{
			return _getBrightness();
		}

        public string GetStats()
        {
            return String.Empty;
        }

	}
}
