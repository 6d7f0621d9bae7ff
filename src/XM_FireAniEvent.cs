/*
 * Animation-event handler: fires the AI's shooter only while both the AI and the player are alive.
 */
using UnityEngine;

public class XM_FireAniEvent : MonoBehaviour {
	public XM_AIShooter myAIShooter;
	public XM_AI myAI;
	//AI开火动画事件的处理脚本
	public void Fire(){
		if(myAIShooter != null){
			if(!myAI.isDie && !XM_Data.isPlayerDie){
				myAIShooter.Fire ();
			}
		}

	}

}
