using System.Collections;
using UnityEngine;

/// <summary>
/// A weapon's muzzle flash: WeaponManager shows it for each shot; it flashes for the time it is
/// given, turned a random way round the barrel, then hides itself.
/// </summary>
public class MuzzleFlashScript : MonoBehaviour
{
    private Coroutine flashing;

    public void startTweenFlashes(float timeActive)
    {
        transform.localEulerAngles = new Vector3(transform.localEulerAngles.x, transform.localEulerAngles.y, Random.Range(0f, 360f));
        if (flashing != null)
            StopCoroutine(flashing);
        flashing = StartCoroutine(HideAfter(timeActive));
    }

    private IEnumerator HideAfter(float timeActive)
    {
        yield return new WaitForSeconds(timeActive);
        flashing = null;
        gameObject.SetActive(false);
    }
}
