using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Page : MonoBehaviour {

	public AnimationCurve positionAnimation;
	public AnimationCurve scaleAnimation;
	public AnimationCurve fadeAnimation;
	public bool showOnStart = false;

	List<Image> images;
	List<Button> buttons;
    List<Text> texts;

	public bool isShowing = false;

	bool firstStart = true;


	// Use this for initialization
	void Start()
	{
	}

	protected virtual void OnEnable()
	{
		if (!showOnStart && firstStart)
		{
			firstStart = false;
			return;
		}
	}

	protected virtual void OnDisable()
	{
		firstStart = false;
	}

	/// <summary>
	/// Pages register themselves and start hidden unless showOnStart is set. This runs in Awake, so
	/// PageManager must exist first.
	/// </summary>
	void Awake()
	{
		isShowing = true;
		

		gameObject.SetActive(showOnStart);


		PageManager.Instance.AddPage(this);

	}



	public void Show()
	{
		// Starts one screen width to the right, then slides to local x 0 over 0.25 seconds;
		// isShowing turns true only when the slide ends.
		transform.position = new Vector3(Screen.width, transform.position.y, 0);
		transform.DOLocalMoveX(0, 0.25f).OnComplete(() => { isShowing = true;});
		gameObject.SetActive(true);
		PageManager.Instance.SetCurrentPage(this);

	}

	public void ShowPage(string NextPage = "")
	{
		if (string.IsNullOrEmpty(NextPage))
		{
			PageManager.Instance.ShowPreviousPage();
		}
		else
		{
			PageManager.Instance.ShowPage(NextPage);
		}
	}

	/// <summary>
	/// An empty scene name switches page within this scene; any other name fades out over one
	/// second, loads that scene and opens the named page there, as PageManager does.
	/// </summary>
	public void ShowPage(string nextPageName= "",string targetSceneName="")
	{
		if (targetSceneName.Equals(string.Empty))
		{
			ShowPage(nextPageName);
			return;
		}

		PageManager.Instance.ShowPage(nextPageName, targetSceneName);
	}

	/// <summary>
	/// Slides to 1.5 screen widths left, then deactivates when done.
	/// </summary>
	public void Hide()
	{
		isShowing = false;
		transform.DOLocalMoveX(-Screen.width * 1.5f, 0.25f).OnComplete(() => { gameObject.SetActive(false); });
	}

	// Update is called once per frame
	void Update()
	{
	}
}
