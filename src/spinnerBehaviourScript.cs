using UnityEngine;

public class spinnerBehaviourScript : MonoBehaviour
{
    float rot;
    public float rotspeed;
    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // Scaled by deltaTime, so rotspeed is in degrees per second around the local Z axis.
        rot = Time.deltaTime * rotspeed;

        transform.Rotate(new Vector3(0, 0, rot));
    }
}
