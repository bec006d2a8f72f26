/*
 * On Start, puts spriteAndroid into this GameObject's Image component, whatever the platform.
 */
using UnityEngine;
using UnityEngine.UI;

public class AndroidIOSSpriteSwapper : MonoBehaviour
{
    public Sprite spriteAndroid;
    public Sprite spriteIOS;

    void Start()
    {
        gameObject.GetComponent<Image>().sprite = spriteAndroid;
    }
}
