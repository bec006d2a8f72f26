/*
 * Drives the in-match heads-up display. It turns touch-button callbacks into calls on whichever
 * game manager OnAwake found, checking GameManager first, then HeadshotGameManager, then
 * DroneGameManager. It also draws a radar whose icons live in radarElements, keyed by
 * caller-supplied string IDs: UpdateElementOnRadar creates an icon the first time it sees an ID
 * and stores its angle, distance and world position, then SetElementOnRadar places or hides it.
 * Countdown updates from the match show the weapon, start the color effect and bring the HUD
 * online as set thresholds pass. Tweened overlays give medkit and ammo-crate feedback and share
 * one GlowActive flag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;


/// <summary>
/// Singleton HUD component. Start also writes itself into IZSingleton&lt;IngameHud&gt;.Instance, so
/// other code reaches this object through the singleton.
/// </summary>
public class IngameHud : IZSingleton<IngameHud>
{

    /// <summary>
    /// The element type picks which prefab UpdateElementOnRadar instantiates.
    /// spawnDeathSimbolRoutine gives enemy elements the dead-enemy marker and gives every other
    /// type the dead-ally marker.
    /// </summary>
    public enum RadarElementType
    {
        enemy, ally, spawnpoint, medikit, ammocrate, claymore, EMP
    }


    /// <summary>
    /// These test values feed the L, M and K key handlers in Update, which create, hide or mark
    /// dead a radar element by hand.
    /// </summary>
    [Header("Test")]
    public string testIndex;
    public float testAngle;
    public float testDistance;
    public RadarElementType testType;


    /// <summary>
    /// OpenMap shows this text only when mapDeath is true, and CloseMap hides it. OnAwake destroys
    /// it in outdoor elimination matches, which is why both methods null-check it.
    /// </summary>
    public GameObject MapRespawnText;

    #region Radar Attirbutes

    [Header("Radar")]
    public HudButton radarButton;
    public Transform radarObjectContainer;
    /// <summary>
    /// Start replaces both arrays with new 16-slot arrays, discarding any inspector assignment.
    /// </summary>
    public GameObject[] enemies;
    public GameObject[] allies;
    public GameObject enemyPrefab;
    public GameObject allyPrefab;
    public GameObject deadEnemyPrefab;
    public GameObject deadAllyPrefab;
    public GameObject spawnPointPrefab;
    public GameObject mediKitPrefab;
    public GameObject ammoCratePrefab;
    public GameObject clayMorePrefab;
    public GameObject EMPPrefab;


    bool isBusyInTransition = false;
    /// <summary>
    /// Radius in radar UI units at which an element exactly maxVisibileDistance away is drawn.
    /// Positions scale linearly from the center up to this radius.
    /// </summary>
    public float radarRadius;
    /// <summary>
    /// Whole seconds a death marker stays on the radar before spawnDeathSimbolRoutine destroys it.
    /// </summary>
    public int deathSimbolDuration;
    /// <summary>
    /// Entries are added the first time UpdateElementOnRadar sees an ID and are dropped by
    /// RemoveElement. Each value is the RadarUIElement found among the children of the instantiated
    /// prefab.
    /// </summary>
    public Dictionary<string, RadarUIElement> radarElements = new Dictionary<string, RadarUIElement>();

    /// <summary>
    /// World distance beyond which SetElementOnRadar hides an element. It is also the upper bound
    /// of the InverseLerp that scales distances onto radarRadius.
    /// </summary>
    public float maxVisibileDistance = 100.0f;
    public float magicNumberForRadarNormalizer = 0.416f;

    /// <summary>
    /// Returns (1 / maxVisibileDistance) * magicNumberForRadarNormalizer. With the defaults of 100
    /// and 0.416 that is 0.00416.
    /// </summary>
    float log2NormalizerForMaxVisibleDistance
    {
        get
        {
            return 1.0f / maxVisibileDistance * magicNumberForRadarNormalizer;
        }
    }

    /// <summary>
    /// Unity calls this in the editor when inspector values change. It re-places every icon from
    /// its stored angle and distance so that edits to the radius or the visible distance show at
    /// once. The guard skips the refresh while either value is zero or negative.
    /// </summary>
    public void OnValidate()
    {
        if (maxVisibileDistance > 0 && magicNumberForRadarNormalizer > 0)
        {
            updateAllElementsOnRadar();
        }
    }

    #endregion

    #region Weapon Attributes

    /// <summary>
    /// X scale of the timer image. OnAwake sets it to -1 for the EVOLVED team, which mirrors the
    /// image horizontally, and to 1 otherwise.
    /// </summary>
    float scaleTimer = 1f;

    [Header("Weapon")]
    public HudButton shootButton;
    public Animator reticle;
    public Animator healthAnimator;
    public HudSwipe weaponAnimator;
    public Image weaponHUD;
    public Sprite wAssault;
    public Sprite wMedic;
    public Sprite wSniper;
    public Sprite wEngineer;
    public Sprite wOpClass;
    /// <summary>
    /// OnShootPressed and OnShootReleased set this flag before any game-state check, so it tracks
    /// the finger even when no shot is forwarded.
    /// </summary>
    public bool isShootingButtonPressed = false;
    public CameraPreview cameraPreview;

    #endregion


    [Header("Ability&Class")]
    public HudButton reloading;
    public HudButton ability;
    public Text health;
    public Text armor;
    public Text currentAmmo;
    public Text maxAmmo;
    public Text currentClip;
    public Text maxClip;
    public Text timer;
    public Text myScore;
    public Text enemyScore;

    public Image abilityHUD;
    public Image abilityShadowHUD;
    public Image abilityHighLight;
    public Sprite aAssault;
    public Sprite aSniper;
    public Sprite aEngineer;
    public Sprite aMedic;

    public PlayerClassType classType;

    public Image overlayTimer;
    public Image overlayHealth;
    public Image overlayWeapon;
    public Image overlayShoot;
    public Image overlayRadar;
    public Image HealthGlowNumber;
    public Image AmmoGlowNumber;

    Vector4 HealthColor = new Vector4(0.02f, 0.6f, 0.4f, 1f);
    Vector4 AmmoColor = new Vector4(0.6f, 0.4f, 0.2f, 1f);
    AbilityManager currentAbility;





    #region Game Attributes
    [Header("Game")]

    public Image timerObject;
    public Image timerAddon;

    public Sprite timerSpriteDM;
    public Sprite timerSpriteTD;
    public EliminatedMsg eliminatedHUD;
    public GameObject notificationArea;
    public GameObject notificationPrefab;
    /// <summary>
    /// Set in OnAwake from the match place type. It decides whether GoOnline and GoOffline also
    /// toggle the ability and radar buttons, and which message EliminatedAnim shows.
    /// </summary>
    public bool outdoor = false;
    /// <summary>
    /// True for both team deathmatch variants, elimination and respawn. It selects the team timer
    /// sprite and shows the two score texts.
    /// </summary>
    public bool TeamDM = false;
    public GameObject respawnButton;
    /// <summary>
    /// Only the Space-key toggle in Update reads and flips this flag.
    /// </summary>
    bool isOnline = false;
    /// <summary>
    /// Fetched from respawnButton only in indoor respawn matches. ActivateRevengeButton null-checks
    /// both, so in other matches its calls change nothing.
    /// </summary>
    HudButton revBtnAnd;
    Button revBtnIos;
    #endregion




    #region Damage floater

    public Transform arrowPivot;
    public Image directionArrow;
    public Transform floaterStart;
    public Transform floaterEnd;
    public GameObject floaterPrefab;
    /// <summary>
    /// The damage floater currently shown. SpawnFloater reuses it until it reports destroyme, so
    /// rapid hits update one number instead of stacking new floaters.
    /// </summary>
    FloaterManager currentFloater;
    #endregion










    public CountdownHud countdownHud;


    public Team mTeam;
    private GameManager gmInstance;
    private HeadshotGameManager hsgmInstance;
    private DroneGameManager drgmInstance;

    WaveHud waveManagerHud;

    /// <summary>
    /// Whole seconds left in the countdown. CountdownSFX resets it to 11 and CountdownUpdate
    /// overwrites it with the truncated time. cdsfx reads it once per second to pick a sound, and
    /// its loop ends only when this reaches 0.
    /// </summary>
    int ts = 11;

    /// <summary>
    /// OpenMap, CloseMap and Back swap these objects and cameras with mapCapera. onMap stops
    /// overlapping open or close sequences.
    /// </summary>
    public List<GameObject> mapstuffs = new List<GameObject>();
    public List<Camera> gameCameras = new List<Camera>();
    public Camera mapCapera;
    public bool onMap = false;


    [Header("Audio")]
    public string medkitStartEvent = "";
    public string medkitStopEvent = "";
    public string medkitUpdateEvent = "";
    public string ammocrateStartEvent = "";
    public string ammocrateStopEvent = "";
    public string ammoUpdateEvent = "";

    public string EmpExplosion;
    public string EmpLoop;
    public string Claymore;

    bool isProfileMenuActive = false;
    public GameObject ProfileMenu;

    /// <summary>
    /// Last damage amount passed to SpawnFloater. It is overwritten, not summed, read through
    /// LastDamageValue and cleared by ResetDamageValue.
    /// </summary>
    int valueDmg;
    /// <summary>
    /// Last blend factor written by GlowOverlay. The deactivation tweens start from it so the
    /// fade-out continues from the current brightness.
    /// </summary>
    float OverlayValue;
    /// <summary>
    /// Shared by the medkit and ammo-crate overlays, so only one glow runs at a time. Clearing it
    /// also ends the GlowOverlay loop on its next frame.
    /// </summary>
    bool GlowActive;
    Color OverlayColor;
    /// <summary>
    /// HealthGlow and AmmoGlow block a new number pulse while one is still fading in or out.
    /// </summary>
    bool HealthGlow = false;
    bool AmmoGlow = false;
    /// <summary>
    /// Overlay color captured just before a glow starts. The glow blends from it toward
    /// OverlayColor and the fade-out returns to it.
    /// </summary>
    Vector4 StartColor;
    Vector4 CurrentColor;
    /// <summary>
    /// Ensures CountdownUpdate calls ShowWeapon(true) once per countdown. EliminatedAnim sets it
    /// back to false so the next countdown shows the weapon again.
    /// </summary>
    bool firstspawn = false;

    /// <summary>
    /// gocolor makes GoColor fire once, when the countdown first reaches 4 seconds or less.
    /// </summary>
    bool gocolor = false;
    bool hudonline = false;

    /// <summary>
    /// NonSerialized keeps Unity from storing this field, so it starts false on every load.
    /// </summary>
    [System.NonSerialized]
    public bool cdSound = false;
    /// <summary>
    /// Zoom that SetSniperZoomAim passes to the camera preview while aiming. Releasing the aim
    /// resets the zoom to 1.
    /// </summary>
    public float SniperZoomLevel = 1.5f;

    #region UI Initialization

    /// <summary>
    /// Does nothing without a GameManager. In indoor matches it hides every map object and then
    /// deactivates this HUD's own GameObject, which also stops its Update calls.
    /// </summary>
    public void InitRadar()
    {
        if (gmInstance == null)
        {
            return;
        }
        if (IZSingleton<GameManager>.Instance.matchRules.placeType == PlaceType.INDOOR)
        {
            foreach (GameObject mapstuff in mapstuffs)
            {
                if (mapstuff != null)
                {
                    mapstuff.SetActive(false);
                }
            }

            this.gameObject.SetActive(false);

        }
    }

    #endregion

    #region Interectable Functions
    /// <summary>
    /// Opens the map only while the game state is PLAYING, the radar button is not already marked
    /// clicked and the main player is alive. Setting clicked before OpenMap makes repeated press
    /// events return early until the button is released.
    /// </summary>
    public void OnRadarPressed()
    {

        if (gmInstance != null)
        {
            if (IZSingleton<GameManager>.Instance.gameState != GameStates.PLAYING)
            {
                return;
            }
            if (radarButton.clicked)
            {
                return;
            }
            if (GameManager.playerManager.isMainPlayerDead)
            {
                return;
            }

            radarButton.clicked = true;
            OpenMap();
        }

    }

    /// <summary>
    /// Clears the clicked flag and closes the map. If the main player is dead or the game is not in
    /// the PLAYING state it returns first, so the map and the flag stay as they are.
    /// </summary>
    public void OnRadarReleased()
    {
        if (gmInstance == null)
        {
            return;
        }
        if (IZSingleton<GameManager>.Instance.gameState != GameStates.PLAYING)
        {
            return;
        }
        if (GameManager.playerManager.isMainPlayerDead)
        {
            return;
        }

        if (radarButton.clicked)
        {
            radarButton.clicked = false;
        }
        CloseMap();

    }


    /// <summary>
    /// onMap is set before the fade starts, so a second call during the fade returns at once. The
    /// cameras are swapped inside the FadeOut callback while the screen is dark, and a 0.15 second
    /// FadeIn then reveals the map. With mapDeath true the respawn text is shown as well.
    /// </summary>
    public void OpenMap(bool mapDeath = false)
    {
        if (onMap)
        {
            return;
        }
        onMap = true;
        IZSingleton<FadeManager>.Instance.FadeOut(() =>
       {
           if (mapDeath && MapRespawnText != null)
           {
               MapRespawnText.SetActive(true);
           }
           foreach (Camera gameCamera in gameCameras)
           {
               gameCamera.gameObject.SetActive(false);
           }
           foreach (GameObject mapstuff in mapstuffs)
           {
               if (mapstuff != null)
               {
                   mapstuff.SetActive(true);
               }
           }

           mapCapera.gameObject.SetActive(true);
           IZSingleton<FadeManager>.Instance.FadeIn(0.15f, false);
       }, 0.15f, true);
    }

    /// <summary>
    /// Reverses OpenMap behind a fade. onMap is cleared only in the FadeIn completion callback, so
    /// OpenMap calls made during the closing fade are ignored.
    /// </summary>
    public void CloseMap()
    {
        if (!onMap)
        {
            return;
        }
        IZSingleton<FadeManager>.Instance.FadeOut(() =>
        {
            if (MapRespawnText != null)
            {
                MapRespawnText.SetActive(false);
            }
            foreach (Camera gameCamera in gameCameras)
            {
                gameCamera.gameObject.SetActive(true);
            }
            foreach (GameObject mapstuff in mapstuffs)
            {
                if (mapstuff != null)
                {
                    mapstuff.SetActive(false);
                }
            }
            mapCapera.gameObject.SetActive(false);
            IZSingleton<FadeManager>.Instance.FadeIn(() =>
            {
                onMap = false;
            }, 0.15f, false);
        }, 0.15f, true);

    }

    #endregion


    /// <summary>
    /// Rotates the whole icon container about z, so every icon turns together while keeping its
    /// local position.
    /// </summary>
    public void rotateHeading(float angle)
    {
        radarObjectContainer.localEulerAngles = new Vector3(0, 0, angle);
    }

    /// <summary>
    /// Builds the angle with RadarManagerMapBox.AngleInDeg and takes the straight 3D distance, so
    /// height differences add to the distance. The world position is stored so
    /// updateAllElementsOnRadar(center) can recompute the element later.
    /// </summary>
    public void UpdateElementOnRadar(string elementID, RadarElementType type, Vector3 positionInSpace, Vector3 radarCenter)
    {
        float angleInDeg = RadarManagerMapBox.AngleInDeg(radarCenter, positionInSpace);
        float distance = Vector3.Distance(radarCenter, positionInSpace);
        UpdateElementOnRadar( elementID, type, angleInDeg, distance, positionInSpace);

    }

    /// <summary>
    /// Passes Vector3.zero as the world position. A later updateAllElementsOnRadar(center)
    /// therefore measures such an element from the world origin.
    /// </summary>
    public void UpdateElementOnRadar(string elementID,RadarElementType type, float elementAngle, float elementDistance)
    {


        UpdateElementOnRadar(elementID, type, elementAngle, elementDistance, Vector3.zero);
    }
    /// <summary>
    /// On first sight of an ID it instantiates the prefab for the given type under the container;
    /// the default branch falls back to the ally prefab. The element's fields are then refreshed
    /// and SetElementOnRadar positions or hides it. A later call for a known ID only updates the
    /// data and can change its stored type, but it does not swap the prefab.
    /// </summary>
    public void UpdateElementOnRadar(string elementID, RadarElementType type, float elementAngle, float elementDistance, Vector3 positionInSpace)
    {
        //Element is not already there in the Radar
        if (!radarElements.ContainsKey(elementID))
        {
            GameObject ginstance;
            switch (type)
            {
                case RadarElementType.ally:
                    ginstance = Instantiate(allyPrefab, radarObjectContainer);
                    break;
                case RadarElementType.ammocrate:
                    ginstance = Instantiate(ammoCratePrefab, radarObjectContainer);
                    break;
                case RadarElementType.claymore:
                    ginstance = Instantiate(clayMorePrefab, radarObjectContainer);
                    break;
                case RadarElementType.EMP:
                    ginstance = Instantiate(EMPPrefab, radarObjectContainer);
                    break;
                case RadarElementType.enemy:
                    ginstance = Instantiate(enemyPrefab, radarObjectContainer);
                    break;
                case RadarElementType.medikit:
                    ginstance = Instantiate(mediKitPrefab, radarObjectContainer);
                    break;
                case RadarElementType.spawnpoint:
                    ginstance = Instantiate(spawnPointPrefab, radarObjectContainer);
                    break;
                default:
                    ginstance = Instantiate(allyPrefab, radarObjectContainer);
                    break;
            }

            // GetComponentInChildren allows the RadarUIElement to sit below the prefab root. Later
            // activation calls toggle that component's GameObject, which may be a child rather
            // than the root.
            radarElements.Add(elementID, ginstance.GetComponentInChildren<RadarUIElement>());
            Debug.Log("instatiated element: " + ginstance);
        }

        // The ID is present at this point, whether it existed before or was just added.
        RadarUIElement rElement = radarElements[elementID];

        rElement.radarIndex = elementID;
        rElement.radarAngle = elementAngle;
        rElement.radarDistance = elementDistance;
        rElement.realPosition = positionInSpace;
        rElement.type = type;
        SetElementOnRadar(elementID, elementAngle, elementDistance);

    }

    /// <summary>
    /// Re-places every icon from its stored angle and distance without recomputing either.
    /// OnValidate uses this after inspector edits.
    /// </summary>
    public void updateAllElementsOnRadar()
    {
        foreach (string key in radarElements.Keys)
        {
            RadarUIElement element = radarElements[key];
            SetElementOnRadar(key, element.radarAngle, element.radarDistance);
        }
    }

    /// <summary>
    /// Recomputes each element from its stored world position against a new center. The nested
    /// UpdateElementOnRadar finds every key already present and adds nothing, so the key set does
    /// not change while Keys is being enumerated.
    /// </summary>
    public void updateAllElementsOnRadar(Vector3 center)
    {
        foreach (string key in radarElements.Keys)
        {
            RadarUIElement element = radarElements[key];
            UpdateElementOnRadar(key, element.type, element.realPosition, center);
        }
    }

    /// <summary>
    /// Unknown IDs are ignored. The hiding itself is left to RadarUIElement.HideForRespawn.
    /// </summary>
    public void HideElementOnRadar(string elementID)
    {
        if (radarElements.ContainsKey(elementID))
        {
            radarElements[elementID].HideForRespawn();
        }
    }

    /// <summary>
    /// An ID that is not present is a no-op, because Dictionary.Remove simply returns false.
    /// </summary>
    public void RemoveElement(string elementID)
    {
        radarElements.Remove(elementID);
    }

    /// <summary>
    /// The indexer throws KeyNotFoundException for an ID that was never added, so callers go
    /// through UpdateElementOnRadar first. Elements within maxVisibileDistance are activated and
    /// placed, an element exactly at that distance sits on the rim, and anything farther is hidden.
    /// </summary>
    public void SetElementOnRadar(string elementID, float elementAngle, float elementDistance)
    {
        if (elementDistance <= maxVisibileDistance)
        {
            //check if the element is visible
            if (!radarElements[elementID].gameObject.activeSelf)
                radarElements[elementID].gameObject.SetActive(true);

            // Maps distance linearly onto the radius. With radarRadius 120, maxVisibileDistance
            // 100 and a distance of 25, InverseLerp gives 0.25, which places the icon 30 units
            // from the center.
            float elementRelativeDistance = radarRadius * Mathf.InverseLerp(0.0f, maxVisibileDistance, elementDistance);
            // Elements closer than 5 world units snap onto the center, the player's own spot.
            if (elementDistance < 5)
            {
                elementRelativeDistance = 0;
            }

            radarElements[elementID].ChangePositionOnRadar(elementAngle, elementRelativeDistance);
        }
        else
        {
            HideElementOnRadar(elementID);
        }


    }

    /// <summary>
    /// Reactivates the icon's object and switches it to its primary icon. It throws for an unknown
    /// ID.
    /// </summary>
    public void spawnPlayer(string ID)
    {
        radarElements[ID].gameObject.SetActive(true);
        radarElements[ID].activatePrimaryIcon();
    }

    /// <summary>
    /// Switches the icon to its secondary icon. The element stays in the dictionary and stays
    /// visible.
    /// </summary>
    public void killPlayer(string ID)
    {
        RadarUIElement element = radarElements[ID];
        element.activateSecondaryIcon();
    }


    /// <summary>
    /// Run with StartCoroutine. It places a separate marker at the element's last stored angle and
    /// distance; the marker is not tracked in radarElements. There is no 5-unit snap and no hide
    /// beyond the maximum here, and InverseLerp clamps to 0..1, so a distant element's marker sits
    /// on the rim. The marker is destroyed after deathSimbolDuration seconds.
    /// </summary>
    public IEnumerator spawnDeathSimbolRoutine(string ID, string deathSimbolID)
    {
        GameObject deathSimbol;
        if (radarElements[ID].type == RadarElementType.enemy)
        {
            deathSimbol = Instantiate(deadEnemyPrefab, radarObjectContainer);
        }
        else
        {
            deathSimbol = Instantiate(deadAllyPrefab, radarObjectContainer);
        }
        float simbolAngle = radarElements[ID].radarAngle;
        float simbolRelativeDistance = radarRadius * Mathf.InverseLerp(0.0f, maxVisibileDistance, radarElements[ID].radarDistance);
        // The marker's RadarUIElement is looked up on the instantiated root itself, unlike the
        // children search used for normal icons.
        deathSimbol.GetComponent<RadarUIElement>().ChangePositionOnRadar(simbolAngle, simbolRelativeDistance);
        yield return new WaitForSeconds(deathSimbolDuration);


        Destroy(deathSimbol);
        yield return null;
    }

    #region Map Buttons

    /// <summary>
    /// Swaps the cameras back at once, with no fade. onMap and MapRespawnText are left untouched,
    /// so a later CloseMap still runs its full fade sequence.
    /// </summary>
    public void Back()
    {
        foreach (Camera gameCamera in gameCameras)
        {
            gameCamera.gameObject.SetActive(true);
        }
        foreach (GameObject mapstuff in mapstuffs)
        {
            if (mapstuff != null)
            {
                mapstuff.SetActive(false);
            }
        }
        Debug.Log("back pressed");
        mapCapera.gameObject.SetActive(false);
    }

    /// <summary>
    /// Each audio helper posts its inspector-configured event name through AkSoundEngine on this
    /// GameObject. The event names default to empty strings.
    /// </summary>
    public void StartMedkitAudio()
    {
        AkSoundEngine.PostEvent(medkitStartEvent, gameObject);
    }

    public void StopMedkitAudio()
    {
        AkSoundEngine.PostEvent(medkitStopEvent, gameObject);
    }

    public void MedkitUpdateHealth()
    {
        AkSoundEngine.PostEvent(medkitUpdateEvent, gameObject);
    }

    public void StartAmmocrateAudio()
    {
        AkSoundEngine.PostEvent(ammocrateStartEvent, gameObject);
    }

    public void StopAmmocrateAudio()
    {
        AkSoundEngine.PostEvent(ammocrateStopEvent, gameObject);
    }

    public void AmmocrateUpdateAudio()
    {
        AkSoundEngine.PostEvent(ammoUpdateEvent, gameObject);
    }

    /// <summary>
    /// Posts the explosion event and then the loop event, both on this GameObject.
    /// </summary>
    public void EmpExplosionSFX()
    {
        AkSoundEngine.PostEvent(EmpExplosion, gameObject);
        AkSoundEngine.PostEvent(EmpLoop, gameObject);
    }

    public void ClaymoreExplosionSFX()
    {
        AkSoundEngine.PostEvent(Claymore, gameObject);
    }

    /// <summary>
    /// waveManagerHud is found in Start and is null in scenes without a WaveHud, in which case this
    /// call does nothing.
    /// </summary>
    public void ShowWave(int wavenumber, float duration = 2)
    {
        if (waveManagerHud == null)
        {
            return;
        }

        waveManagerHud.ShowWave(wavenumber, duration);
    }
    #endregion
    #region Initialization

    /// <summary>
    /// Looks up the WaveHud, registers this instance as the singleton and replaces both player
    /// arrays with new 16-slot arrays.
    /// </summary>
    void Start()
    {
        waveManagerHud = FindObjectOfType<WaveHud>();
        Debug.Log("################# " + name + " STARTED");
        IZSingleton<IngameHud>.Instance = this;
        allies = new GameObject[16];
        enemies = new GameObject[16];
    }
    /// <summary>
    /// Collects the three game managers, then configures the map camera, the respawn button and the
    /// timer and score layout from the match rules. It finishes with ClassSelection. Setting
    /// vSyncCount to 0 turns vertical sync off, so the frame rate is no longer tied to the display
    /// refresh.
    /// </summary>
    public override void OnAwake()
    {
        QualitySettings.vSyncCount = 0;
        gmInstance = FindObjectOfType<GameManager>();
        hsgmInstance = FindObjectOfType<HeadshotGameManager>();
        drgmInstance = FindObjectOfType<DroneGameManager>();

        if (gmInstance != null)
        {
            // The map camera is taken from the RadarManagerMapBox singleton only for outdoor
            // matches that have none assigned. In the editor, with no match rules at all, the same
            // camera is used as well.
            if (mapCapera == null && IZSingleton<GameManager>.Instance.matchRules != null && IZSingleton<GameManager>.Instance.matchRules.placeType == PlaceType.OUTDOOR)
            {
                mapCapera = IZSingleton<RadarManagerMapBox>.Instance.mapCamera;
                IZSingleton<RadarManagerMapBox>.Instance.gameObject.SetActive(true);
            }
            if (Application.isEditor && IZSingleton<GameManager>.Instance.matchRules == null)
            {
                mapCapera = IZSingleton<RadarManagerMapBox>.Instance.mapCamera;
                IZSingleton<RadarManagerMapBox>.Instance.gameObject.SetActive(true);
            }
            // The map camera starts disabled; OpenMap enables it.
            if (mapCapera != null)
            {
                mapCapera.gameObject.SetActive(false);
            }


            TeamDM = IZSingleton<GameManager>.Instance.matchRules.matchType == MatchType.TEAM_DEATHMATCH_ELIMINATION ||
                IZSingleton<GameManager>.Instance.matchRules.matchType == MatchType.TEAM_DEATHMATCH_RESPAWN;

            outdoor = gmInstance.matchRules.placeType == PlaceType.OUTDOOR;
            // Outdoor matches always hide the respawn button, since EliminatedAnim sends the
            // player to a respawn point instead. In elimination modes the respawn text is
            // destroyed outright.
            if (outdoor)
            {
                respawnButton.SetActive(false);
                if (MapRespawnText != null)
                {
                    if (IZSingleton<GameManager>.Instance.matchRules.matchType == MatchType.TEAM_DEATHMATCH_ELIMINATION ||
                        IZSingleton<GameManager>.Instance.matchRules.matchType == MatchType.DEATHMATCH_ELIMINATION)
                    {
                        Destroy(MapRespawnText);
                    }
                    else
                    {

                    }

                }
            }
            else
            {
                // Indoor elimination hides the button. Indoor respawn modes cache its components
                // and keep it disabled until EliminatedAnim enables it.
                if (IZSingleton<GameManager>.Instance.matchRules.matchType == MatchType.TEAM_DEATHMATCH_ELIMINATION ||
                    IZSingleton<GameManager>.Instance.matchRules.matchType == MatchType.DEATHMATCH_ELIMINATION)
                {
                    respawnButton.SetActive(false);
                }
                else
                {
                    revBtnAnd = respawnButton.GetComponent<HudButton>();
                    revBtnIos = respawnButton.GetComponent<Button>();
                    ActivateRevengeButton(false);
                }

            }


            // The team timer image is mirrored for the EVOLVED team through a scale of -1, and
            // both score texts are shown.
            if (TeamDM)
            {

                timerObject.sprite = timerSpriteTD;
                mTeam = GameManager.playerManager.MainPlayer.team;
                timerAddon.gameObject.SetActive(true);
                if (mTeam == Team.EVOLVED)
                {
                    scaleTimer = -1f;
                }
                else
                {
                    scaleTimer = 1f;
                }
                timerObject.gameObject.transform.localScale = new Vector3(scaleTimer, 1f, 1f);
                myScore.gameObject.SetActive(true);
                enemyScore.gameObject.SetActive(true);

            }
            else
            {
                timerAddon.gameObject.SetActive(false);
                timerObject.sprite = timerSpriteDM;
                myScore.gameObject.SetActive(false);
                enemyScore.gameObject.SetActive(false);
            }


        }
        else
        {
            // Without a GameManager no match rules are read, so TeamDM and mTeam keep their
            // inspector values.
            if (TeamDM)
            {

                timerObject.sprite = timerSpriteTD;

                if (mTeam == Team.EVOLVED)
                {
                    scaleTimer = -1f;
                }
                else
                {
                    scaleTimer = 1f;
                }
                timerObject.gameObject.transform.localScale = new Vector3(scaleTimer, 1f, 1f);
                myScore.gameObject.SetActive(true);
                enemyScore.gameObject.SetActive(true);

            }
            else
            {
                timerObject.sprite = timerSpriteDM;
                myScore.gameObject.SetActive(false);
                enemyScore.gameObject.SetActive(false);
            }
        }


        // Runs last so the ability and weapon sprites match the main player's class. Without a
        // GameManager, classType keeps its inspector value.
        ClassSelection();
    }
    /// <summary>
    /// Sets whichever control the respawn button carries, HudButton.isEnable or
    /// Button.interactable.
    /// </summary>
    private void ActivateRevengeButton(bool isActive)
    {
        if (revBtnAnd != null)
        {
            revBtnAnd.isEnable = isActive;
        }
        if (revBtnIos != null)
        {
            revBtnIos.interactable = isActive;
        }
    }


    /// <summary>
    /// CountdownUpdate calls this once, when the countdown first reaches 4 seconds or less.
    /// </summary>
    void GoColor()
    {
        IZSingleton<EffectManager>.Instance.GoColor(3f);
    }

    /// <summary>
    /// With respawn true, only the GameManager branch first calls mainPlayerStartWeapon; the other
    /// managers ignore the flag. Each branch resets spawnMul to 1 before Spawn.
    /// </summary>
    public void ShowWeapon(bool respawn = false)
    {
        if (gmInstance != null)
        {
            if (respawn)
            {
                GameManager.playerManager.mainPlayerStartWeapon();
            }

            GameManager.playerManager.CurrentWeapon.spawnMul = 1f;
            GameManager.playerManager.CurrentWeapon.Spawn();
        }
        else if (hsgmInstance != null)
        {
            HeadshotGameManager.playerManager.CurrentWeapon.spawnMul = 1f;
            HeadshotGameManager.playerManager.CurrentWeapon.Spawn();
        }
        else if (drgmInstance != null)
        {
            DroneGameManager.playerManager.CurrentWeapon.spawnMul = 1f;
            DroneGameManager.playerManager.CurrentWeapon.Spawn();
        }


    }

    /// <summary>
    /// With a GameManager, classType comes from the main player's class, or ASSAULT when the player
    /// has none. Separate checks set the ability and weapon sprites for the four listed classes;
    /// any other class leaves the sprites as set in the scene. The shadow and highlight copy the
    /// ability sprite so all three layers match.
    /// </summary>
    void ClassSelection()
    {
        if (gmInstance != null)
        {
            if (GameManager.playerManager.MainPlayer.getPlayerClass() != null)
            {
                classType = GameManager.playerManager.MainPlayer.getPlayerClass().playerClassType;
            }
            else
            {
                classType = PlayerClassType.ASSAULT;
            }
        }



        //Ability
        if (classType == PlayerClassType.ASSAULT)
        {
            abilityHUD.sprite = aAssault;
            weaponHUD.sprite = wAssault;
        }
        if (classType == PlayerClassType.MEDIC)
        {
            abilityHUD.sprite = aMedic;
            weaponHUD.sprite = wMedic;
        }
        if (classType == PlayerClassType.ENGINEER)
        {
            abilityHUD.sprite = aEngineer;
            weaponHUD.sprite = wEngineer;
        }
        if (classType == PlayerClassType.SNIPER)
        {
            abilityHUD.sprite = aSniper;
            weaponHUD.sprite = wSniper;
        }
        abilityShadowHUD.sprite = abilityHUD.sprite;
        abilityHighLight.sprite = abilityHUD.sprite;
    }

    #endregion

    #region Temporary functions
    ////////////////TEMPORARY FUNCTIONS////////////////
    public void EliminatedAnim()
    {
        // Picks a message by match type. Elimination modes show the spectating text and hide the
        // respawn button. Outdoor respawn modes point to the nearest respawn point. Indoor respawn
        // modes enable the revenge button. firstspawn is reset so the next countdown shows the
        // weapon again.
        if (gmInstance != null)
        {
            firstspawn = false;
            if (IZSingleton<GameManager>.Instance.matchRules.matchType == MatchType.TEAM_DEATHMATCH_ELIMINATION ||
                IZSingleton<GameManager>.Instance.matchRules.matchType == MatchType.DEATHMATCH_ELIMINATION)
            {
                eliminatedHUD.SpawnEliminated("YOU ARE SPECTATING UNTIL THE MATCH IS OVER");
                respawnButton.SetActive(false);
            }
            else if (outdoor)
            {
                eliminatedHUD.SpawnEliminated("GO TO THE NEAREST RESPAWN POINT");
                respawnButton.SetActive(false);
            }
            else
            {
                eliminatedHUD.SpawnEliminated("GO TO A SAFE POINT AND PRESS REVENGE TO RESPAWN");

                ActivateRevengeButton(true);
            }
        }
    }

    public void Respawn()
    {
        // Forwards to the eliminated panel only while that panel is active in the hierarchy.
        if (eliminatedHUD.gameObject.activeInHierarchy)
        {
            eliminatedHUD.Respawn();
        }
    }

    public void ExitAnimation()
    {
        GoOffline();
    }

    #endregion

    #region Button Interactions



    /// <summary>
    /// Shots are forwarded only with a GameManager in the PLAYING or GHOSTMODE state. Headshot and
    /// drone modes get only the pressed flag here.
    /// </summary>
    public void OnShootPressed()
    {
        isShootingButtonPressed = true;
        if (gmInstance != null)
        {
            if (IZSingleton<GameManager>.Instance.gameState == GameStates.PLAYING || IZSingleton<GameManager>.Instance.gameState == GameStates.GHOSTMODE)
            {
                GameManager.playerManager.startShoot();
            }
        }

    }

    public void OnShootReleased()
    {
        isShootingButtonPressed = false;
        if (gmInstance != null)
        {
            if (IZSingleton<GameManager>.Instance.gameState == GameStates.PLAYING || IZSingleton<GameManager>.Instance.gameState == GameStates.GHOSTMODE)
            {
                GameManager.playerManager.stopShoot();
            }
        }

    }

    public void OnReloadPressed()
    {

        if (gmInstance != null)
        {
            if (IZSingleton<GameManager>.Instance.gameState == GameStates.PLAYING || IZSingleton<GameManager>.Instance.gameState == GameStates.GHOSTMODE)
            {
                if (GameManager.playerManager.CanReload())
                {
                }
            }
        }

    }

    /// <summary>
    /// The reload happens on release, after CanReload agrees. The headshot and drone branches skip
    /// the game-state check.
    /// </summary>
    public void OnReloadReleased()
    {
        if (gmInstance != null)
        {
            if (IZSingleton<GameManager>.Instance.gameState == GameStates.PLAYING || IZSingleton<GameManager>.Instance.gameState == GameStates.GHOSTMODE)
            {
                if (GameManager.playerManager.CanReload())
                {
                    GameManager.playerManager.Reload();
                }
            }
        }
        else if (hsgmInstance != null)
        {
            if (HeadshotGameManager.playerManager.CanReload())
            {
                HeadshotGameManager.playerManager.Reload();
            }
        }
        else if (drgmInstance != null)
        {
            if (DroneGameManager.playerManager.CanReload())
            {
                DroneGameManager.playerManager.Reload();
            }
        }

    }

    /// <summary>
    /// isMain is true for any weapon whose WeaponName is not exactly "Hand Gun"; the comparison is
    /// ordinal and case-sensitive.
    /// </summary>
    public void MainOrSecondaryWeapon()
    {
        if (gmInstance != null)
        {
            if (IZSingleton<GameManager>.Instance.gameState == GameStates.PLAYING || IZSingleton<GameManager>.Instance.gameState == GameStates.GHOSTMODE)
            {
                weaponAnimator.isMain = GameManager.playerManager.CurrentWeapon.WeaponName != "Hand Gun";
            }
        }
        else if (hsgmInstance != null)
        {
            weaponAnimator.isMain = HeadshotGameManager.playerManager.CurrentWeapon.WeaponName != "Hand Gun";
        }
        else if (drgmInstance != null)
        {
            weaponAnimator.isMain = DroneGameManager.playerManager.CurrentWeapon.WeaponName != "Hand Gun";

        }

    }



    /// <summary>
    /// Each branch returns if the current weapon refuses to switch. Otherwise it equips the next
    /// weapon and resets its spawnMul. The ammo texts are then filled from CurrentWeapon, which by
    /// then refers to the newly equipped weapon.
    /// </summary>
    public void OnWeaponChanged()
    {
        if (gmInstance != null)
        {
            if (IZSingleton<GameManager>.Instance.gameState == GameStates.PLAYING || IZSingleton<GameManager>.Instance.gameState == GameStates.GHOSTMODE)
            {
                if (!GameManager.playerManager.CurrentWeapon.CanSwitch())
                {
                    return;
                }

                GameManager.playerManager.equipNextWeapon();
                GameManager.playerManager.CurrentWeapon.spawnMul = 1f;
                UpdateAmmoCount(GameManager.playerManager.CurrentWeapon.CurrentAmmoCount, GameManager.playerManager.CurrentWeapon.NumberOfClips, GameManager.playerManager.CurrentWeapon.MagazineCapacity, GameManager.playerManager.CurrentWeapon.MaxClips);
            }
        }
        else if (hsgmInstance != null)
        {
            if (!HeadshotGameManager.playerManager.CurrentWeapon.CanSwitch())
            {
                return;
            }

            HeadshotGameManager.playerManager.equipNextWeapon();
            HeadshotGameManager.playerManager.CurrentWeapon.spawnMul = 1f;
            UpdateAmmoCount(HeadshotGameManager.playerManager.CurrentWeapon.CurrentAmmoCount, HeadshotGameManager.playerManager.CurrentWeapon.NumberOfClips, HeadshotGameManager.playerManager.CurrentWeapon.MagazineCapacity, HeadshotGameManager.playerManager.CurrentWeapon.MaxClips);
        }
        else if (drgmInstance != null)
        {
            if (!DroneGameManager.playerManager.CurrentWeapon.CanSwitch())
            {
                return;
            }

            DroneGameManager.playerManager.equipNextWeapon();
            DroneGameManager.playerManager.CurrentWeapon.spawnMul = 1f;
            UpdateAmmoCount(DroneGameManager.playerManager.CurrentWeapon.CurrentAmmoCount, DroneGameManager.playerManager.CurrentWeapon.NumberOfClips, DroneGameManager.playerManager.CurrentWeapon.MagazineCapacity, DroneGameManager.playerManager.CurrentWeapon.MaxClips);
        }
    }

    /// <summary>
    /// Marks the ability button pressed unless the ability is cooling down; the ability itself is
    /// dropped on release. The animator speed is 1 / (cooldown * 1.6): a 10 second cooldown gives 1
    /// / 16 = 0.0625.
    /// </summary>
    public void OnAbilityPressed()
    {
        if (gmInstance != null)
        {
            if (IZSingleton<GameManager>.Instance.gameState != GameStates.PLAYING)
            {
                return;
            }

            if (!ability.clicked)
            {
                if (GameManager.playerManager.CurrentAbility.AbilityCoolDown)
                {
                    return;
                }

                ability.GetComponent<Animator>().SetFloat("AbilityCoolDown", 1 / (GameManager.playerManager.CurrentAbility.abilityCooldownTime * 1.6f));
                ability.clicked = true;

            }
        }
    }

    /// <summary>
    /// Drops the ability only for a press that was accepted and only if no cooldown started in
    /// between; in that case clicked stays set.
    /// </summary>
    public void OnAbilityReleased()
    {
        if (gmInstance != null)
        {
            if (IZSingleton<GameManager>.Instance.gameState != GameStates.PLAYING)
            {
                return;
            }

            if (ability.clicked)
            {
                if (GameManager.playerManager.CurrentAbility.AbilityCoolDown)
                {
                    return;
                }

                ability.clicked = false;
                GameManager.playerManager.dropPrimaryAbility();
            }
        }
    }

    /// <summary>
    /// Clears the current ability's cooldown flag, so OnAbilityPressed and OnAbilityReleased accept
    /// input again.
    /// </summary>
    public void AbilityCoolDown()
    {
        if (gmInstance != null)
        {
            if (GameManager.playerManager.CurrentAbility.AbilityCoolDown)
            {
                GameManager.playerManager.CurrentAbility.AbilityCoolDown = false;
            }
        }
    }

    /// <summary>
    /// Respawns only while the main player is dead, then disables the revenge button again.
    /// </summary>
    public void RespawnButton()
    {

        if (gmInstance != null)
        {
            if (GameManager.playerManager.isMainPlayerDead)
            {
                GameManager.playerManager.mainPlayerRespawn();
                ActivateRevengeButton(false);
            }
        }

    }

    #endregion


    #region Hud Overlay
    /// <summary>
    /// Keyboard shortcuts, checked every frame. Keys 4 and 5 toggle the medkit overlay, 6 and 7 the
    /// ammo-crate overlay. Return starts the countdown and Space toggles the HUD online state. I, O
    /// and P drive the eliminated panel, U adds a kill notification and Y fills sample ammo. L, M
    /// and K drive the test radar element.
    /// </summary>
    private void Update()
    {

        #region Debug Glow Overlay & Glow Sounds

        if (Input.GetKeyDown(KeyCode.Alpha4))
        {
            HudHealthOverlayActivation();
        }
        if (Input.GetKeyDown(KeyCode.Alpha5))
        {
            HudHealthOverlayDectivation();
        }

        if (Input.GetKeyDown(KeyCode.Alpha6))
        {
            AmmocrateOverlayActivation();
        }
        if (Input.GetKeyDown(KeyCode.Alpha7))
        {
            AmmocrateOverlayDectivation();

        }
        #endregion


        #region Debug Countdown
        if (Input.GetKeyDown(KeyCode.Return))
        {
            countdownHud.InitTimer();
        }
        #endregion

        #region Debug Hud GoOnline
        if (Input.GetKeyDown(KeyCode.Space))
        {
            if (isOnline)
            {
                isOnline = false;
                GoOffline();
            }
            else
            {
                isOnline = true;
                GoOnline();
            }
        }

        #endregion


        #region EliminationDebug


        if (Input.GetKeyDown(KeyCode.I))
        {
            eliminatedHUD.SpawnEliminated("YOU ARE SPECTATING UNTIL THE MATCH IS OVER");
        }
        if (Input.GetKeyDown(KeyCode.O))
        {
            eliminatedHUD.SpawnEliminated("GO TO THE NEAREST RESPAWN POINT");
        }
        if (Input.GetKeyDown(KeyCode.P))
        {
            eliminatedHUD.Respawn();
        }
        #endregion

        if (Input.GetKeyDown(KeyCode.U))
        {
            // The integer Random.Range excludes its maximum, so the killer is Player1 to Player9
            // and the victim is the next number, up to Player10.
            int target = Random.Range(1, 10);
            KillNotification("Player" + target, "Player" + (target + 1));
        }




        if (Input.GetKeyDown(KeyCode.Y))
        {
            // Shows "035" bullets, "04" clips, "064" per clip and "05" max clips.
            UpdateAmmoCount(35, 4, 64, 5);
        }

        if (Input.GetKeyDown(KeyCode.L))
        {
            UpdateElementOnRadar(testIndex, testType, testAngle, testDistance);
        }

        if (Input.GetKeyDown(KeyCode.M))
        {
            HideElementOnRadar(testIndex);
        }

        if (Input.GetKeyDown(KeyCode.K))
        {
            killPlayer(testIndex);


        }
        if (Input.GetKeyDown(KeyCode.J))
        {


        }





    }
    #endregion

    #region Killfeed
    public void KillNotification(string killer, string killed)
    {
        // Each call adds a new entry under notificationArea; its lifetime is left to
        // KillNotificationCX.
        KillNotificationCX tmpNotification = Instantiate(notificationPrefab, notificationArea.transform).GetComponent<KillNotificationCX>();
        tmpNotification.SetNotificationString(killer, killed);
    }

    #endregion


    /// <summary>
    /// Turns on the core widgets. The reticle animator is skipped while the reticle is inactive in
    /// the hierarchy. Outdoor matches also bring the ability and radar buttons online.
    /// </summary>
    public void GoOnline()
    {
        shootButton.GoOnline();
        reloading.GoOnline();

        if (reticle.gameObject.activeInHierarchy)
        {
            reticle.SetBool("IsOnline", true);
        }

        healthAnimator.SetBool("IsOnline", true);
        weaponAnimator.GoOnline();
        

        if (outdoor)
        {
            ActivateOutdoorHUD();
        }
    }

    public void ActivateOutdoorHUD()
    {
        ability.GoOnline();
        radarButton.GoOnline();
    }


    /// <summary>
    /// Takes the radar button offline in every match, plays the deactivation sound, and in outdoor
    /// matches also takes the ability button offline.
    /// </summary>
    public void GoOffline()
    {
        shootButton.GoOffline();
        radarButton.GoOffline();

        if (reticle.gameObject.activeInHierarchy)
        {
            reticle.SetBool("IsOnline", false);
        }

        healthAnimator.SetBool("IsOnline", false);
        weaponAnimator.GoOffline();
        reloading.GoOffline();
        IZSingleton<SoundManager>.Instance.HudDeactivationSFX();

        if (outdoor)
        {
            DeactivateOutdoorHUD();
        }

    }

    /// <summary>
    /// Tweens only the arrow's alpha over 0.5 seconds, keeping the RGB captured at call time. It
    /// always starts from 0 or 1, so a call made mid-fade jumps to that start value.
    /// </summary>
    public void activateHitArrow(bool active)
    {


        Color arrowColor = directionArrow.color;

        float initialOpacity;
        float finalOpacity;

        if (active)
        {
            initialOpacity = 0;
            finalOpacity = 1;
        }
        else
        {
            initialOpacity = 1;
            finalOpacity = 0;
        }

        DOTween.To(x => { directionArrow.color = new Color(arrowColor.r, arrowColor.g, arrowColor.b, x); }, initialOpacity, finalOpacity, 0.5f);
    }

    /// <summary>
    /// Sets world-space rotation on the pivot, unlike rotateHeading, which sets local rotation.
    /// </summary>
    public void changeHitArrowRotation(float angle)
    {
        arrowPivot.eulerAngles = new Vector3(0, 0, angle);
    }

    public void DeactivateOutdoorHUD()
    {
        ability.GoOffline();

        radarButton.GoOffline();

    }

    /// <summary>
    /// Creates a new floater under floaterStart when there is none or the current one reports
    /// destroyme. Otherwise it passes the new value to the existing floater; any accumulation is
    /// left to FloaterManager.
    /// </summary>
    public void SpawnFloater(int Dmg)
    {
        if (currentFloater == null || currentFloater.destroyme == true)
        {
            GameObject temp = Instantiate(floaterPrefab, floaterStart);  //This creates the clone
            valueDmg = Dmg;
            currentFloater = temp.GetComponent<FloaterManager>();    //get Script
            currentFloater.UpdateValue(valueDmg);
            currentFloater.start = floaterStart;
            currentFloater.target = floaterEnd;
            currentFloater.StartFloater();
        }
        else
        {
            valueDmg = Dmg;
            currentFloater.UpdateValue(valueDmg);
        }
    }

    void PlaySfxInit()
    {
        IZSingleton<SoundManager>.Instance.HudInit2();
        IZSingleton<SoundManager>.Instance.HudInit3();

    }

    /// <summary>
    /// Sets the reticle animator's IsAiming parameter to true; the call is skipped while the
    /// reticle is inactive in the hierarchy.
    /// </summary>
    public void HideReticle()
    {
        if (!reticle.gameObject.activeInHierarchy)
        {
            return;
        }
        reticle.SetBool("IsAiming", true);
    }

    public void ShowReticle()
    {
        if (!reticle.gameObject.activeInHierarchy)
        {
            return;
        }
        reticle.SetBool("IsAiming", false);
    }



    /// <summary>
    /// The popup is addressed by the ProfileMenu object's name. isProfileMenuActive stops a second
    /// show or hide from reaching PopupManager.
    /// </summary>
    public void ShowProfileMenu()
    {
        if (!isProfileMenuActive)
        {
            IZSingleton<PopupManager>.Instance.ShowCustomPopUp(ProfileMenu.gameObject.name);
            isProfileMenuActive = true;
        }

    }

    public void HideProfileMenu()
    {
        if (isProfileMenuActive)
        {
            IZSingleton<PopupManager>.Instance.HideCustomPopUp(ProfileMenu.gameObject.name);
            isProfileMenuActive = false;
        }
    }

    #region Update Ammo Count
    /// <summary>
    /// Zero-pads the values: 7 bullets become "007" and 3 clips become "03". Wider values keep
    /// every digit, so 1234 stays "1234". The catch logs an error when a text reference is missing
    /// instead of throwing.
    /// </summary>
    public void UpdateAmmoCount(int currentBullets, int nClip, int clipsize, int maxclip)
    {
        try
        {
            currentClip.text = nClip.ToString("00");
            currentAmmo.text = currentBullets.ToString("000");
            maxAmmo.text = clipsize.ToString("000");
            maxClip.text = maxclip.ToString("00");
        }
        catch (System.Exception)
        {
            Debug.LogError("Error updating texts on UpdateAmmoCount");
        }

    }

    /// <summary>
    /// The clip counts arrive as strings and are shown verbatim, which lets callers display
    /// non-numeric text there.
    /// </summary>
    public void UpdateAmmoCount(int currentBullets, string nClip, int clipsize, string maxclip)
    {
        try
        {
            currentClip.text = nClip;
            currentAmmo.text = currentBullets.ToString("000");
            maxAmmo.text = clipsize.ToString("000");
            maxClip.text = maxclip;
        }
        catch (System.Exception)
        {
            Debug.LogError("Error updating texts on UpdateAmmoCount");
        }

    }
    #endregion

    public int LastDamageValue
    {
        get
        {
            return valueDmg;
        }
    }

    public void ResetDamageValue()
    {
        valueDmg = 0;
    }

    #region HUD Management

    /// <summary>
    /// Outside the PLAYING state it destroys the current floater and returns. The drone check runs
    /// only when neither GameManager nor HeadshotGameManager was found, and it reads the
    /// DroneGameManager singleton directly.
    /// </summary>
    public void ShowDamageNotification(int damage)
    {
        if (gmInstance != null)
        {
            if (gmInstance.gameState != GameStates.PLAYING)
            {
                if (currentFloater != null)
                {
                    Destroy(currentFloater);
                }
                return;
            }
        }
        else if (hsgmInstance != null)
        {
            if (IZSingleton<HeadshotGameManager>.Instance.gameState != GameStates.PLAYING)
            {
                if (currentFloater != null)
                {
                    Destroy(currentFloater);
                }
                return;
            }
        }
        else if (IZSingleton<DroneGameManager>.Instance.gameState != GameStates.PLAYING)
        {
            if (currentFloater != null)
            {
                Destroy(currentFloater);
            }
            return;
        }

        Debug.Log("[Match] ShowDamageNotification Launched");
        SpawnFloater(damage);
    }


    /// <summary>
    /// Three-digit zero padding, with a logged error instead of an exception when a text reference
    /// is missing.
    /// </summary>
    public void InitLife(int health, int shield)
    {
        try
        {
            this.health.text = health.ToString("000");
            armor.text = shield.ToString("000");
        }
        catch (System.Exception)
        {
            Debug.LogError("Error updating texts on InitLife");

        }
    }

    /// <summary>
    /// Same formatting as InitLife but without the try/catch, so a missing text throws.
    /// </summary>
    public void OnHit(int health, int shield)
    {
        this.health.text = health.ToString("000");
        armor.text = shield.ToString("000");

        Debug.Log("TriggerCameraBlood");
    }

    public void setHealth(int health)
    {
        this.health.text = health.ToString("000");
    }

    public void setShield(int shield)
    {
        this.armor.text = shield.ToString("000");
    }

    /// <summary>
    /// The cast binds before the division, so the timer is cut to whole seconds. For 125.7, (int)
    /// gives 125, which shows as "02:05". A negative time such as -5 shows as "00:-05".
    /// </summary>
    public void UpdateTimer(float timerVal)
    {

        if (timer != null)
        {
            int minutes = (int)timerVal / 60;
            int seconds = (int)timerVal % 60;
            timer.text = minutes.ToString("00") + ":" + seconds.ToString("00");
        }
    }

    public void setCClip(int cClip)
    {
        this.currentClip.text = cClip.ToString("00");
    }

    public void setClipSize(int cClipSize)
    {
        this.maxAmmo.text = cClipSize.ToString("000");
    }

    public void setMaxClip(int maxClip)
    {
        this.maxClip.text = maxClip.ToString("00");
    }

    /// <summary>
    /// Sets the clip count and the current bullet count in one call.
    /// </summary>
    public void Reload(int nClip, int maxBullet)
    {
        this.currentClip.text = nClip.ToString("00");
        this.currentAmmo.text = maxBullet.ToString("000");
    }
    #endregion


    /// <summary>
    /// Takes the timer overlay's color as the base for all five overlays and sets the green target.
    /// It tweens from base to target over 0.5 seconds, then GlowOverlay pulses until deactivation.
    /// While GlowActive is set, an ammo-crate activation is ignored.
    /// </summary>
    public void HudHealthOverlayActivation()
    {
        if (!GlowActive)
        {
            StartColor = overlayTimer.color;
            StartMedkitAudio();
            OverlayColor = new Color(0f, 1f, 0.55f, 1f);  //Medkit glow color

            GlowActive = true;

            DOTween.To(x =>
            { SetAttributeForGlow(x); }, 0f, 1f, 0.5f).OnComplete(
                   () =>
                   {
                       StartCoroutine(GlowOverlay());
                   }
               );

        }

    }

    /// <summary>
    /// Fades the health number in and then out over 0.5 seconds each. HealthGlow makes calls within
    /// that second do nothing, including their sound.
    /// </summary>
    public void HealthValueIncrease()
    {
        if (!HealthGlow)
        {
            HealthGlow = true;
            MedkitUpdateHealth();
            DOTween.To(x =>
            { HealthGlowNumber.color = new Color(0.65f, 1f, 0.5f, x); }, 0f, 1f, 0.5f).OnComplete(
                       () =>
                       {
                           DOTween.To(x =>
                           { HealthGlowNumber.color = new Color(0.65f, 1f, 0.5f, x); }, 1f, 0f, 0.5f).OnComplete(
                               () =>
                               {
                                   HealthGlow = false;
                               }
                           );
                       }
                   );
        }
    }

    /// <summary>
    /// Same pulse as HealthValueIncrease, applied to the ammo number and guarded by AmmoGlow.
    /// </summary>
    public void AmmoValueIncrease()
    {
        if (!AmmoGlow)
        {
            AmmoGlow = true;
            AmmocrateUpdateAudio();
            DOTween.To(x =>
            { AmmoGlowNumber.color = new Color(0.8f, 1f, 0.25f, x); }, 0f, 1f, 0.5f).OnComplete(
                       () =>
                       {
                           DOTween.To(x =>
                           { AmmoGlowNumber.color = new Color(0.8f, 1f, 0.25f, x); }, 1f, 0f, 0.5f).OnComplete(
                               () =>
                               {
                                   AmmoGlow = false;
                               }
                           );
                       }
                   );
        }
    }

    /// <summary>
    /// Clearing GlowActive ends the GlowOverlay loop, and the tween fades from the last
    /// OverlayValue back to the base color. If this runs before the activation tween completes, its
    /// OnComplete still starts GlowOverlay, which exits at once because GlowActive is false.
    /// </summary>
    public void HudHealthOverlayDectivation()
    {
        if (GlowActive)
        {
            GlowActive = false;
            StopMedkitAudio();
            DOTween.To(x =>
            { SetAttributeForGlow(x); }, OverlayValue, 0f, 0.5f);

        }
    }

    /// <summary>
    /// Same flow as the medkit overlay with the amber target color. It also shares the GlowActive
    /// guard, so it is ignored while the medkit glow runs.
    /// </summary>
    public void AmmocrateOverlayActivation()
    {
        if (!GlowActive)
        {
            StartColor = overlayTimer.color;
            OverlayColor = new Color(1f, 0.75f, 0f, 1f);  //Ammocrate glow color

            GlowActive = true;
            StartAmmocrateAudio();

            DOTween.To(x =>
            { SetAttributeForGlow(x); }, 0f, 1f, 0.5f).OnComplete(
                       () =>
                       {
                           StartCoroutine(GlowOverlay());
                       }
                   );

        }

    }

    public void AmmocrateOverlayDectivation()
    {
        if (GlowActive)
        {
            GlowActive = false;
            StopAmmocrateAudio();
            DOTween.To(x =>
            { SetAttributeForGlow(x); }, OverlayValue, 0f, 0.5f);

        }
    }

    /// <summary>
    /// At x = 0 all five overlays show StartColor and at x = 1 they show OverlayColor; Color.Lerp
    /// clamps x to that range.
    /// </summary>
    private void SetAttributeForGlow(float x)
    {
        overlayTimer.color = Color.Lerp(StartColor, OverlayColor, x);
        overlayHealth.color = Color.Lerp(StartColor, OverlayColor, x);
        overlayWeapon.color = Color.Lerp(StartColor, OverlayColor, x);
        overlayRadar.color = Color.Lerp(StartColor, OverlayColor, x);
        overlayShoot.color = Color.Lerp(StartColor, OverlayColor, x);
    }

    /// <summary>
    /// OverlayValue = 1 - 0.5 * sin²(t) swings between 1 and 0.5 with a period of π seconds; at t ≈
    /// 1.57 it reaches 0.5. It starts at 1, matching the end of the activation tween, so the pulse
    /// begins without a jump.
    /// </summary>
    IEnumerator GlowOverlay()
    {
        float t = 0;

        while (GlowActive)
        {
            OverlayValue = 1f - ((Mathf.Pow(Mathf.Sin(t), 2f)) * 0.5f);

            overlayTimer.color = Color.Lerp(StartColor, OverlayColor, OverlayValue);
            overlayHealth.color = Color.Lerp(StartColor, OverlayColor, OverlayValue);
            overlayWeapon.color = Color.Lerp(StartColor, OverlayColor, OverlayValue);
            overlayRadar.color = Color.Lerp(StartColor, OverlayColor, OverlayValue);
            overlayShoot.color = Color.Lerp(StartColor, OverlayColor, OverlayValue);

            t += Time.deltaTime;
            yield return null;
        }

    }

    #region Countdown Audio
    /// <summary>
    /// Resets ts and starts cdsfx. cdsfx never lowers ts itself and depends on CountdownUpdate
    /// rewriting it every frame.
    /// </summary>
    public void CountdownSFX()
    {
        ts = 11;
        IZSingleton<SoundManager>.Instance.AppearCount();
        StartCoroutine(cdsfx());


    }

    /// <summary>
    /// Once per second it plays Count10To4 for 3 to 9, AppearCount2 and then Count3To1 at 2, and
    /// Count3To1 at 1. After ts reaches 0 it plays Count3To1 once more.
    /// </summary>
    IEnumerator cdsfx()
    {
        while (ts > 0)
        {
            if (ts <= 9 && ts >= 3)
            {
                IZSingleton<SoundManager>.Instance.Count10To4();
            }
            if (ts == 2)
            {
                IZSingleton<SoundManager>.Instance.AppearCount2();
            }
            if (ts <= 2 && ts >= 1)
            {
                IZSingleton<SoundManager>.Instance.Count3To1();
            }

            yield return new WaitForSeconds(1);
        }
        IZSingleton<SoundManager>.Instance.Count3To1();
    }

    #endregion

    /// <summary>
    /// Each step fires once when the countdown first reaches its threshold. At 8.6 seconds ts
    /// becomes 8 and the weapon is shown; the color effect waits until 4 seconds and GoOnline until
    /// 2.
    /// </summary>
    internal void CountdownUpdate(float time)
    {
        countdownHud.UpdateTimer(time);
        ts = (int)time;
        if (!firstspawn && time <= 9)
        {
            ShowWeapon(true);
            firstspawn = true;
        }
        if (!gocolor && time <= 4)
        {
            GoColor();
            gocolor = true;
        }
        // hudonline is not set here, so GoOnline runs on every call at or below 2 seconds.
        if (!hudonline && time <= 2)
        {
            GoOnline();
        }
    }

    /// <summary>
    /// Performs the countdown's weapon and HUD steps at once, without the countdown.
    /// </summary>
    public void QuickRespawn()
    {
        ShowWeapon(true);
        GoOnline();
    }

    public void SetVerticalOffset(float VerticalOffset)
    {
        cameraPreview.SetVOffset(VerticalOffset);
    }

    /// <summary>
    /// Sets the camera preview zoom to SniperZoomLevel while aiming and back to 1 otherwise,
    /// passing true as the second argument in both cases.
    /// </summary>
    public void SetSniperZoomAim(bool IsAiming)
    {
        if (IsAiming)
        {
            cameraPreview.SetZoomLevel(SniperZoomLevel, true);
        }
        else
        {
            cameraPreview.SetZoomLevel(1f, true);
        }
    }

    /// <summary>
    /// Two-digit padding, so 7 shows as "07"; scores of 100 or more keep all three digits.
    /// </summary>
    public void UpdateScore(int myScore, int theirScore)
    {

        this.myScore.text = myScore.ToString("00");
        this.enemyScore.text = theirScore.ToString("00");
    }

}
