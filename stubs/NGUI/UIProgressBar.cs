// Stand-in for NGUI's UIProgressBar: a value from 0 to 1; while its change is told, current is the
// bar that changed.
using UnityEngine;

public class UIProgressBar : UIWidget
{
    public static UIProgressBar current;
    public System.Collections.Generic.List<EventDelegate> onChange = new System.Collections.Generic.List<EventDelegate>();
    float amount = 1f;

    public float value
    {
        get { return amount; }
        set
        {
            amount = Mathf.Clamp01(value);
            current = this;
            foreach (EventDelegate d in onChange)
                d.Execute();
            current = null;
        }
    }
}
