/*
 * Sends the game's HTTP calls to the backend and turns their JSON replies into game data and UI
 * updates. Public entry points call Get or Post with a three-argument handler, usually built by
 * MakeHandler from a parser and a success and a failure callback. HandleRequest parses each body
 * with SimpleJSON, and MakeHandler routes bodies with a false success flag or an error field to
 * the failure callback. Map geometry takes a separate path: tile numbers come from a location,
 * tiles are fetched with Unity's WWW in coroutines, parsed into FeatureData and kept in
 * Managers.GeometryCache, while grid areas and points of interest are grouped by territory in
 * Managers.TerritoryCache. Login leads to GetChannels and then to a team search or
 * GetPlayerDataAndStartGame, and in tutorial mode many actions skip the server and apply fixed
 * local results.
 */
using BestHTTP;
using Gamelogic;
using Gamelogic.Diagnostics;
using Gamelogic.Grids;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Uri = System.Uri;

namespace DrasaNia
{
	public class WWWManager : GameBehaviour
	{
		/// <summary>
		/// Server and Root are joined into Base, and every Get and Post path is appended to Base,
		/// so the paths passed in start without a leading slash.
		/// </summary>
		private const string Server = "https://api2.game.example/";

		#region Constants
		private const string Root = "api/";

		private const string Base = Server + Root;

		/// <summary>
		/// Every Get, Post and TickRaid request sets this header to "true".
		/// </summary>
		private const string HeaderName = "x-drasania-api";

        /// <summary>
        /// Zoom level of the tiles that make up the game grid: GetEmptyGridAreas asks TileCover for
        /// tiles with this as both minimum and maximum zoom, and each tile's quadkey becomes an
        /// area id.
        /// </summary>
        private const int TileZoomLevel = 19;


        #endregion
		#region Main
		/// <summary>
		/// Runs when every Get and Post completes. A null response means no HTTP reply arrived: the
		/// user gets a connection error whose dismissal quits the game, and the handler is never
		/// called. Otherwise the body is parsed and the handler receives the HTTP success flag, the
		/// parsed node and the raw text. The closing log line runs only if the handler returns
		/// without throwing.
		/// </summary>
		private static void HandleRequest(Action<bool, SimpleJSON.JSONNode, string> handler, HTTPResponse response)
		{
			if (response != null)
			{
				Console.Log(ConsoleMessageType.WWW, (response.IsSuccess ? "<color=green>SUCCESS:" : "<color=red>FAILURE:") + "</color>");
				Console.Log(ConsoleMessageType.WWW, (response.IsSuccess ? "<color=green>" : "<color=red>") + response.DataAsText + "</color>");
			}
			else
			{
				GUIManager.ShowError("Could not connect to the server.\nPlease close the app and try again later.", GameManager.Quit);

				return;
			}

			// Parsed before the success check so that failure handlers can still read an error
			// field from a non-2xx body.
			var json = SimpleJSON.JSON.Parse(response.DataAsText);

			if (response.IsSuccess)
			{
				handler(true, json, response.DataAsText);
			}
			else
			{
				handler(false, json, response.DataAsText);
			}

			Console.Log(ConsoleMessageType.WWW, "----------" + response.DataAsText);
		}


		/// <summary>
		/// Adapts a typed parser and two callbacks to the raw handler shape that Get and Post take.
		/// The parser runs only when a body is accepted, and exactly one of the two callbacks runs
		/// for each reply unless the parser or a callback throws.
		/// </summary>
		private static Action<bool, SimpleJSON.JSONNode, string> MakeHandler<T>(Func<SimpleJSON.JSONNode, T> parser, Action<T> sucessHandler, Action<string> failHandler)
		{
			return (sucess, json, text) =>
			{
				if (sucess)
				{
					// Check is success field false
					// Check if error field true
					// Success == false handler for all calls
					// A body that is not JSON (a null node) goes to the fail handler as text

					if (json == null || json.HasKey("success") && json["success"] != null && json["success"].AsBool == false)
					{
						if (json != null && json.HasKey("error") && json["error"] != null)
						{
							Fail<T>(failHandler, json);
						}
						else
						{
							failHandler.Invoke(text);
						}
					}
					else if (json.HasKey("error") && json["error"] != null)
					{
						Fail<T>(failHandler, json);
					}
					else
					{
						var value = parser(json);

						sucessHandler.Invoke(value);
					}
				}
				else
				{
					// A failed HTTP status never reaches the parser; the failure callback gets the
					// error field if there is one, otherwise the raw body.
					if (json != null && json.HasKey("error") && json["error"] != null)
					{
						Fail<T>(failHandler, json);
					}
					else
					{
						failHandler.Invoke(text);
					}
				}
			};
		}

		/// <summary>
		/// Turns the reply's error node into one message. When the node has an entry under key "0",
		/// that entry is passed on; otherwise the whole error node is cast to a string. Only that
		/// one message reaches the failure callback.
		/// </summary>
		private static void Fail<T>(Action<string> failHandler, SimpleJSON.JSONNode json)
		{
			var error = json["error"];

			// Error handler is programmed to return an array of messages.
			if (error.HasKey("0") && error["0"] != null)
			{
				failHandler.Invoke((string)error["0"]);
			}
			else
			{
				failHandler.Invoke((string)error);
			}
		}

		/// <summary>
		/// Copies ownership, resources and slots from parsed claimed areas onto the areas already
		/// in the grid with the same id, so the grid's geometry (vertices and location) is kept.
		/// Each area id must already be a key of the grid.
		/// </summary>
		private static void SetAreaInfo(IEnumerable<Area> areas,  DictionaryGrid grid)
		{
			foreach (var area in areas)
			{
				var gridArea = grid[area.id];

				//mark as claimed
				gridArea.ownerFaction = area.ownerFaction;
				gridArea.ownerID = area.ownerID;
				gridArea.ownerNickName = area.ownerNickName;

				gridArea.coins = area.coins;
				gridArea.energy = area.energy;

				gridArea.slotsLeft = area.slotsLeft;
			}
		}
		#endregion
		#region Signup
		public void Signup(SignupData data)
		{
			// Taken before the request so that the closure below stores exactly the credentials
			// that were used to sign up.
			var loginData = data.GetLoginData();

			void Handler(PlayerData playerData)
			{
				// Login data is stored only after signup succeeds, so a failed signup leaves no
				// saved credentials; it is stored before the auto-login that reads it.
				GameManager.WriteLoginData(loginData);

				OnSignupSuccess(playerData);
			}

			// ParsePlayerFaction keeps only the user's id and faction from the reply; Handler then
			// stores the credentials and hands that partial profile to OnSignupSuccess.
			Post(MakeHandler(ParsePlayerFaction, Handler, ShowError), true, "user/signup",
				"email", data.email,
				"username", data.nickname,
				"password", data.password,
				"faction", data.faction.ToParameterString(),
				"deviceId", data.deviceID,
				"lat", data.geoPosition.Lattitude,
				"lon", data.geoPosition.Longitude,
				"hash", data.referralCode);
		}

		#endregion
		#region Login
		/// <summary>
		/// Login with the loading indicator on. OnLoginDone gets the raw HTTP result instead of
		/// going through MakeHandler, so a 200 reply counts as success even if its body carries an
		/// error field. On success the flow continues with GetChannels; on failure the player is
		/// sent to ChooseFaction.
		/// </summary>
		public void Login(LoginData loginData)
		{
			Post(
				(success, json, dataAsText) => { OnLoginDone(success, false, json, dataAsText, loginData); }, true, "user/login",
				"email", loginData.email,
				"password", loginData.password);
		}


		/// <summary>
		/// Main-menu login: the menu's own loading window is shown instead of the in-game indicator
		/// (showLoading is false), and OnLoginFromMenuDone hides it only on failure, since success
		/// loads the main scene.
		/// </summary>
		public void LoginFromMenu(LoginData data)
		{
			void Success(bool success, SimpleJSON.JSONNode node, string dataAsText)
			{
				// OnLoginFromMenuDone runs first, so the scene load is requested before the
				// credentials are written.
				OnLoginFromMenuDone(success, node, dataAsText);

				// Credentials are written only when the login succeeds.
				if (success)
				{
					GameManager.WriteLoginData(data);
				}
			}

			MainMenuManager.loadingWindow.SetActive(true);

			Post(Success, false, "user/login",
				"email", data.email,
				"password", data.password);
		}


		/// <summary>
		/// Same endpoint as LoginViaFacebook but for the main menu: the menu loading window is
		/// used, and success goes through OnLoginFromMenuViaFacebookDone, which records the login
		/// data before loading the main scene.
		/// </summary>
		public void LoginFromMenuViaFacebook(string token, LoginData loginData)
		{
			MainMenuManager.loadingWindow.SetActive(true);

			Post((success, json, dataAsText) => { OnLoginFromMenuViaFacebookDone(success, json, dataAsText, loginData); }, false, "user/loginFB",
				"access_token", token);
		}


		/// <summary>
		/// In-game variant of the token login. OnLoginDone is told isFacebook is true, so it
		/// records the login data before going on to GetChannels.
		/// </summary>
		public void LoginViaFacebook(string token, LoginData loginData)
		{
			Post((success, json, dataAsText) => { OnLoginDone(success, true, json, dataAsText, loginData); }, true, "user/loginFB",
				"access_token", token);
		}
		#endregion
		#region Mesh
		/// <summary>
		/// Tutorial mode uses the fixed tutorial location; otherwise the camera's geographic
		/// position decides which map tile is loaded. The zoom comes from the game settings.
		/// </summary>
		public void GetPolygonData()
		{
			var playerGeoLocation = GameManager.GameMode == GameMode.Tutorial
				? TutorialManager.TutorialGeoLocation
				: GameManager.GetCameraGeoLocation();

			WWWManager.GetPolygonDataForeground(playerGeoLocation, Game.settings.meshTileZoom);
		}

		/// <summary>
		/// Converts the location to slippy-map tile numbers with the Web Mercator formulas: n =
		/// 2^zoom tiles per axis, x from longitude and y from latitude. Example at zoom 1 for
		/// longitude 0 and latitude 0: n = 2, xTile = floor(2 × 180/360) = 1, and since tan 0 + sec
		/// 0 = 1 and ln 1 = 0, yTile = floor(2 × 1 / 2) = 1, giving the key "1-1-1". Higher
		/// latitudes give smaller y.
		/// </summary>
		private void GetPolygonDataForeground(GeoLocation location, int zoom)
		{
			var n = Mathf.Floor(Mathf.Pow(2, zoom));
			var xTile = Mathf.FloorToInt(n * ((location.Longitude + 180) / 360));
			// The factor is π/180, turning degrees into the radians that Tan and Sec expect.
			var rad = 0.0174532925f * location.Lattitude;
			var yTile = Mathf.FloorToInt(n * (1 - (Mathf.Log((Mathf.Tan(rad) + Sec(rad))) / Mathf.PI)) / 2);
			// This key format must match the one in GetPolygonDataBackground, since both read and
			// write the same GeometryCache.
			var tileKey = string.Format("{0}-{1}-{2}", zoom, xTile, yTile);

			var inCache = Managers.GeometryCache.ContainsKey(tileKey);
			// A cached tile is meshed at once without the loading indicator, and its eight
			// neighbours are still queued for background loading.
			if (inCache)
			{
				Console.Log(ConsoleMessageType.Cache, "Current tile in cache!");

				var data = Managers.GeometryCache[tileKey];
				StartCoroutine(MeshBuildingGenerator.Instance.GenerateMeshWithData(tileKey, data, false));

				LoadSurroundingPolygonDataInBackground(zoom, xTile, yTile);

				return;
			}

			var url = MakeMapURL(zoom, xTile, yTile);

			Console.Log(ConsoleMessageType.WWW, url);

			GameManager.GUIManager.LoadingManager.StartBuildingsLoading();

			// Used for bodies that MakeHandler rejects; it stops the buildings indicator and then
			// shows the message.
			void ErrorHandler(string data)
			{
				GameManager.GUIManager.LoadingManager.StopBuildingsLoading();
				ShowError(data);
			}

			GameManager.GUIManager.LoadingManager.StartBuildingsLoading();
			// On success the tile is cached and meshed with the loading indicator, and its
			// neighbours are loaded in the background. Download errors are handled inside
			// CallGetBuildings, which logs them and stops the indicator for foreground loads.
			GetBuildings(url, MakeHandler(PolygonParser, (List<FeatureData> data) => OnGetPolygonDataSuccess(tileKey, data, true, zoom, xTile, yTile, true), ErrorHandler), OnGetPolygonDataFailure,
				true);
		}

		/// <summary>
		/// Builds the vector-tile request from the layer names MeshBuildingGenerator supplies,
		/// followed by zoom, x and y as path segments.
		/// </summary>
		private static string MakeMapURL(int zoom, int xTile, int yTile)
		{
			var url = string.Format("https://vector.mapzen.com/osm/{0}/{1}/{2}/{3}.json?api_key=YOUR_MAPZEN_API_KEY", MeshBuildingGenerator.Instance.GetMapLayersString(), zoom, xTile, yTile);
			return url;
		}

		/// <summary>
		/// Prefetches one tile. It does nothing if the key is already cached; otherwise it
		/// downloads the tile and, on success, caches and meshes it without the loading indicator
		/// and without loading its own neighbours, so prefetching does not spread outward. Errors
		/// are ignored. The cache check runs when the coroutine starts, so in a sequence a tile
		/// fetched by an earlier step is not requested again.
		/// </summary>
		private IEnumerator GetPolygonDataBackground(int zoom, int xTile, int yTile)
		{
			var tileKey = $"{zoom}-{xTile}-{yTile}";

			var inCache = Managers.GeometryCache.ContainsKey(tileKey);
			if (inCache)
			{
				yield break;
			}
			else
			{
				var url = MakeMapURL(zoom, xTile, yTile);

				Console.Log(ConsoleMessageType.Cache, $"Loading tile in background {zoom} {xTile} {yTile}");
				Console.Log(ConsoleMessageType.WWW, url);

				var www = new WWW(url);

				void SucessHandler(List<FeatureData> data)
				{
					OnGetPolygonDataSuccess(tileKey, data, false, zoom, xTile, yTile, false);
				}

				void ErrorHandler(string test)
				{
					DoNothing();
				}

				// Yielding the started coroutine makes this routine finish only after the download
				// and handler have run, which is what lets ExecuteInSequence and
				// LoadSurroundingMeshes wait for it.
				yield return StartCoroutine(CallGetBuildings(www, MakeHandler(PolygonParser, SucessHandler, ErrorHandler), DoNothing, false));
			}
		}

		/// <summary>
		/// Secant of an angle in radians. Near ±90 degrees the cosine approaches zero and the
		/// result grows without bound, so tile y is only meaningful away from the poles.
		/// </summary>
		private float Sec(float angle)
		{
			return 1 / Mathf.Cos(angle);
		}

		private void OnGetPolygonDataFailure()
		{
			Debug.LogError("Could not get polygon data");

			GameManager.GUIManager.LoadingManager.StopBuildingsLoading();
		}

		/// <summary>
		/// Stores the parsed features under the tile key before meshing, so later foreground or
		/// background requests for the same tile hit the cache. loadSurroundings is true only for
		/// the foreground tile.
		/// </summary>
		private void OnGetPolygonDataSuccess(string tileKey, List<FeatureData> features, bool loadSurroundings, int zoom, int xTile, int yTile, bool showLoading)
		{
			Managers.GeometryCache[tileKey] = features;

			StartCoroutine(MeshBuildingGenerator.Instance.GenerateMeshWithData(tileKey, features, showLoading));

			if (loadSurroundings)
			{
				LoadSurroundingPolygonDataInBackground(zoom, xTile, yTile);
			}
		}

		/// <summary>
		/// The four side neighbours come first, then the four diagonals. ExecuteInSequence starts
		/// each download only after the previous one has finished, so this call has at most one
		/// prefetch in flight at a time.
		/// </summary>
		private void LoadSurroundingPolygonDataInBackground(int zoom, int xTile, int yTile)
		{
			// This caches tiles as we load
			StartCoroutine(ExecuteInSequence(
				GetPolygonDataBackground(zoom, xTile + 1, yTile),
				GetPolygonDataBackground(zoom, xTile, yTile + 1),
				GetPolygonDataBackground(zoom, xTile - 1, yTile),
				GetPolygonDataBackground(zoom, xTile, yTile - 1),
				GetPolygonDataBackground(zoom, xTile + 1, yTile + 1),
				GetPolygonDataBackground(zoom, xTile + 1, yTile - 1),
				GetPolygonDataBackground(zoom, xTile - 1, yTile + 1),
				GetPolygonDataBackground(zoom, xTile - 1, yTile - 1)));
		}

		/// <summary>
		/// Waits three seconds, then loads the neighbouring tiles in the order
		/// TileAlgorithms.SortedByDirection gives for the two positions. Each direction is added to
		/// the current tile as a RectPoint, and each tile waits for the previous one to finish.
		/// </summary>
		public IEnumerator LoadSurroundingMeshes(int zoom, int xTile, int yTile, Vector3 furthestPosition,
			Vector3 playerPosition)
		{
			yield return new WaitForSeconds(3);

			var directions = TileAlgorithms.SortedByDirection(furthestPosition, playerPosition);

			#region Dependency on camera position
			var tilePosition = new RectPoint(xTile, yTile);

			foreach (var direction in directions)
			{
				var newTilePosition = tilePosition + direction;

				yield return
					StartCoroutine(GetPolygonDataBackground(zoom, newTilePosition.X, newTilePosition.Y));
			}
			#endregion
		}

		private IEnumerator Wait(float time)
		{
			yield return new WaitForSeconds(time);
		}

		/// <summary>
		/// Runs routines one after another. The returned enumerator starts one routine on each
		/// MoveNext and yields the resulting Coroutine, and Unity waits for a yielded Coroutine
		/// before moving on, so the next routine starts only when the previous one ends. Nothing
		/// starts until the returned enumerator is itself run by StartCoroutine.
		/// </summary>
		private IEnumerator ExecuteInSequence(params IEnumerator[] routines)
		{
			return routines.Select(StartCoroutine).GetEnumerator();
		}

		/// <summary>
		/// Same sequencing as the params overload, for a sequence that may be built lazily.
		/// </summary>
		private IEnumerator ExecuteInSequence(IEnumerable<IEnumerator> routines)
		{
			return routines.Select(StartCoroutine).GetEnumerator();
		}

		/// <summary>
		/// Reads each map layer's GeoJSON features into FeatureData. Each feature's rings or lines
		/// become VectorLists of world positions. Features whose geometry type is not one of the
		/// four handled below produce no vertex lists and are dropped.
		/// </summary>
		private List<FeatureData> PolygonParser(SimpleJSON.JSONNode json)
		{
			var featureDatas = new List<FeatureData>();

			foreach (var mapLayer in MeshBuildingGenerator.Instance.GetMapLayers())
			{
				var type = FeatureType.Building;
				var features = json[mapLayer]["features"].AsArray;

				// These need to be in this order - overriding deleinations
				if (mapLayer == "roads")
				{
					type = FeatureType.Road;
				}
				if (mapLayer == "landuse")
				{
					type = FeatureType.Landuse;
				}
				if (mapLayer == "water")
				{
					type = FeatureType.Water;
				}

				foreach (SimpleJSON.JSONNode feature in features)
				{
					// Buildings default to a height of 5 and every other type to 0; a height
					// property on the feature replaces the default.
					float height = type == FeatureType.Building ? 5 : 0;
					var allVertexes = new List<VectorList>();

					var geometry = feature["geometry"];

					var polygonNode = geometry["coordinates"].AsArray;

					var geoJsonType = geometry["type"].Value;

					GeometricType geometricType = GeometricType.None;

					switch (geoJsonType)
					{
						// Both types share one loop. The check below tells them apart: when the
						// first element of the entry's first element itself has entries, the entry
						// is a list of rings and each ring becomes a VectorList; otherwise the
						// entry is a single ring of positions and becomes one VectorList.
						case "Polygon":
						case "MultiPolygon":
							geometricType = GeometricType.Polygon;

                            for (int idx_poly = 0; idx_poly < polygonNode.Count; idx_poly++)
							{
								var polygon = polygonNode[idx_poly].AsArray;

								if (polygon[0].AsArray[0].Count > 0)
								{
									for (int i = 0; i < polygon.Count; i++)
									{
										var ring = polygon[i].AsArray;
										var ringVertices = ParsePolygon(ring);
										var ringVertexList = new VectorList();
										ringVertexList.AddRange(ringVertices);
										allVertexes.Add(ringVertexList);
									}
								}
								else
								{
									var polygonVertices = ParsePolygon(polygon);
									var wholeVertexList = new VectorList();
									wholeVertexList.AddRange(polygonVertices);
									allVertexes.Add(wholeVertexList);
								}
							}
							break;
						// A LineString's coordinates are one list of positions, which gives one
						// VectorList.
						case "LineString":
							geometricType = GeometricType.Line;
							var pointsOfVertices = ParsePolygon(polygonNode);
							var wholeVertexList2 = new VectorList();
							wholeVertexList2.AddRange(pointsOfVertices);
							allVertexes.Add(wholeVertexList2);
							break;
						// Each line of a MultiLineString becomes its own VectorList.
						case "MultiLineString":
							geometricType = GeometricType.Line;
							for (int idx_polyline = 0; idx_polyline < polygonNode.Count; idx_polyline++)
							{
								var polyLine = polygonNode[idx_polyline].AsArray;
								var pointsOfVertices3 = ParsePolygon(polyLine);
								var wholeVertexList3 = new VectorList();
								wholeVertexList3.AddRange(pointsOfVertices3);
								allVertexes.Add(wholeVertexList3);

							}
							break;
					}

					// A ring with fewer than two positions still adds an empty VectorList, so this
					// test drops only features that produced no rings or lines at all.
					if (allVertexes.Count > 0)
					{
						var properties = feature["properties"];

						if (properties.HasKey("height"))
						{
							height = properties["height"].AsFloat;
						}

						var kind = string.Empty;

						if (properties.HasKey("kind"))
						{
							kind = properties["kind"];
						}

						// The id is read as an integer from properties.id, and kind stays empty
						// when the property is absent.
						var featureData = new FeatureData
						{
							height = height,
							vertexList = allVertexes,
							type = type,
							geometricType = geometricType,
							kind = kind,
							id = properties["id"].AsInt,
						};

						featureDatas.Add(featureData);
					}
				}
			}

			return featureDatas;
		}

		/// <summary>
		/// Maps a list of GeoJSON positions to world points through Game.Map. The first number of
		/// each position is passed as GeoLocation's first argument and the second number as its
		/// second. Lists with zero or one position return an empty list.
		/// </summary>
		private static List<Vector3> ParsePolygon(SimpleJSON.JSONArray polygonNode)
		{
			var geoVertices = new List<Vector3>();

			if (polygonNode.Count > 1)
			{
				for (int i = 0; i < polygonNode.Count; i++)
				{
					var geoVertex = polygonNode[i];
					var lat = geoVertex[0].AsFloat;
					var lon = geoVertex[1].AsFloat;
					geoVertices.Add(Game.Map[new GeoLocation(lat, lon)]);
				}
			}

			return geoVertices;
		}

		private Vector3 GeoToUnity(GeoLocation geoPoint)
		{
			// 2.0037508e7 metres is half the Web Mercator world width, so distancePerLon is per
			// 1/100 degree. The subtracted constants shift the origin.
			var distancePerLon = 2.0037508e+7f / 18000;
			// Equal to distancePerLon (2.0037508e7 / 18000 ≈ 1113.195), so both axes use the same
			// scale.
			var distancePerLat = 1113.195f;
			var unityLon = geoPoint.Longitude * distancePerLon - 12385.71f;
			// Mercator y: ln(tan((90 + lat)·π/360)) is in radians, and dividing by Deg2Rad turns
			// it into degrees before scaling. For example, latitude 0 gives ln(tan(π/4)) = 0
			// before the offset is subtracted.
			var unityLat = Mathf.Log(Mathf.Tan((90 + geoPoint.Lattitude) * Mathf.PI / 360f)) * distancePerLat / Mathf.Deg2Rad - 57917.04f;

			return new Vector3(unityLon, .01f, unityLat);

		}
		#endregion
		#region Player
		/// <summary>
		/// Starts a game session. It fetches the current user with the loading indicator, stores
		/// the full profile, picks tutorial or game mode from RunMode, starts play, and then
		/// initialises the local player icon with the same data.
		/// </summary>
		public void GetPlayerDataAndStartGame()
		{
			var gameStart = MakeHandler(PlayerParser, GetPlayerDataAndStartGameSuccess, ShowError);

			Get(gameStart, true, "user/me");
		}

		private void GetPlayerDataAndStartGameSuccess(PlayerData player)
		{
			GameManager.PlayerData = player;
			if (GameManager.RunMode == RunMode.Tutorial)
			{
				GameManager.GameMode = GameMode.Tutorial;
			}
			else
			{
				GameManager.GameMode = GameMode.Game;
			}
			GameManager.PlayGame();

			Game.localPlayerIcon.GetComponent<PlayerGameIcon>().Init(player);
		}

		/// <summary>
		/// Quiet refresh of the profile with no loading indicator: the reply replaces
		/// GameManager.PlayerData and the HUD is redrawn. Several success handlers call this after
		/// changing resources locally.
		/// </summary>
		public void UpdatePlayerData()
		{
			Get(MakeHandler(PlayerParser, UpdatePlayerDataSuccess, ShowError), false, "user/me");
		}

		private void UpdatePlayerDataSuccess(PlayerData player)
		{
			GameManager.PlayerData = player;

			GameManager.GUIManager.UpdateHud();
		}

		/// <summary>
		/// Expects the profile under "user". firstPosition is read as [longitude, latitude], the
		/// GeoJSON order.
		/// </summary>
		private PlayerData PlayerParser(SimpleJSON.JSONNode json)
		{
			var player = json["user"];

			var playerData = new PlayerData
			{
				Faction = player["faction"].Value.ParseFaction(),
				ID = player["_id"].Value,
				nickName = player["username"],

				carriedCoins = player["resources"]["coin"].AsInt,
				carriedEnergy = player["resources"]["energy"].AsInt,

				totalCoins = player["resourcesTotal"]["coin"].AsInt,
				totalEnergy = player["resourcesTotal"]["energy"].AsInt,

				power = player["power"].AsInt,

				coinsCarryLimit = player["resourceLimit"]["coin"].AsInt,
				energyCarryLimit = player["resourceLimit"]["energy"].AsInt,

				experience = player["experiencePoint"].AsInt,
				level = player["level"].AsInt,

				lon = player["firstPosition"][0].AsFloat,
				lat = player["firstPosition"][1].AsFloat,
			};

			return playerData;
		}

		/// <summary>
		/// To be called whenever we do an action that affects the player's power
		/// (like claiming or raiding).
		/// </summary>
		public void UpdatePlayerPower()
		{
			// The path carries the id of the area GameManager reports the player is in;
			// PowerParser then merges only the power value into the existing profile.
			Get(MakeHandler(PowerParser, UpdatePlayerDataSuccess, ShowError), false, $"user/updateHealth/{GameManager.GetPlayerArea().id}");
		}

		/// <summary>
		/// Changes and returns the current PlayerData instance instead of building a new one, so
		/// UpdatePlayerDataSuccess assigns the same object back and only the power value and the
		/// HUD refresh change anything.
		/// </summary>
		private PlayerData PowerParser(SimpleJSON.JSONNode json)
		{
			var currentData = GameManager.PlayerData;
			var power = json["power"].AsInt;

			currentData.power = power;

			return currentData;
		}

		/// <summary>
		/// Uses the raw handler, so OnLogoutDone sees only the HTTP status. On success the player
		/// returns to faction selection, and a failure does nothing.
		/// </summary>
		public void Logout(SignupData data)
		{
			Get(OnLogoutDone, true, "logout");
		}
		#endregion
		#region Teams
		/// <summary>
		/// Searches around the player's position with the radius from settings. Results open the
		/// join-team panel, and errors show a dismissible message.
		/// </summary>
		public void GetTeamsNearby()
		{
			WWWManager.GetTeamsNearby(GameManager.GetPlayerGeoLocation(), Game.settings.defaultTeamSearchRadiusInKM, GUIManager.ShowJoinTeamPanel, error => GUIManager.ShowError(error, DoNothing));
		}

		/// <summary>
		/// Get turns the pairs into path segments in the order lat, lon, radius, so the names given
		/// here are never sent. The reply's "teams" array becomes the TeamData list.
		/// </summary>
		private void GetTeamsNearby(GeoLocation geoLocation, float radiusInKM, Action<List<TeamData>> onGetTeamsNearbySuccess, Action<string> onGetTeamsNearbyFailure)
		{
			var teamList = MakeHandler(TeamListParser, onGetTeamsNearbySuccess, onGetTeamsNearbyFailure);

			Get(teamList, true, "team/near",
				"lat", geoLocation.Lattitude,
				"lon", geoLocation.Longitude,
				"radius", radiusInKM);
		}

		/// <summary>
		/// The team id is appended as a path segment. The joined team is read from the reply's
		/// "team" object and stored as GameManager.Team before the invite panel opens.
		/// </summary>
		public void JoinTeam(string teamID)
		{
			Post(MakeHandler(JoinTeamParser, OnJoinTeamSuccess, OnJoinTeamFailure), true, "team/join/" + teamID);
		}

		private TeamData JoinTeamParser(SimpleJSON.JSONNode json)
		{
			return TeamParser(json["team"]);
		}

		/// <summary>
		/// The raw handler ignores the result and the body, so the invite panel opens whether or
		/// not the team was created. Only the name and the player's position are sent.
		/// </summary>
		public void CreateTeam(string teamName, string teamDescription, string selectedAvatarName)
		{
			void ProcessCreateTeamResults(bool success, SimpleJSON.JSONNode json, string text)
			{
				GUIManager.ShowInviteFriendsPanel();
			}

			Post(ProcessCreateTeamResults, true, "team/create",
				"name", teamName,
				"lat", GameManager.GetPlayerGeoLocation().Lattitude,
				"lon", GameManager.GetPlayerGeoLocation().Longitude);
		}
		#endregion
		#region Invites
		/// <summary>
		/// Parser for calls where only MakeHandler's success and error checks matter; the success
		/// callback receives null.
		/// </summary>
		private object EmptyParser(SimpleJSON.JSONNode json)
		{
			return null;
		}

		/// <summary>
		/// Sends one address in the "emails" field. On success the count of remaining invites
		/// drops.
		/// </summary>
		public void InviteFriend(string email)
		{
			void Sucess(object obj)
			{
				InInviteFriendSuccess(email);
			}

			var handler = MakeHandler(EmptyParser, Sucess, ShowError);

			Post(handler, true, "user/invite",
				"emails", email);
		}

		/// <summary>
		/// invitesLeft is decremented first, so the check sees the updated count. When it reaches
		/// zero or below, dismissing the message also closes the invite panel; otherwise the
		/// message just closes.
		/// </summary>
		private void InInviteFriendSuccess(string email)
		{
			GUIManager.inviteFriendsPanel.DecInvitesLeft();

			if (GUIManager.inviteFriendsPanel.invitesLeft <= 0)
			{
				GUIManager.ShowMessage(
					"An invitation has been sent to " + email,
					b =>
					{
						GUIManager.CloseInvitePanel();
					}
				);
			}
			else
			{
				GUIManager.ShowMessage(
					"An invitation has been sent to " + email,
					DoNothing
				);
			}
		}
		#endregion
		#region Signup
		/// <summary>
		/// Validates a referral code. A valid one yields the referrer's id and faction and starts
		/// the tutorial; any failure shows a fixed message, whatever the server's error text.
		/// </summary>
		public void CheckReferralCode(string referralCode)
		{
			void Success(PlayerData referrer)
			{
				OnCheckVoucherCodeSuccess(referrer, referralCode);
			}

			var hanlder = MakeHandler(ParseReferrerID, Success, OnCheckVoucherCodeFailure);

			Post(hanlder, true, "user/checkReferrerCode",
				"hash", referralCode);
		}
		#endregion
		#region Harvest
		/// <summary>
		/// In tutorial mode no request is made: a fixed harvest of 20 coins and 0 energy goes
		/// through the normal success path, and then the tutorial is notified. Otherwise the drone
		/// flag is passed as a query parameter, and both outcomes return the drone when one was
		/// used.
		/// </summary>
		public void HarvestPOI(string areaId, string poiId, bool isDrone)
		{
			void Sucess(Resources data)
			{
				OnHarvestPOISuccess(areaId, poiId, data, isDrone);
			}

			void Fail(string s)
			{
				ShowError(s);
				if (isDrone)
				{
					Game.localDrone.Return();
				}
			}

			if (GameManager.GameMode == GameMode.Tutorial)
			{
				Sucess(new Resources()
				{
					coins = 20,
					energy = 0,
				});

				TutorialManager.NotifyPOIHarvested();
			}
			else
			{
				string url = $"buildings/harvest/{areaId}/{poiId}";

				if (isDrone)
				{
					url += "?drone=true";
				}

				Post(MakeHandler(HarvestParser, Sucess, Fail), false, url);
			}
		}
		#endregion
		#region Raid
		/// <summary>
		/// Tutorial mode answers locally, and only when TutorialManager.CanStopRaid allows it, with
		/// a Block event that moved no resources. Otherwise the server result is parsed by
		/// EndRaidParser. Either way OnRaidEndCommon runs with the area id.
		/// </summary>
		public void BlockRaid(string areaId)
		{
			Action<PubnubRaidData> handler = data => OnRaidEndCommon(data, areaId);

			if (GameManager.GameMode == GameMode.Tutorial)
			{
				if (TutorialManager.CanStopRaid())
				{
					handler(new PubnubRaidData() {raiderID = "", raidEventType = RaidEventType.Block, coin = 0, energy = 0, areaID = areaId});
					TutorialManager.NotifyRaidStopped();
				}
			}
			else
			{
				Post(MakeHandler(EndRaidParser, handler, ShowError), false, $"area/blockRaid/{areaId}");
			}
			
		}

		/// <summary>
		/// Same as BlockRaid but for the finish endpoint, and the tutorial result is an End event.
		/// For server replies, the status field decides whether OnRaidEndCommon treats the result
		/// as a block or a finish, not the endpoint that was called.
		/// </summary>
		public void EndRaid(string areaId)
		{
			Action<PubnubRaidData> handler = data => OnRaidEndCommon(data, areaId);

			if (GameManager.GameMode == GameMode.Tutorial)
			{
				if (TutorialManager.CanStopRaid())
				{
					handler(new PubnubRaidData() { raiderID = "", raidEventType = RaidEventType.End, coin = 0, energy = 0});
					TutorialManager.NotifyRaidStopped();
				}
			}
			else
			{
				Post(MakeHandler(EndRaidParser, handler, ShowError), false, $"area/finishRaid/{areaId}");
			}
		}
		/// <summary>
		/// The tutorial starts a raid at fixed rates of 2 coins and 2 energy when allowed. The real
		/// request sends the position under the names "lat" and "long".
		/// </summary>
		public void StartRaid(string areaId, GeoLocation geoLocation)
		{
			Action<RaidData> success = data => OnStartRaidSuccess(data, areaId);

			if (GameManager.GameMode == GameMode.Tutorial)
			{
				if (TutorialManager.CanRaid())
				{
					success(new RaidData() {coinRate = 2, energyRate = 2});
					TutorialManager.NotifyRaided();
				}
			}
			else
			{
				Post(MakeHandler(StartRaidParser, success, ShowError), false, $"area/startRaid/{areaId}", "lat", geoLocation.Lattitude, "long", geoLocation.Longitude);
			}
		}

		/// <summary>
		/// Fetches the current raid state for a raid id and passes it to onDone. In the tutorial,
		/// onDone gets a fixed not-raided state, and only when TutorialManager.CanRaid allows it.
		/// </summary>
		public void RefreshRaid(string raidId, Action<RaidData> onDone)
		{
			Action<RaidData> successAction = raidData => onDone(raidData);

			if (GameManager.GameMode == GameMode.Tutorial)
			{
				if (TutorialManager.CanRaid())
				{
					onDone(new RaidData() {isBeingRaided = false, coinRate = 2, energyRate = 2});
				}
			}
			else
			{
				Get(MakeHandler(RaidDetailsParser, successAction, ShowError), false, $"area/getRaidById/{raidId}");
			}
		}

		/// <summary>
		/// Tick that is sent and not waited on. It builds its own GET instead of using Get, so
		/// there is no loading indicator, no HandleRequest and no callback into the game; the
		/// response is only logged.
		/// </summary>
		public void TickRaid(RaidData raidData)
		{
			var URL = "area/tickRaid/" + raidData.id;
			var combinedURL = Base + URL;

			OnRequestFinishedDelegate onRequestFinishedHandler = (originalRequest, response) =>
			{
				if (response == null)
				{
					Console.LogError(ConsoleMessageType.WWW, "Exception: " + originalRequest.Exception);
				}
				else
				{
					Console.Log(ConsoleMessageType.WWW, "Reposne: " + response.DataAsText);
				}
			};

			var request = new HTTPRequest(new Uri(combinedURL), HTTPMethods.Get, onRequestFinishedHandler);
			request.SetHeader(HeaderName, "true");

			Console.Log(ConsoleMessageType.WWW, request.CurrentUri.ToString());

			request.Send();
		}

		#endregion
		#region Bank
		/// <summary>
		/// Both bank transfer directions use TransferParserBank, which treats a missing coin or
		/// energy value in "gap" as 0. In this direction the failure callback shows the error and
		/// returns the drone only for drone transfers; other failures show nothing.
		/// </summary>
		public void TransferMoneyPlayerToBank(string areaId, string bankPOIId, bool isDrone)
		{
			void Sucess(Resources data)
			{
				OnTransferMoneyPlayerToBankSuccess(areaId, bankPOIId, data, isDrone);
			}

			void Fail(string error)
			{
				if (isDrone)
				{
					ShowError(error);
					Game.localDrone.Return();
				}
			}

			string url = $"buildings/transferToBank/{areaId}/{bankPOIId}";

			if (isDrone)
			{
				url += "?drone=true";
			}

			Post(MakeHandler(TransferParserBank, Sucess, Fail), false, url);
		}

		/// <summary>
		/// Moves resources from a bank POI to the player. A failure always shows the error and
		/// returns the drone when one was used.
		/// </summary>
		public void TransferMoneyBankToPlayer(string areaId, string bankPOIId, bool isDrone)
		{
			void Sucess(Resources data)
			{
				OnTransferMoneyBankToPlayerSuccess(areaId, bankPOIId, data, isDrone);
			}

			void Fail(string error)
			{
				ShowError(error);
				if (isDrone)
				{
					Game.localDrone.Return();
				}
			}

			string url = $"buildings/transferFromBank/{areaId}/{bankPOIId}";

			if (isDrone)
			{
				url += "?drone=true";
			}

			Post(MakeHandler(TransferParserBank, Sucess, Fail), false, url);
		}
		#endregion
		#region Area
		/// <summary>
		/// Tutorial mode does nothing here. Otherwise the base's resources are moved to the player
		/// with the loading indicator shown, and the reply's "gap" holds the amounts moved.
		/// </summary>
		public void TransferBaseToPlayer(string baseId, bool isDrone)
		{
			if (GameManager.GameMode == GameMode.Tutorial)
			{
				return;
			}
			else
			{
				void Sucess(Resources data)
				{
					OnTransferBaseToPlayerSuccess(data, baseId, isDrone);
				}

				void Fail(string error)
				{
					ShowError(error);

					if (isDrone)
					{
						Game.localDrone.Return();
					}
				}

				string url = $"area/transferResources/from/{baseId}";

				if (isDrone)
				{
					url += "?drone=true";
				}

				Post(MakeHandler(TransferParserArea, Sucess, Fail), true, url);
			}

		}

		/// <summary>
		/// In the tutorial, when allowed, the whole carried load counts as transferred. The real
		/// call reads the amounts moved from "gap".
		/// </summary>
		public void TransferPlayerToBase(string baseId)
		{
			Action<Resources> success = areaData => OnTransferPlayerToBaseSuccess(areaData, baseId);

			if (GameManager.GameMode == GameMode.Tutorial)
			{
				if (TutorialManager.CanClickOnTransferToBase())
				{
					success(new Resources() {coins = GameManager.PlayerData.carriedCoins, energy = GameManager.PlayerData.carriedEnergy});
					TutorialManager.NotifyResourcesTransferedToBase();
				}
			}
			else
			{
				Post(MakeHandler(TransferParserArea, success, ShowError), false, $"area/transferResources/to/{baseId}");
			}
		}

		/// <summary>
		/// MakeHandler infers T as Area from ClaimedAreaParser, so the server path calls the Area
		/// overload of OnClaimAreaSuccess, while the tutorial path calls the string overload with
		/// only the id.
		/// </summary>
		public void ClaimArea(string areaId)
		{
			if (GameManager.GameMode == GameMode.Tutorial)
			{
				if (TutorialManager.CanClaim())
				{
					OnClaimAreaSuccess(areaId);
					TutorialManager.NotifyAreaClaimed();
				}
			}
			else
			{
				Post(MakeHandler(ClaimedAreaParser, OnClaimAreaSuccess, ShowError), false, $"area/claim/{areaId}");
			}
		}
		#endregion
		#region Tracking
		public void GetBankDetails(string areaId, string poiId)
		{
			void transform(Resources data)
			{
				OnGetBankDetailsSuccess(areaId, poiId, data);
			}
		}

		/// <summary>
		/// The coordinates go into the query string here, formatted with the invariant culture, so
		/// a device that uses a comma as decimal separator still sends 52.5 rather than 52,5. Get
		/// appends nothing because no pairs are given.
		/// </summary>
		public void GetChannels()
		{
			Get(MakeHandler(GetChannelParser, OnGetChannelsSuccess, ShowError), true, string.Format(System.Globalization.CultureInfo.InvariantCulture, "user/chatChannels?lat={0}&lon={1}", GameManager.GetPlayerGeoLocation().Lattitude, GameManager.GetPlayerGeoLocation().Longitude));
		}

		#region Modified
		/// <summary>
		/// Builds the eight blocks around the current one, each shifted by one full width, one full
		/// height or both, and loads them into the territory cache nearest first. Distance runs
		/// from the camera's world position on the XZ plane to each block's origin corner, not to
		/// its centre.
		/// </summary>
		public void LoadSurroundingTiles(Rect boundingBox)
		{
			#region Offsets
			var width = boundingBox.size.x;
			var height = boundingBox.size.y;
			var origin = boundingBox.position;
			var cameraPosition = Game.Map[GameManager.GameMode == GameMode.Tutorial
				? TutorialManager.TutorialGeoLocation
				: GameManager.GetCameraGeoLocation()];

			var surroundingTiles = new List<Rect>()
						{
							new Rect(origin + new Vector2(width, height), boundingBox.size),
							new Rect(origin + new Vector2(width, -height), boundingBox.size),
							new Rect(origin + new Vector2(-width, height), boundingBox.size),
							new Rect(origin + new Vector2(-width, -height), boundingBox.size),
							new Rect(origin + new Vector2(width, 0), boundingBox.size),
							new Rect(origin + new Vector2(0, height), boundingBox.size),
							new Rect(origin + new Vector2(-width, 0), boundingBox.size),
							new Rect(origin + new Vector2(0, -height), boundingBox.size)
						};

			surroundingTiles = surroundingTiles.OrderBy(t =>
			{
				return (t.position - cameraPosition.To2DXZ()).magnitude;
			}).ToList();

			#endregion

			LoadBoundingBoxIntoCache(surroundingTiles, 0);
		}

		/// <summary>
		/// Loads the blocks one at a time by recursion through callbacks: the next index is loaded
		/// only from inside the previous block's completion. Every outcome (fetched, cached or
		/// failed) triggers it, so one failing block does not stop the rest. The chain ends when
		/// the index reaches the list's count.
		/// </summary>
		private void LoadBoundingBoxIntoCache(List<Rect> surroundingTiles, int tileToLoadIndex)
		{
			if (tileToLoadIndex < surroundingTiles.Count)
			{
				LoadBoundingBoxIntoCache(surroundingTiles[tileToLoadIndex], () =>
				{
					LoadBoundingBoxIntoCache(surroundingTiles, tileToLoadIndex + 1);
				});
			}
		}

		/// <summary>
		/// If we are using the loading screen for switching scenes,
		/// we want to load everything from scratch.
		/// </summary>
		public void LoadBoundingBox(bool resetFromScratch)
		{
			// Loads the block that Game.settings.GetBlock returns for the tutorial location or the
			// camera position, with the loading indicator. Fetched and cached results both go to
			// OnGetGridSuccess, which resets the game and later queues the neighbouring blocks.
			var location = GameManager.GameMode == GameMode.Tutorial
				? TutorialManager.TutorialGeoLocation
				: GameManager.GetCameraGeoLocation();

			var rect = Game.settings.GetBlock(location);

			void OnGridSuccess(Rect rect1, BoundingBoxData boundingBoxData, bool reset)
			{
				OnGetGridSuccess(rect1, boundingBoxData, reset);
			}

			void OnGridFailure(string error)
			{
				OnGetGridFailure(error);
			}

			LoadBoundingBox(rect, resetFromScratch, OnGridSuccess, OnGridSuccess, OnGridFailure, true);
		}

		/// <summary>
		/// Cache-only load used by the neighbour chain. Every outcome just continues the chain, and
		/// the data is kept because GridParser2 and GetGridFromCache both write it to the territory
		/// cache.
		/// </summary>
		public void LoadBoundingBoxIntoCache(Rect boundingBoxRect, Action nextAction)
		{
			LoadBoundingBox(boundingBoxRect, false, (rect, box, reset) => nextAction.Invoke(), (rect, box, reset) => nextAction.Invoke(), error => nextAction.Invoke(), false);
		}

		/// <summary>
		/// Central grid loader. It computes the empty grid cells that cover the rect, maps them to
		/// territory ids and checks which territories are cached. When all of them are cached, the
		/// grid is assembled synchronously and onGridInCache runs before this method returns.
		/// Otherwise only the missing territories are requested, and GridParser2 merges the reply
		/// with the cached ones.
		/// </summary>
		public void LoadBoundingBox(Rect rect, bool resetFromScratch, Action<Rect, BoundingBoxData, bool> onGridSuccess, Action<Rect, BoundingBoxData, bool> onGridInCache, Action<string> onGridFailure, bool showLoading)
		{
			// Debug string that describes the last requested block, kept on GameManager.
			GameManager.tmpLastBoundingBox = $"{rect} {GameManager.GetCameraGeoLocation()} {GameManager.GameMode}";

			var areas = GetEmptyGridAreas(rect);

			var territoryIDs = new HashSet<string>();

			// Several cells share a territory, so the set holds each territory id once.
			territoryIDs.AddRange(areas.Values.Select(area => GetTerritoryIdFromAreaId(area.id)).Distinct());

			var foundTerritoryIDs = territoryIDs.Where(id => Managers.TerritoryCache.ContainsKey(id)).ToList();
			var territoryIDsMissing = territoryIDs.Where(id => !Managers.TerritoryCache.ContainsKey(id)).ToList();

			Console.Log(ConsoleMessageType.Cache, $"Territories. Found: {foundTerritoryIDs.Count}. Missing: {territoryIDsMissing.Count()}");

			if (territoryIDsMissing.Count == 0)
			{
				onGridInCache(rect, GetGridFromCache(areas, foundTerritoryIDs), resetFromScratch);
			}
			else
			{
				// Example: missing territories "12" and "13" give "?areaIds[]=12&areaIds[]=13".
				// This branch runs only with at least one id, which ListToParmString needs.
				var parms = ListToParmString("areaIds", territoryIDsMissing);

				Get(MakeHandler(node => GridParser2(node, areas, foundTerritoryIDs), b => onGridSuccess(rect, b, resetFromScratch), onGridFailure), showLoading, "area/fetchGridByTerritory" + parms);
				// The polygon tile for the current location is requested along with every grid
				// fetch, including the background fetches of neighbouring blocks.
				GetPolygonData();
			}
		}

		/// <summary>
		/// Territory ids come from PubnubManager with the argument 2. CacheData and LoadBoundingBox
		/// both go through this method, so cache writes and lookups use the same ids.
		/// </summary>
		private static string GetTerritoryIdFromAreaId(string areaID)
		{
			return PubnubManager.GetTerritoryIdFromAreaId(areaID, 2);
		}

		/// <summary>
		/// Fetches another player's profile by tracking id. When firstTime is set, the result
		/// creates that player through GameManager.CreateOtherPlayerStep2; otherwise it only
		/// updates the player. Position and rotation in the result come from the tracking data, not
		/// from the server.
		/// </summary>
		public void GetPlayerInformation(PubnubTrackingData trackingData, bool firstTime)
		{
			Func<SimpleJSON.JSONNode, PlayerData> parser = j => ParsePlayerData(j, trackingData);

			if (firstTime)
			{
				Get(MakeHandler(parser, p => OnGetPlayerInfoByIdFirstTimeSuccess(p, trackingData), ShowError), false, "user/details?ids=" + trackingData.id);
			}
			else
			{
				Get(MakeHandler(parser, OnGetPlayerInfoByIdOtherTimesSuccess, ShowError), false, "user/details?ids=" + trackingData.id);
			}
		}

		/// <summary>
		/// Fetches only the resource fields for a player. ParsePlayerResources unwraps the "users"
		/// array itself, since it gets the whole response here.
		/// </summary>
		public void GetPlayerResources(string playerID)
		{
			Get(MakeHandler(json => ParsePlayerResources(playerID, json), OnGetPlayerResources, ShowError), false, "user/details?ids=" + playerID);
		}
		public void OnGetPlayerResources(PlayerData playerData)
		{
			GameManager.UpdatePlayerData(playerData);
		}

		/// <summary>
		/// Refreshes, with the loading indicator, the list of banks that hold the player's money.
		/// Both bank transfer success handlers call it.
		/// </summary>
		public void GetAreasWithPlayerBanks()
		{
			Get(MakeHandler(GetAreasWithPlayerBanksParser, OnGetAreasWithPlayerBanksSuccess, ShowError), true, "user/mymoney");
		}
		#endregion Modified
		#endregion

	    #region Generic WWW Calls

		/// <summary>
		/// Sets the profile from the signup reply before AutoLogin runs.
		/// </summary>
		private void OnSignupSuccess(PlayerData playerData)
		{
			GameManager.PlayerData = playerData;

			GameManager.AutoLogin();
		}

		private void OnGetGridFailure(string error)
		{
			GUIManager.ShowError(error, DoNothing);
		}

		/// <summary>
		/// Resets the game with the new block, then after a delay of 1 starts loading the eight
		/// neighbouring blocks into the cache.
		/// </summary>
		private void OnGetGridSuccess(Rect boundingBox, BoundingBoxData boundingBoxData, bool resetFromScratch)
		{
			Game.ResetGame(boundingBoxData, resetFromScratch);

			this.Invoke(() => LoadSurroundingTiles(boundingBox), 1);
		}

		public AccountHolder AccountHolderParser(SimpleJSON.JSONNode json)
		{
			var accountHolder = new AccountHolder()
			{
				userName = json["username"],
				coin = json["coin"].AsInt,
				energy = json["energy"].AsInt
			};

			return accountHolder;
		}

		/// <summary>
		/// Bank details are keyed by bankId through ToDictionary, which throws if two entries share
		/// an id.
		/// </summary>
		public BankDetails BankDetailsParser(SimpleJSON.JSONNode json)
		{
			var bankDetails = new BankDetails();

			bankDetails.id = json["bankId"];
			bankDetails.accountHolders = json["accountHolders"].AsArray.Childs.Select(AccountHolderParser).ToList();

			return bankDetails;
		}

		/// <summary>
		/// Builds a BoundingBoxData from one reply that holds both the grid cells ("grid") and the
		/// POIs. Cells come from the reply's polygons. Claimed areas from "humanAreas" and
		/// "evolvedAreas" then overwrite ownership and resources on matching cells through
		/// SetAreaInfo, and the faction lists are derived from the result.
		/// </summary>
		private BoundingBoxData GridParser(SimpleJSON.JSONNode json, Rect boundingRect)
		{
			var buildings = json["pois"].AsArray.Childs.Select<SimpleJSON.JSONNode, BuildingData>(POIParser).ToList();
			var grid = json["grid"].AsArray.Childs.Select(AreaParser).ToList();

			var bankDetails = json["bankDetails"].AsArray.Childs.Select(BankDetailsParser).ToDictionary(b => b.id);

			var gameGrid = new DictionaryGrid(grid.Select(area => (StringPoint)area.id));

			foreach (var area in grid)
			{
				gameGrid[area.id] = area;
			}

			var humanAreas = json["humanAreas"].AsArray.Childs.Select(ClaimedAreaParser);
			
			SetAreaInfo(humanAreas, gameGrid);

			var evolvedAreas = json["evolvedAreas"].AsArray.Childs.Select(ClaimedAreaParser);
			
			SetAreaInfo(evolvedAreas, gameGrid);

			// Diagnostic only: logs any cell whose value is null without removing it.
			foreach (var pair in gameGrid)
			{
				if (gameGrid[pair] == null)
				{
					Console.LogError(ConsoleMessageType.WWW, (string)pair + " is null");
				}
			}

			// Cells with no owner faction appear in neither list.
			var humanFactionAreas = gameGrid.Values.Where(a => a.ownerFaction.HasValue && a.ownerFaction.Value == Faction.Human).ToList();
			var evolevdFactionAreas = gameGrid.Values.Where(a => a.ownerFaction.HasValue && a.ownerFaction.Value == Faction.Evolved).ToList();

			var boundingBox = new BoundingBoxData()
			{
				buildings = buildings.ToList(),
				grid = gameGrid,
				humanAreas = humanFactionAreas,
				evolvedAreas = evolevdFactionAreas,
				bankDetails = bankDetails
			};

			return boundingBox;

		}

		/// <summary>
		/// Assembles a block entirely from the territory cache. Cells are computed fresh for the
		/// rect. A cached area with the same id replaces the empty cell but takes the cell's
		/// geometry, so the geometry always matches the current computation. Cached areas outside
		/// the rect are ignored, and bank details are empty in this path.
		/// </summary>
		private BoundingBoxData GetGridFromCache(Dictionary<string, Area> areas, List<string> territoryIDs)
		{
			var bankDetails = new Dictionary<string, BankDetails>();

			// Create grid using all found territory data - with no POI links or area grid info
			var pois = territoryIDs.SelectMany(id => Managers.TerritoryCache[id].POIData.Values).ToList();
			var gameGrid = new DictionaryGrid(areas.Keys.Select(s => new StringPoint(s)));

			foreach (var key in areas.Keys)
			{
				gameGrid[key] = areas[key];
			}

			// Fill cached data with the latest from server - leave unmodified if no new data has been sent from server
			var newAreaList = territoryIDs.SelectMany(id => Managers.TerritoryCache[id].Areas.Values).ToList();

			foreach (var area in newAreaList)
			{
				if (gameGrid.Contains(area.id))
				{
					var src = gameGrid[area.id];
					area.cellGeoVertices = src.cellGeoVertices;
					area.geoLocation = src.geoLocation;
					gameGrid[area.id] = area;
				}
			}

			foreach (var pair in gameGrid)
			{
				if (gameGrid[pair] == null)
				{
					Console.LogError(ConsoleMessageType.WWW, (string)pair + " is null");
				}
			}

			// Writes the merged grid back, so the cached areas now refer to the objects placed in
			// this grid.
			CacheData(gameGrid, pois);

			var humanFactionAreas = gameGrid.Values.Where(a => a.ownerFaction.HasValue && a.ownerFaction.Value == Faction.Human).ToList();
			var evolevdFactionAreas = gameGrid.Values.Where(a => a.ownerFaction.HasValue && a.ownerFaction.Value == Faction.Evolved).ToList();

			var boundingBox = new BoundingBoxData()
			{
				buildings = pois.ToList(),
				grid = gameGrid,
				humanAreas = humanFactionAreas,
				evolvedAreas = evolevdFactionAreas,
				bankDetails = bankDetails
			};

			return boundingBox;
		}

		/// <summary>
		/// Builds the block from a reply that covers only the missing territories plus the cached
		/// ones. Buildings are the reply's POIs and structures, followed by the cached territories'
		/// POIs.
		/// </summary>
		private BoundingBoxData GridParser2(SimpleJSON.JSONNode json, Dictionary<string, Area> areas, List<string> territoryIDs)
		{
			// The new grid parser for territories - where data spans over multiple JSON calls and cached data

			var buildings = json["pois"].AsArray.Childs.Select<SimpleJSON.JSONNode, BuildingData>(POIParser).ToList();
			var structures = json["structures"].AsArray.Childs.Select(StructureParser).ToList();
			var bankDetails = json["bankDetails"].AsArray.Childs.Select(BankDetailsParser).ToDictionary(b => b.id);

			buildings.AddRange(structures);

			var territoryPois = territoryIDs.SelectMany(id => Managers.TerritoryCache[id].POIData.Values);
			buildings.AddRange(territoryPois);

			var gameGrid = new DictionaryGrid(areas.Keys.Select(s => new StringPoint(s)));

			foreach (var key in areas.Keys)
			{
				gameGrid[key] = areas[key];
			}

			var humanAreas = json["humanAreas"].AsArray.Childs.Select(ClaimedAreaParser);
			var evolvedAreas = json["evolvedAreas"].AsArray.Childs.Select(ClaimedAreaParser);
			var newAreaList = territoryIDs.SelectMany(id => Managers.TerritoryCache[id].Areas.Values);

			var allAreaList = new List<Area>();
			allAreaList.AddRange(humanAreas);
			allAreaList.AddRange(evolvedAreas);
			// Areas are applied in list order, so when an id appears more than once the later
			// entry wins: cached areas come after the claimed areas from the reply.
			allAreaList.AddRange(newAreaList);

			foreach (var area in allAreaList)
			{
				if (gameGrid.Contains(area.id))
				{
					var src = gameGrid[area.id];
					area.cellGeoVertices = src.cellGeoVertices;
					area.geoLocation = src.geoLocation;
					gameGrid[area.id] = area;
				}
			}

			foreach (var pair in gameGrid)
			{
				if (gameGrid[pair] == null)
				{
					Console.LogError(ConsoleMessageType.WWW, (string)pair + " is null");
				}
			}

			// Every cell of the grid, unclaimed ones included, is cached, so a later load of the
			// same territories takes the cache path.
			CacheData(gameGrid, buildings);

			var humanFactionAreas = gameGrid.Values.Where(a => a.ownerFaction.HasValue && a.ownerFaction.Value == Faction.Human).ToList();
			var evolevdFactionAreas = gameGrid.Values.Where(a => a.ownerFaction.HasValue && a.ownerFaction.Value == Faction.Evolved).ToList();

			var boundingBox = new BoundingBoxData()
			{
				buildings = buildings.ToList(),
				grid = gameGrid,
				humanAreas = humanFactionAreas,
				evolvedAreas = evolevdFactionAreas,
				bankDetails = bankDetails
			};

			return boundingBox;
		}

		/// <summary>
		/// Stores areas and buildings per territory. The area loop runs first because it creates
		/// the TerritoryData entries. The POI loop then indexes the cache by the territory of each
		/// POI's areaId, so each POI's area must belong to a territory that is present in the grid
		/// or already cached.
		/// </summary>
		private static void CacheData(DictionaryGrid grid, List<BuildingData> pois)
		{
			foreach (var area in grid.Values)
			{
				var territoryID = GetTerritoryIdFromAreaId(area.id);

				if (!Managers.TerritoryCache.ContainsKey(territoryID))
				{
					Managers.TerritoryCache[territoryID] = new TerritoryData();
				}

				Managers.TerritoryCache[territoryID].Areas[area.id] = area;
			}

			foreach (var poi in pois)
			{
				var territoryID = GetTerritoryIdFromAreaId(poi.areaId);
				Managers.TerritoryCache[territoryID].POIData[poi.id] = poi;
			}
		}

		/// <summary>
		/// Order is xMin, yMin, xMax, yMax, the bounding-box order that TileCover.GetTiles
		/// receives; ListToRect reads the same order back.
		/// </summary>
		private List<double> RectToList(Rect rect)
		{
			var boundingBox = new List<double>();
			boundingBox.Add(rect.xMin);
			boundingBox.Add(rect.yMin);
			boundingBox.Add(rect.xMax);
			boundingBox.Add(rect.yMax);

			return boundingBox;
		}

		/// <summary>
		/// Inverse of RectToList: [10, 20, 12, 25] gives a Rect at (10, 20) with width 2 and height
		/// 5.
		/// </summary>
		private Rect ListToRect(List<double> list)
		{
			var rect = new Rect((float)list[0], (float)list[1], (float)(list[2] - list[0]), (float)(list[3] - list[1]));

			return rect;
		}

		/// <summary>
		/// Corners in the order (xMin,yMin), (xMax,yMin), (xMax,yMax), (xMin,yMax), each converted
		/// from a Vector2 to a GeoLocation.
		/// </summary>
		private List<GeoLocation> RectToCoordinates(Rect rect)
		{
			var coordinates = new List<GeoLocation>
			{
				new GeoLocation(new Vector2(rect.xMin, rect.yMin)),
				new GeoLocation(new Vector2(rect.xMax, rect.yMin)),
				new GeoLocation(new Vector2(rect.xMax, rect.yMax)),
				new GeoLocation(new Vector2(rect.xMin, rect.yMax))
			};

			return coordinates;
		}


		/// <summary>
		/// Creates one unowned, unraided Area for each tile that TileCover reports for the rect at
		/// TileZoomLevel, keyed by the tile's quadkey. The corners come from the tile's bounding
		/// box, and the location is their mean. Server and cache data are merged onto these cells
		/// later.
		/// </summary>
		private Dictionary<string, Area> GetEmptyGridAreas(Rect boundingBox)
		{
			var tiles = TileCover.GetTiles(RectToList(boundingBox), TileZoomLevel, TileZoomLevel);
			var areas = new Dictionary<string, Area>();

            foreach (var tile in tiles)
            {
                var quadKey = tile.QuadKey();
                var area = new Area
                {
                    id = quadKey,
                    ownerID = null,
                    cellGeoVertices = RectToCoordinates(ListToRect(tile.ToBBOX())),
                    raidData = new RaidData
                    {
                        isBeingRaided = false
                    }
                };

                area.geoLocation = Median(area.cellGeoVertices);
                areas[quadKey] = area;
            }

			return areas;
		}

		public void GetBlockInfo()
		{
		}

		/// <summary>
		/// Reads a claimed area from its properties only. It has no geometry; the merge steps copy
		/// that from the matching grid cell.
		/// </summary>
		private Area ClaimedAreaParser(SimpleJSON.JSONNode json)
		{
			var properties = json["properties"];
			var id = properties["quadkeyId"];

			var area = new Area
			{
				id = id,
				ownerID = properties["_owner"],
				ownerFaction = properties["faction"].Value.ParseFaction(),
				ownerNickName = properties["_ownerName"],
				coins = properties["resources"]["coin"].AsInt,
				energy = properties["resources"]["energy"].AsInt,
				slotsLeft = properties["slotsLeft"].AsInt,
				raidData = new RaidData { isBeingRaided = false },
			};

			return area;
		}

		/// <summary>
		/// Reads a grid cell from the first ring of its polygon. Take(4) keeps four corners; in a
		/// closed GeoJSON ring a fifth position repeats the first.
		/// </summary>
		private Area AreaParser(SimpleJSON.JSONNode json)
		{
			var geometry = json["geometry"];
			var coordinates = geometry["coordinates"].AsArray[0];
			var area = coordinates.AsArray;
			var properties = json["properties"];
			var id = properties["quadkeyId"];

			var geolocations = area.Cast<SimpleJSON.JSONNode>().Select(n => n.AsArray).Select(coordinateJSON => new GeoLocation(coordinateJSON[0].AsFloat, coordinateJSON[1].AsFloat));

			var newArea = new Area
			{
				id = id,
				ownerID = null,
				ownerFaction = null,
				ownerNickName = null,
				cellGeoVertices = geolocations.Take(4).ToList(),
				raidData = new RaidData { isBeingRaided = false }
			};

			newArea.geoLocation = Median(newArea.cellGeoVertices);

			return newArea;
		}

		/// <summary>
		/// Returns the arithmetic mean of the points. Example: corners (0,0), (2,0), (2,2), (0,2)
		/// sum to (4,4), and dividing by 4 gives (1,1). An empty collection divides by zero and
		/// gives NaN components.
		/// </summary>
		private GeoLocation Median(ICollection<GeoLocation> points)
		{
			var sum = points.Aggregate(Vector2.zero, (current, point) => current + point.ToVector2());

			return new GeoLocation(sum / points.Count);
		}

		private PointOfInterestData POIParser(SimpleJSON.JSONNode json)
		{
			return new PointOfInterestData(json);
		}

		private StructureData StructureParser(SimpleJSON.JSONNode json)
		{
			return new StructureData(json);
		}

		#region HTTP Methods
		/// <summary>
		/// Sends a GET to Base + callName, and the handler runs from OnRequestFinished. When
		/// showLoading is true, StartWWW is called after sending and StopWWW when the reply
		/// arrives, so each request with an indicator balances its own calls. An odd number of pair
		/// items fails the assertion.
		/// </summary>
		private void Get(Action<bool, SimpleJSON.JSONNode, string> handler, bool showLoading, string callName, params object[] nameValuePairs)
		{
			GLDebug.Assert(nameValuePairs.Length % 2 == 0, "Number of parameters must be even for names to be matched with values. Found " + nameValuePairs.Length);

			var url = Base + callName;

			for (var i = 0; i < nameValuePairs.Length; i += 2)
			{
				// Only the values are appended as path segments, in the invariant culture's number
				// format; the names are ignored. For example, ("lat", 1.5, "lon", 2) on "team/near"
				// becomes "team/near/1.5/2".
				url = url + "/" + Convert.ToString(nameValuePairs[i + 1], System.Globalization.CultureInfo.InvariantCulture);
			}

			void OnRequestFinished(HTTPRequest request, HTTPResponse response)
			{
				if (showLoading)
				{
					GUIManager.LoadingManager.StopWWW();
				}

				// A null response is logged here and then passed on, so HandleRequest can show the
				// connection error.
				if (response == null) { Console.LogError(ConsoleMessageType.WWW, "Exception: " + request.Exception); }

				// Exceptions thrown by parsers or callbacks are caught and logged here, so one bad
				// reply does not escape the request callback.
				try
				{
					HandleRequest(handler, response);
				}
				catch (Exception e)
				{
					Console.LogError(ConsoleMessageType.WWW, "Exception: " + e.Message);
					Console.LogError(ConsoleMessageType.WWW, "^ Request: " + request.Uri);
					Console.LogError(ConsoleMessageType.WWW, "^ Response: " + response.DataAsText);
					Console.LogError(ConsoleMessageType.WWW, "^ Stack: " + e.StackTrace);
				}
			}

			var httpRequest = new HTTPRequest(new Uri(url), HTTPMethods.Get, OnRequestFinished);
			httpRequest.SetHeader(HeaderName, "true");

			Console.Log(ConsoleMessageType.WWW, httpRequest.CurrentUri.ToString());

			httpRequest.Send();

			if (showLoading)
			{
				GUIManager.LoadingManager.StartWWW();
			}
		}

		/// <summary>
		/// Map tiles are fetched with Unity's WWW instead of BestHTTP, outside Base and without the
		/// API header.
		/// </summary>
		private void GetBuildings(string url, Action<bool, SimpleJSON.JSONNode, string> handler, Action onError, bool foreground)
		{
			var www = new WWW(url);

			StartCoroutine(CallGetBuildings(www, handler, onError, foreground));
		}

		/// <summary>
		/// Waits for the download, then passes the parsed body to the handler with the success flag
		/// true and empty text, so MakeHandler's text fallbacks give the failure callback an empty
		/// string. Download errors are logged and, for foreground loads, stop the buildings
		/// indicator.
		/// </summary>
		public IEnumerator CallGetBuildings(WWW www, Action<bool, SimpleJSON.JSONNode, string> onSuccess, Action onError, bool foreground)
		{
			yield return www;

			if (string.IsNullOrEmpty(www.error))
			{
				var json = SimpleJSON.JSON.Parse(www.text);
				onSuccess(true, json, string.Empty);
			}
			else
			{
				Console.LogError(ConsoleMessageType.Game, "Could not load the buildings. " + www.error);

				if (foreground)
				{
					GUIManager.LoadingManager.StopBuildingsLoading();
				}
			}
		}

		/// <summary>
		/// Sends a POST to Base + callName with the pairs as form fields. Completion handling and
		/// the loading indicator work as in Get.
		/// </summary>
		private void Post(Action<bool, SimpleJSON.JSONNode, string> handler, bool showLoading, string callName, params object[] nameValuePairs)
		{
			GLDebug.Assert(nameValuePairs.Length % 2 == 0, "Number of parameters must be even for names to be matched with values");

			void OnRequestFinished(HTTPRequest request, HTTPResponse response)
			{
				if (showLoading)
				{
					GUIManager.LoadingManager.StopWWW();
				}

				if (response == null) { Console.LogError(ConsoleMessageType.WWW, "Exception: " + request.Exception); }

				try
				{
					HandleRequest(handler, response);
				}
				catch (Exception e)
				{
					Console.LogError(ConsoleMessageType.WWW, "Exception: " + e.Message);
					Console.LogError(ConsoleMessageType.WWW, "^ Request: " + request.Uri);
					Console.LogError(ConsoleMessageType.WWW, "^ Response: " + response.DataAsText);
				}
			}

			var httpRequest = new HTTPRequest(new Uri(Base + callName), HTTPMethods.Post, OnRequestFinished);
			httpRequest.SetHeader(HeaderName, "true");

			Console.Log(ConsoleMessageType.WWW, httpRequest.CurrentUri.ToString());

			for (var i = 0; i < nameValuePairs.Length; i += 2)
			{
				// Values are sent in the invariant culture's number format, so floats always use
				// a dot as decimal separator.
				var value = Convert.ToString(nameValuePairs[i + 1], System.Globalization.CultureInfo.InvariantCulture);
				httpRequest.AddField(nameValuePairs[i].ToString(), value);

				var fieldName = nameValuePairs[i].ToString();
				// Password and token values are masked only in the log; the real value was already
				// added to the form above.
				var loggedValue = fieldName == "password" || fieldName == "access_token" ? "********" : value;

				Console.Log(ConsoleMessageType.WWW, "\t" + fieldName + ": " + loggedValue);
			}

			httpRequest.Send();

			if (showLoading)
			{
				GUIManager.LoadingManager.StartWWW();
			}
		}
		#endregion
		#region Parsers

		/// <summary>
		/// Each entry of "teams" goes through TeamParser, in order.
		/// </summary>
		private List<TeamData> TeamListParser(SimpleJSON.JSONNode json)
		{
			// This is the object we will be populating:
			var teamDictionary = new List<TeamData>();

			// This is a list of the teams:
			var teamList = json["teams"].AsArray;

			// We itterate through the team list:
			foreach (SimpleJSON.JSONNode team in teamList)
			{
				var newTeam = TeamParser(team);

				teamDictionary.Add(newTeam);
			}

			// Return parsed data:
			return teamDictionary;
		}

		/// <summary>
		/// memberCount is the length of "_teamMembers". The faction is set only when the faction
		/// string is non-empty; otherwise it keeps TeamData's default.
		/// </summary>
		private TeamData TeamParser(SimpleJSON.JSONNode teamObj)
		{
			// We grab the team members array from the team object:
			var teamMembers = teamObj["_teamMembers"].AsArray;

			// We create a new team to store our data:
			var team = new TeamData()
			{
				teamID = teamObj["_id"],
				name = teamObj["name"],
				memberCount = teamMembers.Count,
			};

			// We parse the new team to get our faction type:
			var FactionString = (string)teamObj["faction"];

			// If the faction string isn't empty, we can add it to our team:
			if (!string.IsNullOrEmpty(FactionString))
			{
				team.faction = FactionString.ParseFaction();
			}
			return team;
		}

		/// <summary>
		/// Only the referrer's id and faction are read from "referrer".
		/// </summary>
		private PlayerData ParseReferrerID(SimpleJSON.JSONNode json)
		{
			var playerJson = json["referrer"];

			var playerData = new PlayerData
			{
				ID = playerJson["_id"],
				Faction = playerJson["faction"].Value.ParseFaction()
			};

			return playerData;
		}

		#endregion
		#region Handlers

		/// <summary>
		/// Creates a profile when none exists yet, then gives the new player the referrer's faction
		/// and the nickname "New Player" before the tutorial starts.
		/// </summary>
		private void OnCheckVoucherCodeSuccess(PlayerData referrer, string referralCode)
		{
			if (GameManager.PlayerData == null)
			{
				GameManager.PlayerData = new PlayerData();
			}

			GameManager.PlayerData.Faction = referrer.Faction;
			// We're giving the player a -1 ID, which will let us know that we are passing in a voucher into the SignUP Data:
			GameManager.PlayerData.ID = "-1";
			GameManager.PlayerData.nickName = "New Player";

			GameManager.StartTutorial();
		}

		private void OnCheckVoucherCodeFailure(string error)
		{
			GUIManager.ShowError("The referral code you entered is invalid.", b => GUIManager.HideMessage());
		}

		private void OnJoinTeamSuccess(TeamData team)
		{
			GameManager.Team = team;

			GUIManager.ShowInviteFriendsPanel();
		}

		private void OnJoinTeamFailure(string error)
		{
			GUIManager.ShowError(error, b => GUIManager.HideMessage());
		}

		/// <summary>
		/// On success the main scene loads and the loading window is left as it is. On failure the
		/// window is hidden and a fixed message is shown, whatever the server said.
		/// </summary>
		private void OnLoginFromMenuDone(bool success, SimpleJSON.JSONNode data, string dataAsText)
		{
			if (success)
			{
				MainMenuManager.LoadMainScene();
			}
			else
			{
				MainMenuManager.loadingWindow.SetActive(false);
				MainMenuManager.ShowErrorMessage("Could not log you in. Make sure your email and password is correct and try again.");
			}
		}

		private void OnLoginFromMenuViaFacebookDone(bool success, SimpleJSON.JSONNode data, string dataAsText, LoginData loginData)
		{
			if (success)
			{
				GameManager.SetFacebookLogin(loginData);

				MainMenuManager.LoadMainScene();
			}
			else
			{
				MainMenuManager.loadingWindow.SetActive(false);
				MainMenuManager.ShowErrorMessage("Could not log you in. Make sure your email and password is correct and try again.");
			}
		}

		/// <summary>
		/// Works on the raw HTTP result. On success it records the login data for the token flow,
		/// switches to the between-menus loading state and fetches chat channels, whose success
		/// handler ends that state. On failure the player goes to faction selection.
		/// </summary>
		private void OnLoginDone(bool success, bool isFacebook, SimpleJSON.JSONNode data, string dataAsText, LoginData loginData)
		{
			if (success)
			{
				if (isFacebook)
				{
					GameManager.SetFacebookLogin(loginData);
				}

				GUIManager.LoadingManager.StartBetweenMenus();
				GetChannels();
			}
			else
			{
				GameManager.ChooseFaction();
			}
		}

		private void OnLogoutDone(bool success, SimpleJSON.JSONNode data, string dataAsText)
		{
			if (success)
			{
				GameManager.ChooseFaction();
			}
		}

		/// <summary>
		/// Reads only the id and faction from "user"; used for the signup reply.
		/// </summary>
		private PlayerData ParsePlayerFaction(SimpleJSON.JSONNode json)
		{
			var player = json["user"];
			var playerData = new PlayerData
			{
				ID = player["_id"],
				Faction = player["faction"].Value.ParseFaction(),
			};

			return playerData;
		}

		/// <summary>
		/// Default failure callback for most calls. It shows a dismissible error and stops the
		/// area/building loading indicator, the same one that OnUpdateBuildingSuccess and
		/// OnUpdateAreauccess stop on success.
		/// </summary>
		private void ShowError(string error)
		{
			GUIManager.ShowError(error, e => GUIManager.HideMessage());
			GUIManager.LoadingManager.StopUpdatingAreaBuilding();
		}

		//------

		private void OnHarvestPOISuccess(string areaId, string poiId, Resources poiData, bool isDrone)
		{
            // Totals and HUD are updated first, then the effect plays at the POI's position, and
            // then the POI's remaining resources are reduced by the harvested amounts.
            GameManager.AddMoneyToPlayerAndTotal(poiData);
			GameManager.GUIManager.UpdateHud();

			GameManager.ShowHarvestEffectPrefab(Game.GetPOI(poiId).transform.position);
			Game.DecPOIResorucesOfAnArea(areaId, poiId, poiData);
			GameManager.GUIManager.ShowNotification($"{poiData.coins} coins and {poiData.energy} energy has been harvested.");

			if (isDrone)
			{
				Game.localDrone.Return();
			}

			// Outside the tutorial, the server profile replaces the locally adjusted one.
			if (GameManager.GameMode != GameMode.Tutorial)
			{
				UpdatePlayerData();
			}
		}

		/// <summary>
		/// "gapCovered" holds the harvested amounts; a missing coin or energy key counts as 0.
		/// </summary>
		private Resources HarvestParser(SimpleJSON.JSONNode json)
		{
			var gap = json["gapCovered"];
			var coins = gap.HasKey("coin") ? gap["coin"].AsInt : 0;
			var energy = gap.HasKey("energy") ? gap["energy"].AsInt : 0;

			var pickupData = new Resources
			{
				coins = coins,
				energy = energy,
			};

			return pickupData;
		}

		/// <summary>
		/// Shared by block and finish. It publishes the result to the area's territory raid
		/// channel, clears the local raid state (not raided, rates 0), refreshes power outside the
		/// tutorial, and then picks the message and the resource movement by event type.
		/// </summary>
		private void OnRaidEndCommon(PubnubRaidData raidData, string areaId)
		{
			PubnubManager.PublishToRaidChannel(PubnubManager.GetTerritoryIdFromAreaId(areaId), raidData);

			var newData = new RaidData
			{
				isBeingRaided = false,
				coinRate = 0,
				energyRate = 0
			};

			// Remove raid bar and raid
			Game.UpdateRaidData(areaId, newData);

			if (GameManager.GameMode != GameMode.Tutorial)
			{
				UpdatePlayerPower();
			}

			if (raidData.raidEventType == RaidEventType.Block)
			{
				OnBlockRaidSuccess(raidData, areaId);
			}
			else
			{
				OnFinishRaidSuccess(raidData, areaId);
			}
		}

		/// <summary>
		/// Shows either the clean-block message or the stolen amounts, then reduces the area's
		/// resources by those amounts; when both are 0 the reduction changes nothing.
		/// </summary>
		private void OnBlockRaidSuccess(PubnubRaidData raidData, string areaId)
		{
			if (raidData.coin == 0 && raidData.energy == 0)
			{
				GameManager.GUIManager.ShowNotification("You blocked the raid in time and no resources were stolen.");
			}
			else
			{
				GameManager.GUIManager.ShowNotification(
				   $"You blocked the raid! Raid Finished! {raidData.coin} coins and {raidData.energy} energy points were stolen.");
			}
			Game.DecAreaResources(areaId, new Resources() { coins = raidData.coin, energy = raidData.energy }); // Move money
		}

		private void OnFinishRaidSuccess(PubnubRaidData raidData, string areaId)
		{
			// Move the money for whoever gets the money
			Game.PickupMoney(new Resources() { coins = raidData.coin, energy = raidData.energy });

			// Remove money from the area
			Game.DecAreaResources(areaId, new Resources() { coins = raidData.coin, energy = raidData.energy }); // Move money

			// Stop raid bar
			GameManager.GUIManager.StopRaidBar();

			// Show notification
            GameManager.GUIManager.ShowNotification(string.Format("Raid Finished! {0} coins and {1} energy points have been transferred.", raidData.coin, raidData.energy));
		}

		private PubnubRaidData EndRaidParser(SimpleJSON.JSONNode json)
		{
			// SimpleJSON's ToString on a string node includes the quotes, so the literal includes
			// them too. Example: the status "Finished" becomes "\"finished\"" after Trim and
			// ToLower and maps to End; any other status maps to Block.
			var eventType = json["result"]["status"].ToString().Trim().ToLower().Equals("\"finished\"") ? RaidEventType.End : RaidEventType.Block;

			var pubNubData = new PubnubRaidData()
			{
				raiderID = json["result"]["raiderId"],
				areaID = json["result"]["areaId"],
				raidEventType = eventType,
				coin = json["result"]["resources"]["coin"].AsInt,
				energy = json["result"]["resources"]["energy"].AsInt
			};

			return pubNubData;
		}

		/// <summary>
		/// Updates the area's raid state, announces the start on the territory's raid channel with
		/// the rates in the coin and energy fields, and starts the raid bar, whose completion calls
		/// EndRaid for the same area.
		/// </summary>
		private void OnStartRaidSuccess(RaidData raidData, string areaId)
		{
			Game.UpdateRaidData(areaId, raidData);

			GameBehaviour.PubnubManager.PublishToRaidChannel(PubnubManager.GetTerritoryIdFromAreaId(areaId), new PubnubRaidData()
			{
				raiderID = GameManager.PlayerData.ID,
				areaID = areaId,
				coin = raidData.coinRate,
				energy = raidData.energyRate,
				raidEventType = RaidEventType.Start
			});

			GameManager.GUIManager.StartRaidBar(areaId, raidData, () => EndRaid(areaId));

			GameManager.GUIManager.ShowNotification(
				$"The raid has started at a rate of {raidData.coinRate} coins and {raidData.energyRate} energy per minute.");

			if (GameManager.GameMode != GameMode.Tutorial)
			{
				UpdatePlayerPower();
			}
		}


		private RaidData RaidDetailsParser(SimpleJSON.JSONNode json)
		{
			return RaidData.FromJson(json);
		}

		/// <summary>
		/// The raid id and the per-minute rates come from the reply; isBeingRaided is set to true
		/// here rather than read.
		/// </summary>
		private RaidData StartRaidParser(SimpleJSON.JSONNode json)
		{
			var data = new RaidData()
			{
				id = json["raidId"],
				isBeingRaided = true,
				coinRate = json["raidRate"]["coin"].AsInt,
				energyRate = json["raidRate"]["energy"].AsInt,
			};

			return data;
		}

		//--------

		private void OnTransferMoneyPlayerToBankSuccess(string areaId, string bankPOIId, Resources resourcesTranferred, bool isDrone)
		{
			// Adds the amount to the bank POI and removes it from what the player carries and from
			// the player's total. It then refreshes the bank list, notifies, returns the drone if
			// one was used and updates the bank panel.
			Game.IncPOIResourcesOfAnArea(areaId, bankPOIId, resourcesTranferred);
			Game.DropMoney(resourcesTranferred);
			GameManager.RemoveMoneyFromTotal(resourcesTranferred);
			GetAreasWithPlayerBanks();

			GameManager.GUIManager.ShowNotification(string.Format("{0} coins & {1} energy points have been tranfered to bank.", resourcesTranferred.coins, resourcesTranferred.energy));

			if (isDrone)
			{
				Game.localDrone.Return();
			}

			GUIManager.bankPanel.UpdateData();
		}

		/// <summary>
		/// Adds the withdrawn amount to the player, removes it from the bank POI, then refreshes
		/// the list of banks that hold the player's money.
		/// </summary>
		private void OnTransferMoneyBankToPlayerSuccess(string areaId, string bankPOIId, Resources poiData, bool isDrone)
		{
			Game.PickupMoney(poiData);
			Game.DecPOIResorucesOfAnArea(areaId, bankPOIId, poiData);
			GetAreasWithPlayerBanks();

			GameManager.GUIManager.ShowNotification(string.Format("{0} coins & {1} energy points have been tranfered from bank.", poiData.coins, poiData.energy));

			if (isDrone)
			{
				Game.localDrone.Return();
			}
		}
		//---------------

		private void OnTransferBaseToPlayerSuccess(Resources areaData, string areaID, bool isDrone)
		{
			// The amount is added to the player and removed from the base area; outside the
			// tutorial the server profile is then reloaded.
			Game.PickupMoney(areaData);
			Game.DecAreaResources(areaID, areaData);

			GameManager.GUIManager.ShowNotification(string.Format("{0} coins and {1} energy have been transfered from base.", areaData.coins, areaData.energy));

			if (isDrone)
			{
				Game.localDrone.Return();
			}

			if (GameManager.GameMode != GameMode.Tutorial)
			{
				UpdatePlayerData();
			}
		}

		/// <summary>
		/// The carried amount is dropped and added to the base area's resources; the profile is
		/// reloaded outside the tutorial.
		/// </summary>
		private void OnTransferPlayerToBaseSuccess(Resources areaData, string areaId)
		{
			Game.DropMoney(areaData);
			Game.IncAreaResources(areaId, areaData);

			GameManager.GUIManager.ShowNotification(string.Format("{0} coins and {1} energy have been transfered to base.", areaData.coins, areaData.energy));

			if (GameManager.GameMode != GameMode.Tutorial)
			{
				UpdatePlayerData();
			}
		}

		private Resources TransferParserBank(SimpleJSON.JSONNode json)
		{
			var gap = json["gap"];

			var resources = new Resources
			{
				coins = gap.HasKey("coin") ? gap["coin"].AsInt : 0,
				energy = gap.HasKey("energy") ? gap["energy"].AsInt : 0,
			};

			return resources;
		}

		/// <summary>
		/// Unlike TransferParserBank, this reads coin and energy from "gap" without a HasKey check.
		/// </summary>
		private Resources TransferParserArea(SimpleJSON.JSONNode json)
		{
			var gap = json["gap"];

			var resources = new Resources
			{
				coins = gap["coin"].AsInt,
				energy = gap["energy"].AsInt,
			};

			return resources;
		}

		/// <summary>
		/// Tutorial path, with only the id. The claim is published and push notifications are
		/// requested only in Game mode. In the tutorial, the claim's power cost from settings is
		/// taken off locally instead of reloading the profile.
		/// </summary>
		private void OnClaimAreaSuccess(string areaClaimed)
		{
			GameManager.AddClaimedAreaAndWriteIDs(areaClaimed);
			Game.UpdateClaimedArea(areaClaimed);

			GameManager.GUIManager.ShowNotification("The area has been claimed!");

			// Only notify the server when its the real game (and not tutorial)
			if (GameManager.GameMode == GameMode.Game)
			{
				PubnubManager.PublishAreaClaimToRaidChannel(areaClaimed);
			}

			// ask to turn on push notifications
			if (GameManager.GameMode == GameMode.Game)
			{
				NPBinding.NotificationService.RegisterForRemoteNotifications();
			}

			if (GameManager.GameMode != GameMode.Tutorial)
			{
				UpdatePlayerData();
			}
			else
			{
				GameManager.PlayerData.power -= Game.settings.claimedAreaPowerCost;
				GameManager.GUIManager.UpdateHud();
			}
		}

		/// <summary>
		/// Server path with the parsed claimed area, which is passed whole to
		/// Game.UpdateClaimedArea; otherwise the steps are the same as in the string overload.
		/// </summary>
		private void OnClaimAreaSuccess(Area areaClaimed)
		{
			GameManager.AddClaimedAreaAndWriteIDs(areaClaimed.id);
			Game.UpdateClaimedArea(areaClaimed);

			GameManager.GUIManager.ShowNotification("The area has been claimed!");

			// Only notify the server when its the real game (and not tutorial)
			if (GameManager.GameMode == GameMode.Game)
			{
				PubnubManager.PublishAreaClaimToRaidChannel(areaClaimed.id);
			}
			// ask to turn on push notifications
			if (GameManager.GameMode == GameMode.Game)
			{
				NPBinding.NotificationService.RegisterForRemoteNotifications();
			}

			if (GameManager.GameMode != GameMode.Tutorial)
			{
				UpdatePlayerData();
			}
			else
			{
				GameManager.PlayerData.power -= Game.settings.claimedAreaPowerCost;
				GameManager.GUIManager.UpdateHud();
			}
		}

		/// <summary>
		/// Reads only the quadkeyId from a feature's properties.
		/// </summary>
		private string ClaimAreaParser(SimpleJSON.JSONNode json)
		{
			var areaId = json["properties"]["quadkeyId"];

			return areaId;
		}

		//---------

		private void OnGetBankDetailsSuccess(string areaId, string bankPOIId, Resources poiData)
		{
			Game.UpdatePOIResourcesOfAnArea(areaId, bankPOIId, poiData);
		}

		public void OnGetPlayerInfoByIdFirstTimeSuccess(PlayerData playerData, PubnubTrackingData trackingData)
		{
			GameManager.CreateOtherPlayerStep2(playerData, trackingData);
		}

		public void OnGetPlayerInfoByIdOtherTimesSuccess(PlayerData playerData)
		{
			GameManager.UpdatePlayerData(playerData);
		}

		// Parses both faction and the rest of the profile
		private PlayerData ParsePlayerData(SimpleJSON.JSONNode jsonResponse, PubnubTrackingData trackingData)
		{
			// The element is unwrapped here, so ParsePlayerResources finds no "users" key and
			// reads the node directly.
			var json = jsonResponse["users"][0];

			var parsedData = ParsePlayerResources(trackingData.id, json);

			parsedData.experience = json["experiencePoint"].AsInt;
			parsedData.Faction = json["faction"].Value.ParseFaction();
			parsedData.lon = trackingData.lon;
			parsedData.lat = trackingData.lat;
			parsedData.level = json["level"].AsInt;
			parsedData.nickName = json["username"];
			parsedData.rotation = trackingData.rotation;

			return parsedData;
		}

		/// <summary>
		/// Accepts either a whole user/details reply, whose first "users" entry is used, or a
		/// single user node. The id comes from the caller, not from the reply.
		/// </summary>
		private static PlayerData ParsePlayerResources(string id, SimpleJSON.JSONNode json)
		{
			if (json.HasKey("users"))
			{
				json = json["users"][0];
			}

			var playerData = new PlayerData
			{
				ID = id,
				carriedCoins = json["resources"]["coin"].AsInt,
				carriedEnergy = json["resources"]["energy"].AsInt,
				totalCoins = json["resourcesTotal"]["coin"].AsInt,
				totalEnergy = json["resourcesTotal"]["energy"].AsInt,
				coinsCarryLimit = json["resourceLimit"]["coin"].AsInt,
				energyCarryLimit = json["resourceLimit"]["energy"].AsInt,
			};


			return playerData;
		}

		/// <summary>
		/// CheckCharacters cleans the names first. The parser's order is level_3, level_2, level_1,
		/// so channels[0] is level_3, which also becomes the upper-cased City. First-time players
		/// go to the nearby-team search; others start the game.
		/// </summary>
		private void OnGetChannelsSuccess(List<string> channels)
		{
			channels = CheckCharacters(channels);

			PubnubManager.SetChatChannels(channels[0], channels[1], channels[2]);
			GameManager.City = channels[0].ToUpper();

			GameManager.GUIManager.LoadingManager.StopBetweenMenus();

			if (GameManager.IsFirstTime)
			{
				GetTeamsNearby();
			}
			else
			{
				GetPlayerDataAndStartGame();
			}
		}

		/// <summary>
		/// Keeps only ASCII letters, digits, '-' and '_' in each name and replaces the entries in
		/// place. Example: "São Paulo" becomes "SoPaulo", since the accented letter and the space
		/// are dropped.
		/// </summary>
		private List<string> CheckCharacters(List<string> channels)
		{
			for (var i = 0; i < channels.Count; i++)
			{
				var channel = channels[i];
				var chopped = string.Empty;

				const string lookup = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ-_0123456789";

				for (int c = 0; c < channel.Length; c++)
				{
					var letter = channel[c];

					if (lookup.Contains(letter))
					{
						chopped += letter;
					}
				}

				channels[i] = chopped;
			}

			return channels;
		}

		private List<string> GetChannelParser(SimpleJSON.JSONNode json)
		{
			var channels = new List<string>();

			channels.Add(json["level_3"]);
			channels.Add(json["level_2"]);
			channels.Add(json["level_1"]);

			return channels;
		}

		//------

		private void OnGetAreasWithPlayerBanksSuccess(List<BankData> banksWithPlayerMoney)
		{
			GameManager.BanksWithPlayerMoney = banksWithPlayerMoney;
		}

		/// <summary>
		/// Each entry of "banks" becomes a BankData holding the bank id, the user and the amounts
		/// of energy and coin.
		/// </summary>
		private List<BankData> GetAreasWithPlayerBanksParser(SimpleJSON.JSONNode json)
		{
			var banks = json["banks"].AsArray;
			var banksWithPlayerMoney = new List<BankData>();

			foreach (SimpleJSON.JSONNode bank in banks)
			{
				banksWithPlayerMoney.Add(new BankData
				{
					id = bank["bank"],
					user = bank["user"],
					energy = bank["energy"].AsInt,
					coin = bank["coin"].AsInt
				});
			}

			return banksWithPlayerMoney;
		}

		/// <summary>
		/// Creates a structure of the given category in the area; the category goes into the path
		/// through ToDataString, and the reply's "structure" becomes the new BuildingData.
		/// </summary>
		public void AddSTRUCTURE(StructureCategory category, int coinPrice, int energyPrice, Area area)
		{
			var str = category.ToDataString();

			void OnCreatedStructure(BuildingData poi)
			{
				OnPlaceStructureSuccess(poi, area);
			}

			Post(MakeHandler(ParsePlaceStructure, OnCreatedStructure, ShowError), false, string.Format("buildings/create/{0}/{1}", area.id, str));
		}

		/// <summary>
		/// The branch is chosen by exact runtime type, so a subclass of either type matches neither
		/// branch and no request is sent. Both branches send the prices as form fields. The parsed
		/// reply is not used, and the success message is built from the original building.
		/// </summary>
		public void UpgradeBuilding(int coinPrice, int energyPrice, Area area, BuildingData building, bool upgrade_completed)
		{
			if (building.GetType() == typeof(StructureData))
			{
				void OnStructureUpgradeSuccess(BuildingData structure)
				{
					OnUpgradeBuildingSuccess(building, coinPrice, energyPrice, upgrade_completed);
				}

				Post(MakeHandler(StructureParser, OnStructureUpgradeSuccess, ShowError), false, string.Format("buildings/upgrade/{0}/{1}", area.id, building.id), "coin", coinPrice, "energy", energyPrice);
			}
			else if (building.GetType() == typeof(PointOfInterestData))
			{
				void OnPOiUpgradeSuccess(BuildingData structure)
				{
					OnUpgradeBuildingSuccess(building, coinPrice, energyPrice, upgrade_completed);
				}

				Post(MakeHandler(POIParser, OnPOiUpgradeSuccess, ShowError), false, string.Format("buildings/upgrade/{0}/{1}", area.id, building.id), "coin", coinPrice, "energy", energyPrice);
			}
		}

		/// <summary>
		/// Refresh without a popup. The popup path needs the animator and GameObject that only the
		/// five-argument overload supplies.
		/// </summary>
		public void UpdateBuilding(string buildingID, bool isStructure, bool showPopup)
		{
			UpdateBuilding(buildingID, isStructure, showPopup, null, null);
		}

		/// <summary>
		/// Looks up the cached building and its area before the request. The two branches differ
		/// only in whether the reply is read from "structure" or from "poi".
		/// </summary>
		public void UpdateBuilding(string buildingID, bool isStructure, bool showPopup, MapIconAnimator mapAnimator, GameObject poi_to_toggle)
		{
			if (isStructure)
			{
				var building = Game.getBuildingData(buildingID);
				var area = Game.GameGrid[building.areaId];

				void OnUpdateStructureSuccess(BuildingData structure)
				{
					OnUpdateBuildingSuccess(structure, area, building, showPopup, mapAnimator, poi_to_toggle);
				}

				Get(MakeHandler(ParsePlaceStructure, OnUpdateStructureSuccess, ShowError), false, string.Format("buildings/{0}/{1}", area.id, buildingID));
			}
			else
			{
				var building = Game.getBuildingData(buildingID);
				var area = Game.GameGrid[building.areaId];

				void OnUpdatePOISuccess(BuildingData structure)
				{
					OnUpdateBuildingSuccess(structure, area, building, showPopup, mapAnimator, poi_to_toggle);
				}

				Get(MakeHandler(ParsePlacePOI, OnUpdatePOISuccess, ShowError), false, string.Format("buildings/{0}/{1}", area.id, buildingID));
			}
		}

		/// <summary>
		/// Fetches a structure known only by id and adds it to the area through
		/// OnPlaceStructureMessageRecieved, which applies it locally without publishing.
		/// </summary>
		public void UpdateNewStructure(string buildingID, string areaID)
		{
			var area = Game.GameGrid[areaID];

			void OnUpdateStructureSuccess(BuildingData structure)
			{
				OnPlaceStructureMessageRecieved(structure, area);
			}

			Get(MakeHandler(ParsePlaceStructure, OnUpdateStructureSuccess, ShowError), false, string.Format("buildings/{0}/{1}", area.id, buildingID));
		}

		/// <summary>
		/// In Game mode only claimed areas (those in either faction list) are refreshed from the
		/// server. Unclaimed areas and the tutorial skip the request and go straight to the popup
		/// handling with no new data.
		/// </summary>
		public void UpdateArea(Area oldArea, bool showPopup)
		{
			if (GameManager.GameMode == GameMode.Game)
			{
				if (Game.GameGrid.HumanFactionAreas.Contains(oldArea) || Game.GameGrid.EvolvedFactionAreas.Contains(oldArea))
				{
					void OnAreaUpdated(Area area)
					{
						OnUpdateAreauccess(area, oldArea, showPopup);
					}

					Get(MakeHandler(ClaimedAreaParser, OnAreaUpdated, ShowError), false, string.Format("area/single/{0}", oldArea.id));
				}
				else
				{
					OnUpdateAreauccess(null, oldArea, showPopup);
				}
			}
			else if (GameManager.GameMode == GameMode.Tutorial)
			{
				OnUpdateAreauccess(null, oldArea, showPopup);
			}
		}

		/// <summary>
		/// Example: the name "areaIds" with values "a", "b", "c" gives
		/// "?areaIds[]=a&amp;areaIds[]=b&amp;areaIds[]=c". Values are not escaped, and an empty
		/// sequence makes Last throw.
		/// </summary>
		private string ListToParmString(string parmName, IEnumerable<string> values)
		{
			var parms = "?";

			foreach (var value in values.ButLast())
			{
				parms = parms + parmName + "[]=" +  value + "&";
			}

			parms = parms + parmName + "[]=" + values.Last();

			return parms;
		}

		/// <summary>
		/// Adds the new structure to the game and to the area, and reduces the area's free slots by
		/// the slots the structure uses. The cast holds because ParsePlaceStructure always builds a
		/// StructureData. In Game mode the placement is published with the player's id.
		/// </summary>
		private void OnPlaceStructureSuccess(BuildingData poi, Area area)
		{
			Game.AddPOI(poi);
			area.PointsOfInterest.Add(poi);

			var structure = (StructureData)poi;
			area.slotsLeft = area.slotsLeft - structure.areaSlotsToCreate;

			UpdatePlayerData();

			if (GameManager.GameMode == GameMode.Game)
			{
				PubnubManager.PublishPlaceStructureChannel(area.id, poi.id, GameManager.PlayerData.ID);
			}

		}

		/// <summary>
		/// Same local steps as OnPlaceStructureSuccess, but without publishing.
		/// </summary>
		public void OnPlaceStructureMessageRecieved(BuildingData poi, Area area)
		{
			Game.AddPOI(poi);
			area.PointsOfInterest.Add(poi);

			var structure = (StructureData)poi;
			area.slotsLeft = area.slotsLeft - structure.areaSlotsToCreate;

			UpdatePlayerData();
		}

		/// <summary>
		/// Assigning building to oldBuilding changes only this local variable, so the popup below
		/// shows the fresh data while nothing outside is replaced. Vaults and bank POIs get the
		/// bank info panel, and other buildings get the building panel. With showPopup set,
		/// poi_to_toggle and mapAnimator must be non-null.
		/// </summary>
		private void OnUpdateBuildingSuccess(BuildingData building, Area area, BuildingData oldBuilding, bool showPopup, MapIconAnimator mapAnimator, GameObject poi_to_toggle)
		{
			if (oldBuilding != null)
			{
				oldBuilding = building;

				if (showPopup)
				{
					if (oldBuilding.GetType() == typeof(StructureData))
					{
						var s = (StructureData)oldBuilding;

						if (s.category == StructureCategory.Vault)
						{
							GUIManager.ShowSmallBankInfo(oldBuilding);
						}							
						else
						{
							GUIManager.ShowSmallBuildingInfo(oldBuilding);
						}
							
					}
					else if (oldBuilding.GetType() == typeof(PointOfInterestData))
					{
						var p = (PointOfInterestData)oldBuilding;

						if (p.category == PointOfInterestCategory.Bank)
						{
							GUIManager.ShowSmallBankInfo(oldBuilding);
						}
						else
						{
							GUIManager.ShowSmallBuildingInfo(oldBuilding);
						}
					}

					poi_to_toggle.SetActive(false);
					mapAnimator.gameObject.SetActive(true);

					if (GameManager.GameMode == GameMode.Tutorial)
					{
						if (TutorialManager.CanClickOnPOI(oldBuilding.id))
						{
							GUIManager.ShowPOIPopup(oldBuilding, mapAnimator);

							TutorialManager.NotifyOnPOIClicked();
						}
					}
					else
					{
						GUIManager.ShowPOIPopup(oldBuilding, mapAnimator);
					}

					GUIManager.LoadingManager.StopUpdatingAreaBuilding();
				}
			}
		}

		/// <summary>
		/// Copies coins, energy and slots onto the existing area object, so other references to it
		/// see the new values, then relinks its POIs. A null area, meaning no request was made,
		/// skips this and only handles the popup.
		/// </summary>
		private void OnUpdateAreauccess(Area area, Area oldArea, bool showPopup)
		{
			if (area != null)
			{
				oldArea.coins = area.coins;
				oldArea.energy = area.energy;
				oldArea.slotsLeft = area.slotsLeft;

				Game.LinkPOIs(oldArea);
			}

			if (showPopup)
			{
				if (GameManager.GameMode == GameMode.Tutorial)
				{
					// In the tutorial, the popup opens only while the player stands in the area.
					if (Game.IsPlayerInArea(oldArea))
					{
						GUIManager.ShowAreaPopup(oldArea);
						GUIManager.ShowSmallAreaInfo(oldArea);
						TutorialManager.NotifiyOnAreaClick();
					}
				}
				else if (GameManager.GameMode == GameMode.Game)
				{
					GUIManager.ShowAreaPopup(oldArea);
					GUIManager.ShowSmallAreaInfo(oldArea);
				}

				GUIManager.LoadingManager.StopUpdatingAreaBuilding();
			}
		}


		/// <summary>
		/// Transfers resources to building, and then finishes upgrades if transfer will provide enough resources.
		/// </summary>
		/// <param name="building"></param>
		/// <param name="coinPrice"></param>
		/// <param name="energyPrice"></param>
		/// <param name="upgrade_completed"></param>
		private void OnUpgradeBuildingSuccess(BuildingData building, int coinPrice, int energyPrice, bool upgrade_completed)
		{
			// The level shown is upgradeLevel + 1 of the building as it was before the call.
			if (upgrade_completed)
			{
				GameManager.GUIManager.ShowNotification(string.Format("{0} coins and {1} energy has been transfered to the building. You upgraded the building to level {2}", coinPrice, energyPrice, building.upgradeLevel + 1));
			}
			else
			{
				GameManager.GUIManager.ShowNotification(string.Format("{0} coins and {1} energy has been transfered to the building.", coinPrice, energyPrice));
			}

			if (GameManager.GameMode == GameMode.Game)
			{
				var isStructure = false;

				// Exact type checks again; any other type is published with isStructure false.
				if (building.GetType() == typeof(StructureData))
				{ isStructure = true; }
				else if (building.GetType() == typeof(PointOfInterestData))
				{ isStructure = false; }

				PubnubManager.PublishUpgradeChannel(building.areaId, building.id, isStructure);
			}

			UpdatePlayerData(); //refresh new resource info
		}

		/// <summary>
		/// Structures arrive under "structure", while ParsePlacePOI reads POIs from "poi".
		/// </summary>
		private BuildingData ParsePlaceStructure(SimpleJSON.JSONNode json)
		{
			return new StructureData(json["structure"]);
		}

		private BuildingData ParsePlacePOI(SimpleJSON.JSONNode json)
		{
			var poi = json["poi"];

			return new PointOfInterestData(poi);
		}

		#endregion
		#endregion
		#region Forgot Password

		/// <summary>
		/// Shows the menu loading window and requests a reset email. The node =&gt; true parser
		/// makes T bool, so success passes true to OnSendForgotPasswordSuccess.
		/// </summary>
		public void SendForgotPassword(string email)
		{
			MainMenuManager.loadingWindow.SetActive(true);

			// Get prefixes Base, which already ends in '/', so this path has no leading slash.
			// The email is escaped so '+' and '&' survive in the query.
			Get(MakeHandler(node => true, OnSendForgotPasswordSuccess, OnSendForgotPasswordFailure), false, $"user/forgotPassword?email={Uri.EscapeDataString(email ?? string.Empty)}");
		}

		/// <summary>
		/// Hides the loading window and the email prompt, then reuses the menu's error message box
		/// to show the confirmation.
		/// </summary>
		private void OnSendForgotPasswordSuccess(bool dummy)
		{
			MainMenuManager.loadingWindow.SetActive(false);
			MainMenuManager.emailPrompt.gameObject.SetActive(false);

			MainMenuManager.ShowErrorMessage("An email has been sent to the address you provided");
		}

		/// <summary>
		/// Shows the error text that MakeHandler passes on from the server.
		/// </summary>
		private void OnSendForgotPasswordFailure(string error)
		{
			MainMenuManager.loadingWindow.SetActive(false);

			MainMenuManager.ShowErrorMessage(error);
		}
		#endregion
	}
}
