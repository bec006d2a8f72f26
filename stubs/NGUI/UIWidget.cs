// Stand-in for NGUI's UIWidget: a rectangle of the UI with a colour and a size. No drawing.
using UnityEngine;

public class UIWidget : UIRect
{
    public Color color = Color.white;
    public int width = 100;
    public int height = 100;

    public void ResizeCollider()
    {
        BoxCollider box = GetComponent<BoxCollider>();
        if (box != null)
            box.size = new Vector3(width, height, box.size.z);
    }
}
