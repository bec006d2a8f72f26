/*
 * Keeps one navigation button visually active at a time: activating a button finds every
 * NavigationButton in the scene and sets each Animator's "Active" flag false, then sets its own
 * true.
 */
using UnityEngine;

public class NavigationButton : MonoBehaviour {

    Animator animator;
    public Page LinkedPage;
    
    // Use this for initialization
    void Start()
    {
        animator = GetComponent<Animator>();
    }

    private void OnEnable()
    {
    }

    public void ActivateMe()
    {
        NavigationButton[] ogNavigationButtons = FindObjectsOfType<NavigationButton>();

        foreach (var navigationBtn in ogNavigationButtons)
        {
            navigationBtn.DeactivateMe();
        }
        // This runs after the loop, which also cleared this button, so it ends as the only active
        // one.
        animator.SetBool("Active", true);
    }

    public void DeactivateMe()
    {
        animator.SetBool("Active", false);
    }


    // Update is called once per frame
    void Update () {
		
	}
}
