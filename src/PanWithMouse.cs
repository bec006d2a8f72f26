using UnityEngine;

/// <summary>
/// Attaching this script to your cameras will make them slightly pan with the mouse, as if mounted on a helicopter.
/// </summary>

[AddComponentMenu("NGUI/Examples/Pan With Mouse")]
public class PanWithMouse : MonoBehaviour
{
	Transform mTrans;
	Quaternion mStart;
	Vector2 mRot = Vector2.zero;

	// Rotation angle
	public Vector2 degrees = new Vector2(5f, 3f);

	// The normalized range within the screen to take into consideration.
	public float range = 1f;

	void Start()
	{
		mTrans = transform;
		// The sway is added on top of this starting rotation and does not replace it.
		mStart = mTrans.localRotation;
	}

	void Update()
	{
		// Real time keeps the sway going while the game's time scale is slowed or paused.
		float dt = RealTime.deltaTime;

		Vector3 pos = UICamera.lastEventPosition;
		float halfWidth = Screen.width * 0.5f;
		float halfHeight = Screen.height * 0.5f;

		// The floor keeps the division below from blowing up near zero.
		if (range < 0.1f) range = 0.1f;

		// Maps the pointer to -1..1 from the screen centre; range 0.5 reaches full tilt halfway to
		// the edge.
		float x = Mathf.Clamp((pos.x - halfWidth) / halfWidth / range, -1f, 1f);
		float y = Mathf.Clamp((pos.y - halfHeight) / halfHeight / range, -1f, 1f);
		// Eases toward the target at about five times per second instead of snapping.
		mRot = Vector2.Lerp(mRot, new Vector2(x, y), dt * 5f);

		mTrans.localRotation = mStart * Quaternion.Euler(-mRot.y * degrees.y, mRot.x * degrees.x, 0f);
	}
}
