// Stand-in for NGUI's UI2DSprite: a widget that shows a Unity sprite; nothing is drawn.
using UnityEngine;

public class UI2DSprite : UIBasicSprite
{
    public Sprite sprite2D { get; set; }
}
