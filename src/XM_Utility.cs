using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 常用工具: 物体的激活, 以及对象池 (敌人, 子弹, 手雷).
/// </summary>
public static class XM_Utility
{
	//每个预制体的实例
	static Dictionary<GameObject, List<GameObject>> pool = new Dictionary<GameObject, List<GameObject>> ();

	public static void Activate (GameObject obj, bool active)
	{
		obj.SetActive (active);
	}

	public static bool IsActive (GameObject obj)
	{
		return obj.activeSelf;
	}

	public static GameObject Instantiate (GameObject prefab)
	{
		return Instantiate (prefab, prefab.transform.position, prefab.transform.rotation, null);
	}

	/// <summary>
	/// Takes a parked instance of the prefab, or makes one and parks it, then places and activates
	/// it; so every instance is enabled a second time here before it plays.
	/// </summary>
	public static GameObject Instantiate (GameObject prefab, Vector3 position, Quaternion rotation, Transform parent)
	{
		List<GameObject> instances;
		if (!pool.TryGetValue (prefab, out instances)) {
			instances = pool [prefab] = new List<GameObject> ();
		}
		//随场景销毁的实例离开对象池
		instances.RemoveAll (o => o == null);
		GameObject obj = instances.Find (o => !o.activeSelf);
		if (obj == null) {
			obj = Object.Instantiate (prefab);
			obj.SetActive (false);
			instances.Add (obj);
		}
		obj.transform.SetParent (parent);
		obj.transform.position = position;
		obj.transform.rotation = rotation;
		obj.SetActive (true);
		return obj;
	}

	//对象池中的实例停用回收, 其他的销毁
	public static void Destroy (GameObject obj)
	{
		foreach (List<GameObject> instances in pool.Values) {
			if (instances.Contains (obj)) {
				obj.SetActive (false);
				return;
			}
		}
		Object.Destroy (obj);
	}
}
