/*
 * Relays drone events and hits to a DroneAIManager, and on shield objects flashes the shield
 * material. With isShield false, Start takes the manager from the parent. With isShield true,
 * Start caches the MeshRenderer and every child ShieldImpactEffect instead, and the manager is
 * whatever was assigned to the public field. ReceiveHit and the forwarding methods do nothing
 * while the manager is null; Hit and Death call it without a check. Update repeats the shield
 * flash on the Space key, without damage.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class DroneEventCaster : MonoBehaviour {

    public DroneAIManager droneAiManager;
    public bool isShield;
    private MeshRenderer render;
    public GameObject shieldWave;

    public ShieldImpactEffect[] shieldImpacts;

    public Color TargetShield;
    public Color StartShield;

    public GameObject Sparks;
    public float shieldDuration = 0.25f;

    Tweener shieldTween;

    // Use this for initialization
    void Start() {
        if (!isShield)
        {
            droneAiManager = transform.parent.gameObject.GetComponent<DroneAIManager>();
        }
        else
        {
            render = GetComponent<MeshRenderer>();
            shieldImpacts = GetComponentsInChildren<ShieldImpactEffect>();
        }
    }

    public void StartScan()
    {
        if(droneAiManager != null)
        {
            droneAiManager.StartScan();
        }
    }

    public void EndScan()
    {
        if (droneAiManager != null)
        {
            droneAiManager.EndScan();
        }
    }

    public void StartCharge()
    {
        if (droneAiManager != null)
        {
            droneAiManager.StartCharge();
        }
    }

    public void Shoot()
    {
        if (droneAiManager != null)
        {
            droneAiManager.Shoot();
        }
    }


    public void ReceiveHit(float damage, Vector3 HitPoint, Vector3 normal)
    {
        if (droneAiManager != null)
        {
            GameObject spark = Instantiate(Sparks, HitPoint , Quaternion.identity);
            spark.SetActive(true);
            // Each spark instance is destroyed 0.75 s after it appears.
            Destroy(spark, 0.75f);
            // Damage is truncated to an int, so 2.9 becomes 2.
            droneAiManager.receiveDamage((int)damage);
            if (isShield && render != null)
            {
                if (shieldTween != null && shieldTween.IsPlaying())
                    shieldTween.Kill();
                // The fade-in lasts shieldDuration minus (target alpha − current alpha) ×
                // shieldDuration. For example, target 0.8, current 0.2 and duration 0.25 give time
                // 0.15 and a 0.1 s fade.
                float time = (TargetShield.a - render.material.color.a) * shieldDuration;
                foreach (ShieldImpactEffect shieldImpact in shieldImpacts)
                {
                    // Only the first inactive impact effect is started. If all are active, no
                    // effect plays, but the colour still flashes.
                    if (!shieldImpact.gameObject.activeInHierarchy)
                    {
                        Debug.DrawLine(HitPoint, HitPoint + normal, Color.green, 5);
                        // The effect is aimed at the hit point with HitPoint + normal as the up
                        // vector, then turned 90 degrees about its X axis.
                        shieldImpact.transform.LookAt(HitPoint, (HitPoint + normal));
                        shieldImpact.transform.localEulerAngles += new Vector3(90, 0, 0);
                        shieldImpact.StartEffect();
                        break;
                    }

                }
                // Fades to TargetShield, then back to StartShield over the full shieldDuration,
                // and shieldTween is reassigned so the next hit can kill either stage.
                shieldTween = render.material.DOColor(TargetShield, shieldDuration - time).OnComplete(() => {
                    shieldTween = render.material.DOColor(StartShield, shieldDuration);
                });
            }

           
        }
    }

    public void Hit()
    {
        droneAiManager.Hit();
    }

    public void Death()
    {
        droneAiManager.Death();
    }

    // Update is called once per frame
    void Update() {

        if (isShield && render != null)
        {
            render.material.SetColor("_Color", render.material.color);
        }
        if (Input.GetKeyDown(KeyCode.Space) && isShield && render != null)
        {
            if (shieldTween != null && shieldTween.IsPlaying())
                shieldTween.Kill();
            float time = (TargetShield.a - render.material.color.a) * shieldDuration;
            foreach (ShieldImpactEffect shieldImpact in shieldImpacts)
            {
                if (!shieldImpact.gameObject.activeInHierarchy)
                {                   
                    // No hit point exists here, so the effect gets a random orientation.
                    shieldImpact.transform.eulerAngles = new Vector3(UnityEngine.Random.Range(0, 360), UnityEngine.Random.Range(0, 360), UnityEngine.Random.Range(0, 360));
                    shieldImpact.StartEffect();
                    break;
                }

            }
            shieldTween = render.material.DOColor(TargetShield, shieldDuration - time).OnComplete(() => {
                shieldTween = render.material.DOColor(StartShield, shieldDuration);
            });
        }

        
    }
}
