/// <summary>
/// A page of the VX screens: its pageTweener tells when the page has finished coming in, so the
/// page starts its work then.
/// </summary>
public class UIVXPage : Page
{
    public UIVXPageTweener pageTweener;
}
