using UnityEngine;

public class timedDeactivation : MonoBehaviour
{

    public float TTL;
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Every activation schedules deactivation TTL seconds later.
    /// </summary>
    private void OnEnable()
    {
        Invoke("disableMe", TTL);
    }

    private void disableMe()
    {
        gameObject.SetActive(false);
    }
}
