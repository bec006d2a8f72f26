// Stand-in for NGUI's UIWidget: a rectangle of the UI with a size and a colour; nothing is drawn.
using UnityEngine;

public class UIWidget : UIRect
{
    public int width { get; set; } = 100;
    public int height { get; set; } = 100;
    public Color color { get; set; } = Color.white;

    public void SetDimensions(int w, int h)
    {
        width = w;
        height = h;
    }

    /// <summary>Sizes the object's box collider to the widget.</summary>
    public void ResizeCollider()
    {
        BoxCollider box = GetComponent<BoxCollider>();
        if (box != null)
            box.size = new Vector3(width, height, box.size.z);
    }
}
