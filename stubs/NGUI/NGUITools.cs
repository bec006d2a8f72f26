// Stand-in for NGUI's NGUITools: adding children, switching objects on and off, destroying.
using UnityEngine;

public static class NGUITools
{
    /// <summary>A copy of the prefab as a child of parent, at its origin, on its layer.</summary>
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject go = Object.Instantiate(prefab, parent.transform);
        go.transform.localPosition = Vector3.zero;
        go.transform.localRotation = Quaternion.identity;
        go.transform.localScale = Vector3.one;
        go.layer = parent.layer;
        return go;
    }

    /// <summary>The camera that draws the layer: the first enabled one (there is no culling mask here).</summary>
    public static Camera FindCameraForLayer(int layer)
    {
        foreach (Camera camera in Object.FindObjectsOfType<Camera>())
        {
            if (camera.enabled)
                return camera;
        }
        return null;
    }

    public static void SetActive(GameObject go, bool state)
    {
        if (go != null)
            go.SetActive(state);
    }

    public static void Destroy(Object obj)
    {
        if (obj != null)
            Object.Destroy(obj);
    }

    /// <summary>Destroys the object's children.</summary>
    public static void DestroyChildren(Transform t)
    {
        foreach (Transform child in t)
            Object.Destroy(child.gameObject);
    }
}
