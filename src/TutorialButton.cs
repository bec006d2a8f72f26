/*
 * Click relay that invokes an assignable action and does nothing while none is set.
 */
using System;
using UnityEngine;

public class TutorialButton : MonoBehaviour {
    public Action OnClickAction { get; set; }

    public void OnClick()
    {
        if (OnClickAction != null)
        {
            OnClickAction();
        }
    }
}
