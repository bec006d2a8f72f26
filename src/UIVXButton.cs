using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// UIVXButton similar to the NGUI UIButton
/// It works on 2D sprites or 3D renderers
/// It can call events on a click
/// It requires a collider either 2D or 3D
/// NOTE: call SetActive instead of enabled to disable the gameObject
/// </summary>
public class UIVXButton : MonoBehaviour {
    #region VARIABLES
    public bool            isEnabled;
    public List<EventDelegate> onClick = new List<EventDelegate>();
    private bool clicked = true;
    #endregion
    #region METHODS 
    /// <summary>
    /// A press re-arms after a release has fired; while isEnabled is false, presses and releases
    /// are both ignored.
    /// </summary>
    private void OnMouseDown() {
        if (!isEnabled)
            return;
        if (!clicked) {
            clicked = true;
        }
    }
    
    protected void OnClick() {
        EventDelegate.Execute(onClick);
        clicked = false;
    }
    
    private void OnMouseUp() {
        if (!isEnabled)
            return;
        // Fires onClick at most once per press. clicked starts true, so the first release fires
        // too.
        if (clicked) {
            OnClick();
            clicked = false;
        }
    }
    #endregion
}
