/*
 * Caches its RectTransform and the nearest parent TabManager in Awake, and fetches either again in
 * OnEnable if it is still missing. The first OnEnable only clears firstStart, and OnShow and
 * OnHide are empty hooks for subclasses.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;


using UnityEngine.SceneManagement;


public class Tab : MonoBehaviour {

	public string tabName = string.Empty;
	public bool isFirstSelected;
	[HideInInspector]
	public Button button;

	public bool isCurrentTable = false;

	public TabManager mTabManager;

	RectTransform myRect;

	bool firstStart = true;
	public void Awake()
	{
		myRect = GetComponent<RectTransform>();
		mTabManager = GetComponentInParent<TabManager>();

	}

	protected virtual void OnEnable()
	{
		if (myRect == null)
		{
			myRect = GetComponent<RectTransform>();
		}

		if (mTabManager == null)
		{
			mTabManager = GetComponentInParent<TabManager>();
		}

		if (myRect != null)
		{

		}




		if (firstStart)
		{
			firstStart = false;
			return;
		}
	}

	public virtual void OnHide()
	{

	}
	public virtual void OnShow()
	{

	}

	protected virtual void OnDisable()
	{

	}
}
