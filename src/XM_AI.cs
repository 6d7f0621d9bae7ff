/*
 * Drives one enemy soldier's patrol, detection, movement and shooting on a NavMesh. When enabled,
 * it places itself on a random free cover node, then runs four named coroutines. GuardWalk picks
 * the next node, and FindPlayer looks for the player. CheckAIAction turns flags into
 * myCurrentState; those flags come from detection, damage messages and the static XM_Data fields
 * shared by every enemy. DoAIAction reads that state about every 0.2 s to stop, run or fire.
 * RotateAI runs each frame to turn the body and set animator blends for the same state. Cover
 * nodes are claimed and freed through XM_CoverControl's occupied flags and validNodeCount.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// OnEnable reads the NavMeshAgent with GetComponent, so this attribute keeps it present. The
/// Animator is searched in children, while XM_DamageHandler and XM_AIShooter must sit on the same
/// object.
/// </summary>
[RequireComponent (typeof (NavMeshAgent))]
public class XM_AI : MonoBehaviour
{

	#region Property

	#region State------
	public enum CurrentWeapon
	{
		AK47
	};

	/// <summary>
	/// OnEnable starts the AI in Guard. CheckAIAction moves it to SeePlayer, TeamFindPlayer,
	/// FirstBlood, PlayerDie or PlayerReborn. DoAIAction moves it onward to CombatRun or
	/// CombatShoot and between those two. DoDieMessage sets Die, which ends every loop.
	/// </summary>
	public enum CurrentState
	{
		Guard,
		SeePlayer,
		FirstBlood,
		TeamFindPlayer,
		CombatRun,
		CombatShoot,
		Runaway,
		Die,
		PlayerDie,
		PlayerReborn
	};

	GameObject mPlayer;

	/// <summary>
	/// Looks the player up by the "Player" tag on first use and caches it. While nothing has that
	/// tag the search repeats on every access.
	/// </summary>
	GameObject myPlayer {
		get {
			if (mPlayer == null) {
				mPlayer = GameObject.FindGameObjectWithTag ("Player");
			}

			return mPlayer;
		}
	}

	vp_FPPlayerDamageHandler mFPPlayerDamageHandler;

	/// <summary>
	/// Read from the player object; CombatShoot fires only while its CurrentHealth is above 0.
	/// </summary>
	vp_FPPlayerDamageHandler myFPPlayerDamageHandler {
		get {
			if (mFPPlayerDamageHandler == null) {
				mFPPlayerDamageHandler = myPlayer.GetComponent<vp_FPPlayerDamageHandler> ();
			}

			return mFPPlayerDamageHandler;
		}
	}

	[Header ("------State------")]
	[SerializeField]
	CurrentWeapon myCurrentWeapon;
	[SerializeField]
	CurrentState myCurrentState;
	/// <summary>
	/// Magazine size and rounds left; the AK47 branch of OnEnable sets both to 30, and CombatShoot
	/// refills to the maximum as soon as the count reaches 0.
	/// </summary>
	int maxAmmoCount;
	int currentAmmoCount;

	/// <summary>
	/// Seconds waited after a single shot and after a burst; OnEnable sets both from the selected
	/// level.
	/// </summary>
	float fireRate;
	float burstFireRate;
	/// <summary>
	/// Current destination. Arrival tests compare it on the XZ plane only, and CombatShoot
	/// overwrites it with the player's position so the same distance test measures range to the
	/// player.
	/// </summary>
	Vector3 myTargetPos;
	int currentWayPointID = 0;
	/// <summary>
	/// Makes the first OnEnable only set this flag and return, so the full setup runs from the
	/// second enable onward.
	/// </summary>
	bool hasFirstOnEnable = false;
	#endregion

	#region Eye------
	[Header ("------Eye------")]
	[SerializeField]
	[Range (90f, 120f)]
	int viewAngle = 120;
	[SerializeField]
	[Range (5f, 30f)]
	int viewRange = 30;
	[SerializeField]
	Transform myHeadTransform;
	[SerializeField]
	Transform myEyeTransform;
	Transform mPlayerEyeTransform;

	/// <summary>
	/// The player's eye is the transform of the vp_FPCamera found under the player, cached after
	/// the first lookup; line-of-sight tests end at this point.
	/// </summary>
	Transform myPlayerEyeTransform {
		get {
			if (mPlayerEyeTransform == null) {
				mPlayerEyeTransform = myPlayer.GetComponentInChildren<vp_FPCamera> ().transform;
			}

			return mPlayerEyeTransform;
		}
	}

	float viewRangeSqrd;
	/// <summary>
	/// Squared form of minDistanceBetweenTarget: 5 gives 25. CombatShoot switches to running away
	/// when the player is within that squared distance on the XZ plane.
	/// </summary>
	float miniDistanceBetweenTargetSqrd;
	[SerializeField]
	float minDistanceBetweenTarget = 5;

	Vector3 aiEyeDirectionToPlayerEye;
	/// <summary>
	/// One-shot requests read by the CombatRun case: each makes it choose a new destination once
	/// and then clears, and a failed flee or approach falls back to randomRunning.
	/// </summary>
	bool runningAway;
	bool runningNear;
	bool randomRunning;
	/// <summary>
	/// Divisors that turn agent velocity into animator blend values. The walk route divides forward
	/// speed by walkSpeed, so a walking agent reaches a forward blend of about 1.
	/// </summary>
	float forwardMaxSpeed;
	float sideWaysMaxSpeed;
	/// <summary>
	/// Node indices into XM_CoverControl's node array, with -1 meaning none. The first is the node
	/// the AI stands on or left; the second is the node it has claimed as its next destination.
	/// </summary>
	int currentCoverNodeID = -1;
	int currentTargetCoverNodeID = -1;
	/// <summary>
	/// Array length cached on enable; it is the exclusive upper bound for random node picks.
	/// </summary>
	int coverNodesCount = 0;
	#endregion

	#region Agent------
	NavMeshAgent myAgent;
	Animator myAnimator;
	XM_DamageHandler myDamageHandler;
	XM_AIShooter myAIShooter;
	Transform myTransform;

	[Header ("------Agent------")]
	[SerializeField]
	float walkSpeed = 1.5f;
	[SerializeField]
	float runSpeed = 5f;
	[SerializeField]
	float aimSpeed = 50;
	[SerializeField]
	float fireAngle = 10;


	/// <summary>
	/// Damping time passed to Animator.SetFloat, so blend values ease toward their targets rather
	/// than jump.
	/// </summary>
	float animationDampTime = 0.1f;
	[SerializeField]
	int turnSpeed = 40;
	#endregion

	#region Animation------
	public bool isDie = false;
	bool isWalking = false;
	bool isRunning = false;
	float ProjectileSpread;
	[SerializeField]
	bool hasFindPlayer = false;
	bool hasSetSeePlayerState = false;
	bool changeToSeePlayerState = false;
	bool hasSetTeamFindPlayerState = false;
	bool changeToTeamFindPlayerState = false;

	bool hasFirstBlood = false;
	bool hasSetFirstBloodState = false;
	bool changeToFirstBloodState = false;
	bool hasSetPlayerRebornState = false;

	#endregion

	#region Rotate------
	[Header ("------Rotate------")]
	[SerializeField]
	Transform myAIBodyTransform;
	[SerializeField]
	bool shouldFaceTarget = false;
	[SerializeField]
	Quaternion newRotation;
	/// <summary>
	/// With fireAngle 10, CombatRun splits the angle between forward and destination at 5, 65, 115
	/// and 175 degrees to choose between facing the player and facing along the path.
	/// </summary>
	float minAngleBetweenForwardAndTarget = 65;
	#endregion

	#region Health------

	[Header ("------Health------")]
	[SerializeField]
	[Range (0, 100)]
	int myMaxHealth = 100;
	[SerializeField]
	[Range (0, 100)]
	int myCurrentHealth = 100;
	#endregion

	#region MiniMap------
	/// <summary>
	/// Hidden by DoDieMessage when this enemy dies.
	/// </summary>
	public GameObject EnemyMiniMap;
	#endregion

	#region Animator Hash

	/// <summary>
	/// Animator parameter IDs filled by SetHashes, so the per-frame calls avoid hashing strings.
	/// </summary>
	int runToTargetHashes;
	int combatIdleHashes;
	int randomStandCrouchHashes;
	int idleShootHashes;
	int moveShootHashes;
	int shootOneOrMoreHashes;
	int reloadHashes;
	int sidewaysMoveHash;
	int forwardsMoveHash;
	int isDieHashes;
	int forwardDieHashes;
	int backDieHashes;
	int bigDieHashes;
	int randomDieHashes;
	int randomCombatRunHashes;
	int damageHashes;

	#endregion

	#region Sounds------
	[Header ("------Sounds------")]
	[SerializeField]
	AudioClip tellTeamFindPlayerSound;

	#endregion

	#region Help------
	[Header ("------Help------")]
	[SerializeField]
	bool showGizmos = false;
	#endregion
	#endregion

	#region Method

	#region Gameplay
	/// <summary>
	/// Everything from here on runs only from the second enable. The order matters: coverNodesCount
	/// must be set before OnPickUpBornCoverPos uses it as a bound, and the hashes must exist before
	/// RotateAI or the coroutines touch the animator.
	/// </summary>
	void OnEnable ()
	{
		if (!hasFirstOnEnable) {
			hasFirstOnEnable = true;
			return;
		}
		myAgent = gameObject.GetComponent<NavMeshAgent> ();
		myAnimator = gameObject.GetComponentInChildren<Animator> ();
		myDamageHandler = gameObject.GetComponent<XM_DamageHandler> ();
		myAIShooter = gameObject.GetComponent<XM_AIShooter> ();
		myTransform = transform;


		viewRangeSqrd = viewRange * viewRange;
		miniDistanceBetweenTargetSqrd = minDistanceBetweenTarget * minDistanceBetweenTarget;
		coverNodesCount = XM_CoverControl.Instance.myXM_CoverNodes.Length;

		//rotate the body to a random direction
		transform.Rotate (0, Random.Range (0, 360), 0);

		myCurrentState = CurrentState.Guard;

		// Health limits come from XM_DamageHandler, so the inspector values are overwritten here.
		myCurrentHealth = myMaxHealth = myDamageHandler.maxHealth;

		isDie = false;
		// These are static flags shared by every enemy, so enabling any one AI clears the
		// player-death, reborn and team-alert flags for all of them.
		XM_Data.isPlayerReborn = false;
		XM_Data.isPlayerDie = false;
		XM_Data.allAIFindPlayer = false;
		isWalking = false;
		isRunning = false;
		forwardMaxSpeed = sideWaysMaxSpeed = runSpeed;
		hasFirstBlood = false;
		hasSetFirstBloodState = false;
		changeToFirstBloodState = false;
		hasFindPlayer = false;
		hasSetSeePlayerState = false;
		changeToSeePlayerState = false;
		hasSetPlayerRebornState = false;
		hasSetTeamFindPlayerState = false;
		changeToTeamFindPlayerState = false;


		if (myCurrentWeapon == CurrentWeapon.AK47) {
			currentAmmoCount = maxAmmoCount = 30;
		}


		// Higher level numbers shorten the wait between shots: level 3 waits 1.5 s, level 12 waits
		// 1.3 s. Above 25 the single-shot wait drops to 1 s and the burst wait to 1.3 s.
		if (XM_Data.CurrentSelectLevelCount <= 5) {
			fireRate = 1.5f;
			burstFireRate = 1.8f;
		} else if (XM_Data.CurrentSelectLevelCount <= 10 && XM_Data.CurrentSelectLevelCount > 5) {
			fireRate = 1.4f;
			burstFireRate = 1.7f;
		} else if (XM_Data.CurrentSelectLevelCount <= 15 && XM_Data.CurrentSelectLevelCount > 10) {
			fireRate = 1.3f;
			burstFireRate = 1.6f;
		} else if (XM_Data.CurrentSelectLevelCount <= 20 && XM_Data.CurrentSelectLevelCount > 15) {
			fireRate = 1.2f;
			burstFireRate = 1.5f;
		} else if (XM_Data.CurrentSelectLevelCount <= 25 && XM_Data.CurrentSelectLevelCount > 20) {
			fireRate = 1.1f;
			burstFireRate = 1.4f;
		} else {
			fireRate = 1;
			burstFireRate = 1.3f;
		}

		SetHashes ();

		// The coroutines start by name so DoDieMessage can stop them with the same strings; the
		// agent stays stopped until GuardWalk gives it a destination.
		OnPickUpBornCoverPos ();
		myAgent.isStopped = true;
		StartCoroutine ("GuardWalk");
		StartCoroutine ("FindPlayer");
		StartCoroutine ("CheckAIAction");
		StartCoroutine ("DoAIAction");
	}

	void SetHashes ()
	{
		runToTargetHashes = Animator.StringToHash ("RunToTarget");
		combatIdleHashes = Animator.StringToHash ("CombatIdle");
		randomStandCrouchHashes = Animator.StringToHash ("RandomStandCrouch");
		idleShootHashes = Animator.StringToHash ("IdleShoot");
		moveShootHashes = Animator.StringToHash ("MoveShoot");
		reloadHashes = Animator.StringToHash ("Reload");
		sidewaysMoveHash = Animator.StringToHash ("Horizontal");
		forwardsMoveHash = Animator.StringToHash ("Forwards");
		isDieHashes = Animator.StringToHash ("IsDie");
		forwardDieHashes = Animator.StringToHash ("ForwardDie");
		backDieHashes = Animator.StringToHash ("BackDie");
		bigDieHashes = Animator.StringToHash ("BigDie");
		randomDieHashes = Animator.StringToHash ("RandomDie");
		randomCombatRunHashes = Animator.StringToHash ("RandomCombatRun");
		damageHashes = Animator.StringToHash ("Damage");
		shootOneOrMoreHashes = Animator.StringToHash ("ShootOneOrMore");
	}

	/// <summary>
	/// Teleports the AI onto a random unoccupied cover node, claims it and lowers validNodeCount.
	/// The do-while ends only if validNodeCount &gt; 0 truly means some node is unoccupied, so the
	/// count must stay in step with the occupied flags.
	/// </summary>
	void OnPickUpBornCoverPos ()
	{
		if (XM_CoverControl.Instance.validNodeCount > 0) {
			currentTargetCoverNodeID = -1;
			do {
				currentCoverNodeID = Random.Range (0, coverNodesCount);
			} while (XM_CoverControl.Instance.myXM_CoverNodes [currentCoverNodeID].IsOccupied ());

			transform.position = myTargetPos = XM_CoverControl.Instance.myXM_CoverNodes [currentCoverNodeID].transform.position;
			XM_CoverControl.Instance.myXM_CoverNodes [currentCoverNodeID].SetOccupied (true);
			XM_CoverControl.Instance.validNodeCount--;
		}
	}

	/// <summary>
	/// Waits 2 to 5 s, then polls every 0.2 s until no other AI holds the shared picking flag. It
	/// takes the flag, picks a destination, starts walking and exits; DoAIAction restarts it on
	/// each arrival.
	/// </summary>
	IEnumerator GuardWalk ()
	{
		yield return new WaitForSeconds (Random.Range (2f, 5f));

		while (true) {
			if (!XM_CoverControl.Instance.IsPickingTarget ()) {
				XM_CoverControl.Instance.SetPickingTarget (true);
				int pickTargetFailCount = 0;
				// After more than three failed one-second retries, a random NavMesh point within
				// 10 m is used instead; the shared picking flag is cleared and the walk starts there.
				while (!PickTargetCoverNodePos ()) {
					yield return new WaitForSeconds (1);
					pickTargetFailCount++;		
					if (pickTargetFailCount > 3) {
						Vector3 targetPos;
						if (PickRandomWalkablePos (myTransform.position, 10f, out targetPos)) {
							myTargetPos = targetPos;
							XM_CoverControl.Instance.SetPickingTarget (false);
							break;
						} else {
							pickTargetFailCount = 0;
						}
					}
				}
				// By now a cover node was claimed or the random point taken, and the shared picking
				// flag is released.
				OnGuardWalkToTargetPos ();
				break;
			} else {
				yield return new WaitForSeconds (0.2f);
			}
		}
	}

	void Update ()
	{
		RotateAI ();
	}

	/// <summary>
	/// Chooses a facing for the current state, sets the matching blend parameters, then turns the
	/// body toward that facing. Guard uses a forward blend of 0.1 while moving, which gives a walk
	/// rather than a run.
	/// </summary>
	void RotateAI ()
	{
		if (!isDie) {
			if (myCurrentState == CurrentState.Guard) {
				newRotation = Quaternion.LookRotation (myTransform.forward);
				if (!myAgent.isStopped) {
					myAnimator.SetFloat (forwardsMoveHash, 0.1f, animationDampTime, Time.deltaTime);
					myAnimator.SetFloat (sidewaysMoveHash, 0);
				} else {
					myAnimator.SetFloat (forwardsMoveHash, 0, animationDampTime, Time.deltaTime);
					myAnimator.SetFloat (sidewaysMoveHash, 0);
				}
			} else if (myCurrentState == CurrentState.SeePlayer || myCurrentState == CurrentState.FirstBlood) {
				newRotation = Quaternion.LookRotation (myPlayer.transform.position - myAIBodyTransform.position);
			} else if (myCurrentState == CurrentState.TeamFindPlayer) {
				newRotation = Quaternion.LookRotation (myTransform.forward);
				if (!myAgent.isStopped) {
					myAnimator.SetFloat (forwardsMoveHash, 1, animationDampTime, Time.deltaTime);
					myAnimator.SetFloat (sidewaysMoveHash, 0);

				} else {
					myAnimator.SetFloat (forwardsMoveHash, 0);
					myAnimator.SetFloat (sidewaysMoveHash, 0);
				}
			} else if (myCurrentState == CurrentState.CombatRun) {
				// Example with fireAngle 10: an angle of 3 faces the player and strafes, 40 faces
				// along the path, 90 faces the player with the strafe blend on, 150 faces the
				// path, and 178 faces the player backpedalling. When stopped, the path-facing
				// bands turn toward the destination instead.
				float angle = Vector3.Angle (myTransform.forward, myTargetPos - myAIBodyTransform.position);
				if (angle <= fireAngle / 2) {
					if (!myAgent.isStopped) {
						newRotation = Quaternion.LookRotation (myPlayer.transform.position - myAIBodyTransform.position);
						myAnimator.SetFloat (randomCombatRunHashes, 1, 1, Time.deltaTime);
						// Projecting the agent velocity onto the body axes and dividing by the max
						// speed gives blend values in about -1..1. Both max speeds start at runSpeed
						// on enable, and the move methods set them again.
						myAnimator.SetFloat (forwardsMoveHash, Vector3.Dot (myAIBodyTransform.forward, myAgent.desiredVelocity) / forwardMaxSpeed, animationDampTime, Time.deltaTime);
						myAnimator.SetFloat (sidewaysMoveHash, Vector3.Dot (myAIBodyTransform.right, myAgent.desiredVelocity) / sideWaysMaxSpeed, animationDampTime, Time.deltaTime);
						myAnimator.SetTrigger (moveShootHashes);
					} else {
						newRotation = Quaternion.LookRotation (myPlayer.transform.position - myAIBodyTransform.position);
						myAnimator.SetFloat (randomCombatRunHashes, 0);
						myAnimator.SetFloat (forwardsMoveHash, 0);
						myAnimator.SetFloat (sidewaysMoveHash, 0);
					}
				} else if (angle <= minAngleBetweenForwardAndTarget) {
					if (!myAgent.isStopped) {
						newRotation = Quaternion.LookRotation (myTransform.forward);
					} else {
						newRotation = Quaternion.LookRotation (myTargetPos - myAIBodyTransform.position);
					}
					myAnimator.SetFloat (randomCombatRunHashes, 0);
					myAnimator.SetFloat (forwardsMoveHash, Vector3.Magnitude (myAgent.desiredVelocity) / forwardMaxSpeed, animationDampTime, Time.deltaTime);
					myAnimator.SetFloat (sidewaysMoveHash, 0);
				} else if (angle < 180 - minAngleBetweenForwardAndTarget) {
					newRotation = Quaternion.LookRotation (myPlayer.transform.position - myAIBodyTransform.position);
					myAnimator.SetFloat (randomCombatRunHashes, 1);
					myAnimator.SetFloat (forwardsMoveHash, Vector3.Dot (myAIBodyTransform.forward, myAgent.desiredVelocity) / forwardMaxSpeed, animationDampTime, Time.deltaTime);
					myAnimator.SetFloat (sidewaysMoveHash, Vector3.Dot (myAIBodyTransform.right, myAgent.desiredVelocity) / sideWaysMaxSpeed, animationDampTime, Time.deltaTime);	
					myAnimator.SetTrigger (moveShootHashes);
				} else if (angle < 180 - fireAngle / 2) {
					if (!myAgent.isStopped) {
						newRotation = Quaternion.LookRotation (myTransform.forward);
					} else {
						newRotation = Quaternion.LookRotation (myTargetPos - myAIBodyTransform.position);
					}
					myAnimator.SetFloat (randomCombatRunHashes, 0);
					myAnimator.SetFloat (forwardsMoveHash, Vector3.Magnitude (myAgent.desiredVelocity) / forwardMaxSpeed, animationDampTime, Time.deltaTime);
					myAnimator.SetFloat (sidewaysMoveHash, 0);
				} else {		
					newRotation = Quaternion.LookRotation (myPlayer.transform.position - myAIBodyTransform.position);
					myAnimator.SetFloat (forwardsMoveHash, Vector3.Dot (myAIBodyTransform.forward, myAgent.desiredVelocity) / forwardMaxSpeed, animationDampTime, Time.deltaTime);	
					myAnimator.SetFloat (sidewaysMoveHash, Vector3.Dot (myAIBodyTransform.right, myAgent.desiredVelocity) / sideWaysMaxSpeed, animationDampTime, Time.deltaTime);		
				}
			} else if (myCurrentState == CurrentState.CombatShoot) {	
				newRotation = Quaternion.LookRotation (myPlayer.transform.position - myAIBodyTransform.position);
				myAnimator.SetFloat (randomCombatRunHashes, 0);
				myAnimator.SetFloat (forwardsMoveHash, 0);
				myAnimator.SetFloat (sidewaysMoveHash, 0);
			}
			// Keeps only yaw, so the body never pitches or rolls when the player is above or below
			// it.
			newRotation.eulerAngles = new Vector3 (0, newRotation.eulerAngles.y, 0);
			myAIBodyTransform.rotation = Quaternion.Slerp (myAIBodyTransform.rotation, newRotation, Time.deltaTime * turnSpeed);
		}
	}

	/// <summary>
	/// Every 0.2 s, it tests whether the player's eye is within the view range, unblocked from this
	/// AI's eye, and inside half the view angle. The first success marks the player found and
	/// alerts the team; death of either side also ends the loop.
	/// </summary>
	IEnumerator FindPlayer ()
	{
		while (!isDie && !XM_Data.isPlayerDie && !hasFindPlayer) {
			yield return new WaitForSeconds (0.2f);
			if ((myEyeTransform.position - myPlayerEyeTransform.position).sqrMagnitude < viewRangeSqrd
				&& CanShootPlayer (myEyeTransform.position)
				&& Vector3.Angle (myEyeTransform.forward, myPlayerEyeTransform.position - myEyeTransform.position) < viewAngle / 2) {
				hasFindPlayer = true;
				TellTeamFindPlayer ();
				StopCoroutine ("FindPlayer");
			}

		}
	}

	/// <summary>
	/// The static allAIFindPlayer flag is read by every AI's CheckAIAction, so one sighting sends
	/// the others into TeamFindPlayer about a second later.
	/// </summary>
	void TellTeamFindPlayer ()
	{
		XM_SoundManager.Instance.Play3DSound (myTransform.position, tellTeamFindPlayerSound, 1f, 0f);
		XM_Data.allAIFindPlayer = true;
	}

	/// <summary>
	/// Runs every 0.2 s, and later checks override earlier ones in the same pass: while the player
	/// is dead and not reborn, PlayerDie is set again each pass, so it outlasts the one-time
	/// states.
	/// </summary>
	IEnumerator CheckAIAction ()
	{
		while (!isDie) {
			yield return new WaitForSeconds (0.2f);

			if (hasFindPlayer && !hasSetSeePlayerState) {
				myCurrentState = CurrentState.SeePlayer;	
				hasSetSeePlayerState = true;
			}

			if (!hasFindPlayer && XM_Data.allAIFindPlayer && !hasSetTeamFindPlayerState) {
				yield return new WaitForSeconds (1);
				myCurrentState = CurrentState.TeamFindPlayer;
				hasSetTeamFindPlayerState = true;
			}

			if (hasFirstBlood && !hasSetFirstBloodState) {
				myCurrentState = CurrentState.FirstBlood;
				hasSetFirstBloodState = true;
			}

			if (XM_Data.isPlayerDie && !XM_Data.isPlayerReborn) {
				myCurrentState = CurrentState.PlayerDie;
			}

			if (XM_Data.isPlayerReborn && !hasSetPlayerRebornState) {
				myCurrentState = CurrentState.PlayerReborn;	
				hasSetPlayerRebornState = true;
			}
		}
	}

	/// <summary>
	/// The outer 0.01 s wait plus each case's 0.2 s wait gives roughly a 0.21 s tick. Cases that
	/// wait again can let CheckAIAction change the state mid-case, and the case still finishes with
	/// its own assignment.
	/// </summary>
	IEnumerator DoAIAction ()
	{
		while (!isDie) {
			yield return new WaitForSeconds (0.01f);

			switch (myCurrentState) {
			case CurrentState.Guard:
				yield return new WaitForSeconds (0.2f);
				// Arrival means within 0.1 m horizontally (0.01 squared), with the AI's own height
				// used for the target so slopes don't block it.
				if (isWalking && (new Vector3 (myTargetPos.x, myTransform.position.y, myTargetPos.z) - myTransform.position).sqrMagnitude <= 0.01f) {
					myAgent.isStopped = true;
					myAnimator.SetFloat (forwardsMoveHash, 0);
					myAnimator.SetFloat (sidewaysMoveHash, 0);
					StartCoroutine ("GuardWalk");
					isWalking = false;
				}
				break;
			case CurrentState.SeePlayer:
				yield return new WaitForSeconds (0.2f);
				myAgent.isStopped = true;
				myAnimator.SetFloat (forwardsMoveHash, 0);
				myAnimator.SetFloat (sidewaysMoveHash, 0);
				myAnimator.SetFloat (randomStandCrouchHashes, 1);
				myAnimator.SetTrigger (combatIdleHashes);
				// A random 1 to 3 s pause in combat idle before the first shot.
				yield return new WaitForSeconds (Random.Range (1f, 3f));
				myCurrentState = CurrentState.CombatShoot;
				break;
			case CurrentState.FirstBlood:
				yield return new WaitForSeconds (0.2f);
				myAgent.isStopped = true;
				myAnimator.SetFloat (forwardsMoveHash, 0);
				myAnimator.SetFloat (sidewaysMoveHash, 0);
				myAnimator.SetFloat (randomStandCrouchHashes, 0);
				myAnimator.SetTrigger (combatIdleHashes);
				yield return new WaitForSeconds (Random.Range (1f, 2f));
				runningAway = true;
				myCurrentState = CurrentState.CombatRun;
				break;
			case CurrentState.TeamFindPlayer:
				yield return new WaitForSeconds (0.2f);
				// On the first tick after a team alert, the AI pauses 1 to 3 s and claims a cover
				// node or random point without taking the shared picking flag. It then runs there,
				// and isRunning keeps this branch from repeating.
				if (!isRunning) {
					myAgent.isStopped = true;
					myAnimator.SetFloat (forwardsMoveHash, 0);
					myAnimator.SetFloat (sidewaysMoveHash, 0);
					yield return new WaitForSeconds (Random.Range (1f, 3f));
					int pickTargetFailCount = 0;

					while (!PickTargetCoverNodePos ()) {
						yield return new WaitForSeconds (1);
						pickTargetFailCount++;
						if (pickTargetFailCount > 3) {
							Vector3 targetPos;
							if (PickRandomWalkablePos (myTransform.position, 10f, out targetPos)) {
								myTargetPos = targetPos;
								break;
							} else {
								pickTargetFailCount = 0;
							}
						}
					}
					OnGuardRunToTargetPos ();
				}
				if (isRunning && (new Vector3 (myTargetPos.x, myTransform.position.y, myTargetPos.z) - myTransform.position).sqrMagnitude <= 0.01f) {
					myAgent.isStopped = true;
					myAnimator.SetFloat (forwardsMoveHash, 0);
					myAnimator.SetFloat (sidewaysMoveHash, 0);
					// The integer overload returns 0 or 1, picking the stand or crouch idle at
					// random.
					myAnimator.SetFloat (randomStandCrouchHashes, Random.Range (0, 2));
					myAnimator.SetTrigger (combatIdleHashes);
					yield return new WaitForSeconds (Random.Range (1f, 2f));
					randomRunning = true;
					myCurrentState = CurrentState.CombatRun;
					isRunning = false;
				}
				break;
			case CurrentState.CombatRun:
				yield return new WaitForSeconds (0.2f);
				// It makes three tries at a point 5 to 10 m away. If all fail, it heads for the
				// player and stops at a random 5 to 10 m away from them.
				if (randomRunning) {
					int pickTargetFailCount = 0;
					bool foundTargetPos = false;
					do {
						Vector3 targetPos;
						if (PickRandomWalkablePos (myTransform.position, 10f, out targetPos)) {
							myTargetPos = targetPos;
							foundTargetPos = true;
							break;
						}
						pickTargetFailCount++;
					} while(pickTargetFailCount <= 2);
					if (!foundTargetPos) {
						myTargetPos = myPlayer.transform.position;
						myAgent.stoppingDistance = Random.Range (minDistanceBetweenTarget, minDistanceBetweenTarget + 5);
					}
					OnCombatRunToTargetPos ();
					randomRunning = false;
				}
				// Three tries for a point no closer to the player than the AI is now; if none is
				// found, randomRunning handles it on the next tick.
				if (runningAway) {
					int pickTargetFailCount = 0;
					bool foundTargetPos = false;
					do {
						Vector3 targetPos;
						if (PickRandomWalkableAndRunAwayPos (myTransform.position, 10f, out targetPos)) {
							myTargetPos = targetPos;
							OnCombatRunToTargetPos ();
							runningAway = false;
							foundTargetPos = true;
							break;
						}
						pickTargetFailCount++;
					} while(pickTargetFailCount <= 2);
					if (!foundTargetPos) {
						randomRunning = true;
						runningAway = false;
					}
				}
				if (runningNear) {
					int pickTargetFailCount = 0;
					bool foundTargetPos = false;
					do {
						Vector3 targetPos;
						if (PickRandomWalkableAndRunNearPos (myTransform.position, 10f, out targetPos)) {
							myTargetPos = targetPos;
							OnCombatRunToTargetPos ();
							runningNear = false;
							foundTargetPos = true;
							break;
						}
						pickTargetFailCount++;
					} while(pickTargetFailCount <= 2);
					if (!foundTargetPos) {
						randomRunning = true;
						runningNear = false;
					}
				}
				// On arrival it shoots if its head has a clear line to the player's eye, and
				// otherwise it picks another random point.
				if ((new Vector3 (myTargetPos.x, myTransform.position.y, myTargetPos.z) - myTransform.position).sqrMagnitude <= 0.01f) {
					myAgent.isStopped = true;
					myAnimator.SetFloat (forwardsMoveHash, 0);
					myAnimator.SetFloat (sidewaysMoveHash, 0);
					if (CanShootPlayer (myHeadTransform.position)) {
						myCurrentState = CurrentState.CombatShoot;
					} else {
						randomRunning = true;
					}
				}
				break;
			case CurrentState.CombatShoot:
				yield return new WaitForSeconds (0.2f);
				// The agent is disabled on death, and its isStopped is written only while it is
				// enabled.
				if (myAgent.enabled) {
					myAgent.isStopped = true;
				}
				myTargetPos = myPlayer.transform.position;
				StartCoroutine ("UnoccupiedAllCoverNode");
				// Each tick fires one shot, then after fireRate seconds may add a three-round
				// burst with a 30% chance. Example: with 2 rounds left a burst gives -1, which is
				// clamped to 0, triggers the reload animation and refills to 30.
				if (CanShootPlayer (myHeadTransform.position) && myFPPlayerDamageHandler.CurrentHealth > 0) {
					myAnimator.SetFloat (shootOneOrMoreHashes, 0);
					myAnimator.SetTrigger (idleShootHashes);
					if (currentAmmoCount > 0) {
						currentAmmoCount--;
					}
					if (currentAmmoCount <= 0) {
						currentAmmoCount = 0;
						myAnimator.SetTrigger (reloadHashes);
						currentAmmoCount = maxAmmoCount;
					}
					yield return new WaitForSeconds (fireRate);
					if (Random.value <= 0.3f) {
						myAnimator.SetFloat (shootOneOrMoreHashes, 1);
						myAnimator.SetTrigger (idleShootHashes);	
						if (currentAmmoCount > 0) {
							currentAmmoCount -= 3;
						}
						if (currentAmmoCount <= 0) {
							currentAmmoCount = 0;
							myAnimator.SetTrigger (reloadHashes);
							currentAmmoCount = maxAmmoCount;
						}
						yield return new WaitForSeconds (burstFireRate);	
					}
				} else {
					// No clear line or the player is at 0 health, so the AI moves to a point no
					// farther from the player.
					runningNear = true;
					myCurrentState = CurrentState.CombatRun;
				}

				// myTargetPos now holds the player's position, so this asks whether the player is
				// within minDistanceBetweenTarget horizontally.
				if ((new Vector3 (myTargetPos.x, myTransform.position.y, myTargetPos.z) - myTransform.position).sqrMagnitude <= miniDistanceBetweenTargetSqrd) {
					runningAway = true;
					myCurrentState = CurrentState.CombatRun;
				}
				break;
			case CurrentState.PlayerDie:
				yield return new WaitForSeconds (0.2f);
				myAgent.isStopped = true;
				myAnimator.SetTrigger (combatIdleHashes);
				break;
			case CurrentState.PlayerReborn:
				yield return new WaitForSeconds (0.2f);
				myCurrentState = CurrentState.CombatShoot;
				break;
			}
		}
	}

	/// <summary>
	/// Walk speed only moves forward, so forwardMaxSpeed follows it and the sideways divisor stays
	/// at runSpeed.
	/// </summary>
	void OnGuardWalkToTargetPos ()
	{
		if (myAgent.enabled) {
			myAgent.speed = walkSpeed;
			forwardMaxSpeed = walkSpeed;
			sideWaysMaxSpeed = runSpeed;
			myAgent.SetDestination (myTargetPos);
			myAgent.isStopped = false;
			isWalking = true;
			isRunning = false;
		}
	}

	/// <summary>
	/// Sets isRunning, which the TeamFindPlayer case reads to stop picking a new target and wait
	/// for arrival.
	/// </summary>
	void OnGuardRunToTargetPos ()
	{
		myAgent.speed = runSpeed;
		forwardMaxSpeed = runSpeed;
		sideWaysMaxSpeed = runSpeed;
		myAgent.SetDestination (myTargetPos);
		myAgent.isStopped = false;
		isRunning = true;
	}

	void OnCombatRunToTargetPos ()
	{
		myAgent.speed = runSpeed;
		forwardMaxSpeed = runSpeed;
		sideWaysMaxSpeed = runSpeed;
		myAgent.SetDestination (myTargetPos);
		myAgent.isStopped = false;
		isRunning = true;
	}

	/// <summary>
	/// Once per second, this frees both the spawn node and the target node as soon as the AI is
	/// more than 1 m from each, and forgets a node once freed. It stops when both node IDs are -1
	/// or both nodes are free.
	/// </summary>
	IEnumerator UnoccupiedAllCoverNode ()
	{
		while (!isDie && !XM_Data.isPlayerDie) {
			yield return new WaitForSeconds (1);

			if (currentCoverNodeID != -1
			    && XM_CoverControl.Instance.myXM_CoverNodes [currentCoverNodeID].IsOccupied ()
				&& (XM_CoverControl.Instance.myXM_CoverNodes [currentCoverNodeID].GetPostion () - myTransform.position).sqrMagnitude > 1) {
				XM_CoverControl.Instance.myXM_CoverNodes [currentCoverNodeID].SetOccupied (false);
				XM_CoverControl.Instance.validNodeCount += 1;
				currentCoverNodeID = -1;
			}

			if (currentTargetCoverNodeID != -1
				&& XM_CoverControl.Instance.myXM_CoverNodes [currentTargetCoverNodeID].IsOccupied ()
				&& (XM_CoverControl.Instance.myXM_CoverNodes [currentTargetCoverNodeID].GetPostion () - myTransform.position).sqrMagnitude > 1) {

				XM_CoverControl.Instance.myXM_CoverNodes [currentTargetCoverNodeID].SetOccupied (false);
				XM_CoverControl.Instance.validNodeCount += 1;
				currentTargetCoverNodeID = -1;
			}

			if (currentCoverNodeID >= 0
				&& currentTargetCoverNodeID >= 0
				&& !XM_CoverControl.Instance.myXM_CoverNodes [currentCoverNodeID].IsOccupied ()
				&& !XM_CoverControl.Instance.myXM_CoverNodes [currentTargetCoverNodeID].IsOccupied ()) {
				currentCoverNodeID = -1;
				currentTargetCoverNodeID = -1;
				StopCoroutine ("UnoccupiedAllCoverNode");
			}
			if (currentCoverNodeID == -1 && currentTargetCoverNodeID == -1) {
				StopCoroutine ("UnoccupiedAllCoverNode");
			}
		}
	}

	/// <summary>
	/// Started after each new target claim. Once the AI is over 1 m from its old node, that node is
	/// freed, and the claimed target becomes the current node, so the next claim releases it the
	/// same way.
	/// </summary>
	IEnumerator UnoccupiedCurrentCoverNode ()
	{
		while (!isDie && !XM_Data.isPlayerDie) {
			yield return new WaitForSeconds (1);
			if (currentCoverNodeID != -1) {
				if (XM_CoverControl.Instance.myXM_CoverNodes [currentCoverNodeID].IsOccupied ()
				    && (XM_CoverControl.Instance.myXM_CoverNodes [currentCoverNodeID].GetPostion () - myTransform.position).sqrMagnitude > 1) {
					XM_CoverControl.Instance.myXM_CoverNodes [currentCoverNodeID].SetOccupied (false);
					XM_CoverControl.Instance.validNodeCount++;		
					currentCoverNodeID = currentTargetCoverNodeID;
					StopCoroutine ("UnoccupiedCurrentCoverNode");
				}
			} else {
				StopCoroutine ("UnoccupiedCurrentCoverNode");
			}

		}
	}

	/// <summary>
	/// Claims a random unoccupied node as the next destination, lowers validNodeCount and releases
	/// the shared picking flag. It starts the watcher that frees the node being left, and it
	/// returns false with nothing changed when no node is free.
	/// </summary>
	bool PickTargetCoverNodePos ()
	{
		if (XM_CoverControl.Instance.validNodeCount > 0) {
			do {
				currentTargetCoverNodeID = Random.Range (0, coverNodesCount);
			} while (XM_CoverControl.Instance.myXM_CoverNodes [currentTargetCoverNodeID].IsOccupied ());

			XM_CoverControl.Instance.myXM_CoverNodes [currentTargetCoverNodeID].SetOccupied (true);
			XM_CoverControl.Instance.validNodeCount--;
			myTargetPos = XM_CoverControl.Instance.myXM_CoverNodes [currentTargetCoverNodeID].transform.position;
			XM_CoverControl.Instance.SetPickingTarget (false);
			StartCoroutine ("UnoccupiedCurrentCoverNode");
			return true;
		}
		return false;
	}

	/// <summary>
	/// Up to 30 attempts: each takes a random point 5 to 10 m away (range 10, half of that as the
	/// minimum) and snaps it to the NavMesh within 1 m. On failure the out value is Vector3.zero.
	/// </summary>
	bool PickRandomWalkablePos (Vector3 center, float range, out Vector3 result)
	{
		for (int i = 0; i < 30; i++) {
			NavMeshHit navMeshHit;
			if (NavMesh.SamplePosition (RandomPoint (center, range, 0.5f * range), out navMeshHit, 1f, NavMesh.AllAreas)) {
				result = navMeshHit.position; 
				return true;
			}
		}

		result = Vector3.zero;
		return false;
	}

	bool PickRandomWalkableAndShootablePos (Vector3 center, float range, out Vector3 result)
	{
		for (int i = 0; i < 30; i++) {
			NavMeshHit navMeshHit;
			if (NavMesh.SamplePosition (RandomPoint (center, range, 0.5f * range), out navMeshHit, 1f, NavMesh.AllAreas)) {
				result = navMeshHit.position;
				if (CanShootPlayer (result)) {
					return true;
				}
			}
		}
		result = Vector3.zero;
		return false;
	}

	/// <summary>
	/// Same sampling, but it accepts only points at least as far from the player as the AI stands
	/// now.
	/// </summary>
	bool PickRandomWalkableAndRunAwayPos (Vector3 center, float range, out Vector3 result)
	{
		for (int i = 0; i < 30; i++) {
			NavMeshHit navMeshHit;
			if (NavMesh.SamplePosition (RandomPoint (center, range, 0.5f * range), out navMeshHit, 1f, NavMesh.AllAreas)) {
				result = navMeshHit.position;
				if (RunAwayDirection (result)) {
					return true;
				}
			}
		}
		result = Vector3.zero;
		return false;
	}

	/// <summary>
	/// Same sampling, but it accepts only points no farther from the player than the AI stands now.
	/// </summary>
	bool PickRandomWalkableAndRunNearPos (Vector3 center, float range, out Vector3 result)
	{
		for (int i = 0; i < 30; i++) {
			NavMeshHit navMeshHit;
			if (NavMesh.SamplePosition (RandomPoint (center, range, 0.5f * range), out navMeshHit, 1f, NavMesh.AllAreas)) {
				result = navMeshHit.position;
				if (RunNearDirection (result)) {
					return true;
				}
			}
		}
		result = Vector3.zero;
		return false;
	}

	/// <summary>
	/// Rejection sampling inside a sphere of the given radius, discarding points closer than
	/// disRange. With the 0.5 ratio used here, about 1/8 of the volume is rejected. The sphere has
	/// height too, so NavMesh snapping decides the final point.
	/// </summary>
	Vector3 RandomPoint (Vector3 center, float range, float disRange)
	{
		if (disRange < 0.1f * range && disRange > 0.9f * range) {
			Debug.LogError ("disRange must between 0.1 to 0.9, 0.5 is better");
			return center;
		} else {
			Vector3 randomDes;
			do {
				randomDes = center + Random.insideUnitSphere * range;
			} while((randomDes - center).sqrMagnitude < disRange * disRange);
			return randomDes;
		}
	}

	/// <summary>
	/// True when a line from the given point to the player's eye hits nothing on the Default or
	/// Enemy layers.
	/// </summary>
	bool CanShootPlayer (Vector3 targetPos)
	{
		int ShootableMask = (1 << LayerMask.NameToLayer ("Default")) | (1 << LayerMask.NameToLayer ("Enemy"));
		return !Physics.Linecast (targetPos, myPlayerEyeTransform.position, ShootableMask);
	}

	/// <summary>
	/// A distance equal to the current one counts as running away, so a point on the same circle
	/// around the player is accepted.
	/// </summary>
	bool RunAwayDirection (Vector3 targetPos)
	{
		if ((targetPos - myPlayer.transform.position).sqrMagnitude >= (myTransform.position - myPlayer.transform.position).sqrMagnitude) {
			return true;
		} else {
			return false;
		}
	}

	bool RunNearDirection (Vector3 targetPos)
	{
		if ((targetPos - myPlayer.transform.position).sqrMagnitude <= (myTransform.position - myPlayer.transform.position).sqrMagnitude) {
			return true;
		} else {
			return false;
		}
	}

	/// <summary>
	/// Only records the first hit; CheckAIAction turns hasFirstBlood into the FirstBlood state once
	/// on its next pass.
	/// </summary>
	void DoDamageMessage ()
	{
		if (!hasFirstBlood) {
			hasFirstBlood = true;
		}
		myAnimator.SetTrigger (damageHashes);
	}

	/// <summary>
	/// Disables the agent and stops the main coroutines. It then picks a death animation from the
	/// angle between the AI's facing and the player. Up to 60 degrees plays the big death when the
	/// selected gun is M3 and the back death otherwise; over 60 and up to 90 plays the back death;
	/// over 90 plays the forward death.
	/// </summary>
	void DoDieMessage ()
	{
		myAgent.isStopped = true;
		myAgent.enabled = false;
		myCurrentState = CurrentState.Die;

		isDie = true;
		StopCoroutine ("FindPlayer");
		StopCoroutine ("CheckAIAction");
		StopCoroutine ("DoAIAction");
		StopCoroutine ("GuardWalk");
		XM_GameUI.Instance.OnEnemyDie ();
		XM_Utility.Activate (EnemyMiniMap, false);
		float angle = Vector3.Angle (myTransform.forward, myPlayer.transform.position - myTransform.position);
		if (angle <= 60f) {
			if (XM_Data.CurrentSelectedGun == XM_Data.MyGun.M3) {
				myAnimator.SetTrigger (bigDieHashes);
			} else {
				myAnimator.SetFloat (randomStandCrouchHashes, Random.Range (0, 2));
				myAnimator.SetTrigger (backDieHashes);
			}
		} else if (angle <= 90f && angle > 60f) {
			myAnimator.SetFloat (randomStandCrouchHashes, Random.Range (0, 2));
			myAnimator.SetTrigger (backDieHashes);
		} else {
			myAnimator.SetFloat (randomStandCrouchHashes, Random.Range (0, 2));
			myAnimator.SetTrigger (forwardDieHashes);
		}
	}

	/// <summary>
	/// Unlike DoDamageMessage, this also alerts the whole team at once.
	/// </summary>
	void FirstBloodMessage ()
	{
		hasFirstBlood = true;	
		TellTeamFindPlayer ();
	}

	/// <summary>
	/// Draws the destination as a red sphere and line, and the view range and cone edges in green
	/// from the eye. It also draws debug rays for the eye's forward direction and its direction to
	/// the player's eye.
	/// </summary>
	void OnDrawGizmos ()
	{
		if (showGizmos) {
			Gizmos.color = Color.red;
			Gizmos.DrawSphere (myTargetPos, 0.5f);

			Gizmos.DrawLine (transform.position, myTargetPos);

			#region Eye------
			Gizmos.color = Color.green;
			Gizmos.DrawWireSphere (myEyeTransform.position, viewRange);
			Quaternion leftRayRotation = Quaternion.AngleAxis (-viewAngle / 2, Vector3.up);
			Quaternion rightRayRotation = Quaternion.AngleAxis (viewAngle / 2, Vector3.up);
			Vector3 leftRayDirection = leftRayRotation * myEyeTransform.forward;
			Vector3 rightRayDirection = rightRayRotation * myEyeTransform.forward;
			Gizmos.DrawRay (myEyeTransform.position, leftRayDirection * viewRange);
			Gizmos.DrawRay (myEyeTransform.position, rightRayDirection * viewRange);
			Transform playerEyeTransform = myPlayer.GetComponentInChildren<vp_FPCamera> ().transform;
			aiEyeDirectionToPlayerEye = -(myEyeTransform.position - playerEyeTransform.position);
			Debug.DrawRay (myEyeTransform.position, myEyeTransform.forward * viewRange, Color.magenta);
			Debug.DrawRay (myEyeTransform.position, aiEyeDirectionToPlayerEye.normalized * viewRange, Color.blue);
			#endregion
		}
	}
	#endregion

	#endregion
}
