/*
 * Drives an AI-fired bullet. Once CanFire is called, Move casts a ray along the bullet's forward
 * direction every frame. On a hit, the bullet moves to the hit point, spawns the impact effect,
 * sends damage and destroys itself; otherwise it steps forward. A coroutine started on enable
 * destroys the bullet after maxLifeTime if it is still active.
 */
using UnityEngine;
using System.Collections;

public class XM_AIBullet : MonoBehaviour {
	public float speed = 1000f;
	public float maxLifeTime = 3f;
	public LayerMask layerMask;
	public vp_ImpactEvent ImpactEvent;
	public float damage = 20f;

	//射线
	private RaycastHit hit;

	//缓存Tranform
	private Transform myTransform;

	//子弹是否可以移动
	private bool canMove;

	void OnEnable(){
		myTransform = transform;
		Move();
		StartCoroutine("SetTimeToDestroy");
	}

	void Update(){
		Move();
	}

	void Move(){
		if (canMove) {
			// The ray spans this frame's step, e.g. speed 1000 over 0.02 s is 20 units, so nothing
			// within that stretch is passed through unchecked.
			if (Physics.Raycast (myTransform.position, myTransform.forward, out hit, 
				    speed * Time.deltaTime, layerMask.value)) {
				TrySpawnFX ();
				TryDamage ();
				XM_Utility.Destroy (gameObject);
			} else {
				transform.Translate (Vector3.forward * Time.deltaTime * speed);
			}
		}
	}

	//子弹维持时间超过maxLifeTIme,删除
	IEnumerator SetTimeToDestroy(){
		yield return new WaitForSeconds (maxLifeTime);
		if(XM_Utility.IsActive(gameObject)){
			XM_Utility.Destroy (gameObject);
		}else{
			StopCoroutine ("SetTimeToDestroy");
		}
	}

	//击中物体后，生成子弹击中特效
	void TrySpawnFX(){
		myTransform.position = hit.point;
		myTransform.rotation = Quaternion.LookRotation (hit.normal);
		vp_SurfaceManager.SpawnEffect (hit, ImpactEvent, null, null, true);
	}

	//击中玩家，玩家减伤害
	void TryDamage(){
		if (hit.collider.tag == "Head") { //如果射中Player的头，player直接死
			damage = 1000f;
			hit.collider.SendMessage ("HeadShot", damage,SendMessageOptions.DontRequireReceiver);
		} else {
			hit.collider.SendMessage ("Damage", damage,SendMessageOptions.DontRequireReceiver);
		}
	}

	//AI射出子弹
	public void CanFire(){
		canMove = true;
	}
}
