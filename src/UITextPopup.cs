/*
 * Sets the popup text from the first parameter and enables its button unless an optional second
 * boolean disables it.
 */
using UnityEngine;

public class UITextPopup : UIPopup {

	[SerializeField] private UILabel label;
	[SerializeField] private UIButton button;

	public override void Show(params object[] parameters) {
		label.text = (string)parameters[0];

		if(parameters.Length > 1) {
			button.enabled = (bool)parameters[1];
		} else {
			button.enabled = true;
		}

		base.Show(parameters);
	}
}
