using System.Reflection;
using UnityEngine;

/// <summary>
/// Base of the app's managers: one instance of T at a time, reached through Instance. A missing
/// instance is found in the scene or made, from the Resources prefab that [Prefab] names, else on
/// a new GameObject; a made one lasts across scene loads, a scene's own one only if isPersistent.
/// A second instance destroys itself.
/// </summary>
public class IZSingleton<T> : MonoBehaviour where T : IZSingleton<T>
{
    private static T instance;

    /// <summary>
    /// Set in OnAwake to keep the object across scene loads.
    /// </summary>
    protected bool isPersistent;

    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<T>();
            }
            if (instance == null)
            {
                PrefabAttribute prefab = typeof(T).GetCustomAttribute<PrefabAttribute>(true);
                GameObject source = prefab != null ? Resources.Load<GameObject>(prefab.Name) : null;
                GameObject go = source != null ? Instantiate(source) : new GameObject(typeof(T).Name);
                DontDestroyOnLoad(go);
                T made = go.GetComponent<T>();
                instance = made != null ? made : go.AddComponent<T>();
            }
            return instance;
        }
        set { instance = value; }
    }

    public static void SetSingletonInstance(T singleton)
    {
        instance = singleton;
    }

    private void Awake()
    {
        if (instance == null)
        {
            instance = (T)this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
            return;
        }
        OnAwake();
        if (isPersistent)
        {
            DontDestroyOnLoad(gameObject);
        }
    }

    public virtual void OnAwake()
    {
    }
}
