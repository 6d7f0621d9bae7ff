/*
 * Awake makes this the static Instance, gathers the XM_HelpNode components of its children and
 * starts validNodeCount at their number; a flag records whether a target is being picked.
 */
using UnityEngine;

/// <summary>
/// 掩护点管理: 它下面的XM_HelpNode, 空闲的个数, 以及同一时间只让一个AI选目标.
/// </summary>
public class XM_CoverControl : MonoBehaviour
{
	public static XM_CoverControl Instance;

	public XM_HelpNode[] myXM_CoverNodes;
	//空闲的掩护点个数
	public int validNodeCount;

	bool isPickingTarget = false;

	void Awake ()
	{
		Instance = this;
		myXM_CoverNodes = GetComponentsInChildren<XM_HelpNode> ();
		validNodeCount = myXM_CoverNodes.Length;
	}

	public bool IsPickingTarget ()
	{
		return isPickingTarget;
	}

	public void SetPickingTarget (bool picking)
	{
		isPickingTarget = picking;
	}
}
