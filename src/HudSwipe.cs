/*
 * Turns a horizontal touch drag on this HUD element into a weapon-switch animation between two
 * overlaid images. A press records the first touch's x and prepares the incoming image with the
 * sprite of the weapon after the current one, read from whichever game manager was found in the
 * scene. While the press lasts, Update keeps that x up to date. On release, a drag longer than
 * minSwipeDistance slides and cross-fades the images over a quarter second, then runs onReleased
 * and makes the incoming image current. isEnable and isBusyTweening refuse new presses until the
 * tween finishes.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class HudSwipe : MonoBehaviour
{
    private Animator anim;

    private bool clicked;

    /// <summary>
    /// onClick fires when a press is accepted; onReleased fires only when a swipe animation
    /// completes, not on every release.
    /// </summary>
    public List<EventDelegate> onClick = new List<EventDelegate>();
    public List<EventDelegate> onReleased = new List<EventDelegate>();
    public bool isEnable;
    public bool goOnline;
    /// <summary>
    /// True from the start of a switch tween until its OnComplete; both press and release are
    /// ignored meanwhile.
    /// </summary>
    public bool isBusyTweening;
    public bool isAnimating;
    public UnityEngine.UI.Image MainWeapon;
    public UnityEngine.UI.Image SecondaryWeapon;
    public RectTransform Selected;
    public RectTransform LeftEntry;
    public RectTransform RightEntry;
    /// <summary>
    /// Moved to an entry point before each tween; its localPosition is where the outgoing image
    /// slides to.
    /// </summary>
    public RectTransform targetEntry;
    /// <summary>
    /// current is the shown image and next the one that slides in; SetNextWeaponGraphic makes them
    /// differ.
    /// </summary>
    private UnityEngine.UI.Image current;
    private UnityEngine.UI.Image next;
    public Color color;
    private Color invisiblecolor;
    private float newposition;
    private float oldposition;
    public float mousestartpos;
    public float mouseendpos;
    public float mousedirection;
    public float newmouseposition;
    private GameManager gmInstance;

    private HeadshotGameManager hsgmInstance;

    private DroneGameManager drgmInstance;
    public bool isMain = true;
    /// <summary>
    /// Pixels of horizontal travel a release must exceed to count as a swipe in OnMouseUp.
    /// </summary>
    public float minSwipeDistance = 32f;
    bool goMain = true;
    float maxSwipeTime = 2.0f;

    /// <summary>
    /// maxSwipeTime, minSwipeDist and the three fields below are read only by
    /// checkHorizontalSwipes.
    /// </summary>
    float minSwipeDist = 3f;

    private bool couldBeSwipe;
    private Vector2 startPos;
    private float swipeStartTime;

    /// <summary>
    /// SetNextWeaponGraphic checks these in the order GameManager, HeadshotGameManager,
    /// DroneGameManager, so the first one present decides which player manager is read.
    /// </summary>
    private void Awake()
    {
        gmInstance = FindObjectOfType<GameManager>();
        hsgmInstance = FindObjectOfType<HeadshotGameManager>();
        drgmInstance = FindObjectOfType<DroneGameManager>();
    }

    // Use this for initialization
    private void Start()
    {
        anim = GetComponent<Animator>();
        invisiblecolor = new Color(0, 0, 0, 0);
        // Both start as MainWeapon so the first SetNextWeaponGraphic sees them equal and picks
        // SecondaryWeapon as next.
        current = MainWeapon;
        next = MainWeapon;
        if (gmInstance != null)
            return;

        if (hsgmInstance != null)
            return;

        if (drgmInstance != null) return;

    }

    public void GoOnline()
    {
        goOnline = true;
    }

    public void GoOffline()
    {
        goOnline = false;
    }

    private void OnMouseDown()
    {
        // A refused press also clears clicked, so its matching release is ignored too.
        if (!isEnable || isBusyTweening)
        {
            clicked = false;
            return;
        }

        if (!clicked)
        {
            // newmouseposition is updated by ManageTouch only while clicked is true, so it is read
            // from the present touch here to start this swipe from where the finger went down.
            if (Input.touches.Length > 0)
            {
                newmouseposition = Input.GetTouch(0).position.x;
            }
            mousestartpos = newmouseposition;
            //set next weapon graphic 


            SetNextWeaponGraphic();
            Debug.LogWarning("Swipeme " + gameObject.name);
            clicked = true;
            ExecuteAction(onClick);
        }
    }

    /// <summary>
    /// Slots as chosen in SetNextWeaponGraphic: 0 Assault Rifle, 1 Sniper Rifle, 2 SMG, 3 Hand Gun,
    /// 4 Shotgun, 5 Revolver.
    /// </summary>
    public Sprite[] WeaponList;

    private int DirectionSwipe;

    public void SetNextWeaponGraphic()
    {
        if (gmInstance != null)
        {
            // current equals next only at start or after a finished swipe, so next flips to the
            // other image; on a repeat press before any swipe completes, next stays and only its
            // sprite is set again.
            if (current == next)
            {
                if (current == MainWeapon)
                {
                    current = MainWeapon;
                    next = SecondaryWeapon;
                }
                else
                {
                    current = SecondaryWeapon;
                    next = MainWeapon;
                }
            }

            // Wraps to the first weapon: with three weapons and currentWeaponIndex 2, index is (2
            // + 1) % 3 = 0.
            int index = (GameManager.playerManager.currentWeaponIndex + 1) % GameManager.playerManager.mWeaponManager.Length;

            string w = GameManager.playerManager.mWeaponManager[index].WeaponName;
            // A name not listed here leaves next with whatever sprite it already had.
            if (w == "Assault Rifle")
            {
                next.sprite = WeaponList[0];
            }
            else if (w == "Sniper Rifle")
            {
                next.sprite = WeaponList[1];
            }
            else if (w == "SMG")
            {
                next.sprite = WeaponList[2];
            }
            else if (w == "Shotgun")
            {
                next.sprite = WeaponList[4];
            }
            else if (w == "Revolver")
            {
                next.sprite = WeaponList[5];
            }
            else if (w == "Hand Gun")
            {
                next.sprite = WeaponList[3];
            }

            return;
        }

        if (hsgmInstance != null)
        {
            if (current == next)
            {
                if (current == MainWeapon)
                {
                    current = MainWeapon;
                    next = SecondaryWeapon;
                }
                else
                {
                    current = SecondaryWeapon;
                    next = MainWeapon;
                }
            }

            int index = (HeadshotGameManager.playerManager.currentWeaponIndex + 1) % HeadshotGameManager.playerManager.mWeaponManager.Length;

            string w = HeadshotGameManager.playerManager.mWeaponManager[index].WeaponName;
            if (w == "Assault Rifle")
            {
                next.sprite = WeaponList[0];
            }
            else if (w == "Sniper Rifle")
            {
                next.sprite = WeaponList[1];
            }
            else if (w == "SMG")
            {
                next.sprite = WeaponList[2];
            }
            else if (w == "Shotgun")
            {
                next.sprite = WeaponList[4];
            }
            else if (w == "Revolver")
            {
                next.sprite = WeaponList[5];
            }
            else if (w == "Hand Gun")
            {
                next.sprite = WeaponList[3];
            }

            return;
        }

        if (drgmInstance != null)
        {
            if (current == next)
            {
                if (current == MainWeapon)
                {
                    current = MainWeapon;
                    next = SecondaryWeapon;
                }
                else
                {
                    current = SecondaryWeapon;
                    next = MainWeapon;
                }
            }

            int index = (DroneGameManager.playerManager.currentWeaponIndex + 1) % DroneGameManager.playerManager.mWeaponManager.Length;

            // Only four names are mapped here, so Shotgun and Revolver leave next's sprite
            // unchanged.
            string w = DroneGameManager.playerManager.mWeaponManager[index].WeaponName;
            if (w == "Assault Rifle")
            {
                next.sprite = WeaponList[0];
            }
            else if (w == "Sniper Rifle")
            {
                next.sprite = WeaponList[1];
            }
            else if (w == "SMG")
            {
                next.sprite = WeaponList[2];
            }
            else if (w == "Hand Gun")
            {
                next.sprite = WeaponList[3];
            }

            return;

        }


    }

    private void OnMouseUp()
    {
        // Only a press accepted by OnMouseDown can lead to a switch; any refused release resets
        // clicked.
        if (!isEnable || isBusyTweening || !clicked)
        {
            clicked = false;
            return;
        }

        // The current weapon is asked whether it may switch only when a GameManager exists;
        // otherwise the swipe goes ahead without that check.
        if (gmInstance != null)
        {
            if (!GameManager.playerManager.CurrentWeapon.CanSwitch())
            {
                clicked = false;
                return;
            }
        }

        if (clicked)
        {
            // newmouseposition holds the last x that ManageTouch read during the press.
            mouseendpos = newmouseposition;
            if (mouseendpos != mousestartpos)
            {

                float dist = Mathf.Abs(mouseendpos - mousestartpos);


                // With start 100 and end 120, dist 20 is not above 32 and nothing switches; with
                // end 150, dist 50 gives direction +1.
                if (dist <= minSwipeDistance)
                {
                    Debug.Log("swipe distance was not enough it was " + dist);
                    mousedirection = 0;
                    clicked = false;
                    return;
                }
                Debug.Log("the swipe was over " + dist + "units!");
                mousedirection = Mathf.Sign(mouseendpos - mousestartpos);
                // A rightward drag brings next in from the left and sends current off to the
                // right; the else branch mirrors this.
                if (mousedirection > 0)
                {
                    next.rectTransform.localPosition = LeftEntry.localPosition;
                    targetEntry.localPosition = RightEntry.localPosition;

                    isBusyTweening = true;
                    // Drives SetAttribute from 0 to 1 over 0.25 seconds; on completion it fires
                    // onReleased, re-enables input and makes next the shown image, so the
                    // following press flips to the other image.
                    DOTween.To(x => { SetAttribute(x); }, 0, 1.0f, 0.25f).OnComplete(() =>
                    {
                        ExecuteAction(onReleased);
                        setNotBusy();

                        current = next;
                    });

                    isAnimating = true;
                }
                else
                {
                    next.rectTransform.localPosition = RightEntry.localPosition;
                    targetEntry.localPosition = LeftEntry.localPosition;

                    isBusyTweening = true;

                    // Only the leftward swipe clears isEnable here; setNotBusy sets it back when
                    // the tween ends.
                    DisableMe();
                    DOTween.To(x => { SetAttribute(x); }, 0, 1.0f, 0.25f).OnComplete(() =>
                    {
                        ExecuteAction(onReleased);
                        setNotBusy();

                        current = next;
                    });
                    isAnimating = true;
                }
            }
            else
            {
                mousedirection = 0;
            }
            clicked = false;
        }
    }

    public void EnableMe()
    {
        isEnable = true;
    }

    /// <summary>
    /// Colours fade linearly with x, but each position step lerps from where the image already is.
    /// Each call therefore moves it a fraction x of the remaining gap, which eases the motion and
    /// lands exactly on target at x = 1. At x = 0.5, an image 100 units from its goal moves 50.
    /// </summary>
    public void SetAttribute(float x)
    {
        current.color = Color.Lerp(color, invisiblecolor, x);
        next.color = Color.Lerp(invisiblecolor, color, x);
        next.rectTransform.localPosition = Vector3.Lerp(next.rectTransform.localPosition, Selected.localPosition, x);
        current.rectTransform.localPosition = Vector3.Lerp(current.rectTransform.localPosition, targetEntry.localPosition, x);

    }

    private void ExecuteAction()
    {
        foreach (EventDelegate d in onReleased)
        {
            d.Execute();
        }
    }

    public void DisableMe()
    {
        isEnable = false;
    }

    // Update is called once per frame
    private void Update()
    {
        // ManageTouch runs only after this check, so without an Animator the touch x is not
        // followed during a press.
        if (anim == null)
        {
            return;
        }

        anim.SetBool("IsOnline", goOnline);
        ManageTouch();
    }

    private void ManageTouch()
    {
        if (clicked)
        {
            // Only the first touch is tracked; with no touches the last value is kept.
            if (Input.touches.Length > 0)
            {
                newmouseposition = Input.GetTouch(0).position.x;
            }
        }
    }

    private void ExecuteAction(List<EventDelegate> actions)
    {
        foreach (EventDelegate d in actions)
        {
            d.Execute();
        }
    }

    /// <summary>
    /// Ends the busy state and restores isEnable, undoing DisableMe.
    /// </summary>
    private void setNotBusy()
    {
        isBusyTweening = false;
        isEnable = true;
    }

    /// <summary>
    /// Once started, loops every frame and flags horizontal swipes from raw touches; a touch that
    /// pauses clears couldBeSwipe.
    /// </summary>
    IEnumerator checkHorizontalSwipes()
    {
        while (true)
        {
            foreach (Touch touch in Input.touches)
            {
                switch (touch.phase)
                {
                    case TouchPhase.Began:
                        //this is a new touch
                        couldBeSwipe = true;
                        // startPos and swipeStartTime are shared by all touches, so a later Began
                        // overwrites an earlier touch's start.
                        startPos = touch.position;
                        swipeStartTime = Time.time;
                        break;

                    case TouchPhase.Stationary:
                        couldBeSwipe = false;
                        break;
                }

                float swipeTime = Time.time - swipeStartTime;
                float swipeDist = Mathf.Abs(touch.position.x - startPos.x);

                // A drag of more than 3 pixels within 2 seconds only clears couldBeSwipe; nothing
                // is switched from here.
                if (couldBeSwipe && swipeTime < maxSwipeTime && swipeDist > minSwipeDist)
                {
                    couldBeSwipe = false;
                }
            }

            yield return null;
        }
    }
}
