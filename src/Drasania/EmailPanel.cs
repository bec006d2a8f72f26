using UnityEngine;

namespace DrasaNia
{
	/// <summary>The menu's prompt for the e-mail a forgotten password's mail goes to.</summary>
	public class EmailPanel : MonoBehaviour
	{
	}
}
