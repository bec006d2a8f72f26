/*
 * Keeps a debug label showing the map tile, the GPS status and accuracy, and the inceptor
 * connection, joined with bars. Each property setter rebuilds infoString, and updateMe refreshes
 * all three values and toggles the reset and connect buttons.
 */
using UnityEngine;

public class infoLabel : MonoBehaviour
{
	public UIButton resetInceptor;

	public UIButton connectInceptor;

	public string infoString;

	private string quadInfo;

	private string gPSinfo;

	private string inceptorInfo;

	private UILabel label;

	public string QuadInfo
	{
		get
		{
			return quadInfo;
		}
		set
		{
			quadInfo = value;
			createString();
		}
	}

	public string GPSinfo
	{
		get
		{
			return gPSinfo;
		}
		set
		{
			gPSinfo = value;
			createString();
		}
	}

	public string InceptorInfo
	{
		get
		{
			return inceptorInfo;
		}
		set
		{
			inceptorInfo = value;
			createString();
		}
	}

	private void Start()
	{
		// OnEnable runs before Start, so its updateMe only builds infoString; this second call is
		// the first to reach the label.
		label = GetComponent<UILabel>();
		updateMe();
	}

	public void updateMe()
	{
		QuadInfo = IZSingleton<LocationManager>.Instance.playerLocation.TilePath(IZSingleton<LocationManager>.Instance.zoomLevel);
		GPSinfo = string.Concat(Input.location.status, " ", Input.location.lastData.horizontalAccuracy);
		// When connected, the label shows the device id and signal strength and only the reset
		// button is enabled; otherwise only the connect button is enabled.
		if (IZSingleton<BleManagerv2>.Instance.isConnected)
		{
			InceptorInfo = BleManagerv2.deviceId + " " + IZSingleton<BleManagerv2>.Instance.currentBLeDevice.GetRssiValue();
			resetInceptor.enabled = true;
			connectInceptor.enabled = false;
		}
		else
		{
			InceptorInfo = "no inceptor";
			resetInceptor.enabled = false;
			connectInceptor.enabled = true;
		}
	}

	private void createString()
	{
		infoString = string.Empty;
		infoString = quadInfo + " | " + gPSinfo + " | " + inceptorInfo;
		if (label != null)
		{
			label.text = infoString;
		}
	}

	private void Update()
	{
	}

	private void OnEnable()
	{
		Debug.Log("--> OnEnable");
		updateMe();
	}

	private void OnBecameVisible()
	{
		Debug.Log("--> OnBecameVisible");
	}
}
