/*
 * Runs one enemy drone through its whole life: an entry scan or an entry move, idle hovering,
 * evasion and charging, firing at the player, interruption after enough hits, and death with
 * rewards for the player. Two transforms move together: this component's transform is an anchor
 * placed around the player, and the child drone transform is offset from it for sway and bobbing.
 * Update keeps both facing the player and passes droneState to the animator. Control moves through
 * DOTween completion callbacks and coroutines in a chain: Start leads to setIdleState,
 * idleToAttackRoutine leads to setAttackState and evadeForAttack, and chargingAttackRoutine
 * switches to Attack. StartScan, EndScan, StartCharge, Shoot, Hit and Death are never called in
 * this class, so their timing comes from outside it. Damage drains the shield before life, while
 * displayed bar values ease down separately, and all tuning is read from DroneSettings arrays
 * indexed by droneLevel.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;
using DG.Tweening.Core;
using UnityEngine.UI;
using System;

/// <summary>
/// Sits on the anchor object; the public fields are wired in the inspector, and droneLevel must be
/// a valid index into every DroneSettings array this class reads.
/// </summary>
public class DroneAIManager : MonoBehaviour {

    [Header("Drone Movement & Look at")]

    // Temporal gameObjects for handling the Drone death
    public Transform deadDrone;
    /// <summary>
    /// Child visual that sways relative to the anchor; it carries the audio emitter, Animator,
    /// Collider and skinned mesh, and it is hidden at death when deadDrone takes its place.
    /// </summary>
    public Transform drone;
    /// <summary>
    /// Signed degrees set by playerRotationCheck and read by rotateAroundThePlayer; a negative
    /// value turns the anchor the opposite way around the player.
    /// </summary>
    public float angleToRotate;
    /// <summary>
    /// Filled only on the first-level scan path of Start, and EndScan loops over it to stop the
    /// bars scanning.
    /// </summary>
    private BillboardBars [] billBars;
    private Renderer mRenderer;
    private Transform player;
    /// <summary>
    /// Captured once in Start, 3 units above the player's position at that moment, so it does not
    /// follow the player later; level 1 evasion passes through it.
    /// </summary>
    private Vector3 playerApex;
    /// <summary>
    /// Last random pixel position and depth picked in InFrustumRandomPoint.
    /// </summary>
    private Vector3 screenCoordinates;
    private Vector3 oldPoint;
    /// <summary>
    /// Target point that evadeForAttack computes for level 0, level 1 and the default case.
    /// </summary>
    private Vector3 attackDestination;
    private Camera playerCamera;
    private Collider droneCollider;

    /// <summary>
    /// Negative assignments are stored as 0, so subtracting 7 from a life of 5 leaves 0, not -2.
    /// </summary>
    private int life { get { return lifeValue; } set { if (value < 0) lifeValue = 0; else lifeValue = value; } }
    private int lifeValue;

    /// <summary>
    /// Clamped the same way as life, so the shield &lt;= 0 test in receiveDamage sees exactly 0
    /// once the shield is broken.
    /// </summary>
    private int shield { get { return shieldValue; } set { if (value < 0) shieldValue = 0; else shieldValue = value; } }
    private int shieldValue;

    /// <summary>
    /// Life lost during the current Charge or Attack; it is reset when the charge timer finishes
    /// and compared with criticalLifeLoss in receiveDamage.
    /// </summary>
    private int chargingLifeLoss;

    /// <summary>
    /// Values the bars currently show; they trail life and shield and are moved toward them by the
    /// bar coroutines.
    /// </summary>
    private float actualLifeDisplayedValue;
    private float actualShieldDisplayedValue;

    /// <summary>
    /// Seconds the drone must stay off screen before indicateDroneDirection shows the hit arrow.
    /// </summary>
    public float timeBeforeHitArrow;

    /// <summary>
    /// With the default of 10, two life hits of 5 during one charge interrupt the attack.
    /// </summary>
    public int criticalLifeLoss = 10;
    /// <summary>
    /// Units per second that the displayed values move; at 16, a drop of 8 points takes 0.5 s to
    /// show.
    /// </summary>
    public float barDropSpeed = 16;

    public float HighRange = -150;
    /// <summary>
    /// LowRange is the local Y angle that StartScan swings each scan ray toward and back.
    /// </summary>
    public float LowRange = -90;

    /// <summary>
    /// Guards that keep at most one drop coroutine running per bar.
    /// </summary>
    private bool isLifeDropping;
    private bool isShieldDropping;
    /// <summary>
    /// While set, receiveDamage ignores the hit completely, including the hit sound.
    /// </summary>
    private bool isInvulnerable;
    /// <summary>
    /// Keeps Update from starting a second indicateDroneDirection while one is still running.
    /// </summary>
    private bool isRotatingHitArrow ;

    /// <summary>
    /// Also selects the behaviour branch: levels 0 to 4 have their own evasion, levels 2 to 4 orbit
    /// while attacking, any other value uses the default evasion, and level 0 skips shield
    /// restoration.
    /// </summary>
    public int droneLevel;
    #region MonoMethods

    private void Start()
    {
        // Needs an object tagged PlayerCamera that has a Camera, or the lookup fails at start.
        playerCamera = GameObject.FindWithTag("PlayerCamera").GetComponent<Camera>();
		// Registers the camera's Ak listener on the drone's emitter so its sounds are heard from
		// the camera; this is skipped if either component is absent.
		var audio = drone.GetComponent<AkGameObj> ();
		if (audio != null) {
			var listener = playerCamera.GetComponent<AkAudioListener> ();
			if (listener != null) {
				audio.AddListener (listener);
			}
		}

        player = GameObject.FindWithTag("Player").transform;

		playerApex = new Vector3 (player.position.x, player.position.y + 3, player.position.z);
        // The renderer's visibility drives the off-screen arrow logic in Update and
        // indicateDroneDirection.
        mRenderer = drone.GetComponentInChildren<SkinnedMeshRenderer>();

        hstart = healthbar.rectTransform.localPosition;
        hend = hstart - new Vector3(0.95f, 0, 0);

        sstart = shieldbar.rectTransform.localPosition;
        send = sstart - new Vector3(0.78f, 0, 0);

        droneCollider = drone.gameObject.GetComponent<Collider>();

        // Life and shield start at the level's maximums, and the displayed values match them so
        // both bars start full.
        life = DroneSettings.maxLife[droneLevel];
        shield = DroneSettings.maxShield[droneLevel];

        actualLifeDisplayedValue = life;
        actualShieldDisplayedValue = shield;

        // Idle loop sound attached to the drone object.
        SoundManager.Instance.PlaySfx ("DroneIdle", drone.gameObject);
		//set invulnerable if first level and first key taken, for not make bar drop scale inconsistenty
		if (DroneGameManager.Instance.currentLevel == 1 && DroneGameManager.Instance.streakIndex == 0) {
			// On the first level before the first streak, the drone flies to the screen centre at
			// base depth over 0.5 s, then switches its bars to scanning and enters Scan;
			// setIdleState clears the invulnerability later.
			isInvulnerable = true;
            // The z of the screen point is the distance from the camera, so the target sits
            // baseZDistance in front of the view centre.
            tweener = transform.DOMove(playerCamera.ScreenToWorldPoint(new Vector3(Screen.width / 2, Screen.height / 2, DroneSettings.baseZDistance[droneLevel])),0.5f).OnComplete(()=>
            {
				billBars = GetComponentsInChildren<BillboardBars>();
				foreach (BillboardBars bar in billBars) {
					bar.isScanning = true;
				}
				droneState = DroneState.Scan;
            }
			);
		} else {
			
			// Otherwise the anchor moves to a random point in view, then the drone eases to its
			// sway start, and only then does idle begin.
			InFrustumRandomPoint(
				() =>
				{
					// The sway formula of idleBehaviourRoutine is evaluated one second ahead,
					// matching the 1 s tween, so the idle routine's first positions lie close to
					// where this tween ends.
					Vector3 newDronePos = transform.TransformPoint(
						new Vector3(DroneSettings.idleXOffset[droneLevel] * Mathf.Sin(DroneSettings.idleXSpeed[droneLevel] * (Time.time + 1)), 0, 0)
						);
					// The vertical bob is added in world space on top of the anchor-relative X
					// offset.
					newDronePos = new Vector3(newDronePos.x, newDronePos.y + DroneSettings.idleYOffset[droneLevel] * Mathf.Sin(DroneSettings.idleYSpeed[droneLevel] * (Time.time + 1)), newDronePos.z);
					drone.DOMove(
						newDronePos, 1f).OnComplete(() =>
						{
							setIdleState();
						}
						);
				}
				);
		}

    }

    private void Update()
    {
        // Starts the off-screen arrow at most once at a time, and only while the drone is alive;
        // the coroutine clears the flag when it finishes.
        if (!mRenderer.isVisible && life > 0 && !isRotatingHitArrow)
        {
            isRotatingHitArrow = true;
            StartCoroutine(indicateDroneDirection());
        }

        // Pressing 7 casts a ray from the camera's forward up to 1000 units against collisionMask,
        // and any hit deals 5 damage to this drone, whatever the ray struck.
        if (Input.GetKeyDown(KeyCode.Alpha7))
        {
            RaycastHit hit = new RaycastHit();
            Ray raycast = new Ray(playerCamera.transform.position, playerCamera.transform.forward);
            if (Physics.Raycast(raycast, out hit, 1000, collisionMask))
            {
                receiveDamage(5);
            }
        }


        // The Animator is fetched lazily, so animator updates and facing start only on the frame
        // after it is found.
        if (animator == null)
        {
            animator = drone.gameObject.GetComponent<Animator>();
        }
        else
        {
            // The enum is cast to int, so the animator's DroneState transitions must use the same
            // numbering; in Scan state the anchor is also pinned to the screen centre every frame.
            animator.SetInteger("DroneState", (int)droneState);

            // Drone positioning
            if (droneState == DroneState.Scan) transform.position = playerCamera.ScreenToWorldPoint(new Vector3(Screen.width / 2, Screen.height / 2, DroneSettings.baseZDistance[droneLevel]));
            // The anchor yaws toward the player with pitch and roll zeroed, so its local axes stay
            // horizontal for the TransformPoint offsets used elsewhere, while the drone mesh looks
            // straight at the player.
            transform.LookAt(player, Vector3.up);
            transform.localEulerAngles = new Vector3(0, transform.localEulerAngles.y, 0);
            drone.LookAt(player, Vector3.up);
        }
    }

    #endregion

    #region StateSetting

    /// <summary>
    /// Set the Drone in Idle, setting the Idle behaviour and the Attack Timer
    /// </summary>
    void setIdleState()
    {
        // Clearing invulnerability here ends both the first-level scan protection and the
        // protection set during an interrupted attack.
        isInvulnerable = false;
        droneState = DroneState.Idle;

        // The attack timer's handle is not kept, so once started it always leads to
        // setAttackState; the sway and rotation-check handles are kept so setAttackState can stop
        // them.
        StartCoroutine(idleToAttackRoutine());
        idleRoutine = StartCoroutine(idleBehaviourRoutine());
        rotationCheckRoutine = StartCoroutine(playerRotationCheck());

    }

    /// <summary>
    /// Stops the Idle behaviour and set the Attack state after making it return to its Idle Position
    /// </summary>
    void setAttackState()
    {
        // Stops the sway and rotation check, brings the drone back to the anchor's centre over 0.5
        // s, then enters Charge and starts the level's evasion.
        StopCoroutine(idleRoutine);
        StopCoroutine(rotationCheckRoutine);
        drone.DOLocalMove(Vector3.zero, 0.5f).OnComplete(() =>
        {
            droneState = DroneState.Charge;
            evadeRoutine = StartCoroutine(evadeForAttack());
        });
    }
    #endregion

    #region Movements

    /// <summary>
    /// Find the angle between the Drone and the Player forward Direction
    /// </summary>
    float playerDroneAngle()
    {
        // Drone with respect to Player direction vector
        Vector3 playerDroneDirection = transform.position - player.position;
        // Projection of PlayerDrone direction vector on the plane
        Vector3 projectedPlayerDroneDirection = new Vector3(playerDroneDirection.x, 0, playerDroneDirection.z).normalized;
        Vector3 playerForwardDirection = player.forward;
        Vector3 playerProjectedForwardDirection = new Vector3(playerForwardDirection.x, 0, playerForwardDirection.z);

        // Vector3.Angle is unsigned and returns 0 to 180 on the horizontal plane, so a drone
        // straight ahead gives 0 and one behind gives 180; playerDroneAngleSign supplies the side.
        float droneSignedAngle = Vector3.Angle(projectedPlayerDroneDirection, playerProjectedForwardDirection);

        return droneSignedAngle;
    }

    /// <summary>
    /// Find the sign of the angle between the Drone and the Player forward Direction
    /// </summary>
    float playerDroneAngleSign()
    {
        // Drone respect to Player Direction vector
        Vector3 playerDroneDirection = transform.position - player.position;
        // Projection of PlayerDrone direction vector on the plane
        Vector3 projectedPlayerDroneDirection = new Vector3(playerDroneDirection.x, 0, playerDroneDirection.z).normalized;
        Vector3 playerForwardDirection = player.forward;
        Vector3 playerProjectedForwardDirection = new Vector3(playerForwardDirection.x, 0, playerForwardDirection.z);
     
        // With forward (0,0,1) and the drone at +x (the player's right), cross.y is -1 and the
        // result is -1; a drone at -x gives 1, and exactly ahead or behind gives -1.
        Vector3 cross = Vector3.Cross(projectedPlayerDroneDirection, playerProjectedForwardDirection);

        return (cross.y > 0 ? 1 : -1);
    }

    /// <summary>
    /// Choose a random point in the Frustum of the camera
    /// </summary>
    /// <param name="OnComplete">Method to run immediately after the drone has arrived to the destination</param>
    void InFrustumRandomPoint(Action OnComplete = null)
    {
        oldPoint = transform.position;

        // Picks a pixel in the middle third of the view, so a width of 1920 gives x in 640 up to
        // but excluding 1280, and a depth within baseZDistance ± maxZOffset.
        screenCoordinates = new Vector3(
            UnityEngine.Random.Range(playerCamera.pixelWidth / 3, playerCamera.pixelWidth - playerCamera.pixelWidth / 3),
            UnityEngine.Random.Range(playerCamera.pixelHeight / 3, playerCamera.pixelHeight - playerCamera.pixelHeight / 3),
            UnityEngine.Random.Range(
                DroneSettings.baseZDistance[droneLevel] - DroneSettings.maxZOffset[droneLevel],
                DroneSettings.baseZDistance[droneLevel] + DroneSettings.maxZOffset[droneLevel]
            )
            );
        Vector3 tempPos = playerCamera.ScreenToWorldPoint(screenCoordinates);
        // Only the horizontal direction of that world point from the world origin is kept, so the
        // random depth and screen height only bend the direction; the point then sits
        // baseZDistance from the origin at height baseYDistance.
        Vector3 projectedDroneDirection = new Vector3(tempPos.x, 0, tempPos.z).normalized;

        tempPos = 
        new Vector3(
            projectedDroneDirection.x * DroneSettings.baseZDistance[droneLevel],
            DroneSettings.baseYDistance[droneLevel], 
            projectedDroneDirection.z * DroneSettings.baseZDistance[droneLevel]);
        // Kills a running anchor tween so two moves do not fight over the position.
        if (tweener != null && tweener.IsPlaying()) tweener.Kill();

        tweener = transform.DOMove(tempPos, 0.5f).OnComplete(() =>
        {
            OnComplete();
        });
    }

    /// <summary>
    /// Wait till the Drone is ready to Attack
    /// </summary>
    IEnumerator idleToAttackRoutine()
    {
        // Waits the level's idle time and then always starts the attack.
        yield return new WaitForSeconds(DroneSettings.idleDuration[droneLevel]);
        setAttackState();
        yield return null;
    }

    /// <summary>
    /// Handle the Idle behaiour of the Drone
    /// </summary>
    IEnumerator idleBehaviourRoutine()
    {
        while (true)
        {
            // Overwrites the drone's local position with an X-only sine sway, then replaces its
            // world Y with the anchor's Y plus a vertical sine.
            drone.localPosition = new Vector3( DroneSettings.idleXOffset[droneLevel] * Mathf.Sin(DroneSettings.idleXSpeed[droneLevel] * Time.time), 0, 0);
            drone.position = new Vector3(drone.position.x, this.transform.position.y + DroneSettings.idleYOffset[droneLevel] * Mathf.Sin(DroneSettings.idleYSpeed[droneLevel] * Time.time), drone.position.z);
            yield return null;
        }
    }

    /// <summary>
    /// Handle the Attack behaiour of the Drone
    /// </summary>
    IEnumerator attackBehaviourRoutine()
    {
        // The orbit direction is chosen once per attack and kept until the routine is stopped.
        int rotationDirection = RandomSign();
		while (true) {
			Vector3 droneTransform;
			// Level 2 orbits the player with a vertical bob; levels 3 and 4 also bob along the
			// anchor's forward axis; other levels do nothing in the loop.
			switch (droneLevel) {
			case 2:
				transform.RotateAround (player.position, Vector3.up, Time.deltaTime * DroneSettings.attackAroundPlayerSpeed[droneLevel] * rotationDirection);
				drone.position = new Vector3 (transform.position.x, transform.position.y + DroneSettings.attackYOffset [droneLevel] * Mathf.Sin (DroneSettings.attackYSpeed [droneLevel] * Time.time), transform.position.z);
				break;
			case 3:
				transform.RotateAround (player.position, Vector3.up, Time.deltaTime * DroneSettings.attackAroundPlayerSpeed [droneLevel] * rotationDirection);
				droneTransform = transform.TransformPoint (new Vector3 (0, 0, DroneSettings.attackZOffset [droneLevel] * Mathf.Sin (DroneSettings.attackZSpeed [droneLevel] * Time.time)));
				drone.position = new Vector3 (droneTransform.x, transform.position.y + DroneSettings.attackYOffset [droneLevel] * Mathf.Sin (DroneSettings.attackYSpeed [droneLevel] * Time.time), droneTransform.z);
				break;
			case 4:
				transform.RotateAround (player.position, Vector3.up, Time.deltaTime * DroneSettings.attackAroundPlayerSpeed [droneLevel] * rotationDirection);
				droneTransform = transform.TransformPoint (new Vector3 (0, 0, DroneSettings.attackZOffset [droneLevel] * Mathf.Sin (DroneSettings.attackZSpeed [droneLevel] * Time.time)));
				drone.position = new Vector3 (droneTransform.x, transform.position.y + DroneSettings.attackYOffset [droneLevel] * Mathf.Sin (DroneSettings.attackYSpeed [droneLevel] * Time.time), droneTransform.z);
				break;
			}
			yield return null;
		}
    }

    /// <summary>
    /// Rotate the Drone around the player position
    /// </summary>
    IEnumerator rotateAroundThePlayer()
    {
        // Overlapping starts from playerRotationCheck return at once while a rotation is still
        // running.
        if (!isRotating)
        {
            isRotating = true;
            // the angle difference between drone and player
            float angleToRotateRemaining = Mathf.Abs(angleToRotate);
            // 1 to the right, -1 to the left
            float sign = 1;
            if (angleToRotate < 0)
                sign = -1;
			// Turns until less than 3° remain, taking the same step off the remainder; 40° at
			// 20°/s takes about 1.9 s.
			while (angleToRotateRemaining > 3)
            {
                // actual movement of Drone
                transform.RotateAround(player.position, Vector3.up, Time.deltaTime * DroneSettings.aroundPlayerSpeed[droneLevel] * sign);
				// The step depends only on the frame time, so how far the drone actually turns is
				// independent of where the player moves meanwhile.
				angleToRotateRemaining -= Time.deltaTime * DroneSettings.aroundPlayerSpeed[droneLevel];
				yield return null;
            }
            isRotating = false;
            yield return null;
        }
    }
	private bool isRotating;

    // The routine where the Drone evade the player before the Charging Attack
    IEnumerator evadeForAttack()
    {
        // Only level 0 and the default case use these random offsets.
        float elevation = 0;
        float offset = 0;
        switch (droneLevel)
        {
            case 0:
                // Level 0 swings the anchor around the player by 30° up to the camera angle minus
                // 10°, to a random side (with a 60° field of view, 30° to 50°), then adds a random
                // height and a world-Z offset.
                elevation = UnityEngine.Random.Range(-DroneSettings.maxYOffset[droneLevel], DroneSettings.maxYOffset[droneLevel]);
                offset = UnityEngine.Random.Range(-DroneSettings.maxZOffset[droneLevel], DroneSettings.maxZOffset[droneLevel]);
                attackDestination = RotatePointAroundPivot(transform.position, player.position,
                    new Vector3(0, UnityEngine.Random.Range(30, playerCamera.fieldOfView - 10) * RandomSign(), 0));
                attackDestination.y += elevation;
                attackDestination.z += offset;
                transform.DOMove(attackDestination, 1).OnComplete(() =>
                {
                    chargeRoutine = StartCoroutine(chargingAttackRoutine());
                });
                break;
            case 1:
                // Level 1 swings beyond the view, between the camera angle and 180°, and travels
                // there through playerApex in two 1 s moves; the routine waits 2.1 s, just past
                // both moves, and then ends.
                attackDestination = RotatePointAroundPivot(transform.position, player.position,
                    new Vector3(0, UnityEngine.Random.Range(playerCamera.fieldOfView, 180) * RandomSign(), 0));
                transform.DOMove(playerApex, 1).OnComplete(() =>
                {
                    transform.DOMove(attackDestination, 1).OnComplete(() =>
                    {
                        chargeRoutine = StartCoroutine(chargingAttackRoutine());
                    });
                });
                yield return new WaitForSeconds(2.1f);
                break;
        case 2:
                // Levels 2 to 4 leave the anchor where it is; the drone eases to the bob position
                // one second ahead, and then the charge timer and the orbit routine start
                // together.
                Vector3 sincDestination = new Vector3(transform.position.x, transform.position.y + DroneSettings.attackYOffset[droneLevel] * Mathf.Sin(DroneSettings.attackYSpeed[droneLevel] * (Time.time + 1)), transform.position.z);
                drone.DOMove(sincDestination, 1).OnComplete(() =>
                {
                    chargeRoutine = StartCoroutine(chargingAttackRoutine());
                    attackMovementRoutine = StartCoroutine(attackBehaviourRoutine());
                });
                break;
            case 3:
                // TransformPoint puts the forward bob offset along the anchor's facing in world
                // space.
                Vector3 localPosition = transform.TransformPoint(
                new Vector3(0,
                    0,
                    DroneSettings.attackZOffset[droneLevel] * Mathf.Sin(DroneSettings.attackZSpeed[droneLevel] * (Time.time + 1))));
                sincDestination = new Vector3(localPosition.x, transform.position.y + DroneSettings.attackYOffset[droneLevel] * Mathf.Sin(DroneSettings.attackYSpeed[droneLevel] * (Time.time + 1)), localPosition.z);
                drone.DOMove(sincDestination, 1).OnComplete(() =>
                {
                    chargeRoutine = StartCoroutine(chargingAttackRoutine());
                    attackMovementRoutine = StartCoroutine(attackBehaviourRoutine());
                });
                break;
            case 4:
                 localPosition = transform.TransformPoint(
                new Vector3(0,
                    0, 
                    DroneSettings.attackZOffset[droneLevel] * Mathf.Sin(DroneSettings.attackZSpeed[droneLevel] * (Time.time + 1))));
                sincDestination = new Vector3(localPosition.x, transform.position.y + DroneSettings.attackYOffset[droneLevel] * Mathf.Sin(DroneSettings.attackYSpeed[droneLevel] * (Time.time + 1)), localPosition.z);
                drone.DOMove(sincDestination,1).OnComplete(()=>
                {
                    chargeRoutine = StartCoroutine(chargingAttackRoutine());
                    attackMovementRoutine = StartCoroutine(attackBehaviourRoutine());
                });
            break;
        default:
                // The default case swings like level 0 with a height change of at most ±1 and no Z
                // offset.
                elevation = UnityEngine.Random.Range(-1f, 1f);
                attackDestination = RotatePointAroundPivot(transform.position, player.position,
                    new Vector3(0, UnityEngine.Random.Range(30, playerCamera.fieldOfView - 10) * RandomSign(), 0));
                attackDestination.y += elevation;
                transform.DOMove(attackDestination, 1).OnComplete(() =>
                {
                    chargeRoutine = StartCoroutine(chargingAttackRoutine());
                });
                break;
        }


    }

    /// <summary>
    /// Resets the Attack back to Idle
    /// </summary>
    public void attackReset()
    {
        // Stops the orbit; every level except 0 also starts shieldRestoration, which makes the
        // drone invulnerable for at least 2 s.
        if (attackMovementRoutine != null) StopCoroutine(attackMovementRoutine);
        if(droneLevel != 0) StartCoroutine(shieldRestoration());
        Vector3 idleDestination = Vector3.zero;
        // The idle point lies baseZDistance from the world origin, opposite the anchor's facing,
        // at height baseYDistance.
        idleDestination = -transform.forward * DroneSettings.baseZDistance[droneLevel];
        idleDestination = new Vector3(idleDestination.x, DroneSettings.baseYDistance[droneLevel], idleDestination.z);
        // The sway phase uses Time.time + 2 because two 1 s moves run before setIdleState resumes
        // the sway.
        Vector3 returnDronePosition = transform.TransformPoint(
            new Vector3(DroneSettings.idleXOffset[droneLevel] * Mathf.Sin(DroneSettings.idleXSpeed[droneLevel] * (Time.time + 2)), 0, 0)
            );
        returnDronePosition = new Vector3(returnDronePosition.x, transform.position.y + DroneSettings.idleYOffset[droneLevel] * Mathf.Sin(DroneSettings.idleYSpeed[droneLevel] * (Time.time + 2)), returnDronePosition.z);
        // The drone returns to its sway start first, then the anchor moves, and only after both
        // does idle begin.
        drone.DOMove(returnDronePosition, 1).OnComplete(() =>
        {
            transform.DOMove(idleDestination, 1).OnComplete(() =>
            {
                setIdleState();
            });
        }
        );
    }

    #endregion

    #region FXHandlers

    /// <summary>
    /// Toggles rays on/off
    /// </summary>
    public void ManageGroup<T>(object[] group, bool active)
    {
        // T only selects the cast: GameObject arrays must be passed with T = GameObject and
        // component arrays with any other T; a LineRenderer[] fits object[] through array
        // covariance.
        if (typeof(T) == typeof(GameObject))
        {
            foreach (var component in group)
            {
                (component as GameObject).SetActive(active);
            }
        }
        else
        {
            foreach (var component in group)
            {
                (component as Component).gameObject.SetActive(active);
            }
        }
    }


    // dimentions of rays are all the same so I record only one distance
    public void StartScan()
    {
        // Invulnerable for the whole scan; EndScan clears it through setIdleState.
        isInvulnerable = true;
        float distance = Vector3.Distance(drone.position, player.position);
        // Width starts at 0 and grows to 0.75 over 0.5 s while every ray's end point extends along
        // its z axis from 0 to the drone-player distance.
        SetLineWidthMult(0, ScanRays);
        ManageGroup<GameObject>(ScanFlares, true);
        ManageGroup<LineRenderer>(ScanRays, true);
        SoundManager.Instance.PlaySfx ("DroneScan", drone.gameObject);
        DOTween.To(
                y =>
                {
                    manageShootRay(y, ScanRays, 1);
                },
                0,
                distance,
                0.5f
            );

        DOTween.To(
            x =>
            {
                SetLineWidthMult(x, ScanRays);
            },
            0,
            0.75f,
            0.5f
        ).OnComplete(() =>
        {
            // Once fully wide, the raycast loop starts and each ray swings its Y angle toward
            // LowRange and back, 4 loops of 2 s; each ray's completion sets Idle and plays the
            // stop sound, so this happens once per ray.
            StartCoroutine(ScanLineCycle());
            for (int i = 0; i < ScanRays.Length; i++)
            {
                ScanRays[i].transform.DOLocalRotate(new Vector3(ScanRays[i].transform.localEulerAngles.x, LowRange, ScanRays[i].transform.localEulerAngles.z), 2, RotateMode.Fast).SetLoops(4, LoopType.Yoyo).OnComplete(
                    ()=> 
                    {
                        droneState = DroneState.Idle;
                        SoundManager.Instance.PlaySfx ("DroneScanStop", drone.gameObject);
                    });
            }
        });

        ManageGroup<GameObject>(ScanFlares, true);
        ManageGroup<LineRenderer>(ScanRays, true);
    }

    public void EndScan()
    {
        float distance = Vector3.Distance(drone.position, player.position);
        StopCoroutine(ScanLineCycle());
        // Narrows the rays to 0 over 0.5 s, hides them, returns the drone to a sway point computed
        // from its own transform, then moves the anchor to the fixed point (0, baseY, baseZ).
        FlashLine.SetActive(false);

        DOTween.To(
            x =>
            {
                SetLineWidthMult(x, ScanRays);

            },
            0.75f,
            0,
            0.5f
        ).OnComplete(() =>
        {
            ManageGroup<GameObject>(ScanFlares, false);
            ManageGroup<LineRenderer>(ScanRays, false);

            Vector3 returnDronePosition = drone.TransformPoint(
                new Vector3(DroneSettings.idleXOffset[droneLevel] * Mathf.Sin(DroneSettings.idleXSpeed[droneLevel] * (Time.time + 2)), 0, 0)
                );
            returnDronePosition = new Vector3(returnDronePosition.x, returnDronePosition.y + DroneSettings.idleYOffset[droneLevel] * Mathf.Sin(DroneSettings.idleYSpeed[droneLevel] * (Time.time + 2)), returnDronePosition.z);
            drone.DOMove(returnDronePosition, 1).OnComplete(() =>
            {
                transform.DOMove(new Vector3(0, DroneSettings.baseYDistance[droneLevel], DroneSettings.baseZDistance[droneLevel]), 1).OnComplete(() =>
                {
                    foreach (BillboardBars bar in billBars)
                    {
                        bar.isScanning = false;
                    }
                    // Scan is set just before setIdleState, which immediately replaces it with
                    // Idle.
                    droneState = DroneState.Scan;
                    setIdleState();
                });
            }
            );

        });

    }

    /// <summary>
    /// Each frame, a ray that hits has its end vertex moved to the hit point in its own local space
    /// and the matching ScanLine vertex set to the world hit point; a ray that misses keeps its
    /// last points.
    /// </summary>
    IEnumerator ScanLineCycle()
    {
        // Ray 1 feeds ScanLine vertex 0, ray 0 vertex 1 and ray 2 vertex 2, so ScanRays needs at
        // least three entries.
        if (!FlashLine.activeInHierarchy) FlashLine.SetActive(true);

        while (true)
        {
            RaycastHit hit;
			// impactPoint is passed as the third Raycast argument.
			if (Physics.Raycast(new Ray(ScanRays[1].transform.position, ScanRays[1].transform.forward), out hit, impactPoint))
            {
                ScanRays[1].SetPosition(1, new Vector3(ScanRays[1].transform.InverseTransformPoint(hit.point).x, ScanRays[1].transform.InverseTransformPoint(hit.point).y, ScanRays[1].transform.InverseTransformPoint(hit.point).z));
                ScanLine.SetPosition(0, hit.point);
            }

			if (Physics.Raycast(new Ray(ScanRays[0].transform.position, ScanRays[0].transform.forward), out hit, impactPoint))
            {
                ScanRays[0].SetPosition(1, new Vector3(ScanRays[0].transform.InverseTransformPoint(hit.point).x, ScanRays[0].transform.InverseTransformPoint(hit.point).y, ScanRays[0].transform.InverseTransformPoint(hit.point).z));
                ScanLine.SetPosition(1, hit.point);
            }

			if (Physics.Raycast(new Ray(ScanRays[2].transform.position, ScanRays[2].transform.forward), out hit, impactPoint))
            {
                ScanRays[2].SetPosition(1, new Vector3(ScanRays[2].transform.InverseTransformPoint(hit.point).x, ScanRays[2].transform.InverseTransformPoint(hit.point).y, ScanRays[2].transform.InverseTransformPoint(hit.point).z));
                ScanLine.SetPosition(2, hit.point);
            }

            yield return null;
        }

    }

    /// <summary>
    /// Each frame every charge ray turns toward RayIntersection and its end vertex is set on local
    /// z at exactly that distance, so the rays meet at that object.
    /// </summary>
    IEnumerator ChargeRaysUpdate()
    {
        while (true)
        {
            foreach (LineRenderer ray in ChargeRays)
            {
                ray.transform.LookAt(RayIntersection.transform);
                ray.SetPosition(1, new Vector3(0, 0, Vector3.Distance(ray.transform.position, RayIntersection.transform.position)));
            }
            yield return null;
        }
    }
    /// <summary>
    /// Start the Charging Raysʼ part of the Attack
    /// </summary>
    public void StartCharge()
    {
        // The handle is kept so Shoot and an interruption in receiveDamage can stop the rays.
        chargeRaysRoutine = StartCoroutine(ChargeRaysUpdate());
        SoundManager.Instance.PlaySfx ("DroneOpen", drone.gameObject);
        SoundManager.Instance.PlaySfx ("DroneCharge", drone.gameObject);
        // Raises the Charging audio parameter from 0 to 100 over chargeDuration, the same time
        // chargingAttackRoutine waits.
        DOTween.To(
            x =>
            {
                SoundManager.Instance.RtpcValueUpdate("Charging",x);
            },
            0,100,DroneSettings.chargeDuration[droneLevel]
            );
        // The charge rays widen from 0 to 0.75 over 0.3 s.
        DOTween.To(
            x =>
            {
                SetLineWidthMult(x, ChargeRays);

            },
            0,
            0.75f,
            0.3f
        );
        ManageGroup<LineRenderer>(ChargeRays, true);
        RayIntersection.SetActive(true);
    }

    /// <summary>
    /// Start the Firing part of the Attack
    /// </summary>
    public void Shoot()
    {
        // Both shot vertices start at the origin; after 0.15 s the end vertex moves out to
        // distance × 10 in 0.15 s and then the start vertex follows, so the beam travels away from
        // the drone.
        ShotRay.SetPosition(0, Vector3.zero);
        float distance = Vector3.Distance(drone.position, player.position);
        ShotRay.SetPosition(1, Vector3.zero);
        // The width fades from 0.75 to 0 over 0.3 s after a 0.15 s delay, so the player takes
        // damage about 0.45 s after Shoot, when the beam is hidden.
        DOTween.To(
               x =>
               {
                   SetLineWidthMult(x, ShotRay);

               },
               0.75f,
               0,
               0.3f
           ).SetDelay(0.15f).SetLoops(1, LoopType.Yoyo).OnComplete(
               () =>
               {
                   ShotRay.gameObject.SetActive(false);
                   DroneGameManager.playerManager.ShootReceived(DroneSettings.attackValue[droneLevel]);
               }
               );

        DOTween.To(
                x =>
                {
                    manageShootRay(x, ShotRay, 1);
                },
                0,
                distance * 10,
                0.15f
            ).SetDelay(0.15f).OnComplete(() =>
            {
                DOTween.To(
                    x =>
                    {
                        manageShootRay(x, ShotRay, 0);
                    },
                        0,
                        distance * 10,
                        0.15f);
            }
            );
        SoundManager.Instance.PlaySfx ("DroneShoot", drone.gameObject);
        ShotRay.gameObject.SetActive(true);
        // The charge rays fade over 0.3 s; then their update stops, they are hidden and
        // attackReset sends the drone back to idle.
        DOTween.To(
            x =>
            {
                SetLineWidthMult(x, ChargeRays);

            },
            0.75f,
            0,
            0.3f
        ).OnComplete(
                () =>
                {
                    if (chargeRaysRoutine != null) StopCoroutine(chargeRaysRoutine);
                    ManageGroup<LineRenderer>(ChargeRays, false);
                    attackReset();
                    RayIntersection.SetActive(false);
                }
            );
    }

    IEnumerator chargingAttackRoutine()
    {
        // Counts frame time up to chargeDuration; stopping chargeRoutine in receiveDamage keeps
        // the switch to Attack from happening.
        float chargingTime = 0;
        while (chargingTime < DroneSettings.chargeDuration[droneLevel])
        {
            chargingTime += Time.deltaTime;
            yield return null;
        }
        // Clearing the counter here means hits from one charge never carry into the next.
        chargingLifeLoss = 0;
        droneState = DroneState.Attack;
        yield return null;
    }

    #endregion


    #region chiamate SDK
    /// <summary>
    /// Rotate the Drone if it goes out of the boundaries
    /// </summary>
    IEnumerator playerRotationCheck()
    {
        while (true)
        {
            // Checks once a second; Unity's fieldOfView is the vertical angle, so at 60° the drone
            // is turned back once it is more than 20° off the player's forward.
            float playerDroneSignedAngle = playerDroneAngle();

            if (playerDroneSignedAngle > playerCamera.fieldOfView / 2 - 10)
            {
                // A drone on the player's right gives sign -1, so the angle becomes negative and
                // the anchor turns back toward the front, ending within 3° of it.
                if (playerDroneAngleSign() < 0)
                {
                    playerDroneSignedAngle = -playerDroneSignedAngle;
                }
                angleToRotate = playerDroneSignedAngle;
                lastRoutine = StartCoroutine(rotateAroundThePlayer());
            }
            yield return new WaitForSeconds(1);
        }
    }

    public void Hit()
    {
        // Forces Idle and returns through attackReset, which ends in setIdleState.
        droneState = DroneState.Idle;
        attackReset();
    }

    public void Death()
    {
        // Death hands out score, health, armour and ammo, refreshes the HUD, and finally destroys
        // the anchor object together with its children.
        IZSingleton<DroneGameManager>.Instance.IncreaseScore(DroneSettings.scoreRewards[droneLevel]);
        int armorHole = DroneGameManager.playerManager.MainPlayer.maxArmor - DroneGameManager.playerManager.MainPlayer.armor;
        // lifeHole is the missing life; the health reward fills it first and any surplus goes to
        // armour, capped at maxArmor.
        int lifeHole = DroneGameManager.playerManager.MainPlayer.maxLife - DroneGameManager.playerManager.MainPlayer.life;

        int remainingHealth = DroneSettings.healthRewards[droneLevel] - lifeHole;
        // With a reward of 30 and life 80 of 100, the hole is 20 and 10 remains, so life is set to
        // 100 and armour rises by 10; with life 50 the result is -20 and life simply gains 30.
        if (remainingHealth <= 0)
        {
            DroneGameManager.playerManager.setHealth(DroneGameManager.playerManager.MainPlayer.life + DroneSettings.healthRewards[droneLevel]);
        }
        else
        {
            DroneGameManager.playerManager.setHealth(DroneGameManager.playerManager.MainPlayer.maxLife);
            DroneGameManager.playerManager.setArmor(Mathf.Clamp(DroneGameManager.playerManager.MainPlayer.armor + remainingHealth, 0, DroneGameManager.playerManager.MainPlayer.maxArmor));
        }



        // Each reward clip adds 30 rounds, capped at MaxAmmoCount, so 2 clips give 60 rounds.
        DroneGameManager.playerManager.mWeaponManager[0].TotalAmmoCount += DroneSettings.clipRewards[droneLevel] * 30;
        if (DroneGameManager.playerManager.mWeaponManager[0].TotalAmmoCount > DroneGameManager.playerManager.mWeaponManager[0].MaxAmmoCount)
        {
            DroneGameManager.playerManager.mWeaponManager[0].TotalAmmoCount = DroneGameManager.playerManager.mWeaponManager[0].MaxAmmoCount;
        }
        DroneGameManager.playerManager.CurrentWeapon.updateWeaponUI();

        DroneGameManager.playerManager.UpdateLifeStats();
        IZSingleton<IngameHud>.Instance.setHealth(DroneGameManager.playerManager.MainPlayer.life);
        IZSingleton<IngameHud>.Instance.setShield(DroneGameManager.playerManager.MainPlayer.armor);
        Destroy(this.gameObject);
    }
    #endregion

    /// <summary>
    /// Remove life from the Drone
    /// </summary>
    public void receiveDamage(int damage)
    {
        // While invulnerable, the whole hit is ignored, including the player's shot notice and the
        // hit sound.
        if (!isInvulnerable)
        {
            DroneGameManager.playerManager.droneShot();
            // The shield takes the full hit and any excess is lost, so a shield of 3 hit for 5
            // drops to 0 and life is untouched.
            if (shield > 0)
            {
				AkSoundEngine.SetSwitch ("Material", "Shield", drone.gameObject);
                shield -= damage;
                shieldRoutine = StartCoroutine(shieldBarTransitionRoutine());
                if (shield <= 0)
                {
					SoundManager.Instance.PlaySfx ("DroneShieldOff", this.gameObject);
                    Shield.SetActive(false);
                }
            }
            else
            {
				AkSoundEngine.SetSwitch ("Material", "Metal", drone.gameObject);
                // Life only drops while charging or attacking; in any other state an unshielded
                // hit only plays sounds.
                if (droneState == DroneState.Charge
                   || droneState == DroneState.Attack)
                {
                    // Clamped to 0 through 1000 before the setter's own check.
                    life = Mathf.Clamp(life - damage, 0, 1000);
                    if (life > 0)
                    {
                        // Smoke starts at a third of maximum life, so with a maximum of 30, life 9
                        // or less starts it.
                        if (life <= DroneSettings.maxLife[droneLevel]*0.33f && !SmokeEffect.isPlaying) SmokeEffect.Play();
                        chargingLifeLoss += damage;
                        StartCoroutine(lifeBarTransitionRoutine());
                        
                        // if the player hit the drone too much the drone stops charging/attacking and reset back to idle
                        if (chargingLifeLoss >= criticalLifeLoss)
                        {
                            // The interruption mutes the charge, makes the drone invulnerable
                            // until setIdleState, enters Hit, hides the charge rays and stops the
                            // evasion, timer and ray coroutines; Hit is what returns the drone to
                            // idle.
                            SoundManager.Instance.RtpcValueUpdate ("Charging", 0);
                            SoundManager.Instance.PlaySfx ("DroneCharge_Stop", drone.gameObject);
                            isInvulnerable = true;
                            animator.SetFloat("RandomHit", UnityEngine.Random.Range(0, 1));
                            droneState = DroneState.Hit;
                            StopCoroutine(ChargeRaysUpdate());
                            ManageGroup<LineRenderer>(ChargeRays, false);
                            RayIntersection.SetActive(false);
                            // INTERRUPT ANY MOVEMENT THAT THE DRONE IS DOING, OR ELSE THE BEHAVIOUR ALTERS ITS COMING 
                            if (evadeRoutine != null) StopCoroutine(evadeRoutine);
                            if (chargeRoutine != null) StopCoroutine(chargeRoutine);
                            if (chargeRaysRoutine != null) StopCoroutine(chargeRaysRoutine);
                        }
                    }

                    else
                    {
                        // The smoke is detached so hiding the drone does not hide it; emission
                        // stops and the object is destroyed after 4 s so the particles fade out.
                        if(SmokeEffect.isPlaying)
                        {
                            
                            SmokeEffect.transform.parent = null;
                            SmokeEffect.Stop();
                            Destroy(SmokeEffect.gameObject,4);
                        }
						SoundManager.Instance.RtpcValueUpdate ("Charging", 0);
						SoundManager.Instance.PlaySfx ("DroneCharge_Stop", drone.gameObject);
						SoundManager.Instance.PlaySfx ("DroneExplosion", drone.gameObject);
                        // Death state, with the same coroutine stops as an interruption, then the
                        // dead mesh replaces the live one and the explosion is detached, shown and
                        // destroyed after 5 s.
                        droneState = DroneState.Death;
                        // INTERRUPT ANY MOVEMENT THAT THE DRONE IS DOING, OR ELSE THEY INTERFERE WITH EACH OTHER
                        if (evadeRoutine != null) StopCoroutine(evadeRoutine);
                        if (chargeRoutine != null) StopCoroutine(chargeRoutine);
                        if (chargeRaysRoutine != null) StopCoroutine(chargeRaysRoutine);

                        deadDrone.position = drone.position;
                        ExplosionPrefab.transform.parent = null;
                        ExplosionPrefab.transform.position =deadDrone.position;
                        ExplosionPrefab.SetActive(true);
                        Destroy(ExplosionPrefab, 5);

                        drone.gameObject.SetActive(false);
                        deadDrone.gameObject.SetActive(true);
                        // Counts the kill and asks for the next drone; this object stays until
                        // Death destroys it.
                        DroneGameManager.playerManager.increaseKills();
                        DroneGameManager.Instance.spawnNextDrone();
                    }
                }
            }
			// Plays for every hit that gets past invulnerability, including hits absorbed by the
			// shield or ignored by the state.
			SoundManager.Instance.PlaySfx ("DroneHit", drone.gameObject);
        }
    }

    /// <summary>
    /// Transition of shield bar visual
    /// </summary>
    IEnumerator shieldBarTransitionRoutine()
    {
        // A second start while one runs exits at once, but the running loop reads shield each
        // frame and follows it down; from 20 to 15 at 16 per second takes about 0.31 s.
        if (!isShieldDropping)
        {
            isShieldDropping = true;
            while (actualShieldDisplayedValue > shield)
            {
                actualShieldDisplayedValue -= Time.deltaTime * barDropSpeed;
                if (actualShieldDisplayedValue < shield)
                {
                    actualShieldDisplayedValue = shield;
                }
                // The bar's X scale is the displayed fraction of the maximum, and Lerp clamps it
                // to 0..1.
                shieldbar.rectTransform.localScale = new Vector3(Mathf.Lerp(0, 1, actualShieldDisplayedValue / DroneSettings.maxShield[droneLevel]), shieldbar.rectTransform.localScale.y, shieldbar.rectTransform.localScale.z);
                yield return null;
            }
            isShieldDropping = false;
        }
    }

    /// <summary>
    /// Transition of life bar visual
    /// </summary>
    IEnumerator lifeBarTransitionRoutine()
    {
        // Works like the shield drop, on the life values and the health bar.
        if (!isLifeDropping)
        {
            isLifeDropping = true;
            while (actualLifeDisplayedValue > life)
            {
                actualLifeDisplayedValue -= Time.deltaTime * barDropSpeed;
                if (actualLifeDisplayedValue < life)
                {
                    actualLifeDisplayedValue = life;
                }
                healthbar.rectTransform.localScale = new Vector3(Mathf.Lerp(0, 1, actualLifeDisplayedValue / DroneSettings.maxLife[droneLevel]), healthbar.rectTransform.localScale.y, healthbar.rectTransform.localScale.z);
                yield return null;
            }
            isLifeDropping = false;
        }
    }


    /// <summary>
    /// Shield restoration for Drones level 2-3-4
    /// </summary>
    IEnumerator shieldRestoration()
    {
        // Shows the shield and keeps the drone invulnerable for 2 s even if the shield is already
        // full.
        Shield.SetActive(true);
        isInvulnerable = true;
        yield return new WaitForSeconds(2);
        // A depleted shield is refilled at once in value, then the bar grows back at barDropSpeed;
        // a running drop is stopped and its guard cleared so later drops can start.
        if (shield < DroneSettings.maxShield[droneLevel])
        {
            if (shieldRoutine != null)
            {
                StopCoroutine(shieldRoutine);
                isShieldDropping = false;
            }
            shield = DroneSettings.maxShield[droneLevel];
            while (actualShieldDisplayedValue < shield)
            {
                actualShieldDisplayedValue += Time.deltaTime * barDropSpeed;
                if (actualShieldDisplayedValue > shield)
                {
                    actualShieldDisplayedValue = shield;
                }
                shieldbar.rectTransform.localScale = new Vector3(Mathf.Lerp(0, 1, actualShieldDisplayedValue / DroneSettings.maxShield[droneLevel]), shieldbar.rectTransform.localScale.y, shieldbar.rectTransform.localScale.z);
                yield return null;
            }
        }
        isInvulnerable = false;
    }

    /// <summary>
    /// Show the aiming icon which points where the drone is if the drone stays off camera for a period
    /// </summary>
    IEnumerator indicateDroneDirection()
    {
        // Waits first, so a drone that comes back into view within timeBeforeHitArrow never shows
        // the arrow.
        yield return new WaitForSeconds(timeBeforeHitArrow);
        if (!mRenderer.isVisible)
        {
            IZSingleton<IngameHud>.Instance.activateHitArrow(true);
            while (!mRenderer.isVisible)
            {
                float playerDroneSignedAngle = playerDroneAngle();
                // The signed angle puts a drone 90° to the right at -90 and one 90° to the left at
                // 90.
                IZSingleton<IngameHud>.Instance.changeHitArrowRotation(playerDroneSignedAngle * playerDroneAngleSign());
                yield return null;
            }
            IZSingleton<IngameHud>.Instance.activateHitArrow(false);
        }

        // Clearing the guard lets Update start a new check the next time the drone leaves view.
        isRotatingHitArrow = false;
    }

    #region Helpers

    /// <summary>
    /// Gives a random value between 1 and -1
    /// </summary>
    int RandomSign()
    {
        // Random.value lies in 0..1, so each sign has about even odds.
        return UnityEngine.Random.value < .5 ? 1 : -1;
    }

    /// <summary>
    /// Rotates the point about the pivot by Euler angles; callers pass only a Y angle, so a point
    /// 10 units ahead of the player rotated by 90° ends 10 units to its right.
    /// </summary>
    Vector3 RotatePointAroundPivot(Vector3 point, Vector3 pivot, Vector3 angles)
    {
        Vector3 dir = point - pivot; // get point direction relative to pivot
        dir = Quaternion.Euler(angles) * dir; // rotate it
        point = dir + pivot; // calculate rotated point
        return point; // return it
    }

    /// <summary>
    /// Scales the line's whole width curve, so 0 hides the line without disabling it.
    /// </summary>
    void SetLineWidthMult(float x, LineRenderer ray)
    {
        ray.widthMultiplier = x;
    }
    void SetLineWidthMult(float x, LineRenderer[] rays)
    {
        foreach (LineRenderer ray in rays)
        {
            ray.widthMultiplier = x;
        }
    }
    /// <summary>
    /// Only the z of the chosen vertex changes, so tweening x slides that vertex along the line's z
    /// axis.
    /// </summary>
    void manageShootRay(float x, LineRenderer l, int indexPosition)
    {
        var position = new Vector3(l.GetPosition(indexPosition).x,
                            l.GetPosition(indexPosition).y,
                            x);

        l.SetPosition(indexPosition,position);

    }
    //manage all lines easily with this method
    void manageShootRay(float x, LineRenderer[] lines, int indexPosition)
    {
        foreach (LineRenderer l in lines)
        {
            var position = new Vector3(l.GetPosition(indexPosition).x,
                l.GetPosition(indexPosition).y,
                x);

            l.SetPosition(indexPosition, position); 
        }

    }
    #endregion

    #region lastRoutines
    /// <summary>
    /// Coroutine handles kept so single routines can be stopped without stopping the others.
    /// </summary>
    Coroutine lastRoutine;
    Coroutine idleRoutine;
    Coroutine attackMovementRoutine;
    Coroutine rotationCheckRoutine;
    Coroutine shieldRoutine;
    Coroutine evadeRoutine;
    Coroutine chargeRoutine;
    Coroutine chargeRaysRoutine;
    Coroutine hitDirectionRoutine;
    #endregion

    /// <summary>
    /// The anchor tween from Start's entry move or InFrustumRandomPoint, killed before a new random
    /// move starts.
    /// </summary>
    Tweener tweener;
    bool active;
    bool frustumMoving;
    [Header("Drone Logic")]

    private DroneState droneState;

    /// <summary>
    /// Fetched lazily in Update from the drone object.
    /// </summary>
    Animator animator;

    [Header("Drone FX")]
    public LineRenderer[] ScanRays;
    [Header("Drone FX")]
    public LineRenderer[] ChargeRays;
    /// <summary>
    /// Beam shown between the charge end and the damage, with both vertices tweened along z.
    /// </summary>
    public LineRenderer ShotRay;
    public LineRenderer ScanLine;
    public GameObject [] ScanFlares;
    public GameObject [] ShootFlares;
    public GameObject FlashLine;
    /// <summary>
    /// Meeting point the charge rays aim at, shown only while charging.
    /// </summary>
    public GameObject RayIntersection;
    /// <summary>
    /// Child object detached and shown at death, then destroyed after 5 s.
    /// </summary>
    public GameObject ExplosionPrefab;
    public GameObject DeathDroneMesh;
    /// <summary>
    /// Shield visual, hidden when the shield breaks and shown again by shieldRestoration.
    /// </summary>
    public GameObject Shield;
    public ParticleSystem SmokeEffect;

    //Drone Life
    public Image healthbar;
    /// <summary>
    /// The health and shield bars show their displayed fractions through their X scale.
    /// </summary>
    public Image shieldbar;

    private Vector3 hstart;
    private Vector3 hend;
    private Vector3 sstart;
    private Vector3 send;

    /// <summary>
    /// Layers the 7-key test ray can hit.
    /// </summary>
    public LayerMask collisionMask;
    public LayerMask impactPoint;

    static DOSetter<float> vp;
}
