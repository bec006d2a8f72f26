using UnityEngine;

namespace DrasaNia
{
	/// <summary>Drags the map camera with a finger; Moving while a drag goes on, so a tap is no click.</summary>
	public class CameraDragControl : MonoBehaviour
	{
		public bool Moving { get; private set; }

		public void OnDrag(Vector2 delta)
		{
			Moving = true;
		}

		public void OnPress(bool pressed)
		{
			if (pressed)
				Moving = false;
		}
	}
}
