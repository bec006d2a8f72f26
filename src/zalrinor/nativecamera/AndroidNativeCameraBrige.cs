/*
 * Binds the Android camera bridge to the native library NativeCameraPlugin through P/Invoke.
 * Almost every member forwards one-to-one to an imported function. The two that touch the camera
 * texture, StartCameraPreview and UpdateTexture, instead fetch a callback pointer from the plugin
 * and queue it through GL.IssuePluginEvent, so the native code runs on Unity's render thread,
 * where a graphics context is current. SetLensPosition does nothing on this platform.
 */
using UnityEngine;
using System;
using System.Runtime.InteropServices;

namespace zalrinor.nativecamera
{

	public class AndroidNativeCameraBrige : INativeCameraBrige
	{

		[DllImport("NativeCameraPlugin")]
		private static extern int getNativeTextureId();

		[DllImport("NativeCameraPlugin")]
		private static extern bool getTextureChanged();

		[DllImport("NativeCameraPlugin")]
		private static extern void setCameraPreviewSize(int width, int height);

		[DllImport("NativeCameraPlugin")]
		private static extern int getPreviewSizeWidth();

		[DllImport("NativeCameraPlugin")]
		private static extern int getPreviewSizeHeight();

		[DllImport("NativeCameraPlugin")]
		private static extern int getSensorOrientation();

		[DllImport("NativeCameraPlugin")]
		private static extern void setFaceDetection(bool enableBuiltInFaceDetection, bool enableVisionFaceDetection);

		[DllImport("NativeCameraPlugin")]
		private static extern void setFaceDetectionPoint(float x, float y);

		[DllImport("NativeCameraPlugin")]
		private static extern void setFaceDetectionOverscan(int overscan);

		[DllImport("NativeCameraPlugin")]
		private static extern bool isInitialized();

		[DllImport("NativeCameraPlugin")]
		private static extern bool isPointingHead();

		/// <summary>
		/// Returns a native function pointer used as a render-thread callback, not a result of
		/// starting the camera.
		/// </summary>
		[DllImport("NativeCameraPlugin")]
		private static extern IntPtr GetStartCameraFunc();

		/// <summary>
		/// Also a callback pointer, queued each frame by UpdateTexture.
		/// </summary>
		[DllImport("NativeCameraPlugin")]
		private static extern IntPtr GetUpdateTextureFunc();

		[DllImport("NativeCameraPlugin")]
		private static extern void pauseCamera();

		[DllImport("NativeCameraPlugin")]
		private static extern void resumeCamera();

		[DllImport("NativeCameraPlugin")]
		private static extern void closeCamera();

		[DllImport("NativeCameraPlugin")]
		private static extern string getStats();

		[DllImport("NativeCameraPlugin")]
		private static extern void setLightEstimation(bool enable);

		[DllImport("NativeCameraPlugin")]
		private static extern float getCameraLuminance();

		[DllImport("NativeCameraPlugin")]
		private static extern void setReadBrightness(bool enable);

		[DllImport("NativeCameraPlugin")]
		private static extern float getBrightness();


		public void StartCameraPreview()
		{
			// The callback runs later on the render thread, not during this call; 1 is the event
			// id passed to it.
			GL.IssuePluginEvent(GetStartCameraFunc(), 1);
		}

		public void UpdateTexture()
		{
			// Queued every frame from CameraPreview.Update, before the texture id is read, so the
			// id read on the same frame may come from an earlier render pass.
			GL.IssuePluginEvent(GetUpdateTextureFunc(), 1);
		}

		public bool IsPointingHead()
		{
			return isPointingHead();
		}

		public void SetFaceDetection(bool enableBuiltInFaceDetection, bool enableVisionFaceDetection)
		{
			setFaceDetection(enableBuiltInFaceDetection, enableVisionFaceDetection);
		}

		public void SetFaceDetectionPoint(float x, float y)
		{
			setFaceDetectionPoint(x, y);
		}

		public void SetFaceDetectionOverscan(int overscan)
		{
			setFaceDetectionOverscan(overscan);
		}

		public void SetCameraPreviewSize(int width, int height)
		{
			setCameraPreviewSize(width, height);
		}

		public int GetPreviewSizeWidth()
		{
			return getPreviewSizeWidth();
		}

		public int GetPreviewSizeHeight()
		{
			return getPreviewSizeHeight();
		}

		public int GetSensorOrientation()
		{
			return getSensorOrientation();
		}

		/// <summary>
		/// Has no effect, so CameraPreview.SetLensPosition does nothing on Android.
		/// </summary>
		public void SetLensPosition(float position)
		{
			// not supported
		}

		public int GetNativeTextureId()
		{
			return getNativeTextureId();
		}

		public bool GetTextureChanged()
		{
			return getTextureChanged();
		}

		public bool IsInitialized()
		{
			return isInitialized();
		}

		public void PauseCamera()
		{
			pauseCamera();
		}

		public void ResumeCamera()
		{
			resumeCamera();
		}

		public void CloseCamera()
		{
			closeCamera();
		}

		public void SetLightEstimation(bool enable)
		{
			setLightEstimation(enable);
		}

		public float GetCameraLuminance()
		{
			return getCameraLuminance();
		}

		public void SetReadBrightness(bool enable)
		{
			setReadBrightness(enable);
		}

		public float GetBrightness()
		{
			return getBrightness();
		}

		public string GetStats()
		{
			return getStats();
		}

	}

}
