/*
 * Shows a reward once this object moves more than 1.2 units from where it rested, then hides it
 * after 250 frames.
 */
using UnityEngine;

[System.Serializable]
public class boulderReward : MonoBehaviour
{
    public Vector3 targetLastPos;


	public int smushIter = 0;
	public GUITexture rewardGui;
	public int smushCnt = 0;
	public int startupIter = 0;

	public void Start(){
	}

	public void Update () {
		startupIter++;
		// For the first 999 frames the rest position tracks the object, so settling at load is not
		// counted as movement.
		if(startupIter<1000) targetLastPos = this.transform.position;
		else{
			if(smushCnt==1)
				rewardGui.enabled = true;
				
			if(smushIter > 250) 
			    rewardGui.enabled = false;
			else if(smushCnt>=1) smushIter++;
			else 
			if(!((targetLastPos-this.transform.position).magnitude <= 1.2f))
			    smushCnt++;
			    
			
	    }   

	}
}
