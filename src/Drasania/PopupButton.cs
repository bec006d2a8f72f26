/*
 * One button of a popup menu. Init copies a menu item's label, icon and corner and binds its
 * action to the inspected object. ShowButton puts the label on screen in upper case, and a click
 * runs the action and then asks GUIManager to hide the popup.
 */
using System;
using UnityEngine;

namespace DrasaNia
{
	public class PopupButton : GameBehaviour
	{
	    public UI2DSprite                                                                               icon;
	    public UILabel                                                                                  label;
	    public PopupButtonPosition                                                                      position;

	    private string                                                                                  labelText;
	    private Action                                                                                  action;

	    public void                                                                                     Init<T>(PopupMenuItem<T>  menuItem, 
	                                                                                                            T                 inspectedObject)
	    {
	        labelText                                                                                   = menuItem.Label;
	        icon.sprite2D                                                                               = GUIManager.GetPopupSprite(menuItem.IconName);
	        position                                                                                    = menuItem.position;
	        // The lambda captures menuItem and inspectedObject, so the object given to Init is the
	        // one acted on even when the click comes later.
	        action                                                                                      = () => menuItem.ExecuteAction(inspectedObject);
	    }

	    public void                                                                                     ShowButton()
	    {
	        // Text stays off the label until this runs, so Init alone leaves the label as it was.
	        label.text                                                                                  = labelText.ToUpper();
	    }

	    public void                                                                                     OnClick()
	    {
            // Init must have run first, as action is unset until then; the action runs before the
            // popup is hidden.
            action();
            DismissPopup();
	    }

	    private void                                                                                    DismissPopup()
	    {
	        GUIManager.HidePopupIfPossible();
	    }
	}
}
