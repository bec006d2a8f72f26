/*
 * Sets a message row's text and shows the given sprite, hiding the icon object when no sprite is
 * passed.
 */
using UnityEngine;

namespace DrasaNia
{
	public class InfoMessageBoxItem : GameBehaviour
	{
		public UI2DSprite icon;
		public UILabel label;

		public void Init (string textLabel, Sprite image = null)
		{
			if (image != null) {
				icon.sprite2D = image;
			} else {
				icon.gameObject.SetActive (false);
			}

			label.text = textLabel;
		}
	}
}
