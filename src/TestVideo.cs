/*
 * Shows the first player's object one second after Start, then switches to the second player's
 * object after two seconds.
 */
using UnityEngine;

public class TestVideo : MonoBehaviour
{
    public MediaPlayerCtrl ctrl1;
    public MediaPlayerCtrl ctrl2;

    void Start ()
    {
        // Invoke finds methods by name, so renaming PlayFirst or PlaySecond stops these calls
        // without any compile error.
        Invoke("PlayFirst", 1f);
        Invoke("PlaySecond", 2f);
	}

    public void PlayFirst()
    {
        ctrl1.gameObject.SetActive(true);
    }

    public void PlaySecond()
    {
        ctrl1.gameObject.SetActive(false);
        ctrl2.gameObject.SetActive(true);
    }
}
