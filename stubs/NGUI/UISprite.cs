// Stand-in for NGUI's UISprite: an atlas sprite widget; nothing is drawn.
public class UISprite : UIBasicSprite
{
}
