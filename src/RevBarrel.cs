/*
 * Revolver-style barrel animated with DOTween. shoot turns the barrel back 90° over 0.15 s, then
 * hides the bullet in the current chamber and advances currentBullet. ReloadBullet shows the
 * bullet two chambers ahead, hides the next reload object, turns the barrel forward, then advances
 * currentReload and steps currentBullet back. Chambers are indexed modulo 4, so both lists need at
 * least four entries. Space and left Shift trigger these in Update.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class RevBarrel : MonoBehaviour {

    public List<GameObject> BarrelClip = new List<GameObject>();
    public List<GameObject> ReloadClip = new List<GameObject>();
    
    public int currentBullet;
    public int currentReload;
    public int clipb;

	// Use this for initialization
	void Start () {
		
	}

    public void shoot()
    {

        // The counters change only in OnComplete, so a second press within 0.15 s still reads the
        // old counters.
        transform.DOLocalRotate(transform.localEulerAngles - new Vector3(0, 90, 0), 0.15f, RotateMode.Fast)
            .OnComplete(() =>
            {
                // C# % keeps the sign, so a negative currentBullet gives a negative remainder; for
                // example, -1 % 4 is -1, and Abs turns it into slot 1.
                BarrelClip[Mathf.Abs(currentBullet % 4)].SetActive(false);
                currentBullet++;
            });
        
    }
    public void ReloadBullet()
    {
        // For example, currentBullet 5 gives (5 + 2) % 4 = 3.
        BarrelClip[Mathf.Abs((currentBullet + 2) % 4)].SetActive(true);
        // currentReload is changed only by incrementing here, so no Abs is applied.
        ReloadClip[currentReload % 4].SetActive(false);

        transform.DOLocalRotate( transform.localEulerAngles + new Vector3(0, 90, 0), 0.15f, RotateMode.Fast)
            .OnComplete(() =>
            {
                currentReload++;
                currentBullet--;
            });

    }

    public void ShowClips()
    {
        foreach (GameObject obj in ReloadClip)
        {
            obj.SetActive(true);
        }
    }
    public void HideClips()
    {
        foreach (GameObject obj in ReloadClip)
        {
            obj.SetActive(false);
        }
    }

    // Update is called once per frame
    void Update () {
        if (Input.GetKeyDown(KeyCode.Space))
            shoot();
        if (Input.GetKeyDown(KeyCode.LeftShift))
            ReloadBullet();
    }
}
