/*
 * Drives a character through animation triggers for idle poses, and through a run that sends its
 * navigation agent to a map-specific point.
 */
using UnityEngine;
using UnityEngine.AI;

public class XM_HomeAI : MonoBehaviour
{
	public Animator myAnimator;
	public NavMeshAgent myAgent;
	public Transform FactoryDTargetPos;
		
	Vector3 target;

	public void OnSetCrouchIdle ()
	{
		myAnimator.SetTrigger("CrouchIdle");
	}
	
	public void OnSetGuardIdle ()
	{
		myAnimator.SetTrigger("GuardIdle");
	}
	
	public void OnRun ()
	{
		
		// Only FactoryD sets target; any other map reuses the last target, which is the zero
		// vector before any is set.
		if(XM_Data.CurrentSelectedMap == XM_Data.MyMap.FactoryD)
			target = FactoryDTargetPos.position;

		myAnimator.SetTrigger("Run");
		myAgent.SetDestination(target);
	}
}
