/*
 * Runs the elimination banner. SpawnEliminated sets the message, resets both countdowns and hides
 * the respawn button. StartRespawnCountdown starts the countdowns, and ShowRespawnButton swaps the
 * front countdown for the button. Respawn and DeactivateMe set and clear the animator's Respawn
 * flag. The countdowns are shown or started only in online DEATHMATCH or DEATHMATCH_RESPAWN
 * matches; in any other case both are hidden.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class EliminatedMsg : MonoBehaviour {
    private Animator anim;
    public UnityEngine.UI.Text Front;
    public UnityEngine.UI.Text Back;
    public GameObject respawnButton;
    public SimpleCountdown cdown;
    public SimpleCountdown cdownback;

	// Use this for initialization
	void Start () {
        // Start sets the initial countdown visibility, and StartRespawnCountdown repeats the same
        // test before starting them.
        if (IZSingleton<GameManager>.Instance.placeType == PlaceType.ONLINE)
        {
            if (IZSingleton<GameManager>.Instance.matchType == MatchType.DEATHMATCH_RESPAWN || IZSingleton<GameManager>.Instance.matchType == MatchType.DEATHMATCH)
            {
                cdown.gameObject.SetActive(true);
                cdownback.gameObject.SetActive(true);
            }
            else
            {
                cdown.gameObject.SetActive(false);
                cdownback.gameObject.SetActive(false);
            }
        }
        else
        {
            cdown.gameObject.SetActive(false);
            cdownback.gameObject.SetActive(false);
        }
        anim = GetComponent<Animator>();
	}
	
    public void SpawnEliminated(string Msg)
    {
        Front.text = Msg;
        Back.text = Msg;
        cdown.ResetCountDown();
        cdownback.ResetCountDown();
        // Only the front countdown is re-enabled here; the back one keeps the state that Start or
        // StartRespawnCountdown left it in.
        cdown.gameObject.SetActive(true);
        respawnButton.SetActive(false);
        // IsEnabled is set while the button is still inactive, ahead of ShowRespawnButton
        // activating it; Respawn clears the flag again.
        Animator respawnButtonAnimator = respawnButton.GetComponent<Animator>();
        if (respawnButtonAnimator != null)
        {
            respawnButtonAnimator.SetBool("IsEnabled", true);
        }
        gameObject.SetActive(true);
    }

    public void DeactivateMe()
    {
        // Clears the Respawn flag that Respawn set before the banner is hidden.
        anim.SetBool("Respawn", false);
        gameObject.SetActive(false);
    }
    public void Respawn()
    {
        anim.SetBool("Respawn", true);
        Animator respawnButtonAnimator = respawnButton.GetComponent<Animator>();
        if (respawnButtonAnimator != null)
        {
            respawnButtonAnimator.SetBool("IsEnabled", false);
        }
    }

    public void StartRespawnCountdown()
    {
        if (IZSingleton<GameManager>.Instance.placeType == PlaceType.ONLINE)
        {
            if (IZSingleton<GameManager>.Instance.matchType == MatchType.DEATHMATCH_RESPAWN || IZSingleton<GameManager>.Instance.matchType == MatchType.DEATHMATCH)
            {
                cdown.cStart();
                cdownback.cStart();
            }
            else
            {
                cdown.gameObject.SetActive(false);
                cdownback.gameObject.SetActive(false);
            }
        }
        else
        {
            cdown.gameObject.SetActive(false);
            cdownback.gameObject.SetActive(false);
        }
    }
    public void ShowRespawnButton()
    {
        cdown.gameObject.SetActive(false);
        respawnButton.SetActive(true);
    }
}
