using System;
using DG.Tweening;
using UnityEngine;

/*
The base class for all udging window a the game.
It has a reference for a TweenedController.
It handles transitions to and from other pages through a static string that stores the next page name.
*/

[Serializable]
[RequireComponent(typeof(TweenedControl))]
public class UIPage : MonoBehaviour
{
    #region Variables
    //A reference for the tween component
    protected TweenedControl m_TweenedControl;

    //Is this page ready to process a user input?
    protected bool m_CanReceiveCommand = true;

    /// <summary>
    /// Holds the page to open once a scene load finishes. Nothing in this class reads or writes it;
    /// ShowPage stores that name through GameUIManager instead.
    /// </summary>
    private static string m_TemporaryTargetPageName = string.Empty;
    #endregion

    #region Properties
    //Returns the m_TweenedControl reference. if null tries to reference it from get component.
    public TweenedControl tweenedControl => m_TweenedControl ?? (m_TweenedControl = GetComponent<TweenedControl>());
    #endregion

    #region MonoBehaviours
    //A system call. Invoked on every object re-activation.
    protected virtual void OnEnable()
    {
        // Re-arms input each time the page is shown again, because a page that hid itself with
        // ShowPage is left locked until its hide callback runs.
        m_CanReceiveCommand = true;
    }
    #endregion

    #region Methods
    //Show the page and register a next page name to navigate to.
    //There is also an option to switch scene by passing a scene name
    protected virtual void ShowPage(string nextPageName = "", string targetSceneName = "")
    {
        //If this page is not ready to receive an input then abort
        if (!m_CanReceiveCommand)
            return;

        //Mark this page as not ready to receive an input
        m_CanReceiveCommand = false;


        // An empty scene name means navigation within the current scene. Any other value loads a
        // new scene after a fade.
        if (targetSceneName.Equals(string.Empty))
        {
            //Register a new action to the animation hide event
            Action<WidgetControl> onHide = null;
            // The handler removes itself first so that it runs only once. Without that, each later
            // hide of this page would open the target page again.
            onHide = (WidgetControl widgetControl) =>
            {
                // This unsubscribes through m_TweenedControl while the subscription went through
                // tweenedControl. It works because the property has already cached the field by
                // the time OnHide fires.
                m_TweenedControl.OnHide -= onHide;

                //Set the target page name. If no target was selected - return to the previous one.
                nextPageName = nextPageName == string.Empty ?
                    GameUIManager.previousPageName : nextPageName;

                //Activate the page with the target name
                GameUIManager.pages[nextPageName].show = true;

                //Mark this page as the previous one
                GameUIManager.previousPageName = name;

                //Mark that this page is ready to accept input
                m_CanReceiveCommand = true;
            };

            //Register a new action to the animation hide event
            tweenedControl.OnHide += onHide;

            //Activate the animation to start the hide action
            tweenedControl.show = false;
        }
        else
        {
            //Reset the previous page name
            GameUIManager.previousPageName = string.Empty;
            //save the target page - needed after the scene switch
            GameUIManager.temporaryTargetPageName = nextPageName;


            // The page stays locked here, because only a scene load follows. The fade has to
            // finish before LoadScene runs.
            FadeManager.Instance.FadeOut(() => { UnityEngine.SceneManagement.SceneManager.LoadScene(targetSceneName); }, 1f, false);
        }

    }
    #endregion
}
