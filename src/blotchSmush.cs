/*
 * Squashes this object each time the target arrives within 2 units after moving more than 0.25
 * units since the last squash, halving the Y scale every time. On the fifth squash a reward
 * texture appears and then hides after 250 frames.
 */
using UnityEngine;

[System.Serializable]
public class blotchSmush : MonoBehaviour
{
    public Transform target;
    public Vector3 targetLastPos;


	public int smushIter = 0;
	public GUITexture rewardGui;
	public int smushCnt = 0;

	public void Start(){
		targetLastPos=target.position;   
	}

	public void Update () {

		Vector3 v;
		float f;
		
		if(smushCnt==5)
			rewardGui.enabled = true;
			

		if(smushCnt>=5) smushIter++;

		if(smushIter > 250) {
		    rewardGui.enabled = false;
		    return;
		}

		// This guard keeps a stationary target from squashing more than once; only the reference
		// position is updated after each squash.
		if((targetLastPos-target.position).magnitude <= 0.25f) return;


		if((transform.position-target.position).magnitude<2)	{
		    smushCnt++;
		    
		   	v = transform.localScale;
			f = v.y*0.5f;
			v.y=f;
			transform.localScale=v;
			
		    targetLastPos = target.position;
		}   

	}
}
