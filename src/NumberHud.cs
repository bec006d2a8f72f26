using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;



public class NumberHud : MonoBehaviour
{
    /// <summary>
    /// False while shown and true once hidden, so readers see whether the hud was taken down.
    /// </summary>
    public bool requestChange;

    // Use this for initialization
    void Start()
    {
	}

    public void ActivateMe()
    {
        requestChange = false;
        this.gameObject.SetActive(true);
    }    
    public void DeactivateMe()
    {
        requestChange = true;
        this.gameObject.SetActive(false);
    }
    // Update is called once per frame
    void Update()
    {

    }

}
