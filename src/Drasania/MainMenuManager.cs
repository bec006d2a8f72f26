/*
 * Runs the start menu: it initialises Facebook, plays the intro video and switches between the
 * option buttons and the sign-in panel. Facebook sign-in fetches the account's email, id and name
 * and passes them to WWWManager. When the video stops in options mode, the Main scene loads after
 * a one-second loading screen. Both message helpers hide the loading window before showing the
 * shared message box.
 */
using System;
using System.Collections;
using Facebook;
using Facebook.Unity;
using Gamelogic;
using UnityEngine;
using HttpMethod = Facebook.Unity.HttpMethod;

namespace DrasaNia
{
    public class MainMenuManager : MainMenuBehaviour
    {
        public MediaPlayerCtrl video;
        public GameObject loadingWindow;
        public GameObject menuOptions;
        public GameObject loginMenuOptions;
        public SignInPanel loginPanel;
        public MessageBox messageBox;
        public EmailPanel emailPrompt;

        public MainMenuMode mode;

        public void Start()
        {
            FB.Init(null, null, null);
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
            video.gameObject.SetActive(true);
            SetMode(MainMenuMode.Options);

            // A stored Facebook login flag wipes every saved preference, not just that key, so the
            // email and password checked next are gone too.
            if (GLPlayerPrefs.HasKey("drasania", "facebook_login"))
            {
                GLPlayerPrefs.DeleteAll();
            }

            if (GLPlayerPrefs.HasKey("drasania", "email") &&
                GLPlayerPrefs.HasKey("drasania", "password"))
            {
                loginMenuOptions.SetActive(false);
            }
        }

        void SetMode(MainMenuMode newMode)
        {
            // Only Options and Login change panels; any other value just updates mode. Login
            // re-runs loginPanel.Init each time it is shown.
            switch (newMode)
            {
                case MainMenuMode.Options:
                    menuOptions.SetActive(true);
                    loginPanel.gameObject.SetActive(false);
                    break;
                case MainMenuMode.Login:
                    menuOptions.SetActive(false);
                    loginPanel.gameObject.SetActive(true);
                    loginPanel.Init();
                    break;
            }

            mode = newMode;
        }

        public void LoginViaFacebook()
        {
            FB.LogInWithReadPermissions(GameManager.FacebookPermissions, OnFacebookLoginFromMain);
        }

        public void OnFacebookLoginFromMain(ILoginResult result)
        {
            // A cancelled login leaves the menu as it is, while any error text goes to the message
            // box.
            if (result.Cancelled)
            {
                // Do nothing
            }
            else if (string.IsNullOrEmpty(result.Error))
            {
                // Stores the token, then asks the Graph API for email, id and name. The reply is
                // turned into LoginData and sent with the same token to WWWManager.
                GameManager.FacebookAccessToken = result.AccessToken.TokenString;
                FB.API("me?fields=email,id,name", HttpMethod.GET, r =>
                {
                    LoginData data = GameManager.OnGetFacebookAccountInfo(r);
                    WWWManager.LoginFromMenuViaFacebook(result.AccessToken.TokenString, data);
                });
                    
            }
            else
            {
                ShowErrorMessage(result.Error);
            }
        }

        public void ShowLoginPanel()
        {
            // Clears all saved preferences first, so a saved email and password no longer hide the
            // login options on the next start.
            GLPlayerPrefs.DeleteAll();
            SetMode(MainMenuMode.Login);
        }
        
        public void ShowMenuOptions()
        {
            SetMode(MainMenuMode.Options);
        }

        private IEnumerator LoadMainSceneImpl()
        {
            video.gameObject.SetActive(false);
            loadingWindow.SetActive(true);

            // The one-second wait keeps the loading window visible before the asynchronous load of
            // the Main scene begins.
            yield return new WaitForSeconds(1.0f);
            UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("Main");
        }

        public void LoadMainScene()
        {
            StartCoroutine(LoadMainSceneImpl());
        }

        public void ShowErrorMessage(string message)
        {
            // Passes a no-op handler so the message box always has one to call.
            ShowErrorMessage(message, b => { });
        }

        public void ShowErrorMessage(string message, Action<bool> dismissHandler)
        {
            loadingWindow.SetActive(false);
            Console.LogError(ConsoleMessageType.Message, message);
            // Show error message box and go back
            messageBox.gameObject.SetActive(true);
            messageBox.Init(message, () => { }, dismissHandler);
        }

        public void ShowMessage(string message)
        {
            ShowMessage(message, b => { });
        }


        public void ShowMessage(string message, Action<bool> dismissHandler)
        {
            loadingWindow.SetActive(false);
            Console.Log(ConsoleMessageType.Message, message);
            // Show message box and go back
            messageBox.gameObject.SetActive(true);
            messageBox.Init(message, () => { }, dismissHandler);
        }

        public void OnVideoStopped()
        {
            video.gameObject.SetActive(false);
            // Only options mode moves on to the Main scene; if the login panel is open, the video
            // just hides and the menu stays.
            if (mode == MainMenuMode.Options)
            {
                LoadMainScene();
            }
        }

        public void ShowEmailPrompt()
        {
            emailPrompt.gameObject.SetActive(true);
        }
    }
}
