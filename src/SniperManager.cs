using UnityEngine;

/// <summary>
/// The sniper rifle's scope: aiming shows the scope overlay and zooms the camera preview in
/// (IngameHud.SetSniperZoomAim), dropping or interrupting the aim takes both back; a shot kicks
/// the scope (its Animator's "Shoot").
/// </summary>
public class SniperManager : IZSingleton<SniperManager>
{
    public GameObject scopeOverlay;
    public Animator scopeAnimator;

    private bool isAiming;

    public void GoToAim()
    {
        isAiming = true;
        if (scopeOverlay != null)
            scopeOverlay.SetActive(true);
        IZSingleton<IngameHud>.Instance.SetSniperZoomAim(true);
    }

    public void DropAim()
    {
        if (!isAiming)
            return;
        InterruptAim();
    }

    /// <summary>
    /// Leaves the scope at once, whatever the weapon is doing.
    /// </summary>
    public void InterruptAim()
    {
        isAiming = false;
        if (scopeOverlay != null)
            scopeOverlay.SetActive(false);
        IZSingleton<IngameHud>.Instance.SetSniperZoomAim(false);
    }

    public void Shoot()
    {
        if (isAiming && scopeAnimator != null)
            scopeAnimator.SetTrigger("Shoot");
    }
}
