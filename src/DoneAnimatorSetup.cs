/*
 * Pushes movement values into an Animator using the parameter keys in HashIDs. Speed is set at
 * once, and turning is damped over time.
 */
using UnityEngine;

public class DoneAnimatorSetup
{
	Animator anim;
	HashIDs hash;
	
	public float speedDampTime = 0.1f;						
	public float angularSpeedDampTime = 0.1f;				
	public float angleResponseTime = 0.6f;

	public DoneAnimatorSetup(Animator animator, HashIDs hashIDs)
	{
		anim = animator;
		hash = hashIDs;
	}

	public void Setup(float speed, float angle)
	{
		float angularSpeed = angle;
		
		anim.SetFloat(hash.speedFloat, speed);
		// Angle is passed as angular speed and damped by angularSpeedDampTime over this frame's
		// delta time.
		anim.SetFloat(hash.rotateFloat, angularSpeed, angularSpeedDampTime, Time.deltaTime);
	}
}
