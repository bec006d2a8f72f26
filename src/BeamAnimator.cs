/*
 * Fades a beam in by scaling it from startScale up to one, and fades it out by blending the
 * material tint from its start color to clear. FadeIn and FadeOut each restart one CurveUpdater
 * and set the other to its end, so Update drives only one curve at a time and does nothing once
 * both are complete. FadeIn switches on the particle objects, their emission and this object.
 * FadeOut only stops emission; the particles and the object are switched off when the fade-out
 * curve finishes.
 */
using UnityEngine;

public class BeamAnimator : MonoBehaviour
{
	#region Fields	
	[SerializeField]
	private Transform objectTransform;
	[SerializeField]
	private Renderer objectRenderer;

	[SerializeField]
	private ParticleSystem[] particleSystems;

	[SerializeField]
	private CurveUpdater fadeInCurve;
	[SerializeField]
	private CurveUpdater fadeOutCurve;

	[SerializeField]
	private Vector3 startScale;
	private Color startColor;

	private ParticleSystem.EmissionModule[] emissionModules;
	private int colorID;

	private bool _isTurnedOn;
	#endregion

	#region Properties
	public bool IsTurnedOn
	{
		get { return _isTurnedOn; }
	}
	#endregion

	#region MonoBehaviour
	private void Awake()
	{
		colorID = Shader.PropertyToID("_TintColor");
		// Reading Renderer.material gives this renderer its own material instance, so the tint
		// changes below affect only this object.
		startColor = objectRenderer.material.GetColor(colorID);
		_isTurnedOn = false;

		CacheEmissionModules();

		// FadeOut restores the start tint and stops emission; the SetEnd calls below then mark
		// both curves complete, so Update stays idle until FadeIn is called.
		FadeOut();

		Deactivate();
		objectTransform.localScale = Vector3.zero;

		fadeInCurve.SetEnd();
		fadeOutCurve.SetEnd();
	}

	private void Update()
	{
		if (fadeInCurve.isCompleted && fadeOutCurve.isCompleted)
		{
			return;
		}

		if (!fadeInCurve.isCompleted)
		{
			// The scale uses the curve value from before this step, because the curve advances
			// only after the lerp.
			objectTransform.localScale = Vector3.Lerp(startScale, Vector3.one, fadeInCurve.value);
			fadeInCurve.Update();
		}
		else if (!fadeOutCurve.isCompleted)
		{
			objectRenderer.material.SetColor(colorID, Color.Lerp(startColor, Color.clear, fadeOutCurve.value));
			fadeOutCurve.Update();
			// Deactivating the object stops further Update calls until FadeIn activates it again.
			if (fadeOutCurve.isCompleted)
			{
				_isTurnedOn = false;
				SetParticles(false);
				Deactivate();
			}
		}
	}
	#endregion

	#region Private Methods
	private void Activate()
	{
		gameObject.SetActive(true);
	}

	private void Deactivate()
	{
		gameObject.SetActive(false);
	}

	private void CacheEmissionModules()
	{
		// EmissionModule values are handles into their particle systems, so setting enabled on
		// these cached entries changes the systems themselves.
		emissionModules = new ParticleSystem.EmissionModule[particleSystems.Length];
		for (int i = 0; i < particleSystems.Length; i++)
		{
			emissionModules[i] = particleSystems[i].emission;
		}
	}

	private void SetEmission(bool isActive)
	{
		for (int i = 0; i < emissionModules.Length; i++)
		{
			emissionModules[i].enabled = isActive;
		}
	}

	private void SetParticles(bool isActive)
	{
		for (int i = 0; i < particleSystems.Length; i++)
		{
			particleSystems[i].gameObject.SetActive(isActive);
		}
	}
	#endregion

	#region Public Methods
	public void FadeIn()
	{
		fadeInCurve.SetStart();
		objectTransform.localScale = startScale;
		objectRenderer.material.SetColor(colorID, startColor);
		fadeOutCurve.SetEnd();

		SetParticles(true);
		SetEmission(true);
		_isTurnedOn = true;
		Activate();
	}

	public void FadeOut()
	{
		fadeOutCurve.SetStart();
		objectRenderer.material.SetColor(colorID, startColor);
		objectTransform.localScale = Vector3.one;
		fadeInCurve.SetEnd();

		SetEmission(false);
	}
	#endregion
}
