namespace zalrinor.nativecamera
{
	/// <summary>
	/// The camera preview's quality (CameraPreview.setQualityLevel): low is 800x480 without the
	/// reflection camera, medium 800x480 with it, high 1280x720 with it.
	/// </summary>
	public enum CameraPreviewQuality
	{
		CPQualityLow,
		CPQualityMedium,
		CPQualityHigh
	}
}
