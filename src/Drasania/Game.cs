/*
 * Keeps the client-side game map in step with server data: a grid of areas, spawned building
 * icons, player base icons and raid markers. ResetGame passes a bounding box through
 * ResetGameWhenMapReady to ResetWorldMap, which replaces the grid, rebuilds the overlay and base
 * icons, attaches buildings to areas, then spawns building icons over several frames. Claim, raid
 * and resource updates change the shared Area objects held by GameGrid; claim changes then refresh
 * the overlay UVs. The static drone helpers send the local drone to a location, and the matching
 * WWWManager request runs from the callback passed to GoWork. GameSettings holds the values the
 * game can tune.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Gamelogic;

namespace DrasaNia
{
	public class Game : GameBehaviour
	{
		public MeshGridOverlay	gridOverlay;
		public UICamera			mapCamera;
		public GameObject		mapIconRoot;

		public PlayerBase		playerBasePrefab;
		public PlayerGameIcon	localPlayerIcon;
		public Drone			localDrone;
		
		public List<Building>	pointOfInterestPrefabs;
		
		public GameSettings		settings;
		
		public PointOfInterest	animatedPointsOfInterestPrefab;
		public Structure	animatedStructurePrefab;
		
		/// <summary>
		/// Filled in on first read of Map from the component on GameManager.MapNav, then reused.
		/// </summary>
		private GeoToUnityMap 	map;
		public GeoToUnityMap 	Map { get {
			if (map == null) 
				map = GameManager.MapNav.GetComponent<GeoToUnityMap> ();  
			return map;
		} }
		
		public GameGrid 		GameGrid 								{ get { return gameGrid; } }
		public IDictionary<string, BankDetails> 	BankDetails 		{ get; private set; }
		public bool				GameStarted			{ get; set; }
		
		private GameGrid 		gameGrid;

		private PointOfInterest 			animatedPointsOfInterest;
		private Structure					animatedStructure;
		/// <summary>
		/// Spawned icon per building id; pointsOfInterestData below holds the matching data under
		/// the same keys, and AddPOI writes both.
		/// </summary>
		private Dictionary<string, Building> 		pointsOfInterest;
		private Dictionary<string, BuildingData> 	pointsOfInterestData;
		private Dictionary<string, PlayerBase> 		playerBases;
		/// <summary>
		/// At most one marker object per area id, created by DisplayRaidIndicator and destroyed by
		/// RemoveRaidIndicator.
		/// </summary>
		private Dictionary<string, GameObject>		raidIndicators;
		
		private List<RaidData>					raidsInProgress;
		/// <summary>
		/// The running ResetPOIs coroutine, kept so the next reset can stop it before starting
		/// another.
		/// </summary>
		private Coroutine						resetPOIsRoutine;
		
		/// <summary>
		/// Starts at 0.1 and adds 25 percent of the 0.1 base for each upgrade level of each
		/// Transport point of interest in the player's area. This applies only when that area's
		/// owner faction is the player's faction. For example, Transport POIs at levels 2 and 1
		/// give 0.1 + 3 * 25 * 0.001 = 0.175. With no player area, or no POIs, the result is 0.1.
		/// </summary>
		public static float GetDroneSpeed()
		{
			float baseDroneSpeed 		=  0.1f;
			float speedPerLevelPercent 	=   25;
			
			float finalSpeed = 0.1f;
			
			Area playerArea = GameManager.GetPlayerArea();
			
			if( playerArea != null && playerArea.PointsOfInterest != null )
			{
				foreach(BuildingData poiData in playerArea.PointsOfInterest)
				{
					if(playerArea.ownerFaction == GameManager.PlayerData.Faction)
					if(poiData.GetType() == typeof(PointOfInterestData) )
					{
						PointOfInterestData pointOfInterestData = (PointOfInterestData) poiData;
						
						if(pointOfInterestData.category == PointOfInterestCategory.Transport)
						{
							int upgradeLevel = pointOfInterestData.upgradeLevel;
													
							finalSpeed += upgradeLevel * speedPerLevelPercent * (baseDroneSpeed/100);
						}
					}
				}
			}
			
			return (finalSpeed);
		}
		
		
		
		
		/// <summary>
		/// The speed is computed when the drone is sent. The harvest request is sent only when the
		/// drone calls back from GoWork, not right away. The three transfer helpers below work the
		/// same way and differ only in the request and the target location.
		/// </summary>
		public static void HarvestWithDrone( BuildingData poi )
		{
			float droneSpeed = GetDroneSpeed();
			Game.localDrone.GoWork( delegate() 
			{
				WWWManager.HarvestPOI(poi.areaId, poi.id, true );
			},
			poi.geoLocation,
			droneSpeed
			);
		}

		public static void TransferFromPlayerToBankWithDrone( BuildingData bank )
		{
			float droneSpeed = GetDroneSpeed();
			Game.localDrone.GoWork( delegate() 
			{
				WWWManager.TransferMoneyPlayerToBank(bank.areaId, bank.id, true );
			},
			bank.geoLocation,
			droneSpeed
			);
		}

		public static void TransferFromAreaToPlayerWithDrone( Area area )
		{
			float droneSpeed = GetDroneSpeed();
			Game.localDrone.GoWork( delegate() 
			{
				WWWManager.TransferBaseToPlayer(area.id, true);
			},
			area.geoLocation,
			droneSpeed
			);
		}
		
		public static void TransferFromBankToPlayerWithDrone( BuildingData bank )
		{
			float droneSpeed = GetDroneSpeed();
			Game.localDrone.GoWork( delegate() 
			{
				WWWManager.TransferMoneyBankToPlayer(bank.areaId, bank.id, true );
			},
			bank.geoLocation,
			droneSpeed
			);
		}
		
		
		/// <summary>
		/// Every dictionary and list the other methods use is created here, so none of them may run
		/// before Awake. The two animated instances are created once, kept hidden, and reused by
		/// every ShowAnimatedPoi or ShowAnimatedStructure call.
		/// </summary>
		public void Awake()
		{
			GameStarted			= false;
			gameGrid 			= new GameGrid();
			pointsOfInterest 	= new Dictionary<string, Building>();
			pointsOfInterestData 	= new Dictionary<string, BuildingData>();
			playerBases 		= new Dictionary<string, PlayerBase>();
			BankDetails 		= new Dictionary<string, BankDetails>();
			
			raidIndicators		= new Dictionary<string, GameObject>();

			animatedPointsOfInterest 	= Instantiate(animatedPointsOfInterestPrefab);
			animatedPointsOfInterest.gameObject.SetActive(false);
			
			
			animatedStructure 	= Instantiate(animatedStructurePrefab);
			animatedStructure.gameObject.SetActive(false);
			
			raidsInProgress		= new List<RaidData>();
		}
		
		/// <summary>
		/// Dictionary indexer, so it throws KeyNotFoundException for an id that ResetPOIs has not
		/// added yet.
		/// </summary>
		public BuildingData getBuildingData(string id)
		{
			return pointsOfInterestData[id];
		}
		
		/// <summary>
		/// Each claim overload changes the grid first, then redraws the overlay from it; the Area
		/// overload also copies slots, coins and energy and relinks POIs.
		/// </summary>
		public void UpdateClaimedArea( Area area )
		{
			gameGrid.ClaimArea(area);
			gridOverlay.UpdateUVs(gameGrid);
		}
		
		public void UpdateClaimedArea( string areaID )
		{
			gameGrid.ClaimArea(areaID);
			gridOverlay.UpdateUVs(gameGrid);
		}
		
		public void UpdateClaimedArea(string areaId, PlayerData playerData)
		{
			gameGrid.ClaimArea(areaId, playerData);
			gridOverlay.UpdateUVs(gameGrid);
		}
		
		/// <summary>
		/// Overwrites the area's totals, whereas IncAreaResources and DecAreaResources add or
		/// subtract.
		/// </summary>
		public void UpdateAreaResources(string areaId, Resources resourcesTranferred)
		{
			this.gameGrid[areaId].coins = resourcesTranferred.coins;
			this.gameGrid[areaId].energy = resourcesTranferred.energy;
		}
		
		public void UpdatePower(int power)
		{
			GameManager.PlayerData.power = power;
			
			GUIManager.UpdateHud();
		}
		
		/// <summary>
		/// An empty incoming id leaves the stored raid id unchanged, while the flag and rates are
		/// always overwritten. The indicator is then shown or removed to match isBeingRaided.
		/// </summary>
		public void UpdateRaidData(string areaID, RaidData raidData )
		{
			if( raidData.id != System.String.Empty )
			{
				gameGrid[areaID].raidData.id = raidData.id;
			}
			
			gameGrid[areaID].raidData.isBeingRaided = raidData.isBeingRaided;
			gameGrid[areaID].raidData.coinRate 		= raidData.coinRate;
			gameGrid[areaID].raidData.energyRate 	= raidData.energyRate;
			
			if( raidData.isBeingRaided )
			{
				DisplayRaidIndicator(areaID);
			}
			else
			{
				RemoveRaidIndicator(areaID);
			}
		}
		
		/// <summary>
		/// A Start event only marks the area and shows the marker. Every other event type subtracts
		/// the raid's resources from the area and removes the marker. When the raider is known, it
		/// also asks the server for that raider's resources. The raid bar stops only when the local
		/// player is the raider and the event is Block.
		/// </summary>
		public void UpdateRaidData( PubnubRaidData raidData )
		{
			string areaId = raidData.areaID;
			
			gameGrid[areaId].raidData.isBeingRaided = (raidData.raidEventType == RaidEventType.Start);
			
			if( raidData.raidEventType != RaidEventType.Start )
			{
				DecAreaResources(raidData.areaID, raidData.ToResources());
				
				RemoveRaidIndicator(areaId);
				
				if(	raidData.raiderID != System.String.Empty )
				{
					if( raidData.raiderID == GameManager.PlayerData.ID  && raidData.raidEventType == RaidEventType.Block )
					{
						GUIManager.StopRaidBar();
					}
					
					WWWManager.GetPlayerResources( raidData.raiderID );
				}
			}
			else
			{
				DisplayRaidIndicator(areaId);	
			}
		}
		
		public void UpdateGrid()
		{
			WWWManager.LoadBoundingBox(false);
		}
		
		public void ClearClaimedAreas()
		{
			gameGrid.ClearClaimedAreas();
			gridOverlay.UpdateUVs(gameGrid);	
		}
		
		public void ResetGame(BoundingBoxData boundingBoxData, bool resetFromScratch )
		{
			ResetGameWhenMapReady(boundingBoxData, resetFromScratch);
		}
		
		public void StopGame()
		{
		}
		
		/// <summary>
		/// Starts the loading display before sending the area update request.
		/// </summary>
		public void OnClick(string id) {
			Console.Log(ConsoleMessageType.Input, "Clicked on " + id);
			
			Area area = gameGrid[id];

			GUIManager.LoadingManager.StartUpdatingAreaBuilding();
			
			WWWManager.UpdateArea(area, true);
		}
		
		/// <summary>
		/// The single shared animated instance is moved and reconfigured on every call, so only one
		/// animated POI is shown at a time. ShowAnimatedStructure does the same with the structure
		/// instance and passes true rather than false as the second UpdateBuilding argument.
		/// </summary>
		public void ShowAnimatedPoi(string pointOfInterestID, Vector3 poiPosition, PointOfInterestCategory category, GameObject poiToToggle, Color buildingColor, Texture2D buildinIcon )
		{
			Console.Log(ConsoleMessageType.Input, "POI Clicked");
			
			BuildingData poiData = pointsOfInterestData[pointOfInterestID];

			animatedPointsOfInterest.BuildingColor 	= buildingColor;
			animatedPointsOfInterest.setQuadsColors();
			animatedPointsOfInterest.BuildingIcon	= buildinIcon;
			animatedPointsOfInterest.category		= category;
			
			animatedPointsOfInterest.transform.position = poiPosition;
			
			animatedPointsOfInterest.PoiToToggle		= poiToToggle;
			
			animatedPointsOfInterest.SetGraphics		();
			
			GUIManager.LoadingManager.StartUpdatingAreaBuilding();
			
			WWWManager.UpdateBuilding(pointOfInterestID, false, true, animatedPointsOfInterest.MapAnimator, poiToToggle);
		}
		
		public void ShowAnimatedStructure(string pointOfInterestID, Vector3 poiPosition, StructureCategory category, GameObject poiToToggle, Color buildingColor, Texture2D buildinIcon )
		{
			Console.Log(ConsoleMessageType.Input, "POI Clicked");
			
			BuildingData poiData = pointsOfInterestData[pointOfInterestID];

			animatedStructure.BuildingColor = buildingColor;
			animatedStructure.setQuadsColors();
			animatedStructure.BuildingIcon	= buildinIcon;
			animatedStructure.category		= category;
			
			animatedStructure.transform.position = poiPosition;
			
			animatedStructure.PoiToToggle		= poiToToggle;
			
			animatedStructure.SetGraphics		();
			
			GUIManager.LoadingManager.StartUpdatingAreaBuilding();
			
			WWWManager.UpdateBuilding(pointOfInterestID, true, true, animatedStructure.MapAnimator, poiToToggle);
		}
		
		/// <summary>
		/// In tutorial mode, TutorialManager decides whether the click counts; a refused click does
		/// nothing. The popup is given the shared animated instance's MapAnimator, not the
		/// mapAnimator parameter.
		/// </summary>
		public void OnPOIClick(string pointOfInterestID, Vector3 poiPosition, MapIconAnimator mapAnimator) {
			Console.Log(ConsoleMessageType.Input, "POI Clicked");
			
			if(GameManager.GameMode == GameMode.Tutorial )
			{
				if(TutorialManager.CanClickOnPOI(pointOfInterestID))
				{
					
					BuildingData poiData = pointsOfInterestData[pointOfInterestID];
					
					GUIManager.ShowPOIPopup(poiData, animatedPointsOfInterest.MapAnimator );

					TutorialManager.NotifyOnPOIClicked();
				}
			}
			else
			{
				
				BuildingData poiData = pointsOfInterestData[pointOfInterestID];
				
				GUIManager.ShowPOIPopup(poiData, animatedPointsOfInterest.MapAnimator );
			}
		}
		
		public void OnStructureClick(string pointOfInterestID, Vector3 poiPosition, MapIconAnimator mapAnimator) {
			Console.Log(ConsoleMessageType.Input, "POI Clicked");
			
			if(GameManager.GameMode == GameMode.Tutorial )
			{
				if(TutorialManager.CanClickOnPOI(pointOfInterestID))
				{
					
					BuildingData poiData = pointsOfInterestData[pointOfInterestID];
					
					GUIManager.ShowPOIPopup(poiData, animatedStructure.MapAnimator );
					
					TutorialManager.NotifyOnPOIClicked();
				}
			}
			else
			{
				
				BuildingData poiData = pointsOfInterestData[pointOfInterestID];
				
				GUIManager.ShowPOIPopup(poiData, animatedStructure.MapAnimator );
			}
		}
		
		/// <summary>
		/// The debug flag makes every area count. The tutorial tests the tutorial player object's
		/// Unity position. Normal play tests the device geo location mapped through Map.
		/// </summary>
		public bool IsPlayerInArea(Area area)
		{
			if( GameManager.debugSettings.pretendToBeInAnyArea )
			{
				return true;
			}
			
			if( GameManager.GameMode == GameMode.Tutorial )
			{
				return IsUnityPositionInArea(area, TutorialManager.playerRoot.transform.position );
				
			}
			else
			{	
				return gridOverlay.IsInArea(area, GameManager.GetPlayerGeoLocation(), Map);
			}
			
		}
		
		/// <summary>
		/// Checks HasArea first, so an unknown id returns false instead of indexing the grid.
		/// </summary>
		public bool IsPlayerInArea(string areaID)
		{
			return gameGrid.HasArea(areaID) && IsPlayerInArea(gameGrid[areaID]);
		}
		
		public bool IsInArea(Area area, GeoLocation geoPosition)
		{
			return 		gridOverlay.IsInArea(area, geoPosition, Map);
		}
		
		public bool IsInArea(string areaID, GeoLocation geoPosition)
		{
			return 		gridOverlay.IsInArea(gameGrid[areaID], geoPosition, Map);
		}
		
		public bool IsUnityPositionInArea(Area area, Vector3 position)
		{
			return 		gridOverlay.IsInArea(area, position);
		}
		
		public List<BuildingData> GetAreaPOIs( string areaId )
		{
			return this.gameGrid[areaId].PointsOfInterest;
		}
		
		public Area GetArea(string id)
		{
			return gameGrid[id];
		}

		public bool IsOwnedByPlayer(string areaID)
		{
			return this.gameGrid[areaID].ownerID == GameManager.PlayerData.ID;
		}
		
		/// <summary>
		/// Both tests are needed, so an area with no owner faction is never counted as the player's
		/// faction.
		/// </summary>
		public bool IsOwnedByPlayerFaction(string areaID)
		{
			return this.gameGrid[areaID].ownerFaction == GameManager.PlayerData.Faction && this.gameGrid[areaID].ownerFaction != null;
		}
				
		public void IncAreaResources(string areaId, Resources resourcesTranferred)
		{
			this.gameGrid[areaId].coins 	+= resourcesTranferred.coins;
			this.gameGrid[areaId].energy 	+= resourcesTranferred.energy;
		}
		
		public void DecAreaResources(string areaId, Resources resourcesTranferred)
		{
			this.gameGrid[areaId].coins 	-= resourcesTranferred.coins;
			this.gameGrid[areaId].energy 	-= resourcesTranferred.energy;
		}
		
		/// <summary>
		/// Searches only the area's linked POI list, so it finds a POI only after LinkPOIs has
		/// attached it to that area.
		/// </summary>
		public void IncPOIResourcesOfAnArea( string areaId, string poiID, Resources resourcesTranferred)
		{
			BuildingData poiData = GetPOI(areaId, poiID);
			
			poiData.coins 	+= resourcesTranferred.coins;
			poiData.energy 	+= resourcesTranferred.energy;
		}
		
		public void DecPOIResorucesOfAnArea( string areaId, string poiId, Resources resourcesTranferred )
		{
			BuildingData poiData = GetPOI(areaId, poiId);
			
			poiData.coins 	-= resourcesTranferred.coins;
			poiData.energy 	-= resourcesTranferred.energy;
		}
		

		/// <summary>
		/// Adds to what the player carries and then redraws the HUD; DropMoney subtracts in the
		/// same way.
		/// </summary>
		public void PickupMoney(Resources poi)
		{
			GameManager.PlayerData.carriedCoins 	+= poi.coins;
			GameManager.PlayerData.carriedEnergy 	+= poi.energy;
			
			GUIManager.UpdateHud();
		}
		
		public void DropMoney(Resources poi)
		{
			GameManager.PlayerData.carriedCoins 	-= poi.coins;
			GameManager.PlayerData.carriedEnergy 	-= poi.energy;	
			
			GUIManager.UpdateHud();
		}

		
		public void PrintStats()
		{
			Console.Log(ConsoleMessageType.Game, "Human Areas: " + this.gameGrid.HumanFactionAreas.Count());
			Console.Log(ConsoleMessageType.Game, "Evolved Areas: " + this.gameGrid.EvolvedFactionAreas.Count());
			Console.Log(ConsoleMessageType.Game, "Player bases: " + playerBases.Count);
			Console.Log(ConsoleMessageType.Game, "POIs: " + pointsOfInterestData.Count);
		}
		
		/// <summary>
		/// The geo location is mapped to Unity space and flattened to its X and Z values. The
		/// overlay then names the polygon that contains it. Returns null when that id is not in the
		/// grid.
		/// </summary>
		public Area GetAreaOfGeoLocation (GeoLocation location)
		{
			Vector2 uPos = Map [location].To2DXZ ();
			string id = gridOverlay.GetContainingPolygon (uPos);
			
			if( gameGrid.HasArea(id) )
			{
				return gameGrid[id];
			}
			
			return null;
		}
		
		
		
		public void Claim(string areaId, PlayerData player)
		{
			gameGrid.ClaimArea(areaId, player);
			gridOverlay.UpdateUVs(gameGrid);
		}

		public Vector3 GetUnityPosition(string areaID)
		{
			Area area = gameGrid[areaID];
			
			return Map[area.geoLocation];
		}
		
		public Vector3 GetUnityPosition(GeoLocation geoPosition)
		{
			return Map[geoPosition];
		}
		
		/// <summary>
		/// Overwrites the POI's coins and energy with the given values instead of adding to them.
		/// </summary>
		public void UpdatePOIResourcesOfAnArea(string areaId, string bankPOIId, Resources poiData)
		{
			BuildingData bankData = GetPOI(areaId, bankPOIId);
			
			bankData.coins  = poiData.coins;
			bankData.energy = poiData.energy;
		}
		
		/// <summary>
		/// The world map is always rebuilt first. Only a reset from scratch sets up the tutorial,
		/// shows the HUD and sets GameStarted. In Game mode it also starts chat and Pubnub,
		/// subscribes to the channel of the first claimed area, requests areas with banks, and
		/// starts four coroutines on this behaviour. Tracking channels are subscribed after every
		/// reset in Game mode, including resets that are not from scratch.
		/// </summary>
		private void ResetGameWhenMapReady(BoundingBoxData boundingBoxData, bool resetFromScratch )
		{
			ResetWorldMap(boundingBoxData);
			
			if(resetFromScratch)
			{
				if(GameManager.GameMode == GameMode.Tutorial )
				{
					TutorialManager.Init();
				}
					
					
				
				GUIManager.ShowHud();
				GUIManager.UpdateHud();
			 	GameStarted = true;
				
			
					
				if(GameManager.GameMode == GameMode.Game)
				{
					GUIManager.LoadingManager.StartChatLoading();
					GUIManager.chatPanel.ShowFoldButton();
						GUIManager.ShowChat();
						PubnubManager.Init();
						
						if(GameManager.ClaimedAreaIDs.Count > 0)
						{
							PubnubManager.SetAreaOwnerChannel(GameManager.ClaimedAreaIDs[0]);
							PubnubManager.SuscribeToAreaOwnerChannel(delegate(string s) {
								
								GUIManager.ShowMessage(s, DoNothing);
								
							});
						}
						
						WWWManager.GetAreasWithPlayerBanks();
					
						StartCoroutine( GameManager.UpdatePlayerPositionToPubNub() );
						StartCoroutine( GameManager.UpdatePlayerData() );
						StartCoroutine( GameManager.CheckOtherPlayerTimestamp() );
						StartCoroutine( GameManager.CheckOtherDronesTimestamp() );
				
					}
			}
			
			if(GameManager.GameMode == GameMode.Game)
			{
				PubnubManager.SubScribeToTrackingChannels();
			}	
		}
		

		
		
		/// <summary>
		/// The grid must be replaced first, because the overlay, base icons and POI linking all
		/// read from it. The earlier POI coroutine is stopped so two spawn loops never fill the
		/// same dictionaries. Area POI lists are filled right away from the full building list,
		/// while the icons appear over the next frames.
		/// </summary>
		private void ResetWorldMap(BoundingBoxData boundingBoxData)
		{
			this.gameGrid.Reset(boundingBoxData);
			
				gridOverlay.CreateGrid (gameGrid, Map);
			
				ResetPlayerBases();
			
				if (resetPOIsRoutine != null)
					StopCoroutine(resetPOIsRoutine);
			
				LinkPOIs(boundingBoxData);
				resetPOIsRoutine = StartCoroutine(ResetPOIs(boundingBoxData));
			
				BankDetails = boundingBoxData.bankDetails;
		}
		
		/// <summary>
		/// Tests every building against every area, so the work grows with areas times buildings.
		/// </summary>
		private void LinkPOIs( BoundingBoxData boundingBoxData )
		{
			foreach(Area area in gameGrid.Areas)
			{
				area.PointsOfInterest = boundingBoxData.buildings.Where(p => IsInArea(area, p.geoLocation)).ToList();
			}
		}
		
		/// <summary>
		/// Rebuilds the list from pointsOfInterestData, which during a ResetPOIs run holds only the
		/// buildings spawned so far.
		/// </summary>
		public void LinkPOIs( Area area)
		{
			area.PointsOfInterest.Clear();
			
			foreach(KeyValuePair<string, BuildingData> poiData in pointsOfInterestData)
			{
				if( IsInArea(area, poiData.Value.geoLocation))
				{
					area.PointsOfInterest.Add( poiData.Value );
				}
			}
		}
		
		private BuildingData GetPOI(string areaId, string poiID)
		{
			return this.gameGrid[areaId].PointsOfInterest.Find(b => b.id == poiID );
		}
		
		
		/// <summary>
		/// A second call for the same area returns early, so repeated Start events never stack
		/// markers.
		/// </summary>
		private void DisplayRaidIndicator( string areaID )
		{
			if( raidIndicators.ContainsKey ( areaID ) )
			{
				return;
			}
			
			GameObject raidIndicator = Instantiate( GameManager.raidIndicatorPrefab );
			
			raidIndicators.Add(areaID, raidIndicator);
			
			Vector3 pos = GetUnityPosition( areaID );
			// Lifted 0.001 units above the area's position.
			pos.y += 0.001f;
			raidIndicator.transform.position = pos;

		}
		
		private void RemoveRaidIndicator( string areaID )
		{
			if( !raidIndicators.ContainsKey ( areaID ) )
			{
				return;
			}
			
			GameObject.Destroy( raidIndicators[areaID] );
			raidIndicators.Remove( areaID );
		}
		
		/// <summary>
		/// Destroys the old icons and clears both dictionaries. It then spawns buildings nearest
		/// the camera first, by planar distance in raw geo coordinates. It pauses for a frame after
		/// every 20 buildings, so 45 buildings take three frames: 20, 20, then 5.
		/// </summary>
		private IEnumerator ResetPOIs(BoundingBoxData boundingBoxData)
		{
			foreach(Building poi in pointsOfInterest.Values) {
				Destroy(poi.gameObject);
			}
			
			pointsOfInterest.Clear();
			pointsOfInterestData.Clear();
			
			Vector2 loc = GameManager.GetCameraGeoLocation().ToVector2();
			
			var sortedPOIData = boundingBoxData.buildings.OrderBy(p => (p.geoLocation.ToVector2() - loc).magnitude);
			
			int i = 0;
			foreach( BuildingData poiData in sortedPOIData ) {
				AddPOI(poiData);
				
				i++;
				
				if( i % 20 == 0 )
					yield return null;
			}	
		}
		
		/// <summary>
		/// Writing by key replaces any entry with the same id in both dictionaries.
		/// </summary>
		public void AddPOI( BuildingData poiData )
		{
			pointsOfInterestData[poiData.id] = poiData;
			Building poi = SpawnPointOfInterest(poiData);
			pointsOfInterest[poiData.id] = poi;
		}
		
		/// <summary>
		/// The tutorial gets no base icons. Otherwise there is one icon per area the player owns,
		/// keyed by area id.
		/// </summary>
		private void ResetPlayerBases()
		{
			foreach(PlayerBase b in playerBases.Values) {
				Destroy(b.gameObject);
			}
			
			playerBases.Clear();
			
			if(GameManager.GameMode != GameMode.Tutorial )
			{
				foreach(Area area in gameGrid.OwnAreas) {
					PlayerBase baseIcon = SpawnPlayerBase(area);

					Console.Log (ConsoleMessageType.Game, "\t" + area.ownerID);
					playerBases[area.id] = baseIcon;
				}
			}
		}
		
		private PlayerBase SpawnPlayerBase(Area area)
		{
			PlayerBase baseIcon = Instantiate(playerBasePrefab);
			// The position is set before parenting, and Unity keeps the world position when parent
			// is assigned, so the icon stays at its map point.
			baseIcon.transform.localPosition 	= Map[area.geoLocation];
			baseIcon.transform.parent 			= mapIconRoot.transform;

			baseIcon.Init(area.id);
			
			return baseIcon;
		}
		
		
		
		/// <summary>
		/// Picks a prefab by exact data type. POIs use their subCategory and structures use their
		/// category, and both fall back to the Other prefab when none matches. The warning logs
		/// category even for POIs. Any other data type returns null.
		/// </summary>
		private Building SpawnPointOfInterest(BuildingData buildingData)
		{
			if(buildingData.GetType() == typeof(PointOfInterestData))
			{
				PointOfInterestData poi = (PointOfInterestData) buildingData;
				
				Building pointOfInterestPrefab = GetPOIPrefab( poi.subCategory );
					
				if( pointOfInterestPrefab == null )
				{
					Console.LogWarning(ConsoleMessageType.Game, "POI prefab not found for ID" + poi.category);
					pointOfInterestPrefab = GetPOIPrefab( PointOfInterestSubCategory.Other );
				}
				
				Building pointOfInterest 	= Instantiate(pointOfInterestPrefab);
				
				pointOfInterest.transform.localPosition = Map[poi.geoLocation];
				pointOfInterest.transform.parent 		= mapIconRoot.transform;
				
				pointOfInterest.Init(poi);
				
				return pointOfInterest;
			}
			else
				if(buildingData.GetType() == typeof(StructureData))
			{
				
				StructureData structure = (StructureData) buildingData;
				
				Building structurePrefab = GetPOIPrefab( structure.category );
				
				if( structurePrefab == null )
				{
					Console.LogWarning(ConsoleMessageType.Game, "POI prefab not found for ID" + structure.category);
					structurePrefab = GetPOIPrefab( StructureCategory.Other);
				}
				
				Building structureInst 	= Instantiate(structurePrefab);
				
				structureInst.transform.localPosition	= Map[structure.geoLocation];
				structureInst.transform.parent 			= mapIconRoot.transform;
				
				structureInst.Init(structure);
				
				return structureInst;
			}
			
			return null;
		}

		/// <summary>
		/// Returns the first prefab in list order whose exact type is PointOfInterest with a
		/// matching subcategory.
		/// </summary>
		private Building GetPOIPrefab( PointOfInterestSubCategory subcategory )
		{
			return pointOfInterestPrefabs.Find ( p => p.GetType() == typeof(PointOfInterest) && ((PointOfInterest) p).subcategory == subcategory );
		}
		
		private Building GetPOIPrefab( StructureCategory category )
		{
			return pointOfInterestPrefabs.Find ( p => p.GetType() == typeof(Structure) && ((Structure) p).Category == category );
		}
		
		public Building GetPOI( string poiID ) {
			return this.pointsOfInterest[poiID];
		}
	}
	
	/// <summary>
	/// Wraps the DictionaryGrid taken from bounding box data. The filtered properties run their
	/// predicate again each time they are enumerated, so they always reflect the current owners.
	/// </summary>
	public class GameGrid : FIOGameObject {
		public IEnumerable<Area> OwnAreas { get {
			return gameGrid.Values.Where (IsOwnCell);
		} }
		
		public IEnumerable<Area> OwnFactionAreas { get {
			return gameGrid.Values.Where (IsOwnFactionCell);
		} }
		
		public IEnumerable<Area> EnemyFactionAreas { get {
			return gameGrid.Values.Where (IsEnemyFactionCell);
		} }
		
		public IEnumerable<Area> HumanFactionAreas { get {
			return gameGrid.Values.Where (IsHumaneCell);
		} }
		
		public IEnumerable<Area> EvolvedFactionAreas { get {
			return gameGrid.Values.Where (IsEvolvedCell);
		} }
		
		public IEnumerable<Area> Areas					{ get { return gameGrid.Values; } }
		
		private DictionaryGrid gameGrid;
		
		/// <summary>
		/// Claimed is tested first, so ownerFaction.Value is read only for claimed areas.
		/// </summary>
		static bool IsEnemyFactionCell (Area area)
		{
			return area.Claimed && area.ownerFaction.Value != Managers.GameManager.PlayerData.Faction;
		}
		
		static bool IsOwnFactionCell (Area area)
		{
			return area.Claimed && area.ownerFaction.Value == GameManager.PlayerData.Faction;
		}
		
		static bool IsOwnCell (Area area)
		{
			return area.Claimed && area.ownerID == GameManager.PlayerData.ID;
		}
		
		static bool IsHumaneCell (Area area)
		{
			return area.Claimed && area.ownerFaction.Value == Faction.Human;
		}
		
		static bool IsEvolvedCell (Area area)
		{
			return area.Claimed && area.ownerFaction.Value == Faction.Evolved;
		}
		
		public GameGrid() {
			
		}
		
		/// <summary>
		/// Calls Clear on every area in the grid; the overlay is redrawn by the caller.
		/// </summary>
		public void ClearClaimedAreas()
		{
			foreach(StringPoint sp in gameGrid) {
				this.gameGrid[sp].Clear();
			}
		}
		
		/// <summary>
		/// Takes the grid from the new data; it stays null until the first reset.
		/// </summary>
		public void Reset(BoundingBoxData data) {
			gameGrid = data.grid;
		}
		
		public Area this[string id]
		{
			get { return gameGrid[id]; }
		}
		
		public void ClaimArea( Area area )
		{
			ClaimArea(area, GameManager.PlayerData);
		}
		
		public void ClaimArea( string areaID )
		{
			ClaimArea(areaID, GameManager.PlayerData);
		}
		
		/// <summary>
		/// Sets only the owner fields. The Area overload below also copies slots, coins and energy
		/// from the passed area and relinks POIs.
		/// </summary>
		public void ClaimArea( string areaID, PlayerData player )
		{
			this.gameGrid[areaID].ownerID 		= player.ID;
			this.gameGrid[areaID].ownerFaction 	= player.Faction;
			this.gameGrid[areaID].ownerNickName = player.nickName;
		}
		
		public void ClaimArea( Area area, PlayerData player )
		{
			this.gameGrid[area.id].ownerID 		= player.ID;
			this.gameGrid[area.id].ownerFaction = player.Faction;
			this.gameGrid[area.id].ownerNickName = player.nickName;
			
			this.gameGrid[area.id].slotsLeft 	= area.slotsLeft;
			this.gameGrid[area.id].coins 		= area.coins;
			this.gameGrid[area.id].energy 		= area.energy;
			
			// Relinks from the buildings currently spawned, so this area's list matches the icons
			// that exist now.
			Game.LinkPOIs( this.gameGrid[area.id] );
		}
		
		public bool HasArea( string areaID )
		{
			return this.gameGrid.Contains(areaID);
		}
	}
	
	/// <summary>
	/// Serializable so the values can be set on the Game component in the inspector.
	/// </summary>
	[System.Serializable]
	
	public class GameSettings
	{
		public int		areaCoinCapacity				= 40;
		public int		areaEnergyCapacity				= 40;
		public int		bankCoinCapacity				= 1000;
		public int		poiEnergyCapacity				= 60;
		
		public int		energyHarvestRate				= 1;
		
		public int		experiencePerLevel				= 1000;
		
		public int		energyToCoinRatio				= 2;
		
		public int 		gridHeight 						= 10;
		public int 		gridWidth 						= 10;
		
		public int 		maxPlayerCoinsInUI 				= 120;
		public int 		maxPlayerEnergyInUI 			= 120;
		
		public Vector2 	blockSize 						= new Vector2(0.014768f, 0.005245f);



		public int		meshTileZoom					= 15;
		
		public float	defaultTeamSearchRadiusInKM		= 25f;
		
		public int		maxPlayerPowerInUI 				= 100;
		public int		claimedAreaPowerCost			= 50;
		
		/// <summary>
		/// Returns a rectangle centred on pos. With the default blockSize it reaches 0.007384 on
		/// each side along x and 0.0026225 along y.
		/// </summary>
		public Rect GetBlock(GeoLocation pos) {
			return new Rect (pos.ToVector2 () - blockSize / 2, blockSize);
		}
	}
}
