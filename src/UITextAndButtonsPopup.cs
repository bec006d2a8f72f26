/*
 * Fills a text popup that has one or two buttons, reading its content from positional parameters
 * before the base UIPopup show runs.
 */
using UnityEngine;

public class UITextAndButtonsPopup : UIPopup {

	[SerializeField] private UILabel label;
	[SerializeField] private UIButton buttonFirst;
	[SerializeField] private UILabel labelButtonFirst;
	[SerializeField] private UIButton buttonSecond;
	[SerializeField] private UILabel labelButtonSecond;
	[SerializeField] private UIGrid buttonGrid;
	[SerializeField] private UIButton backgroundButton;

	public override void Show(params object[] parameters) {
		// Expected layouts: four items are the text, first label, first action and background
		// flag. Six add a second label and action before the flag. Seven also add an int delay in
		// seconds, after which the popup is destroyed.
		if(parameters.Length != 4 && parameters.Length != 6 && parameters.Length != 7) {
			Debug.LogError(typeof(UITextAndButtonsPopup) + ": show invocation must have text as first parameter, then one or two couple <string, Action> for the buttons, and then a value for enabling the background button.\nShow invocation failure");
		}

		label.text = (string)parameters[0];

		labelButtonFirst.text = (string)parameters[1];
		buttonFirst.onClick.Clear();
		// The action is cast only when the button is clicked, so a wrong type surfaces then.
		buttonFirst.onClick.Add(new EventDelegate(delegate() {
			((System.Action)parameters[2])();
		}));

		if(parameters.Length > 4) {
			buttonSecond.gameObject.SetActive(true);
			labelButtonSecond.text = (string)parameters[3];
			buttonSecond.onClick.Clear();
			buttonSecond.onClick.Add(new EventDelegate(delegate() {
				((System.Action)parameters[4])();
			}));

			backgroundButton.enabled = (bool)parameters[5];
		} else {
			backgroundButton.enabled = (bool)parameters[3];
			buttonSecond.gameObject.SetActive(false);
        }

        if(parameters.Length == 7) {
            int destroyDelay = (int)parameters[6];
            Destroy(gameObject, destroyDelay);
        }

		// Lays the buttons out again after the second button has been shown or hidden.
		buttonGrid.Reposition();

		base.Show(parameters);
	}
}
