// Stand-in for NGUI's NGUITools helpers.
using UnityEngine;

public static class NGUITools
{
    public static void DestroyChildren(Transform t)
    {
        foreach (Transform child in t)
            Object.Destroy(child.gameObject);
    }
}
