using UnityEngine;

/// <summary>
/// Attach to a widget to change its color to whatever the color picker is equal to.
/// </summary>

[RequireComponent(typeof(UIWidget))]
public class SetColorPickerColor : MonoBehaviour
{
	[System.NonSerialized] UIWidget mWidget;

	public void SetToCurrent ()
	{
		// The widget is looked up on first use.
		if (mWidget == null) mWidget = GetComponent<UIWidget>();
		// When no picker is current, the colour is left unchanged.
		if (UIColorPicker.current != null) mWidget.color = UIColorPicker.current.value;
	}
}
