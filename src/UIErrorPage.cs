/*
 * Error overlay that keeps a dictionary of the error types currently raised. A type is shown only
 * the first time it is added; showing it again while it is present just reactivates the overlay.
 * ReturnToPrevious removes a type and, if the removed one was on screen, shows another remaining
 * entry. It hides the overlay once none remain, or once the connection, location and Bluetooth
 * checks all pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;

[Serializable]
public class ErrorPageTemplate
{
	public string title;

	public string desc;

	public ErrorsType eType;

	public ErrorPageTemplate(ErrorsType e, string title, string desc)
	{
		this.title = title;
		this.desc = desc;
		eType = e;
	}
}
public class UIErrorPage : MonoBehaviour
{
	public Image errImg;

	public Text Title;

	public Text Description;

	/// <summary>
	/// Indexed by the ErrorsType value cast to int, so it needs an entry at every index that can be
	/// shown.
	/// </summary>
	public Sprite[] eIcon;

	/// <summary>
	/// Also indexed by the cast enum value in the single-argument ShowErrorPage. Element order must
	/// match the ErrorsType numbering.
	/// </summary>
	public ErrorPageTemplate[] errorPageTemplate;

	/// <summary>
	/// Holds the error types currently raised, one template per type; the ContainsKey checks keep
	/// Add from seeing a duplicate key.
	/// </summary>
	private Dictionary<ErrorsType, ErrorPageTemplate> Errors = new Dictionary<ErrorsType, ErrorPageTemplate>();

	private ErrorsType eType;

	/// <summary>
	/// The template currently on screen, which ReturnToPrevious compares against to decide whether
	/// the display must change.
	/// </summary>
	private ErrorPageTemplate lastErrorPage;

	private void Start()
	{
	}

	private void OnEnable()
	{
	}

	public void ShowErrorPage(ErrorsType e)
	{
		// A type that is already raised keeps its first text. Only the activation below runs
		// again.
		if (!Errors.ContainsKey(e))
		{
			Title.text = errorPageTemplate[(int)e].title;
			Description.text = errorPageTemplate[(int)e].desc;
			errImg.sprite = eIcon[(int)e];
			Errors.Add(e, errorPageTemplate[(int)e]);
			lastErrorPage = errorPageTemplate[(int)e];
		}
		base.gameObject.SetActive(true);
	}

	public void ShowErrorPage(ErrorsType e, string title, string desc)
	{
		// Unlike the overload above, the text comes from the caller. The icon still comes from
		// eIcon by enum index.
		ErrorPageTemplate errorPageTemplate = new ErrorPageTemplate(e, title, desc);
		if (!Errors.ContainsKey(e))
		{
			Title.text = errorPageTemplate.title;
			Description.text = errorPageTemplate.desc;
			errImg.sprite = eIcon[(int)e];
			Errors.Add(e, errorPageTemplate);
			lastErrorPage = errorPageTemplate;
		}
		base.gameObject.SetActive(true);
	}

	public void ReturnToPrevious(ErrorsType e)
	{
		if (lastErrorPage != null && Errors.ContainsKey(e))
		{
			bool flag = false;
			// Reference comparison: the display only changes if the removed entry is the one on
			// screen.
			if (Errors[e] == lastErrorPage)
			{
				flag = true;
			}
			Errors.Remove(e);
			if (Errors.Count > 0)
			{
				if (flag)
				{
					List<ErrorPageTemplate> list = Errors.Values.ToList();
					// The replacement is the final element of the dictionary's Values list.
					Title.text = list[list.Count - 1].title;
					Description.text = list[list.Count - 1].desc;
					errImg.sprite = eIcon[(int)list[list.Count - 1].eType];
					lastErrorPage = list[list.Count - 1];
				}
			}
			else
			{
				Errors.Clear();
				base.gameObject.SetActive(value: false);
				return;
			}
		}
		// Runs even when e was not raised, so this call can also dismiss every error at once when
		// all three conditions hold.
		if (GlobalGameManager.goodConnection && Input.location.isEnabledByUser && IZSingleton<BleManagerv2>.Instance.isBTOn)
		{
			Errors.Clear();
			base.gameObject.SetActive(value: false);
		}
	}

	private void Update()
	{
	}
}
