/*
 * Shows queued bonus notices one at a time: AddBonusNotification appends to two queues kept in
 * step and starts the ShowPending coroutine only when the showing flag says none is running.
 * ShowPending fills the texts, shows the panel, plays any voice, waits displayTime and hides the
 * panel, repeating until the queues are empty.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The match's bonus notices ("First Blood +15", "Headshot +30"...): each shows for displayTime
/// seconds, one after the other, with its voice event (none when the event is empty).
/// </summary>
public class BonusScoreNotificationController : IZSingleton<BonusScoreNotificationController>
{
    public GameObject notification;
    public Text title;
    public Text points;
    public float displayTime = 1.5f;

    private readonly Queue<KeyValuePair<string, int>> pending = new Queue<KeyValuePair<string, int>>();
    /// <summary>
    /// Parallel to pending: both queues are enqueued and dequeued together, so the Nth voice event
    /// goes with the Nth bonus.
    /// </summary>
    private readonly Queue<string> pendingEvents = new Queue<string>();
    private bool showing;

    public void AddBonusNotification(string bonusTitle, int bonusPoints, string wwiseEvent)
    {
        pending.Enqueue(new KeyValuePair<string, int>(bonusTitle, bonusPoints));
        pendingEvents.Enqueue(wwiseEvent);
        if (!showing)
            StartCoroutine(ShowPending());
    }

    private IEnumerator ShowPending()
    {
        showing = true;
        // A notice added during the wait is picked up by this same loop, since showing stays true
        // until both queues are empty.
        while (pending.Count > 0)
        {
            KeyValuePair<string, int> bonus = pending.Dequeue();
            string wwiseEvent = pendingEvents.Dequeue();
            if (title != null)
                title.text = bonus.Key.ToUpper();
            if (points != null)
                points.text = "+" + bonus.Value;
            if (notification != null)
                notification.SetActive(true);
            if (!string.IsNullOrEmpty(wwiseEvent))
                IZSingleton<SoundManager>.Instance.PlayLobbyVoice(wwiseEvent);
            yield return new WaitForSeconds(displayTime);
            if (notification != null)
                notification.SetActive(false);
        }
        showing = false;
    }
}
