// Stand-in for NGUI's EventDelegate, UIButton and UILabel: a delegate calls a script's method by
// name, as a scene wires it, or a callback; a button runs its onClick list when clicked; a label
// holds its text. No drawing.
using System.Collections.Generic;
using UnityEngine;

public class EventDelegate
{
    public delegate void Callback();

    readonly MonoBehaviour target;
    readonly string methodName;
    readonly Callback callback;

    /// <summary>Removed from its list once it has run.</summary>
    public bool oneShot;

    public EventDelegate(Callback call)
    {
        callback = call;
    }

    public EventDelegate(MonoBehaviour target, string methodName)
    {
        this.target = target;
        this.methodName = methodName;
    }

    public bool Execute()
    {
        if (callback != null)
        {
            callback();
            return true;
        }
        if (target == null)
            return false;
        Engine.Send(target, methodName);
        return true;
    }

    public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot)
    {
        return Add(list, new EventDelegate(callback), oneShot);
    }

    public static EventDelegate Add(List<EventDelegate> list, EventDelegate del, bool oneShot = false)
    {
        del.oneShot = oneShot;
        list.Add(del);
        return del;
    }

    /// <summary>Runs the delegates in the list now; the one-shot ones leave it.</summary>
    public static void Execute(List<EventDelegate> list)
    {
        if (list == null)
            return;
        EventDelegate[] now = list.ToArray();
        list.RemoveAll(d => d.oneShot && System.Array.IndexOf(now, d) >= 0);
        foreach (EventDelegate del in now)
            del.Execute();
    }
}

public class UIButton : MonoBehaviour
{
    public bool isEnabled = true;
    public Color defaultColor = Color.white;
    public Color disabledColor = new Color(0.5f, 0.5f, 0.5f, 1f);

    public List<EventDelegate> onClick = new List<EventDelegate>();

    /// <summary>A tap on the button.</summary>
    public void OnClick()
    {
        if (enabled)
            EventDelegate.Execute(onClick);
    }
}

public class UILabel : UIWidget
{
    public string text { get; set; } = "";

    /// <summary>The link ([url=...]) of the text at a position; a label is not laid out here, so its first link.</summary>
    public string GetUrlAtPosition(Vector3 worldPos)
    {
        int start = text.IndexOf("[url=");
        int end = start < 0 ? -1 : text.IndexOf(']', start);
        return end < 0 ? null : text.Substring(start + 5, end - start - 5);
    }
}
