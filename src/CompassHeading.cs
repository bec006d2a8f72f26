/*
 * Each frame overwrites one Euler angle of this object's rotation, chosen by selectAxis. The new
 * angle is the LocationManager heading plus this instance's delta and a shared fake offset; the
 * other two angles keep their values.
 */
using UnityEngine;

public class CompassHeading : MonoBehaviour
{

    public enum Axis
    {
        XAxis,
        YAxis,
        ZAxis
    }

    public Axis selectAxis = Axis.YAxis;

    public float delta;
    public float fakeHeading;
    /// <summary>
    /// Static, so all instances share one value. OnValidate copies the fakeHeading of whichever
    /// instance was validated last, and Unity calls OnValidate only in the editor.
    /// </summary>
    private static float FakeHeading;

    // Use this for initialization
    void Start()
    {

    }

    void OnValidate()
    {
        FakeHeading = fakeHeading;
    }

    // Update is called once per frame
    void Update()
    {
        Quaternion rot = transform.rotation;
        Vector3 euler = rot.eulerAngles;

        switch (selectAxis)
        {
            case Axis.XAxis:
                euler.x = IZSingleton<LocationManager>.Instance.Heading + delta + FakeHeading;
                break;
            case Axis.YAxis:
                euler.y = IZSingleton<LocationManager>.Instance.Heading + delta + FakeHeading;
                break;
            case Axis.ZAxis:
                euler.z = IZSingleton<LocationManager>.Instance.Heading + delta + FakeHeading;
                break;
            default:
                break;
        }

        rot.eulerAngles = euler;
        transform.rotation = rot;
    }
}
