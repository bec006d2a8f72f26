/*
 * A component that SceneLoader looks for; EnableDebug decides whether the debug panel is shown.
 */
using UnityEngine;

public class SceneLoadLock : MonoBehaviour
{
    public bool EnableDebug { get; set; }
}
