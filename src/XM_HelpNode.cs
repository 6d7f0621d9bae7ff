/*
 * Marks a cover point that AI can claim through the occupied flag. Its usable position lies
 * nodeHight below the transform. In the editor, the gizmo pass raycasts down and moves the node so
 * it sits nodeHight above the ground it hits.
 */
using UnityEngine;

public class XM_HelpNode : MonoBehaviour
{
	public float nodeHight = 3.0f;

	public float downNodeRadius = 0.2f;

	public float upNodeRadius = 0.5f;
	
	Vector3 downPosition;
		
	Vector3 upPosition;
	
	///Layer of Ground
	[Header("Layer of Ground")]
	public LayerMask groundLayer;

	RaycastHit hit;

	Ray ray;

	//掩护点是否已被AI占用
	bool isOccupied = false;

	public bool IsOccupied ()
	{
		return isOccupied;
	}

	public void SetOccupied (bool occupied)
	{
		isOccupied = occupied;
	}

	///地面上的点, 在节点下方nodeHight处
	public Vector3 GetPostion ()
	{
		// Recomputed on each call, so it follows the transform if the node moves.
		SetPosition ();
		return downPosition;
	}

	void SetPosition ()
	{
		upPosition = transform.position;
		downPosition = upPosition - new Vector3 (0, nodeHight, 0);
	}
	
	void OnDrawGizmos ()
	{  
		ray = new Ray (transform.position, Vector3.down);
		// The ray reaches only 5 units, so a node farther above the ground stays where it is.
		if(Physics.Raycast (ray, out hit, 5, groundLayer))
		{
			upPosition = transform.position = hit.point + new Vector3 (0, nodeHight, 0);		
		}
		SetPosition ();
		
		Gizmos.color = Color.blue;
		Gizmos.DrawSphere (downPosition, downNodeRadius);
		Gizmos.DrawWireSphere (upPosition, upNodeRadius);
	}
}
