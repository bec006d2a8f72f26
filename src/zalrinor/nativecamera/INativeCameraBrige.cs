namespace zalrinor.nativecamera
{
	/// <summary>
	/// The native camera plugin as CameraPreview drives it: one bridge a platform (Android,
	/// iOS). The preview is a native texture the plugin updates; it also reports a face in front
	/// of the detection point, the scene's brightness and luminance. A size set before start is a
	/// request: the plugin reports the size it delivers.
	/// </summary>
	public interface INativeCameraBrige
	{
		void StartCameraPreview();
		void UpdateTexture();
		bool IsPointingHead();
		void SetFaceDetection(bool enableBuiltInFaceDetection, bool enableVisionFaceDetection);
		void SetFaceDetectionPoint(float x, float y);
		void SetFaceDetectionOverscan(int overscan);
		void SetCameraPreviewSize(int width, int height);
		int GetPreviewSizeWidth();
		int GetPreviewSizeHeight();
		int GetSensorOrientation();
		void SetLensPosition(float position);
		int GetNativeTextureId();
		bool GetTextureChanged();
		bool IsInitialized();
		void PauseCamera();
		void ResumeCamera();
		void CloseCamera();
		void SetLightEstimation(bool enable);
		float GetCameraLuminance();
		void SetReadBrightness(bool enable);
		float GetBrightness();
		string GetStats();
	}
}
