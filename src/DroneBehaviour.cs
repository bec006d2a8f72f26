/*
 * Moves a drone to random points inside the player camera's view and runs a timed state machine in
 * Update: InActive or Scan first, then a loop of Idle, Charge and a one-frame Attack. DOTween
 * moves the transform and animates LineRenderer widths, lengths and rotations for the scan beams,
 * the three charge rays and the shot ray. Update passes droneState to the Animator every frame.
 * screenCoordinates and targetPoint are shared by the random placement and the screen-following
 * logic, and tween callbacks resync them to the real position when a move ends. StartCharge starts
 * a coroutine that Shoot later stops.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

// This section is for adding shooting and explosion FX, 
public class DroneBehaviour : MonoBehaviour
{
    
    /// <summary>
    /// Overwritten in Start by the object tagged PlayerCamera.
    /// </summary>
    public Camera PlayerCamera;
    /// <summary>
    /// Update reads playerPos.up every frame, so this must be assigned.
    /// </summary>
    public Transform playerPos;
    float frustumHeight;
    float frustumWidth;
    /// <summary>
    /// Public; sent to the Animator as an int at the top of each Update.
    /// </summary>
    public DroneState droneState;
    public AnimationCurve VerticalAnim;
    public AnimationCurve HorizontalAnim;

    private Vector3 oldPoint;
    /// <summary>
    /// World point the drone is moving to or resting at, compared against the world position of
    /// screenCoordinates.
    /// </summary>
    private Vector3 targetPoint;
    /// <summary>
    /// The current movement tween, kept so a running move can be killed before another starts.
    /// </summary>
    Tweener tweener;
    Renderer mRenderer;
    /// <summary>
    /// Pixel x and y plus depth from the camera in world units, the form ScreenToWorldPoint
    /// expects.
    /// </summary>
    Vector3 screenCoordinates;

    Animator animator;

    // Shoot
    public LineRenderer[] Scanners;
    public LineRenderer ShotUp;
    public LineRenderer ShotLx;
    public LineRenderer ShotRx;
    public LineRenderer ShotRay;

    public GameObject[] Flares;
    public GameObject FlashLine;
    public GameObject RayIntersection;

    Coroutine chargeRoutine;

    /// <summary>
    /// Scales the scan beam length: 3 gives a Z scale of (3 + 0.2) × 20 = 64.
    /// </summary>
    float distance = 3f;
    /// <summary>
    /// Seconds left in Idle or Charge; the initial 1 is the first Idle.
    /// </summary>
    float timer = 1f;
    public float vAmplitude = 0.5f;
    public float AnimSpeed = 0.33f;
    public float minDistance = 3f;
    public float maxDistance = 6f;

    /// <summary>
    /// Local Y angles the scan beams sweep between.
    /// </summary>
    public float HighRange = -150;
    public float LowRange = -130;
    /// <summary>
    /// True while FollowPointOnScreen's catch-up glide runs.
    /// </summary>
    bool realign;
    bool active;
    // Use this for initialization
    void Start ()
    {
        animator = this.GetComponent<Animator> ();
        PlayerCamera =GameObject.FindGameObjectWithTag("PlayerCamera").GetComponent<Camera>();
        mRenderer = GetComponentInChildren<Renderer>();

        // The first move ends in Scan, and the callback syncs screenCoordinates and targetPoint to
        // where the drone stopped, so screen following starts with no drift.
        InFrustumRandomPoint(() =>
        {
            droneState = DroneState.Scan;
            screenCoordinates = PlayerCamera.WorldToScreenPoint(transform.position);
            targetPoint = transform.position;
        });
        
    }

    void InFrustumRandomPoint(System.Action OnComplete = null)
    {

        oldPoint = transform.position;

        // Pixel x and y stay out of the outer fifth on each side. For example, a 1920-pixel-wide
        // camera gives x from 384 up to 1536, since integer Random.Range excludes the upper bound.
        // z is a depth between minDistance and maxDistance.
        screenCoordinates = new Vector3(Random.Range(PlayerCamera.pixelWidth / 5, PlayerCamera.pixelWidth - PlayerCamera.pixelWidth / 5),
            Random.Range(PlayerCamera.pixelHeight / 5, PlayerCamera.pixelHeight - PlayerCamera.pixelHeight / 5),
            Random.Range(minDistance, maxDistance));

        targetPoint = PlayerCamera.ScreenToWorldPoint(screenCoordinates);

        // Killing a running move keeps two DOMove tweens from fighting over the position; a killed
        // tween does not fire its OnComplete.
        if (tweener != null && tweener.IsPlaying())
            tweener.Kill();

        tweener = transform.DOMove(targetPoint, 2).OnComplete(() => {
            if(OnComplete != null)
                OnComplete();
        });

    }

    void FollowPointOnScreen()
    {
        // If the camera has moved so that the remembered screen spot now maps more than 2 world
        // units from targetPoint, the drone glides there in 0.5 s; smaller drift is ignored. The
        // callback resamples screenCoordinates from the actual position.
        if (Vector3.Distance(targetPoint, PlayerCamera.ScreenToWorldPoint(screenCoordinates)) > 2)
        {

            targetPoint = PlayerCamera.ScreenToWorldPoint(screenCoordinates);
            tweener = transform.DOMove(targetPoint, 0.5f).OnComplete(() => {
                realign = false;
                screenCoordinates = PlayerCamera.WorldToScreenPoint(transform.position);
                targetPoint = transform.position;
            });
            realign = true;
        }

    }

    /// <summary>
    /// Setter that DOTween.To uses to animate a LineRenderer's width multiplier.
    /// </summary>
    void SetLineWidthMult(float x, LineRenderer scanray)
    {
        scanray.widthMultiplier = x;

    }
	
    public void StartScan()
    {
        foreach (var flare in Flares)
        {
            flare.SetActive(true);
        }
        active = true;
        // Each beam starts at the HighRange yaw and takes 0.3 s to reach width 0.75 and its full Z
        // scale. It then sweeps to LowRange and back: 4 yoyo loops of 2 s take 8 s, after which
        // the state becomes Idle.
        foreach (LineRenderer scanray in Scanners)
        {
            scanray.gameObject.SetActive(true);
            scanray.transform.localEulerAngles = new Vector3(scanray.transform.localEulerAngles.x, HighRange, scanray.transform.localEulerAngles.z);
            Tweener t = DOTween.To((x) => SetLineWidthMult(x , scanray), 0, .75f, 0.3f);

            scanray.transform.DOScaleZ((distance + 0.2f) * 20, 0.3f).OnComplete(() =>
            {
                FlashLine.SetActive(true);
                scanray.transform.DOLocalRotate(new Vector3(scanray.transform.localEulerAngles.x,LowRange ,scanray.transform.localEulerAngles.z), 2, RotateMode.Fast).SetLoops(4, LoopType.Yoyo).OnComplete(() =>
                { droneState = DroneState.Idle; });
            });
        }

    }

    public void EndScan()
    {
        // FlashLine is hidden at once. Each beam thins to 0 over 0.3 s and shrinks its Z scale to
        // 0 over 0.5 s.
        foreach (LineRenderer scanray in Scanners)
        {
            FlashLine.SetActive(false);
            DOTween.To((x) => SetLineWidthMult(x , scanray), 0.75f, 0, .3f);
            scanray.transform.DOScaleZ(0, 0.5f).OnComplete(() =>
            {
                // The first beam whose shrink finishes does this shutdown and clears active for
                // the rest.
                if (active)
                {
                    active = false;
                    scanray.gameObject.SetActive(false);
                    foreach(GameObject flare in Flares)
                    {
                        flare.SetActive(false);
                    }
                }
            });
        }
       

    }

    public void StartCharge()
    {
        // Shoot stops the coroutine stored here, so the rays track RayIntersection until Shoot's
        // fade-out ends.
        chargeRoutine = StartCoroutine(ChargeRays());
        DOTween.To((x) => SetLineWidthMult(x, ShotUp), 0, .75f, 0.3f);
        DOTween.To((x) => SetLineWidthMult(x, ShotRx), 0, .75f, 0.3f);
        DOTween.To((x) => SetLineWidthMult(x, ShotLx), 0, .75f, 0.3f);
        ShotUp.gameObject.SetActive(true);
        ShotRx.gameObject.SetActive(true);
        ShotLx.gameObject.SetActive(true);
        RayIntersection.gameObject.SetActive(true);
    }

    IEnumerator ChargeRays()
    {
        while(true)
        {
            ShotUp.transform.LookAt(RayIntersection.transform);
            ShotRx.transform.LookAt(RayIntersection.transform);
            ShotLx.transform.LookAt(RayIntersection.transform);
            // After LookAt, local +Z points at RayIntersection, so point 1 on that axis stretches
            // the line toward it. Its length is 0.475 × the world distance, e.g. 2 units gives z =
            // 0.95.
            ShotUp.SetPosition(1, new Vector3(0, 0, Vector3.Distance(ShotUp.transform.position, RayIntersection.transform.position) * 0.475f));
            ShotRx.SetPosition(1, new Vector3(0, 0, Vector3.Distance(ShotRx.transform.position, RayIntersection.transform.position) * 0.475f));
            ShotLx.SetPosition(1, new Vector3(0, 0, Vector3.Distance(ShotLx.transform.position, RayIntersection.transform.position) * 0.475f));
            yield return null;
        }
    }

    /// <summary>
    /// Changes only the z of one line point and keeps x and y; this is the DOTween setter for the
    /// shot's head and tail.
    /// </summary>
    void manageShootRay(float x, LineRenderer l , int indexPosition)
    {
        l.SetPosition(indexPosition, new Vector3(l.GetPosition(indexPosition).x, l.GetPosition(indexPosition).y, x));
    }

    public void Shoot()
    {
        // The shot begins as a zero-length line at the origin.
        ShotRay.SetPosition(0, Vector3.zero);
        ShotRay.SetPosition(1, Vector3.zero);
        

        DOTween.To((x) => SetLineWidthMult(x, ShotRay), 0.75f, 0, .3f).SetDelay(0.15f).SetLoops(1, LoopType.Yoyo).OnComplete(() =>
        {
            ShotRay.gameObject.SetActive(false);
        });
        // After 0.15 s the head (point 1) runs out to maxDistance × 10, which is 60 by default, in
        // 0.15 s. The tail (point 0) then follows over the same range, so the beam travels and
        // collapses at its far end. Meanwhile the width fades from 0.75 to 0.
        DOTween.To((x) => manageShootRay(x, ShotRay , 1), 0, maxDistance * 10, 0.15f).SetDelay(0.15f).OnComplete(() =>
        {
            DOTween.To((x) => manageShootRay(x, ShotRay, 0), 0, maxDistance * 10, 0.15f);
        });
        ShotRay.gameObject.SetActive(true);
        // The three charge rays fade over 0.3 s. The last tween's callback stops ChargeRays and
        // hides the rays and RayIntersection.
        DOTween.To((x) => SetLineWidthMult(x, ShotUp), 0.75f, 0, .3f);
        DOTween.To((x) => SetLineWidthMult(x, ShotRx), 0.75f, 0, .3f);
        DOTween.To((x) => SetLineWidthMult(x, ShotLx), 0.75f, 0, .3f).OnComplete(() => {
            if (chargeRoutine != null)
            {
                StopCoroutine(chargeRoutine);
                chargeRoutine = null;
            }
            ShotUp.gameObject.SetActive(false);
            ShotRx.gameObject.SetActive(false);
            ShotLx.gameObject.SetActive(false);
            RayIntersection.gameObject.SetActive(false);

        });
    }

    // Update is called once per frame
    void Update()
    {
        // Without an Animator, this retries GetComponent and skips the rest of the frame.
        if (animator == null)
        {
            animator = this.GetComponent<Animator>();
            return;
        }
        animator.SetInteger("DroneState", (int)droneState);        
        transform.LookAt(playerPos, playerPos.up);


        if (droneState == DroneState.Idle)
        {
            // While the renderer is not visible, a new random move starts every frame, and each
            // call replaces the running one. Unity's isVisible counts any camera, scene views
            // included.
            if (!mRenderer.isVisible)
            {
                InFrustumRandomPoint(()=> {
                    screenCoordinates = PlayerCamera.WorldToScreenPoint(transform.position);
                    targetPoint = transform.position;
                });
            }
            if (timer > 0)
            {
                timer -= Time.deltaTime;
            }
            else
            {
                // The Idle timer is 1 s the first time and 3 s after each Attack; Charge then gets
                // 2 s.
                droneState = DroneState.Charge;
                timer = 2f;
            }
        }
        else if (droneState == DroneState.Charge)
        {
            if (timer > 0)
            {
                timer -= Time.deltaTime;
            }
            else
            {
                droneState = DroneState.Attack;
                timer = 3f;
            }
        }
        else if(droneState == DroneState.Attack)
        {
            // Attack lasts one Update. The next frame sends it to the Animator at the top, then
            // returns to Idle with the 3 s timer that was set when Charge ended.
            droneState = DroneState.Idle;
        }
        else if (droneState == DroneState.Scan)
        {
            RaycastHit hit;
            // Only Scanners[0] is raycast, so the array needs at least one entry. FlashLine moves
            // to the hit point only when the hit collider is tagged Cube.
            if (Physics.Raycast(new Ray(Scanners[0].transform.position, Scanners[0].transform.forward), out hit))
            {
                if (hit.collider.tag == "Cube")
                {
                    FlashLine.transform.position = hit.point;
                }
            }
            if (!realign) {
                VerticalAnim.postWrapMode = WrapMode.Loop;
                HorizontalAnim.postWrapMode = WrapMode.Loop;
            }
            else
            {
                // If any realign ran during the scan, timer is left at 0, so the Idle that follows
                // moves straight to Charge.
                timer = 0;
            }
            FollowPointOnScreen();
        }
        else if (droneState == DroneState.InActive)
        {
            // InActive waits until the drone is off-screen, then moves it into view and switches
            // to Scan when the move ends.
            if (!mRenderer.isVisible) {
                InFrustumRandomPoint(()=> {
                    droneState = DroneState.Scan;
                    screenCoordinates = PlayerCamera.WorldToScreenPoint(transform.position);
                    targetPoint = transform.position;
                });
            }
        }
    }


    
}
