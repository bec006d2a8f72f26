// Stand-in for NGUI's UISlider: a progress bar the user drags.
public class UISlider : UIProgressBar
{
}
