/// <summary>
/// Private weapon fields only; SingleShotAmmo starts at 1.
/// </summary>
public class Guns {
    private int Damage;
    private int TotalAmmoCount;
    private float TimeDelayBetweenShots;
    private string name;
    private int SingleShotAmmo = 1;
}
