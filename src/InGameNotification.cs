using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Empty component; it defines no behaviour of its own.
/// </summary>
public class InGameNotification : MonoBehaviour
{
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
