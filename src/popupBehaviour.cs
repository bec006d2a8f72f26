/*
 * Drives a UI popup whose content comes from a positional object array passed to Show: a title,
 * body text, and up to two labelled buttons, each bound to a caller-supplied Action. Show fills
 * the texts, rebinds the button listeners, hides Button1 or Button2 when their arguments are
 * absent, and activates the GameObject. With the optional auto-hide arguments, a coroutine waits
 * and then calls a supplied Action if the popup is still shown. The show flag guards Hide, so
 * OnHide fires once per showing and carries the GameObject name.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using System;
using UnityEngine.UI;
using UnityEngine.Events;

public class popupBehaviour : MonoBehaviour
{
    public Text titleText, bgAndText;
    public Button Button1, Button2;
    public int depth;
    PopUpType popUpType;
    /// <summary>
    /// Seconds the auto-hide coroutine waits; Show recomputes it from a millisecond value.
    /// </summary>
    float popUpDuration = 4;
    public event Action<string> OnHide;
    public event Action OnShow;
    public bool show;

    public object[] parametersStash;
    // Start is called before the first frame update
    void Start()
    {
       
    }

    public IEnumerator popDownRoutine(Action hideAction)
    {
       
        yield return new WaitForSeconds(popUpDuration);
        // A popup already hidden during the wait is not hidden again.
        if (show)
            hideAction();
        yield return null;
    }

    public void init(PopUpType T)
    {
        switch (T)
        {
            case PopUpType.OneButton:
                break;
            case PopUpType.TwoButtons:
                break;
            default:
                break;
        }
    }

    public virtual void Show(params object[] parameters)
    {
        // Zero offsets make the rect match its anchors, filling the parent when the anchors
        // stretch.
        GetComponent<RectTransform>().offsetMax = Vector2.zero;
        GetComponent<RectTransform>().offsetMin = Vector2.zero;

        show = true;

        Debug.Log("[Dev] Showing");
        titleText.text = parameters[1].ToString();
        bgAndText.text = parameters[2].ToString();

        // set one button 
        if (parameters.Length > 3)
        {
            // Index 3 is the label and index 4 the Action; passing true also finds the text object
            // while it is inactive.
            Button1.GetComponentInChildren<Text>(true).text = parameters[3].ToString();
            Button1.gameObject.SetActive(true);
            UnityAction action = delegate
            {
                ((System.Action)parameters[4])();
            };
            // A popup shown again keeps only this show's action.
            Button1.GetComponent<Button>().onClick.RemoveAllListeners();
            Button1.GetComponent<Button>().onClick.AddListener(action);
            popUpType = PopUpType.OneButton;
        }
        else if (Button1 != null)
        {
            Button1.gameObject.SetActive(false);
        }

        // set two button 
        if (parameters.Length > 5)
        {
            Button2.GetComponentInChildren<Text>(true).text = parameters[5].ToString();
            popUpType = PopUpType.TwoButtons;
            UnityAction action = delegate
            {
                ((System.Action)parameters[6])();
            };
            Button2.GetComponent<Button>().onClick.RemoveAllListeners();
            Button2.GetComponent<Button>().onClick.AddListener(action);

            // Index 9 turns auto-hide on, index 10 must be a boxed long of milliseconds, and index
            // 11 is the hide Action.
            if (parameters.Length > 9 && ((bool)parameters[9] == true))
            {
                Debug.Log(parameters[10]);
                float pD = (long)(parameters[10]);
                // Four seconds come off the total, so 10000 ms gives a 6-second wait.
                this.popUpDuration = (pD / 1000) - 4;
                StartCoroutine(popDownRoutine(((Action)parameters[11])));
            }
        }
        else if (Button2 != null)
        {
            Button2.gameObject.SetActive(false);
        }
        this.gameObject.SetActive(true);
        show = true;
        
    }
    public void setAsJoinPopup()
    {


    }

    public void setAsMessagePopup()
    {
      

    }



    // Update is called once per frame
    void Update()
    {

     
    }

    public virtual void HideButton()
    {
    }


    public void HidePopup()
    {
        Hide();
    }
    public virtual void Hide()
    {
        Debug.Log("[Dev] Hide popup:" + this.gameObject.name);
        if (show)
        {
            show = false;
            OnHide(this.gameObject.name);
        }
      
    }

    public void StashParameters(object[] parameters)
    {
        // Stores the caller's array reference, not a copy.
        parametersStash = parameters;
    }
}
