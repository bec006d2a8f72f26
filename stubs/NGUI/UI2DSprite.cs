// Stand-in for NGUI's UI2DSprite: a widget that shows a Unity sprite. No drawing.
using UnityEngine;

public class UI2DSprite : UIWidget
{
    public Sprite sprite2D;
}
