// Stand-in for NGUI's UIPanel: the depth its widgets are drawn at and its clipping rectangle
// (centre x, y, width, height: the whole screen unless set); nothing is drawn.
using UnityEngine;

public class UIPanel : UIRect
{
    public int depth { get; set; }

    public Vector4 baseClipRegion { get; set; } = new Vector4(0f, 0f, Screen.width, Screen.height);

    /// <summary>Anchors are not laid out here: nothing moves.</summary>
    public void ResetAndUpdateAnchors()
    {
    }
}
