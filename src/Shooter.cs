using UnityEngine;
using UnityEngine.Events;

[System.Serializable]public class ShootEvent : UnityEvent<ShootData> { }

/// <summary>
/// Fires a ray from the viewfinder and reports hits to the target and to listeners.
/// </summary>
public class Shooter : MonoBehaviour 
{
	[SerializeField]
	public ShootEvent OnHit;
	[SerializeField]
	public ShootEvent OnMiss;

	[SerializeField]
	private Transform m_ViewFinder;

    public string viewfinderTag=string.Empty;
	public float damage = 1f;
	RaycastHit rch= new RaycastHit();

	#region Properties
	/// <summary>
	/// Left property for performanvce purpose; returns reference to viewfinder transform
	/// </summary>
	/// <value>the cached or new viewfinder by tag</value>
	Transform viewfinder
	{get{return m_ViewFinder??(m_ViewFinder= GameObject.FindGameObjectWithTag(viewfinderTag).transform);}}
	#endregion

    /// <summary>
    /// cast a ray from viewfinder position with viewfinder rotation to detecth hit target.
    /// </summary>
	public void PerformShoot()
	{
        Debug.Log("#Drone# perform shoot:" + gameObject.name);
        // The ray has no length limit.
        if (Physics.Raycast (viewfinder.position, viewfinder.forward, out rch)) 
		{
			Shootable shootable = rch.collider.gameObject.GetComponent<Shootable>();
			// Hitting a collider that has no Shootable raises neither OnHit nor OnMiss.
			if(shootable!=null)
			{
                Debug.Log("#Drone# shoot reach target:" + shootable.gameObject.name);
                ShootData shootData = new ShootData (this, shootable,rch);
                // The target hears about the hit before this shooter's own listeners do.
                shootable.OnHitHandler (shootData);
                OnHit.Invoke (shootData);
			}
		} 
		else 
		{
			// Miss listeners receive null, not a ShootData.
			OnMiss.Invoke(null);
		}
	}
}
