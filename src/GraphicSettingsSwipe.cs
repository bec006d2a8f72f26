/*
 * Drives a two-state swipe toggle for low graphics mode. A tap-and-release or a UI drag moves the
 * knob between its off and on ends with a DOTween tween. When the tween ends, it flips
 * isLowGraphicActive and fires the first delegate of onTurningOn or onTurningOff. Start reads the
 * BatterySave preference to choose the frame rate and the starting state. While clicked is true,
 * Update keeps newmouseposition at the current touch x, so OnMouseDown records the start and
 * OnMouseUp compares it with the latest value.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class GraphicSettingsSwipe : MonoBehaviour, IDragHandler, IEventSystemHandler
{
	public bool clicked;

	public bool isEnable;

	public float mousestartpos;

	public float mouseendpos;

	public float mousedirection;

	public float newmouseposition;

	public Image SwipeBN;

	public Image Glow;

	public Text soundStateText;

	public RectTransform SoundOff;

	public RectTransform SoundOn;

	public Color OffColor;

	public Color OnColor;

	public List<EventDelegate> onTurningOn = new List<EventDelegate>();

	public List<EventDelegate> onTurningOff = new List<EventDelegate>();

	/// <summary>
	/// True exactly when the knob sits at the x = 0 end; a rightward swipe clears it and a leftward
	/// one sets it.
	/// </summary>
	public bool isLowGraphicActive { get; private set; }

	private void Start()
	{
		// A missing key is treated like a nonzero BatterySave: 30 fps with low graphics on.
		if (PlayerPrefs.HasKey("BatterySave"))
		{
			if (PlayerPrefs.GetInt("BatterySave") == 0)
			{
				Application.targetFrameRate = 60;
				isLowGraphicActive = false;
			}
			else
			{
				Application.targetFrameRate = 30;
				// A zero-length range from 0 to 0 just applies x = 0 over 0.1 seconds, so the flag
				// becomes true only once the knob has been placed.
				DOTween.To(delegate(float x)
				{
					SetAttribute(x);
				}, 0f, 0f, 0.1f).OnComplete(delegate
				{
					isLowGraphicActive = true;
				});
			}
		}
		else
		{
			Application.targetFrameRate = 30;
			DOTween.To(delegate(float x)
			{
				SetAttribute(x);
			}, 0f, 0f, 0.1f).OnComplete(delegate
			{
				isLowGraphicActive = true;
			});
		}
	}

	private void OnMouseDrag()
	{
		Debug.Log("sticazzi");
	}

	private void OnMouseDown()
	{
		if (isEnable && !clicked)
		{
			if (Input.touches.Length > 0)
			{
				newmouseposition = Input.GetTouch(0).position.x;
			}
			mousestartpos = newmouseposition;
			Debug.LogWarning("Swipeme " + base.gameObject.name);
			clicked = true;
		}
	}

	private void OnMouseUp()
	{
		if (isEnable && clicked)
		{
			mouseendpos = newmouseposition;
			// Equal start and end positions count as a tap: no tween, and the direction is reset
			// to 0.
			if (mouseendpos != mousestartpos)
			{
				// Sign gives +1 for a rightward move, e.g. start 100 and end 180, which tweens x
				// from 0 to 1 and turns low graphics off.
				mousedirection = Mathf.Sign(mouseendpos - mousestartpos);
				if (mousedirection > 0f)
				{
					if (isLowGraphicActive)
					{
						DOTween.To(delegate(float x)
						{
							SetAttribute(x);
						}, 0f, 1f, 0.25f).OnComplete(delegate
						{
							isLowGraphicActive = false;
							onTurningOff[0].Execute();
						});
					}
				}
				else if (!isLowGraphicActive)
				{
					DOTween.To(delegate(float x)
					{
						SetAttribute(x);
					}, 1f, 0f, 0.25f).OnComplete(delegate
					{
						isLowGraphicActive = true;
						onTurningOn[0].Execute();
					});
				}
			}
			else
			{
				mousedirection = 0f;
			}
			clicked = false;
		}
	}

	public void SetAttribute(float x)
	{
		// x runs from 0 (OffColor at the SoundOff position) to 1 (OnColor at the SoundOn
		// position); the glow lerps the same colors with alpha scaled to a tenth.
		Glow.color = Color.Lerp(OffColor * new Color(1f, 1f, 1f, 0.1f), OnColor * new Color(1f, 1f, 1f, 0.1f), x);
		SwipeBN.color = Color.Lerp(OffColor, OnColor, x);
		SwipeBN.rectTransform.localPosition = Vector3.Lerp(SoundOff.localPosition, SoundOn.localPosition, x);
	}

	public void SetSoundStateText(string state)
	{
		soundStateText.text = state;
	}

	private void Update()
	{
		ManageTouch();
	}

	private void ManageTouch()
	{
		if (clicked && Input.touches.Length > 0)
		{
			newmouseposition = Input.GetTouch(0).position.x;
		}
	}

	public void OnDrag(PointerEventData eventData)
	{
		// Drag deltas of 0.25 pixels or less on x are ignored. Unlike OnMouseUp, the flag is
		// flipped before the tween starts, so further drag events during the 0.25 second tween do
		// not start another one.
		if (Mathf.Abs(eventData.delta.x) > 0.25f)
		{
			if (Mathf.Sign(eventData.delta.x) > 0f)
			{
				if (isLowGraphicActive)
				{
					isLowGraphicActive = false;
					DOTween.To(delegate(float x)
					{
						SetAttribute(x);
					}, 0f, 1f, 0.25f).OnComplete(delegate
					{
						onTurningOff[0].Execute();
					});
				}
			}
			else if (!isLowGraphicActive)
			{
				isLowGraphicActive = true;
				DOTween.To(delegate(float x)
				{
					SetAttribute(x);
				}, 1f, 0f, 0.25f).OnComplete(delegate
				{
					onTurningOn[0].Execute();
				});
			}
		}
	}
}
