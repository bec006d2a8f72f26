/*
 * Writes a debug readout to a UI Text each frame: player coordinates, the location provider's
 * position and accuracy, the map visualizer state and how many tiles the tile provider has added.
 * A coroutine polls every frame until the location provider factory exists, then subscribes the
 * tile counter; Update shows nothing until then, and looks up PlayerManager lazily, printing
 * "player null" for that frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Mapbox.Unity.Map;
using Mapbox.Unity.Location;
using Mapbox.Map;

public class pollCoords : MonoBehaviour {
	public Text text;
	public PlayerManager player; //in case we need section of the player

	[SerializeField]
	public AbstractMap _map;

	ILocationProvider _locationProvider;

	int totalTiles = 0;

	// Use this for initialization
	void Start () {
		StartCoroutine( waitForProvider() );
	}

	IEnumerator waitForProvider() {
		while( _locationProvider == null) {
			if( LocationProviderFactory.Instance != null) {
				_locationProvider = LocationProviderFactory.Instance.DefaultLocationProvider;
			}
			yield return null;
		}

		_map._tileProvider.OnTileAdded += (UnwrappedTileId obj) => {
			totalTiles++;
		};

		yield return null;

	}
	
	// Update is called once per frame
	void Update () {
		if(_locationProvider == null ) { return; }

		string debug = "";
		if( player == null ) {
			debug = "player null";
			player = FindObjectOfType<PlayerManager>();
		} else {
			debug = player.MainPlayer.coordinates.latitude + ";" + player.MainPlayer.coordinates.latitude;
		}

		debug += "\n" + _locationProvider.CurrentLocation.LatitudeLongitude + " -> " + _locationProvider.CurrentLocation.Accuracy;
		debug += "\n" + _map._mapVisualizer.State;
		debug += "\n" + totalTiles;

		text.text = debug;

	}
}
