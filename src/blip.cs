/*
 * Tints a RawImage for TTL seconds on each Blip, then Update resets it to white.
 */
using UnityEngine;
using UnityEngine.UI;

public class blip : MonoBehaviour
{
    public float TTL;
    float runTTL;

    RawImage raw;

    // Use this for initialization
    void Start()
    {
        raw = GetComponent<RawImage>();
    }

    // Update is called once per frame
    void Update()
    {
        // Keeps counting below zero, so white is set again on every frame after the flash ends.
        runTTL -= Time.deltaTime;
        if (runTTL <= 0)
        {
            raw.color = Color.white;
        }
    }

    public void Blip()
    {
        runTTL = TTL;
        raw.color = Color.red;
    }

    public void Blip(Color color)
    {
        runTTL = TTL;
        raw.color = color;
    }
}
