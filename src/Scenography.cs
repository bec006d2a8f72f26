/*
 * Each frame, moves this object under the camera's x and z at a fixed floorLevel height and turns
 * it toward the camera's horizontal heading, ignoring the camera's pitch.
 */
using UnityEngine;

public class Scenography : MonoBehaviour {

    [SerializeField] private float floorLevel;
    [SerializeField] private Transform mainCameraTransform;

    Transform t;
    Vector3 position;
    Vector3 forward;

    void Awake () {
        t = this.transform;
        position = t.position;
        position.y = floorLevel;
        // forward.y stays 0, so the object stays upright.
        forward = Vector3.zero;
    }

    void Update () {
        position.x = mainCameraTransform.position.x;
        position.z = mainCameraTransform.position.z;
        t.position = position;

        forward.x = mainCameraTransform.forward.x;
        forward.z = mainCameraTransform.forward.z;
        t.forward = forward;
    }
}
