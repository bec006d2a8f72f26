/*
 * Shows one popup described by a PopupComposer. SetPopupAndShow stores the composer, then
 * ResetPopup hides the box, destroys the buttons made for the previous popup and blanks both
 * texts. SetPopup then fills in the title, text, optional size and close button, adds one
 * generated button per entry and activates the object. The generated buttons are tracked in the
 * buttons list so the next reset can destroy them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class Popup : MonoBehaviour {
    [HideInInspector]
    public PopupComposer popupContent;
    public RectTransform BoxContainer;
    public Text title;
    public Text text;
    public Button closeButtonPrefab;
    public RectTransform buttonContainer;
    List<Button> buttons;
    public void HidePopup()
    {
        gameObject.SetActive(false);
    }

    void ResetPopup()
    {
        gameObject.SetActive(false);
        if (buttons != null)
        {
            foreach (Button one in buttons)
            {
                if (one != null)
                {
                    Destroy(one.gameObject);
                }
            }
        }

        buttons = new List<Button>();



        closeButtonPrefab.gameObject.SetActive(false);

        title.text = string.Empty;
        text.text = string.Empty;


    }

    void SetPopup()
    {
        // A zero size keeps the box's current sizeDelta, which may be a size set by an earlier
        // popup, since ResetPopup does not restore it.
        if (popupContent.size != Vector2.zero)
        {
            BoxContainer.sizeDelta = popupContent.size;
        }

        title.text = popupContent.title;
        text.text = popupContent.text;

        closeButtonPrefab.gameObject.SetActive(popupContent.hasQuitButton);

        // Listeners from the previous show are cleared, so the close button runs one
        // hide call per use.
        closeButtonPrefab.GetComponent<Button>().onClick.RemoveAllListeners();
        if (popupContent.hasQuitButton)
        {
            // The lambda reads the popupContent field when pressed, so it hides whichever composer
            // is current at that moment.
            closeButtonPrefab.GetComponent<Button>().onClick.AddListener(() => { PopupManager.Instance.HidePopup(popupContent); });
        }

        if (popupContent.buttons != null)
        {
            foreach (PopUpButton one in popupContent.buttons)
            {
                Button newButton;
                {
                    // Each entry gets its own instance of PopupManager's prefab under
                    // buttonContainer, and the label is set only when that prefab has a Text
                    // child.
                    newButton = Instantiate(PopupManager.Instance.ButtonPrefab, buttonContainer).GetComponent<Button>();
                    Text newButtonText = newButton.gameObject.GetComponentInChildren<Text>();
                    if (newButtonText != null)
                    {
                        newButtonText.text = one.text;
                    }
                    newButton.onClick.AddListener(one.OnPressed);
                    buttons.Add(newButton);

                }

            }
        }


        gameObject.SetActive(true);
    }


    private void TaskOnClick()
    {

    }

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    public void SetPopupAndShow(PopupComposer popupToShow)
    {
        popupContent = popupToShow;
        // Reset must run first because it creates the buttons list that SetPopup adds to, and it
        // removes the previous popup's buttons.
        ResetPopup();
        SetPopup();
    }
}
