using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Swipeable scroll view for four class panels that snaps to the nearest panel other than the
/// current one when a drag ends.
/// </summary>
public class ClassesScrollRect : ScrollRect {

	Tweener magneticTweener;
	public ClassesStatsLogoManager classLogosManager;
	float startPosition;
	float endPosition;
	public float scrollInverseSpeed = 8;
	public float scrollMinimum = .05f;
	/// <summary>
	/// Normalized scroll stops for four equally spaced panels; their count must match GameClasses
	/// and the logo arrays.
	/// </summary>
	float[] classesPositionValue = new float[] { 0, 0.33333334f, 0.6666667f, 1 };
	float[] positionDistance = new float[4];
	int currentClassIndex = 0;

	public enum GameClasses {
		Assault, Sniper, Medic, Engineer
	}

	public override void OnBeginDrag(PointerEventData eventData) {
		base.OnBeginDrag(eventData);
		//if there is a tweener active while player begin dragging, kill it abruptly (stop it in a snap)
		if (magneticTweener != null)
			magneticTweener.Kill();

		startPosition = horizontalNormalizedPosition;
	}

	public override void OnEndDrag(PointerEventData eventData) {
		base.OnEndDrag(eventData);
		endPosition = horizontalNormalizedPosition;
		MagneticPanelTransition(endPosition - startPosition);
	}

	void MagneticPanelTransition(float scroll) {

		float target = 0;
		float minDistance = float.PositiveInfinity;
		int i = 0;
		int closestClassPanelIndex = 0;
		bool onLimits = false;

		//we keep very close attention when we are moving from the bounderies, since we will need a snap into place
		if(currentClassIndex == 0 && Mathf.Sign( scroll ) < 0 ) {
			minDistance = positionDistance[ 0 ];
			target = classesPositionValue[ 0 ];
			closestClassPanelIndex = 0;
			onLimits = true;
		}
		if (currentClassIndex == classesPositionValue.Length - 1 && Mathf.Sign(scroll) > 0) {
			minDistance = positionDistance[ classesPositionValue.Length - 1 ];
			target = classesPositionValue[ classesPositionValue.Length - 1];
			closestClassPanelIndex = classesPositionValue.Length - 1;
			onLimits = true;
		}
		//precise control for the other panel (this needs to keep the current panel in mind)
		if(!onLimits) {
			foreach(float v in classesPositionValue) {
				// The current panel is skipped, so any drag, however small, moves to a different
				// panel.
				if( i != currentClassIndex ) {
					positionDistance[i] = Mathf.Abs(horizontalNormalizedPosition - classesPositionValue[i]);
					if(positionDistance[i] < minDistance) {
						minDistance = positionDistance[i];
						target = classesPositionValue[i];
						closestClassPanelIndex = i;
					}
				}
				i++;
			}
		}

		//DO it
		magneticTweener = DOTween.To(y => {
			currentClassIndex = closestClassPanelIndex;
			SetClassesPanelScrollValue(y);
		}, horizontalNormalizedPosition, target, (Mathf.Abs(horizontalNormalizedPosition - target) * scrollInverseSpeed));


		//on snap complete
		magneticTweener.OnComplete(() =>
		{
			//pulse LOGO
			classLogosManager.HighLightClassLogo(closestClassPanelIndex);

		});
	}

	/// <summary>
	/// index must be 0..3; it is used unchecked on both position arrays.
	/// </summary>
	public void GoToTab(int index) {
		if (magneticTweener != null)
			magneticTweener.Kill();

		float target = 0;
		float minDistance = float.PositiveInfinity;
		int closestClassPanelIndex = 0;

		minDistance = positionDistance[index];
		target = classesPositionValue[index];
		closestClassPanelIndex = index;

		//DO it
		magneticTweener = DOTween.To(y => {
			currentClassIndex = closestClassPanelIndex;
			SetClassesPanelScrollValue(y);
		}, horizontalNormalizedPosition, target, (Mathf.Abs(horizontalNormalizedPosition - target) * scrollInverseSpeed));

		//on snap complete
		magneticTweener.OnComplete(() =>
		{
			//pulse LOGO
			classLogosManager.HighLightClassLogo(closestClassPanelIndex);

		});
	}

	void SetClassesPanelScrollValue(float value) {
		horizontalNormalizedPosition = value;
	}
}
