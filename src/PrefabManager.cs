/*
 * Registers itself in Awake as the singleton holding a transform and prefab.
 */
using UnityEngine;

public class PrefabManager : IZSingleton<PrefabManager>
{

    public Transform nonEnabledContentHolder;
    public GameObject unitBarPrefab;

    void Awake()
    {
        IZSingleton<PrefabManager>.SetSingletonInstance(this);
    }
}
