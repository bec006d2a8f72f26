using UnityEngine;
using Mapbox.Unity.Map;

/// <summary>
/// Holds no behaviour; Start and Update are empty.
/// </summary>
public class EnableOnMapInited : MonoBehaviour {

    // Use this for initialization
    void Start()
    {

    }
    // Update is called once per frame
    void Update()
    {

    }
}
