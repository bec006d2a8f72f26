using System.Collections;
using UnityEngine;

/// <summary>
/// The player's ability (ammo kit, medikit, claymore or EMP), made from its prefab in
/// Resources/Abilities and held in front of the game camera. Dropping it plays the drop (for
/// dropDuration seconds), tells the player manager, and starts its cool-down, which the HUD's
/// ability button clears (IngameHud.AbilityCoolDown).
/// </summary>
public class AbilityManager : MonoBehaviour
{
    public PlayerAbility playerAbilityData;
    public bool AbilityCoolDown;
    /// <summary>
    /// Seconds between two drops: the ability's coolDown.
    /// </summary>
    public float abilityCooldownTime;
    public float dropDuration = 1f;

    private Animator animator;
    private Coroutine dropping;

    void Awake()
    {
        animator = GetComponent<Animator>();
    }

    public void updateAbilityStats(PlayerAbility ability)
    {
        playerAbilityData = ability;
        abilityCooldownTime = ability.coolDown;
    }

    public void playDropAbilityAnimation()
    {
        if (dropping != null)
            return;
        gameObject.SetActive(true);
        if (animator != null)
            animator.SetTrigger("Drop");
        dropping = StartCoroutine(Drop());
    }

    public void playDeathAnim()
    {
        if (animator != null)
            animator.SetTrigger("Death");
    }

    private IEnumerator Drop()
    {
        yield return new WaitForSeconds(dropDuration);
        dropping = null;
        AbilityCoolDown = true;
        gameObject.SetActive(false);
        GameManager.playerManager.onFinishDroppingAbility();
    }
}
