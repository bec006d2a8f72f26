/*
 * Read-only record of one shot, holding the shooter, the hit Shootable and the raycast hit. All
 * three are set once in the constructor; ShootableTest passes a null shooter.
 */
using UnityEngine;

public class ShootData {

	//Private Fields:
	private Shooter 	m_Shooter;
	private Shootable	m_Shootable;
	private RaycastHit	m_RraycastInfo;

	//Constructors:
	public ShootData(Shooter shooter, Shootable shootable, RaycastHit raycasthInfo)
	{
		m_Shooter = shooter;
		m_Shootable = shootable;
		m_RraycastInfo = raycasthInfo;
	}

	#region Properties
	public Shooter shooter{ get { return m_Shooter; } }
	public Shootable shootable{ get { return m_Shootable; } }
	public RaycastHit raycastInfo{ get{ return m_RraycastInfo; } }
	#endregion
}
