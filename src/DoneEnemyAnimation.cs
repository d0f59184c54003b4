/*
 * Drives an enemy's animator from its navigation agent each frame, passing forward speed and
 * signed turn angle to a DoneAnimatorSetup that is rebuilt whenever the unit's appearance changes.
 */
using UnityEngine;

public class DoneEnemyAnimation : MonoBehaviour
{ 
	NavMeshAgent nav;
	Animator anim;
	HashIDs hash;
	DoneAnimatorSetup animSetup;
	public bool CanDebug = false;
	public float deadZone = 10;

	void Start ()
	{
		hash = HashIDs.Instance();
		GetComponent<BaseUnitController>().OnAppearanceChanged += OnAppearanceChanged;
		// Called directly once so the animator is bound before the first Update.
		OnAppearanceChanged();
	}

	void OnAppearanceChanged()
	{
		nav = GetComponent<NavMeshAgent>();
		anim = GetComponent<BaseUnitController>().CurrentAppearance.GetComponent<Animator>();
		animSetup = new DoneAnimatorSetup(anim, hash);
	}

	void Update () 
	{
		NavAnimSetup();
	}

	void NavAnimSetup()
	{
		if (nav == null)
		{
			return;
		}

		float speed = Vector3.Project(nav.desiredVelocity, transform.forward).magnitude;
		
		float angle = FindAngle(transform.forward, nav.desiredVelocity, transform.up);
		
		// Small turns are applied by rotating the transform directly and reported as zero, so only
		// turns of deadZone degrees or more reach the animator.
		if(Mathf.Abs(angle) < deadZone)
		{
			transform.LookAt(transform.position + nav.desiredVelocity);
			angle = 0f;
		}
		
		animSetup.Setup(speed, angle);
	}
	
	float FindAngle(Vector3 fromVector, Vector3 toVector, Vector3 upVector)
	{
		if(toVector == Vector3.zero)
			return 0f;
		
		float angle = Vector3.Angle(fromVector, toVector);
		
		Vector3 normal = Vector3.Cross(fromVector, toVector);
		
		// The cross product's sign along up makes right turns positive and left turns negative.
		angle *= Mathf.Sign(Vector3.Dot(normal, upVector));
		
		
		return angle;
	}
}
