// Stand-in for NGUI's RealTime: the real time between frames (the stand-in's clock never scales).
using UnityEngine;

public class RealTime : MonoBehaviour
{
    public static float deltaTime
    {
        get { return Time.deltaTime; }
    }
}
