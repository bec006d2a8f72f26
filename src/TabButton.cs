using UnityEngine;
using UnityEngine.UI;

public class TabButton : MonoBehaviour {

	public int index = -1;
	TabManager _tabManager;

	/// <summary>
	/// _tabManager is never assigned, so each access searches the parents again.
	/// </summary>
	TabManager TabManager {
		get {
			return _tabManager ?? GetComponentInParent<TabManager>();
		}
	}

	public Button button;

	// Use this for initialization
	void Start () {
		button = GetComponent<Button>();
	}

	void OnEnable()
	{
		
	}
	
	/// <summary>
	/// Needs Start to have run; index stays -1 unless it is set.
	/// </summary>
	public void OnPressed()
	{
		button.Select();
		TabManager.ShowTab(index);
	}
	// Update is called once per frame
	void Update () {
		
	}
}
