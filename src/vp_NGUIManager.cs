using System.Collections.Generic;
using UnityEngine;


// <summary>
// manages deactivation and reactivation of gui controls at startup so that none
// of them are visible before the start screen is closed.
// NOTE: requires that all included gui panels are located as children to the
// UI anchor.
// </summary>

public class vp_NGUIManager : vp_UIManager
{ 

	/// <summary>
	/// While playing, both lists are rebuilt on every call, so controls added under the anchor
	/// since startup get picked up.
	/// </summary>
	protected override void Init()
	{
		// get a list of available UI transforms
		if ((Transforms == null) || (Transforms.Count == 0) || Application.isPlaying)
			Transforms = vp_Utility.ChildComponentsToList<Transform>(transform);

		// get a list of available UI controls
		if ((Controls == null) || (Controls.Count == 0) || Application.isPlaying)
		{
			// A new list keeps a rebuild from registering the same control twice, and is there
			// when none was created yet.
			Controls = new List<vp_UIControl>();
			foreach (vp_UIControl c in vp_Utility.ChildComponentsToList<vp_UIControl>(transform))
				RegisterControl(c);
		}
		
		// attempt to automatically assign ui cam
		if(this.UICamera == null)
			this.UICamera = vp_UIManager.GetUICamera(this.transform);
	}
		
	public override void ForceUIRefresh()
	{
		// A refresh re-runs the whole gather, keeping any camera already assigned.
		Init();
	}
}
