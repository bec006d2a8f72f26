// Stand-in for NGUI's UIBasicSprite: the base of the sprite widgets.
public abstract class UIBasicSprite : UIWidget
{
    public float fillAmount { get; set; } = 1f;
}
