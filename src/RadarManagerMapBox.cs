/*
 * Draws a Mapbox map as either a radar or a large map, and places icons on it for other players,
 * dropped abilities and respawn points by converting latitude and longitude into map world
 * positions. Start or startNow runs InitMaps, which finds the map and the main player icon,
 * prepares the avatar lists and launches loadMap. Once loading reports full progress, IsLoaded is
 * set and Update begins moving the other players each frame. Positions are also passed to the
 * IngameHud singleton, together with the main player icon's position. Match rules from GameManager
 * decide which abilities, players and respawn points are shown, and the map mode decides the
 * camera setup and whether players are refreshed.
 */
using static DataEntities;
using Drasania.Map;
using FenteVel.Entities;
using Mapbox.Unity.Map;
using Mapbox.Unity.Utilities;
using Mapbox.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Singleton through IZSingleton. Inspector fields supply the prefabs, containers and cameras,
/// while map and MainPlayerIcon are looked up during InitMaps when left empty.
/// </summary>
public class RadarManagerMapBox : IZSingleton<RadarManagerMapBox>
{
    /// <summary>
    /// Current touch gesture on the map. ChangeGestureRadarState only lets it leave None or return
    /// to None.
    /// </summary>
    public enum GestureRadarState
    {
        None,
        Panning,
        Zooming,
        MovingRespawn
    }

    /// <summary>
    /// Selects how the map is used. MiniRadar and BigMapInGame refresh other players in Update,
    /// BigMapHostConfig does not, and InitMaps sets up the map camera and respawn points
    /// differently for each mode.
    /// </summary>
    public enum MapMode
    {
        MiniRadar,
        BigMapInGame,
        BigMapHostConfig
    }

    public MapMode mapMode;
    public bool startAutomatically = true;
    public GameObject MainPlayerIcon;
    [HideInInspector]
    public GestureRadarState gestureRadarState;
    /// <summary>
    /// Keyed by player id and read by UpdatePlayerLocation.
    /// </summary>
    private Dictionary<int, Transform> players = new Dictionary<int, Transform>();
    private bool isBigMapHostConfigStarted;
    public bool showMapOnLoadFinished = true;
    private GameObject hudradar;
    public GameObject radarPointsContainer;
    public GameObject playersContainer;
    public GameObject respawnPointsContainer;
    public GameObject abilityPointsContainer;
    public bool rotatePrefab;
    public bool respawnPointMovable;
    public GameObject RADAROtherPlayersPrefab;
    public Sprite otherPlayerIcon;
    public Sprite deadPlayerIcons;
    public GameObject BIGMAPPrefabPlayerIcon;
    public GameObject genericprefabAbility;
    public GameObject empPrefabAbility;
    public GameObject claymorePrefabAbility;
    public GameObject medikitPrefabAbility;
    public GameObject ammoPrefabAbility;
    public GameObject prefabRespawnPointTeamAIcon;
    public GameObject prefabRespawnPointTeamBIcon;
    public GameObject waitForMap;
    public Text number;
    public GameObject mapboxContainer;
    /// <summary>
    /// Indexed by the integer value of a player's team in UpdateOthersPosition, so it needs an
    /// entry for every team value in use.
    /// </summary>
    public Color[] colors;
    [HideInInspector]
    public float defaultZoomSize;
    public Camera mapCamera;
    public Camera mapUICamera;

    public AbstractMap map;
    /// <summary>
    /// Created in InitMaps. Icons are matched by a name built from the player name and id, so the
    /// format must stay identical where the name is built and where it is searched.
    /// </summary>
    private List<GameObject> othersAvatar_BIGMAP;
    private List<GameObject> othersAvatar_RADAR;

    /// <summary>
    /// Created on the first accepted drop in OnAbilityDrop; entries are only ever added.
    /// </summary>
    private List<PlayerAbility> abilities;

    /// <summary>
    /// Set once by OnMapLoadingProgress; Update does nothing until it is true.
    /// </summary>
    public bool IsLoaded;

    private PlayerManager playerManager;

    private Mapbox.Unity.Map.AbstractTileProvider tileprovider;

    /// <summary>
    /// Running sum of the progress deltas given to updateLoadingProgress.
    /// </summary>
    private float actualProgress;

    /// <summary>
    /// Heading at the last radar refresh in Update, compared with the current heading so that
    /// changes of 2 degrees or less are skipped.
    /// </summary>
    private float prev_heading;

    /// <summary>
    /// State changes only go from None to a gesture, or from a gesture back to None. A direct
    /// switch such as Panning to Zooming is ignored, so the state stays Panning until None is
    /// passed first.
    /// </summary>
    public void ChangeGestureRadarState(GestureRadarState _nextState)
    {
        if (gestureRadarState == GestureRadarState.None && _nextState != GestureRadarState.None)
        {
            gestureRadarState = _nextState;
        }
        else if (gestureRadarState != GestureRadarState.None && _nextState == GestureRadarState.None)
        {
            gestureRadarState = GestureRadarState.None;
        }

    }

    #region MapRenderingEvents
    /// <summary>
    /// Marks the map as loaded the first time progress reaches 1; later calls change nothing, even
    /// with progress 1. It also hides the waitForMap overlay when one is assigned.
    /// </summary>
    public void OnMapLoadingProgress(float progress)
    {
        if (progress >= 1f && !IsLoaded)
        {
            IsLoaded = true;
            switch (mapMode)
            {
                case MapMode.MiniRadar:
                    break;
                case MapMode.BigMapInGame:
                    break;
                case MapMode.BigMapHostConfig:
                    break;
            }


            if (waitForMap != null)
            {
                waitForMap.SetActive(false);
            }
            if (showMapOnLoadFinished)
            {
            }
        }
    }
    #endregion
    /// <summary>
    /// The mode is changed before UpdateCamera because UpdateCamera reads mapMode to decide whether
    /// to clear the camera's render texture.
    /// </summary>
    public void SwitchToBigMapInGame()
    {

        ChangeMapMode(MapMode.BigMapInGame);
        UpdateCamera();
        ResetCameraSize();
        ResetCameraPosition();
    }

    public void SwitchToMiniRadar()
    {

        ChangeMapMode(MapMode.MiniRadar);
        UpdateCamera();
        ResetCameraSize();
        ResetCameraPosition();
    }

    /// <summary>
    /// Entry point for host configuration screens. It returns early when isBigMapHostConfigStarted
    /// is set, and otherwise runs InitBigMapHostConf.
    /// </summary>
    public void InitManualyBigMapHostConf()
    {
        Debug.Log("initing RadarManager");

        if (isBigMapHostConfigStarted)
        {
            Debug.Log("radarmanager already inited");
            return;
        }

        InitBigMapHostConf();
    }

    #region GameEvents
    public void UpdatePlayerLocation(PlayerLocationData playerLocationData)
    {

        Debug.Log("[Radar]" + playerLocationData.coordinates + "  " + playerLocationData.playerID);
        Vector3 targetPosition = Vector3.zero;
        targetPosition = playerLocationData.coordinates.convertCoordinateToVector();
        // The converted height is replaced by a fixed 2000, so the icon sits at that height
        // whatever the conversion returns.
        targetPosition.y = 2000;

        // Only players that already have a key in players are moved.
        Transform playerTransform;
        if (players.TryGetValue(playerLocationData.playerID, out playerTransform))
        {
            playerTransform.position = targetPosition;
        }

    }

    public void OnPlayerAdd(Person player)
    {
    }

    public void OnPlayerRemove(Person player)
    {
    }

    public void UpdateEnemyVisibility(int playerID)
    {

    }

    public void OnPlayerDeath(int playerID)
    {
    }

    public void OnPlayerRespawn(int playerID)
    {
    }

    /// <summary>
    /// Shows a dropped ability on the map and on the HUD radar, in outdoor matches only. In team
    /// modes a drop is kept only when its owner is on the main player's team; in deathmatch modes,
    /// only when the main player owns it. Other match types keep every drop. Uses playerManager,
    /// which InitMaps sets.
    /// </summary>
    public void OnAbilityDrop(PlayerAbility ability)
    {


        if (IZSingleton<GameManager>.Instance.matchRules.placeType != PlaceType.OUTDOOR)
        {
            return;
        }

        if (abilities == null)
        {
            abilities = new List<PlayerAbility>();
        }


        if (
            IZSingleton<GameManager>.Instance.matchRules.matchType == MatchType.TEAM_DEATHMATCH_ELIMINATION ||
            IZSingleton<GameManager>.Instance.matchRules.matchType == MatchType.TEAM_DEATHMATCH_RESPAWN
        )
        {
            if (IZSingleton<GameManager>.Instance.PlayerList[ability.ownerID].team != playerManager.MainPlayer.team)
            {
                return;
            }
        }
        
        if (
            IZSingleton<GameManager>.Instance.matchRules.matchType == MatchType.DEATHMATCH_RESPAWN ||
            IZSingleton<GameManager>.Instance.matchRules.matchType == MatchType.DEATHMATCH_ELIMINATION
        )
        {
            if (IZSingleton<GameManager>.Instance.PlayerList[ability.ownerID].userID != playerManager.MainPlayer.userID)
            {
                return;
            }
        }

        // The ability is recorded only after the match filters above have passed.
        abilities.Add(ability);

        GameObject _target = null;

        IngameHud.RadarElementType rType = IngameHud.RadarElementType.ally;

        // Known types get their own prefab and radar type. Any other type uses the generic prefab
        // and keeps the ally radar type set above.
        switch (ability.abilityType)
        {
            case AbilityType.AMMOKIT:
                _target = UnityEngine.Object.Instantiate(ammoPrefabAbility);
                rType = IngameHud.RadarElementType.ammocrate;
                break;

            case AbilityType.CLAYMORE:
                _target = UnityEngine.Object.Instantiate(claymorePrefabAbility);
                rType = IngameHud.RadarElementType.claymore;
                break;

            case AbilityType.EMP:
                _target = UnityEngine.Object.Instantiate(empPrefabAbility);
                rType = IngameHud.RadarElementType.EMP;
                break;

            case AbilityType.MEDIKIT:
                _target = UnityEngine.Object.Instantiate(medikitPrefabAbility);
                rType = IngameHud.RadarElementType.medikit;
                break;

            default:
                _target = UnityEngine.Object.Instantiate(genericprefabAbility);
                break;
        }

        // Latitude and longitude become a world position relative to the map's Mercator center and
        // world scale, laid on the x-z plane with y at 0.
        Vector3 originalPosition = new Mapbox.Utils.Vector2d(
            (float)ability.location.latitude,
            (float)ability.location.longitude
        ).GeoToWorldPosition(map.CenterMercator, map.WorldRelativeScale)
        .ToVector3xz();

        _target.transform.parent = abilityPointsContainer.transform;
        _target.transform.position = originalPosition;
        // The name joins abilityName and id. OnAbilityExpired finds the icon by this exact name,
        // and the HUD radar uses it as the element id.
        _target.name = ability.abilityName + ability.id;

        UpdateElementOnRadar(_target.name, rType, originalPosition);
        // The rotation is set after the HUD update and does not change the position already passed
        // there.
        _target.transform.localEulerAngles = new Vector3(90f, 0f, 0f);
    }


    /// <summary>
    /// Passes the element's position to the HUD together with the main player icon's position, so
    /// MainPlayerIcon must be assigned before any call.
    /// </summary>
    void UpdateElementOnRadar(string id, IngameHud.RadarElementType rt, Vector3 pos)
    {
        IZSingleton<IngameHud>.Instance.UpdateElementOnRadar(id, rt, pos, MainPlayerIcon.transform.position);
    }

    /// <summary>
    /// Angle on the x-z plane from vec1 to vec2, measured from +x toward +z, in the range -π to π.
    /// With vec1 at the origin and vec2 at (1, 0, 1), the result is π/4.
    /// </summary>
    public static float AngleInRad(Vector3 vec1, Vector3 vec2)
    {
        return Mathf.Atan2(vec2.z - vec1.z, vec2.x - vec1.x);
    }

    /// <summary>
    /// Same angle in degrees; the (1, 0, 1) example gives 45.
    /// </summary>
    public static float AngleInDeg(Vector3 vec1, Vector3 vec2)
    {
        return AngleInRad(vec1, vec2) * 180 / Mathf.PI;
    }

    /// <summary>
    /// Finds the icon by the name OnAbilityDrop gave it. GameObject.Find only returns active
    /// objects, so an inactive or already destroyed icon is skipped.
    /// </summary>
    public void OnAbilityExpired(PlayerAbility ability)
    {
        GameObject temp = GameObject.Find(ability.abilityName + ability.id);
        Debug.Log("destroying " + ability.abilityName + ability.id + " that " + ((temp != null) ? "exists" : "does not exists"));
        if (temp != null)
        {
            GameObject.Destroy(temp);
        }
    }

    #endregion

    /// <summary>
    /// Starts on its own only for outdoor matches that have match rules; startNow skips both checks
    /// and the startAutomatically flag.
    /// </summary>
    private void Start()
    {
        if (startAutomatically && IZSingleton<GameManager>.Instance.matchRules != null &&
            IZSingleton<GameManager>.Instance.matchRules.placeType == PlaceType.OUTDOOR)
        {
            StartCoroutine(InitMaps());
        }
    }

    public void startNow()
    {
        StartCoroutine(InitMaps());
    }

    /// <summary>
    /// All setup runs in the first frame, and the coroutine yields once at the end. The location
    /// subscription added here is removed in OnDestroy.
    /// </summary>
    IEnumerator InitMaps()
    {
        playerManager = UnityEngine.Object.FindObjectOfType<PlayerManager>();
        mapboxContainer.SetActive(true);
        LocationManager.Instance.onPlayerLocationChanged += this.onPlayerLocationChanged;
        // An unassigned map is taken from the children and then activated, which lets loadMap's
        // wait on isActiveAndEnabled end.
        if (map == null)
        {
            map = transform.GetComponentInChildren<AbstractMap>();
        }
        map.gameObject.SetActive(true);

        Debug.Log("starting with mapmode: " + mapMode);

        switch (mapMode)
        {
            case MapMode.MiniRadar:
                break;
            case MapMode.BigMapHostConfig:
                mapCamera.gameObject.SetActive(true);
                break;
            // In the in-game big map the map camera is turned off, and respawn points are built
            // five seconds later through Invoke. Invoke finds the method by its name string, so
            // renaming CreateRespawnPointsFromMatchRules breaks this call.
            case MapMode.BigMapInGame:
                mapCamera.gameObject.SetActive(false);
                Invoke("CreateRespawnPointsFromMatchRules", 5);

                break;
        }

        // Falls back to the object tagged Player; onPlayerLocationChanged retries the same lookup
        // later if it is still missing.
        if (MainPlayerIcon == null)
        {
            Debug.Log("--> MainPlayerIcon is " + MainPlayerIcon);
            MainPlayerIcon = GameObject.FindGameObjectWithTag("Player");
        }

        if (playersContainer != null)
        {
            playersContainer.SetActive(true);
        }

        // The lists are created before loadMap starts. Update cannot reach them earlier because
        // IsLoaded stays false until loadMap finishes.
        this.othersAvatar_BIGMAP = new List<GameObject>();
        this.othersAvatar_RADAR = new List<GameObject>();

        StartCoroutine(this.loadMap());


        resolveHudRadar();

        // The HUD radar is looked up again after every scene change.
        SceneManager.activeSceneChanged += OnSceneChanged;
        yield return null;
    }

    void OnDestroy()
    {
        // Removes the handler added in InitMaps so LocationManager stops calling into a destroyed
        // component.
        LocationManager.Instance.onPlayerLocationChanged -= this.onPlayerLocationChanged;
    }

    /// <summary>
    /// Retries finding the main player icon by the Player tag whenever it is still missing.
    /// </summary>
    void onPlayerLocationChanged(Coordinates coord)
    {

        if (MainPlayerIcon == null)
        {
            Debug.Log(this.name);
            Debug.Log("MainPlayerIcon is " + MainPlayerIcon);
            MainPlayerIcon = GameObject.FindGameObjectWithTag("Player");
            Debug.Log("MainPlayerIcon now is " + MainPlayerIcon);
        }
    }

    /// <summary>
    /// Waits until the map is active and enabled, reads its tile provider, and shows each added
    /// tile's X and Y in the number text. Loading is then declared complete after a fixed
    /// one-second wait by passing 1 to OnMapLoadingProgress.
    /// </summary>
    IEnumerator loadMap()
    {

        while (!map.isActiveAndEnabled)
        {
            yield return null;
        }

        Debug.Log("calling RadarManagerMapBox loadMap()");

        this.tileprovider = this.map._tileProvider;

     
        this.tileprovider.OnTileAdded += tileId => 
        {
            if(number != null)
            {
                number.text = "loading: " + tileId.X + "/" + tileId.Y;
            }

        };

        

        yield return new WaitForSeconds(1f);

        this.OnMapLoadingProgress(1);
    }

    /// <summary>
    /// Adds each delta to the running total. For example, deltas of 0.4 then 0.6 reach 1.0 and mark
    /// the map as loaded.
    /// </summary>
    void updateLoadingProgress(float progressDelta)
    {
        actualProgress += progressDelta;
        OnMapLoadingProgress(actualProgress);

    }

    void OnSceneChanged(Scene previousScene, Scene changedScene)
    {
        resolveHudRadar();
        Debug.Log("OnSceneChanged changedScene = " + changedScene.name);
    }

    /// <summary>
    /// Null when no active object named HUD_Radar exists; Update then skips the heading-based radar
    /// refresh.
    /// </summary>
    void resolveHudRadar()
    {
        hudradar = GameObject.Find("HUD_Radar");
    }

    /// <summary>
    /// Needs respawnPointsContainer and sets nothing up without it. Otherwise it stores the default
    /// camera size and shows the players container, so playersContainer must be assigned.
    /// </summary>
    void InitBigMapHostConf()
    {

        if (respawnPointsContainer == null)
        {
            return;
        }

        Debug.Log("initing BigMap");

        GetDefaultCameraSize();
        playersContainer.SetActive(true);
    }

    void GetDefaultCameraSize()
    {
        if (mapCamera != null)
        {
            defaultZoomSize = this.mapCamera.orthographicSize;
        }
    }

    void PrintTest()
    {
    }

    void ResetCameraPosition()
    {
    }

    void ResetCameraSize()
    {
    }

    /// <summary>
    /// Runs _action after _delay seconds; it must be started with StartCoroutine.
    /// </summary>
    IEnumerator InvokeDelayed(Action _action, float _delay)
    {
        yield return new WaitForSeconds(_delay);
        _action.Invoke();
    }

    /// <summary>
    /// Places two respawn icons on either side of the map center. i = 0 gets the team A prefab and
    /// an x offset of +20. i = 1 gets the team B prefab, or team A in DEATHMATCH_RESPAWN, and an x
    /// offset of -20. Each SpawnPointChooser receives the RespawnPointType with the same integer
    /// value as i.
    /// </summary>
    public void CreateDefaultRespawnPoints()
    {

        for (int i = 0; i < 2; i++)
        {
            bool isTeamBlue = (i % 2 == 0) ? true : false;

            GameObject _target = null;

            if (GlobalGameManager.matchRules.matchType == MatchType.DEATHMATCH_RESPAWN)
            {
                _target = UnityEngine.Object.Instantiate(this.prefabRespawnPointTeamAIcon);
            }
            else
            {
                if (isTeamBlue)
                {
                    _target = UnityEngine.Object.Instantiate(this.prefabRespawnPointTeamAIcon);
                }
                else
                {
                    _target = UnityEngine.Object.Instantiate(this.prefabRespawnPointTeamBIcon);
                }
            }


            Vector2d _mapCenter = map.CenterLatitudeLongitude;

            // Parented with worldPositionStays set to false, before the world position is set
            // below.
            _target.transform.SetParent(respawnPointsContainer.transform, false);
            float teamBlue = isTeamBlue ? -1 : 1;
            float xSign = 0f;
            float ySign = 0f;
            switch (i)
            {
                case 0:
                    xSign = 20;
                    ySign = 0;
                    break;
                case 1:
                    xSign = -20;
                    ySign = 0;
                    break;
                case 2:
                    xSign = 0;
                    ySign = -20;
                    break;
                case 3:
                    xSign = 0;
                    ySign = 20;
                    break;
            }
            _target.name = "REPSPAWNPOINT-" + i;
            _target.GetComponent<SpawnPointChooser>().respawnPointType = (RespawnPointType)i;

            Vector3 originalPosition = new Mapbox.Utils.Vector2d(
                _mapCenter.x,
                _mapCenter.y
            ).GeoToWorldPosition(map.CenterMercator, map.WorldRelativeScale).ToVector3xz();

            // The factor is 2 to the power of InitialZoom minus AbsoluteZoom: an initial zoom of
            // 16 with a current zoom of 15 gives 2, and equal zooms give 1. The transformed center
            // is multiplied by it, and the x offset is added after scaling.
            float nearFarZoomScale = Mathf.Pow(2, map.InitialZoom - map.AbsoluteZoom);
            _target.transform.position = map.Root.TransformPoint(originalPosition) * nearFarZoomScale + new Vector3(xSign, 0, 0);

            // inUse copies respawnPointMovable.
            _target.GetComponent<SpawnPointChooser>().inUse = respawnPointMovable;

            
            if (rotatePrefab) {
                _target.transform.localEulerAngles = new Vector3(-90f, 0f, 0f);
            }
            
        }
    }

    /// <summary>
    /// Builds respawn icons from the match rules for outdoor matches. In DEATHMATCH_RESPAWN every
    /// point uses the team A prefab. Otherwise points alternate between teams by index, and only
    /// those whose index parity equals the main player's team value are kept. Team 0 keeps points
    /// 0, 2 and so on with the team A prefab; team 1 keeps points 1, 3 and so on with the team B
    /// prefab.
    /// </summary>
    void CreateRespawnPointsFromMatchRules()
    {
        Debug.Log("[Dev] CreateRespawnPointsFromMatchRules");

        if (IZSingleton<GameManager>.Instance.matchRules == null)
        {
            return;
        }

        if (GlobalGameManager.matchRules.placeType != PlaceType.OUTDOOR)
        {
            return;
        }

        int i = 0;
        if (IZSingleton<GameManager>.Instance.matchRules.respawnPoints != null)
        {
            foreach (Coordinates _item in IZSingleton<GameManager>.Instance.matchRules.respawnPoints)
            {
                GameObject _target = null;
                bool isTeamBlue = (i % 2 == 0) ? true : false;

                if (GlobalGameManager.matchRules.matchType == MatchType.DEATHMATCH_RESPAWN)
                {
                    _target = UnityEngine.Object.Instantiate(this.prefabRespawnPointTeamAIcon);
                    i++;
                }
                else
                {
                    if ((int)GameManager.playerManager.MainPlayer.team == (i++ % 2))
                    {
                        if (isTeamBlue)
                        {
                            _target = UnityEngine.Object.Instantiate(this.prefabRespawnPointTeamAIcon);
                        }
                        else
                        {
                            _target = UnityEngine.Object.Instantiate(this.prefabRespawnPointTeamBIcon);
                        }
                    }
                    else
                    {
                        continue;
                    }                  
                }

                Vector3 originalPosition = new Mapbox.Utils.Vector2d(
                    _item.latitude,
                    _item.longitude
                ).GeoToWorldPosition(map.CenterMercator, map.WorldRelativeScale).ToVector3xz();

                // i has already been incremented, so the first point is named REPSPAWNPOINT-1.
                // isTeamBlue was taken from the value before the increment.
                _target.name = "REPSPAWNPOINT-" + i;
                // Unlike the default points, the world position is kept on parenting and then set
                // directly from the converted coordinates.
                _target.transform.SetParent(respawnPointsContainer.transform, true);

                _target.transform.position = originalPosition;

                // SpawnPointChooser is turned off on these icons.
                _target.GetComponent<SpawnPointChooser>().enabled = false;

                UpdateElementOnRadar(_target.name, IngameHud.RadarElementType.spawnpoint, _target.transform.position);

                
                if (rotatePrefab)
                {
                    _target.transform.localEulerAngles = new Vector3(-90f, 0f, 0f);
                }
            }
        }
    }


    /// <summary>
    /// Nothing runs until the map is loaded, and BigMapHostConfig does not refresh other players.
    /// </summary>
    void Update()
    {
        if (!IsLoaded)
        {
            return;
        }

        switch (mapMode)
        {
            case MapMode.MiniRadar:
                UpdateOthersPosition();
                break;
            case MapMode.BigMapInGame:
                UpdateOthersPosition();
                break;
        }

        if (hudradar != null)
        {
            // prev_heading changes only when a refresh runs, so small drifts add up. With
            // prev_heading at 10, a heading of 11.5 is skipped, while 12.5 triggers a refresh and
            // stores 12.5.
            if (Math.Abs((IZSingleton<LocationManager>.Instance.Heading - prev_heading)) > 2)
            {
                prev_heading = IZSingleton<LocationManager>.Instance.Heading;
                foreach (KeyValuePair<int, Person> item in IZSingleton<GameManager>.Instance.PlayerList)
                {
                    GameObject obj;
                    Person p = item.Value;
                    if (item.Value != null)
                    {
                        obj = othersAvatar_RADAR.Find((x) => x.name.CompareTo("player_Name_" + p.GetName() + "_Id_" + p.id) == 0);
                        if (obj == null)
                        {
                            this.UpdatePlayerRadarPosition(obj, p.coordinates);
                        }
                    }

                }
            }
        }
    }



    /// <summary>
    /// Creates or reuses one icon per other player and colors it by team. It decides visibility on
    /// the map and the HUD, switches to the dead sprite when life is 0 or less, and moves the icon
    /// to the player's coordinates on every call, whether or not it is visible.
    /// </summary>
    void UpdateOthersPosition()
    {
        long tempo = DataConnection.ServerTimestamp;

        if (IZSingleton<GameManager>.Instance.PlayerList != null)
        {
            foreach (KeyValuePair<int, Person> item in IZSingleton<GameManager>.Instance.PlayerList)
            {
                Person p = item.Value;
                if (item.Value != null)
                {

                    // checkplayers is false when there is no player manager or main player, so no
                    // icon is drawn; it also excludes the main player.
                    bool checkplayers = true;
                    if (GameManager.playerManager != null && GameManager.playerManager.MainPlayer != null) {
                        checkplayers = GameManager.playerManager.MainPlayer.id != p.id;
                    }
                    else {
                        checkplayers = false;
                    }
                    if (checkplayers && othersAvatar_BIGMAP != null)
                    {
                        // Icons are found by this name, which must match the name given on
                        // creation below.
                        GameObject obj = othersAvatar_BIGMAP.Find((x) => x.name.CompareTo("player_Name_" + p.GetName() + "_Id_" + p.id.ToString()) == 0);

                        if (obj == null)
                        {
                            obj = UnityEngine.Object.Instantiate(RADAROtherPlayersPrefab);
                            obj.name = "player_Name_" + p.GetName() + "_Id_" + p.id.ToString();
                            obj.transform.parent = playersContainer.transform;
                            obj.GetComponent<SpriteRenderer>().color = this.colors[(int)p.team];
                            othersAvatar_BIGMAP.Add(obj);
                        }

                        Vector3 updatePlayerOriginalPosition = new Mapbox.Utils.Vector2d(
                            p.coordinates.latitude,
                            p.coordinates.longitude
                        ).GeoToWorldPosition(map.CenterMercator, map.WorldRelativeScale).ToVector3xz();

                        // Team mates in team modes are always shown as allies. Anyone else appears
                        // only while tempo minus lastShootAt is below 2000: with tempo 10000 and
                        // lastShootAt 8500 the gap is 1500, so the icon shows as an enemy. Once
                        // the gap reaches 2000, an icon that is still active is hidden and removed
                        // from the HUD radar; an icon already hidden is left alone.
                        if ((GlobalGameManager.matchRules.matchType == MatchType.TEAM_DEATHMATCH_ELIMINATION || (GlobalGameManager.matchRules.matchType == MatchType.TEAM_DEATHMATCH_RESPAWN)) &&
                            p.team == GameManager.playerManager.MainPlayer.team)
                        {
                            UpdateElementOnRadar(p.id.ToString(), IngameHud.RadarElementType.ally, updatePlayerOriginalPosition);
                            obj.SetActive(true);
                        }
                        else if (tempo - p.lastShootAt < 2000)
                        {
                            Debug.Log("showing shooter " + p.id + " at position " + updatePlayerOriginalPosition);
                            obj.SetActive(true);
                            UpdateElementOnRadar(p.id.ToString(), IngameHud.RadarElementType.enemy, updatePlayerOriginalPosition);
                        }
                        else if (obj.activeSelf)
                        {
                            Debug.Log("hiding shooter " + p.id + " at position " + updatePlayerOriginalPosition);

                            obj.SetActive(false);

                            UpdateElementOnRadar(p.id.ToString(), IngameHud.RadarElementType.enemy, updatePlayerOriginalPosition);

                            IZSingleton<IngameHud>.Instance.HideElementOnRadar(p.id.ToString());
                        }

                        

                        // Dead team mates are marked as killed on the HUD radar; dead opponents
                        // only get the dead sprite.
                        if (p.life <= 0)
                        {
                            obj.GetComponent<SpriteRenderer>().sprite = this.deadPlayerIcons;
                            if (p.team == GameManager.playerManager.MainPlayer.team)
                            {
                                UpdateElementOnRadar(p.id.ToString(), IngameHud.RadarElementType.enemy, updatePlayerOriginalPosition);
                                IZSingleton<IngameHud>.Instance.killPlayer(p.id.ToString());
                            }
                        }
                        else
                        {
                            obj.GetComponent<SpriteRenderer>().sprite = this.otherPlayerIcon;
                        }

                        UpdatePlayerRealPosition(obj, p.coordinates);

                    }
                }
            }
        }

    }

    /// <summary>
    /// Places an icon named 001 at 0.001 degrees north and east of the local player's location. The
    /// icon is parented to the map camera, with its CompassHeading turned off.
    /// </summary>
    void UpdateFakePlayerPosition()
    {

        Coordinates fakeCoord = new Coordinates(
            LocationManager.Instance.playerLocation.latitude + 0.001f,
            LocationManager.Instance.playerLocation.longitude + 0.001f
        );

        GameObject obj = othersAvatar_BIGMAP.Find((x) => x.name.CompareTo("001") == 0);

        if (obj == null)
        {
            obj = UnityEngine.Object.Instantiate(this.BIGMAPPrefabPlayerIcon);
            obj.name = "001";
            othersAvatar_BIGMAP.Add(obj);
            obj.transform.parent = mapCamera.gameObject.transform;
            obj.GetComponent<CompassHeading>().enabled = false;
        }

        UpdatePlayerRealPosition(obj, fakeCoord);
    }

    /// <summary>
    /// Converts latitude and longitude to the map's x-z plane and sets the world position; the
    /// casts to float happen before the conversion.
    /// </summary>
    void UpdatePlayerRealPosition(GameObject _obj, Coordinates coord)
    {
        Vector3 targetPosition = new Mapbox.Utils.Vector2d(
            (float)coord.latitude,
            (float)coord.longitude
        ).GeoToWorldPosition(map.CenterMercator, map.WorldRelativeScale).ToVector3xz();

        _obj.transform.position = targetPosition;
    }

    /// <summary>
    /// Returns at once for a null icon. Otherwise it computes the distance in meters and the
    /// bearing from the main player, converts the bearing from radians to degrees, and subtracts
    /// the device heading to make it relative to where the player faces.
    /// </summary>
    void UpdatePlayerRadarPosition(GameObject _obj, Coordinates _coord)
    {
        if (_obj == null)
        {
            return;
        }

        float distance = (float)Coordinates.DistanceInMeters(GameManager.playerManager.MainPlayer.coordinates, _coord);

        float _deg = _coord.gpsAngle(
            (float)GameManager.playerManager.MainPlayer.coordinates.longitude,
            (float)GameManager.playerManager.MainPlayer.coordinates.latitude
        );

        _deg *= Mathf.Rad2Deg;

        _deg -= IZSingleton<LocationManager>.Instance.Heading;
    }

    /// <summary>
    /// Clearing targetTexture makes the map camera render to the screen instead of to a render
    /// texture; the other modes leave it unchanged.
    /// </summary>
    void UpdateCamera()
    {
        switch (mapMode)
        {
            case MapMode.MiniRadar:
                break;
            case MapMode.BigMapInGame:
                mapCamera.targetTexture = null;
                break;
        }
    }

    /// <summary>
    /// Only stores the mode; callers follow it with UpdateCamera.
    /// </summary>
    void ChangeMapMode(MapMode _mapmode)
    {
        mapMode = _mapmode;
    }
}
