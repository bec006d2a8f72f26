/*
 * Shows one text notification at a time in a banner that slides between two anchors. Notifications
 * are kept by name, at most one per name. ShowNotification either fades a new one in or fades the
 * current one out and the new one in. HideNotification removes a name and fades out, then shows a
 * remaining entry or slides the banner away. Update counts down the current notification's
 * duration and hides it at zero. One-second tweens drive SetAttribute, which sets position and
 * text alpha.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class Notification
{

    public IconNotification msgType;
    public string name;
    public string message;
    /// <summary>
    /// -1 means no timeout; the three-argument constructor keeps it, so such a notification stays
    /// until HideNotification.
    /// </summary>
    public float duration = -1;
    public bool isShowing;

    public Notification(string _name, string msg, IconNotification messageIcon, float seconds)
    {
        this.name = _name;
        this.message = msg;
        this.msgType = messageIcon;
        this.duration = seconds;
    }

    public Notification(string _name, string msg, IconNotification messageIcon)
    {
        this.name = _name;
        this.message = msg;
        this.msgType = messageIcon;
    }
}

public class UIVXNotificationHandler : IZSingleton<UIVXNotificationHandler>
{
    bool isShowing;

    public RectTransform HidePosition;
    public RectTransform ShowPosition;
    public Text uiText;

    public GameObject[] Icons;

    public List<GameObject> showAtHideObjects = new List<GameObject>();

    public Transform parent;
    GameObject notificationbar;

    Notification current = null;

    /// <summary>
    /// Starts true, so the first access clears the dictionary once; nothing shown sets it back.
    /// </summary>
    bool m_IsNotificationDictionaryDirty = true;
    Dictionary<string, Notification> m_Notifications = new Dictionary<string, Notification>();

    Dictionary<string, Notification> Notifications
    {
        get
        {
            if (this.m_IsNotificationDictionaryDirty)
            {
                this.m_Notifications.Clear();

                this.m_IsNotificationDictionaryDirty = false;
            }
            return this.m_Notifications;
        }
    }

    public override void OnAwake() {

        this.isShowing = false;
        // The banner starts at the hidden anchor.
        parent.localPosition = HidePosition.localPosition;
    }

    public void AddNotificationToQueue(Notification n)
    {

        // A duplicate name is ignored and the first entry is kept.
        if (!this.Notifications.ContainsKey(n.name))
        {
            this.Notifications.Add(n.name, n);
        }
    }


    public void ShowNotification(string name, string message, IconNotification icon, float duration)
    {

        Notification newNotification = new Notification(name, message, icon,duration);
        AddNotificationToQueue(newNotification);

        if (!this.isShowing)
        {
            if (this.current == null)
            {
                this.isShowing = true;
                this.current = newNotification;
                FadeInNotification();
            }
            else
            {
                this.isShowing = true;
                // Same name and same message: nothing animates.
                if (this.current.name == newNotification.name)
                {
                    if (newNotification.message != this.current.message)
                    {
                        FadeOutNotification(newNotification, true);
                    }
                }
                else
                {
                    FadeOutNotification(newNotification, false);
                }
            }
        }
        else
        {

            // While showing, the same name and message rules apply; with no current notification
            // the new one is faded in.
            if (this.current != null)
            {
                if (this.current.name == newNotification.name)
                {
                    if (newNotification.message != this.current.message)
                    {
                        FadeOutNotification(newNotification, true);
                    }
                }
                else
                {
                    FadeOutNotification(newNotification, false);
                }

            }
            else
            {
                FadeOutNotification(newNotification, false);
            }

        }

    }

    public void HideNotification(string name)
    {
        if (Notifications.ContainsKey(name))
        {
            Notifications.Remove(name);
            // Fades out even if the removed name was not the current one.
            FadeOutNotification();
        }
    }

    void FadeInNotification()
    {
        
        IZSingleton<SoundManager>.Instance.Notification();
        // The text is set before the one-second fade from 0 to 1.
        uiText.text = current.message;
       
        DOTween.To(x => SetAttribute(x), 0, 1, 1).OnComplete(() =>
        {
            this.isShowing = true;

        });

    }

    void FadeOutNotification()
    {


        var hideme = false;
        // Decided when the fade starts: an empty dictionary makes the banner slide back to
        // HidePosition.
        if (this.Notifications.Count < 1)
        {
            hideme = true;
        }

        DOTween.To(x => SetAttribute(x,hideme), 1, 0, 1).OnComplete(() =>
        {

            if (!hideme)
            {
                // Shows whichever entry the dictionary enumerates first.
                foreach (KeyValuePair<string, Notification> _notification in Notifications)
                {
                    current = _notification.Value;
                    break;
                }
                FadeInNotification();
            }
            else
            {
                this.isShowing = false;
                current = null;

                // Objects in showAtHideObjects are activated after hiding only when this
                // PlayerPrefs key equals 1.
                if (PlayerPrefs.HasKey("CanUseInceptor") && PlayerPrefs.GetInt("CanUseInceptor") == 1)
                {
                    foreach (GameObject g in showAtHideObjects)
                    {
                        g.SetActive(true);
                    }
                }
            }

        });

    }


    void FadeOutNotification(Notification toshow, bool replace)
    {

        var hideme = false;
        // From ShowNotification the new name is already stored, so this stays false and the fade
        // ends by showing toshow.
        if (this.Notifications.Count < 1)
        {
            hideme = true;
        }

        DOTween.To(x => SetAttribute(x,hideme), 1, 0, 1).OnComplete(() =>
        {
            if (!hideme)
            {
                if (replace)
                {
                    // Overwrites the stored entry, because AddNotificationToQueue kept the old
                    // one.
                    Notifications[toshow.name] = toshow;
                }
                current = toshow;
                FadeInNotification();
            }
            else
            {
                this.isShowing = false;
                current = null;
            }

        });

    }

    void SetAttribute(float x)
    {
        // Unity's Vector3 != is approximate; a banner already at ShowPosition stays still and only
        // the text alpha changes.
        if (parent.localPosition != ShowPosition.localPosition)
        {
            parent.localPosition = Vector3.Lerp(HidePosition.localPosition, ShowPosition.localPosition, x);
        }

        uiText.color = new Color(1, 1, 1, x);
    }

    void SetAttribute(float x, bool hideme)
    {
        if (hideme)
        {
            // When hiding, position is always lerped, so the 1 to 0 tween slides the banner from
            // ShowPosition back to HidePosition.
            parent.localPosition = Vector3.Lerp(HidePosition.localPosition, ShowPosition.localPosition,x);
        }
        else
        {
            if (parent.localPosition != ShowPosition.localPosition)
            {
                parent.localPosition = Vector3.Lerp(HidePosition.localPosition, ShowPosition.localPosition, x);
            }
        }
        uiText.color = new Color(1, 1, 1, x);
    }

    void Start() {


    }

    void Update() {

        if (this.current != null)
        {
            // For example, a duration of 3 reaches 0 after about three seconds; it is then set to
            // -1 so the hide fires once.
            if (this.current.duration != -1 && this.current.duration > 0)
            {
                this.current.duration -= Time.deltaTime;
                this.current.duration = Mathf.Clamp(this.current.duration, 0, 500);
                if (this.current.duration <= 0.0f)
                {
                    this.current.duration = -1;
                    this.HideNotification(this.current.name);
                }
            }
        }


    }
}
