using System;

/// <summary>
/// Names the Resources prefab that IZSingleton makes its instance from.
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public class PrefabAttribute : Attribute
{
    public readonly string Name;

    public PrefabAttribute(string name)
    {
        Name = name;
    }
}
