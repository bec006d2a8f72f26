/*
 * Watches frame rate and switches a low-power mode on and off. Update keeps a running average of
 * per-frame FPS; every campionaturaValue seconds, once graceTime has run out, CheckLevel compares
 * that average with lowFPSWarning, calls toggleMaterial to enter or leave low power and resets the
 * counters. toggleMaterial collects renderers using the IBL shader, logs them and enables or
 * disables the reflection camera. OnGUI draws the current and average FPS when the player's debug
 * mode is on.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class perfTest : MonoBehaviour {


	//LOW POWER MODE
	public MeshRenderer testcube;
	public List<SkinnedMeshRenderer> renderers;
	public Camera reflectionCamera;

	public GameObject[] toHide;
    public float campionaturaValue;
	public float graceTime;
	private float campioneTime;
	public bool materialSwapped;

	Shader IBL;
	Shader diffuse;

	public enum perfLevel {
		low,
		normal,
		high,
	};

	public int dataAmount;
	public float totalFPS;
	float fps;

    public int lowFPSWarning = 20;

    float min;
	float max;
	float avg;

	public perfLevel _perfLevel = perfLevel.normal;

    bool interfaces = true;

    // Use this for initialization
    void Start () {
		_perfLevel = perfLevel.normal;

		IBL = Shader.Find("Custom/SimpleIBL2D");
		diffuse = Shader.Find("Mobile/Bumped Diffuse");

		// Start needs an object named CameraBackground carrying a Camera, which toggleMaterial
		// later switches.
		GameObject CameraBackground = GameObject.Find("CameraBackground");
		reflectionCamera = CameraBackground.GetComponent<Camera>();

		SkinnedMeshRenderer[] allMR = FindObjectsOfType<SkinnedMeshRenderer>();

		foreach(SkinnedMeshRenderer m in allMR) {
			if(m.material.shader.name == "Custom/SimpleIBL2D") {
				renderers.Add(m);
			}
		}

		foreach(SkinnedMeshRenderer m in renderers) {
			Debug.Log(" -> " + m.material.shader.name);
		}
		if(testcube != null) {
			Debug.Log("****** -> " + testcube.material.shader.name);
		}
	}

	public void setFramerate(int value) {
		Application.targetFrameRate = value;
	}

	public void toggleMaterial(bool lowPower) {
		Debug.Log("materialSwapped -> " + materialSwapped);

		SkinnedMeshRenderer[] allMR = FindObjectsOfType<SkinnedMeshRenderer>();

		foreach(SkinnedMeshRenderer m in allMR) {
			if(m.material.shader.name == "Custom/SimpleIBL2D") {
				renderers.Add(m);
			}
		}

		foreach(SkinnedMeshRenderer m in renderers) {
			Debug.Log(" -> " + m.material.shader.name);
		}

		if(!lowPower) {
            //UNSWAP MATERIAL
            Debug.Log("UNSWAPPING MATERIAL");
			foreach(SkinnedMeshRenderer r in renderers) {
				if(r.material.shader.name == "Mobile/Bumped Diffuse") {
					Debug.Log(" changing -> " + r.name);
				}
			}

			reflectionCamera.enabled = true;
			materialSwapped = false;

		}

		if(lowPower) {
			//SWAP MATERIAL
			Debug.Log("SWAPPING MATERIAL");
			foreach(SkinnedMeshRenderer r in renderers) {
				if(r.material.shader.name == "Custom/SimpleIBL2D") {
					Debug.Log(" changing -> " + r.name);
				}
			}

			reflectionCamera.enabled = false;
			materialSwapped = true;
		}
	}

	/// <summary>
	/// One shared flag drives every object in toHide together; it starts true, so the first call
	/// hides them all.
	/// </summary>
	public void toggleInterface() {
		interfaces = !interfaces;
		foreach(GameObject go in toHide) {
			go.SetActive(interfaces);
		}
	}

	// Update is called once per frame
	void Update () {
		graceTime -= Time.deltaTime;
		UpdateFPS();
		UpdateFPSAvg();
		
		CheckLevel();
	}

	void UpdateFPSAvg() {
		dataAmount += 1;
		totalFPS += fps;
		avg = totalFPS / dataAmount;
	}

	void UpdateFPS() {
		// Rate from the last frame alone: e.g. a 0.05 s frame gives 20 FPS.
		fps = 1.0f / Time.deltaTime;
	}

	public void ResetCounters() {
		dataAmount = 0;
		totalFPS = 0;
		avg = 0;
	}

	void OnGUI () {

		if ( IZSingleton<Player>.Instance.playerData.debugMode)
		{
			GUI.Label(new Rect((Screen.width - 100) / 2, 10, 100, 20), "FPS: " + fps.ToString("##"));
			GUI.Label(new Rect((Screen.width - 100) / 2, 30, 100, 20), "AVG: " + avg.ToString("##"));
		}
	}

	/// <summary>
	/// With lowFPSWarning 20, low power starts when the average falls below 20 but ends only above
	/// 36, so a rate near the limit does not flip modes each sample. During grace the sampling
	/// timer still restarts, but the counters keep accumulating.
	/// </summary>
	void CheckLevel() {
		//check last result
		if(campioneTime >= campionaturaValue) {
			campioneTime = 0;
			if(graceTime < 0 ) {

				//LOW POWER SITUATION
				if( avg < lowFPSWarning && _perfLevel != perfLevel.low ) {
					_perfLevel = perfLevel.low;
					toggleMaterial(true);
				}
				//GOING HIGH AGAIN?
				if(avg > (lowFPSWarning) * 1.8f && _perfLevel == perfLevel.low ) {
					_perfLevel = perfLevel.normal;
					toggleMaterial(false);
				}
				ResetCounters();
			}
		}
		campioneTime += Time.deltaTime;
	}
}
