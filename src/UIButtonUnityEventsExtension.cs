/*
 * Lets a button, or the inspector context menu, fire a serializable Transform event that passes
 * targetTransform to every listener.
 */
using UnityEngine;
using UnityEngine.Events;

[System.Serializable]
public class TransformEvent : UnityEvent<Transform> {}

public class UIButtonUnityEventsExtension : MonoBehaviour {

    [SerializeField]
    public TransformEvent transformEvent;
    public Transform targetTransform;


    [ContextMenu("Invoke Transform Event")]
    public void InvokeTransformEvent()
    {
        transformEvent.Invoke(targetTransform);
    }
}
