// Stand-in for NGUI's EventDelegate and UILabel: a delegate calls a script's method by name, as a
// scene wires it; a label holds its text. No drawing.
using System.Collections.Generic;
using UnityEngine;

public class EventDelegate
{
    readonly MonoBehaviour target;
    readonly string methodName;

    public EventDelegate(MonoBehaviour target, string methodName)
    {
        this.target = target;
        this.methodName = methodName;
    }

    public bool Execute()
    {
        if (target == null)
            return false;
        Engine.Send(target, methodName);
        return true;
    }
}

public class UIButton : MonoBehaviour
{
    public bool isEnabled = true;
    public Color defaultColor = Color.white;
    public Color disabledColor = new Color(0.5f, 0.5f, 0.5f, 1f);
}

public class UILabel : UIWidget
{
    public string text { get; set; } = "";
}
