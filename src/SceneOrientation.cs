using System;
using UnityEngine;

/// <summary>
/// The screen orientation a scene is shown in, set in the inspector of GlobalGameManager.
/// </summary>
[Serializable]
public class SceneOrientation
{
    public string sceneName;
    public ScreenOrientation orientation;
}
