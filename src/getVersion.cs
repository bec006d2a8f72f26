/*
 * Shows the application version in the Text on the same GameObject.
 */
using UnityEngine;
using UnityEngine.UI;

public class getVersion : MonoBehaviour
{
	private void Start()
	{
		GetComponent<Text>().text = Application.version;
	}
}
