/*
 * Decides where the app goes from the landing page. Once Auth reports it is initialized, it polls
 * the sign-in state while the connection is good. A signed-in, non-anonymous user goes to
 * MainMenu, and anyone else goes to TacticalUserWarning.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UILandingPage : Page
{
    private bool showPage;

    public UILandingPage()
    {
    }
    private void Start()
    {

    }
    protected override void OnEnable()
    {
        base.OnEnable();
        IZSingleton<GlobalGameManager>.Instance.CallDisclaimerGPS();
        StartCoroutine(CheckIfPlayerLogged());
    }

    IEnumerator CheckIfPlayerLogged()
    {
        // The timer counts only good-connection time: each check subtracts 0.5, and a bad
        // connection resets it to 5. With a steady connection the fallback page opens after ten
        // checks, about 5 seconds.
        float timer = 5;
        yield return new WaitForSeconds(1);
        while (!IZSingleton<Auth>.Instance.isInitialized)
        {
            Debug.Log("Waiting for instance in UILANDINGPAGE");
            yield return new WaitForSeconds(1);
        }

        while (timer > 0)
        {
            if (GlobalGameManager.goodConnection)
            {
                yield return new WaitForSeconds(0.5f);
                if (Auth.signedIn && !IZSingleton<Auth>.Instance.IsAnonymous)
                {
                    ShowPage("MainMenu");
                    showPage = true;
                    yield break;
                }
                timer -= 0.5f;
            }
            else
            {
                timer = 5;
                yield return new WaitForSeconds(0.5f);
            }
        }

        if (!showPage)
            ShowPage("TacticalUserWarning");
    }
    // Update is called once per frame
    void Update()
    {

    }
}
