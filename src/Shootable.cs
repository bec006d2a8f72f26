/*
 * Target component that logs each hit, naming the shooter or "nothing" when it is null. It then
 * forwards the ShootData to the OnHit UnityEvent.
 */
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// A concrete subclass is needed for Unity to serialize a generic UnityEvent and show it in the
/// inspector.
/// </summary>
[System.Serializable]
public class OnHitEvent : UnityEvent<ShootData> { }

[RequireComponent(typeof(Collider))]
public class Shootable : MonoBehaviour {
	[SerializeField]
	public OnHitEvent OnHit;

	public void OnHitHandler(ShootData shootData)
	{
        Debug.Log(gameObject.name + " hit by "+ (shootData.shooter != null ? shootData.shooter.name : "nothing"));
		if(OnHit != null)
		{
			//Handle the hit event
			OnHit.Invoke(shootData);
		}
	}
}
