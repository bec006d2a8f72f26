/*
 * Fills and shows a kill banner with the killer name, the victim name and a message, all
 * upper-cased.
 */
using UnityEngine;
using DG.Tweening;
using DG.Tweening.Core;
using UnityEngine.UI;


public class KillNotificationCX : MonoBehaviour
{

    public Text Killer;
    public Text Killed;
    public Text msg;

    string UserKiller;
    string UserKilled;

    /// <summary>
    /// The three-argument overload overwrites this, so later two-argument calls reuse the last
    /// custom message.
    /// </summary>
    string msgText = "ELIMINATED";

    // Use this for initialization
    void Start()
    {
	}

    public void SetNotificationString(string KillerUser, string KilledUser)
    {
        UserKiller = KillerUser.ToUpper();
        UserKilled = KilledUser.ToUpper();
        Killer.text = UserKiller;
        Killed.text = UserKilled;
        msg.text = msgText;

        // The object is activated only after all three texts are set.
        this.gameObject.SetActive(true);
    }

    public void SetNotificationString(string KillerUser, string KilledUser, string msgt)
    {
        UserKiller = KillerUser.ToUpper();
        UserKilled = KilledUser.ToUpper();
        msgText = msgt.ToUpper();
        Killer.text = UserKiller;
        Killed.text = UserKilled;
        msg.text = msgText;

        this.gameObject.SetActive(true);
    }

    /// <summary>
    /// Destroys the whole notification GameObject, not just this component.
    /// </summary>
    public void DestroyMe()
    {
        Destroy(gameObject);
    }

    // Update is called once per frame
    void Update()
    {

    }
}
