using DG.Tweening;
using UnityEngine;

/*
 * base class for all popup dialouge boxes in the game.
 * it handles references for all the object components such as TweenedControl or UIPanel.
 */
[RequireComponent(typeof(UIPanel))]
public class UIPopup : MonoBehaviour
{
    #region Variables
    //A reference to the UI Panel component controling the pop up show hide animations.
    protected UIPanel m_Panel;

    //A reference for the tween component.
    protected TweenedControl m_TweenedControl;

    //Is the popup ready to receive a command.
    protected bool m_CanReceiveCommand = true;
    #endregion

    #region Properties
    //Return the Panel component.
    public UIPanel panel => m_Panel ?? (m_Panel = GetComponent<UIPanel>());

    //Return the TweenedControl component. If null tries to reference it from GetComponent.
    public TweenedControl tweenedControl => m_TweenedControl ?? (m_TweenedControl = GetComponent<TweenedControl>());
    #endregion

    #region virtuals
    //Start the show animation and activate the popup.
    public virtual void Show(params object[] parameters)
    {
        // Setting show starts the tween. Subclasses override these methods to add behaviour before
        // or after the animation.
        tweenedControl.show = true;
    }

    //Start the hide animation.
    public virtual void Hide()
    {
        tweenedControl.show = false;
    }
    #endregion
}
