// Stand-in for NGUI's UIProgressBar: a value from 0 to 1; current is the bar whose change is being told.
public class UIProgressBar : UIWidget
{
    public static UIProgressBar current;

    public float value { get; set; }
}
