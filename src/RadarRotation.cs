using UnityEngine;

public class RadarRotation : MonoBehaviour {

    public float rotationSpeed = 50f;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        // Turns clockwise about local Z at rotationSpeed degrees per second, independent of frame
        // rate.
        transform.localRotation = Quaternion.AngleAxis(-rotationSpeed * Time.deltaTime, Vector3.forward) * transform.localRotation;
    }
}
