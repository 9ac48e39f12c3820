/*
 * Runs a hook crane through a sequence of pick-and-drop jobs. Job targetIdx hooks targets[i] and
 * carries it to targets2[i], and targetIdx advances after each drop until all are done. While the
 * "Scoop" preference is nonzero, the base slews toward the current goal, the hook lowers, and the
 * three arm segments slide to track the goal's horizontal distance. Screen markers follow the
 * source and destination, and reward textures are shown for 250 frames after each hook or drop.
 */
using UnityEngine;

[System.Serializable]
public class autoGrab2 : MonoBehaviour
{
    public Transform[] targets;
    public Transform[] targetsf;
    public Transform[] targets2;
    public Transform[] targetsf2;
    public Transform baseUp;
	public Transform arm0;
	public Transform arm1;
	public Transform arm2;
	public Transform arm3;
	public Transform lookat0;
	public Transform lookat1;
	public Transform lookat2;
	public Transform lookat3;
	public Transform alookat0;
	public Transform alookat1;
	public Transform alookat2;
	public Transform alookat3;
	public Transform hook;
	public Transform hookInbetween;

	public Transform xform;

	public int grabIter = 0;
   	public int hooked = 0;

	public GUITexture srcGui;
	public GUITexture tgtGui;
   	public int targetIdx = 0;

	public int smushIter = 0;
	public GUITexture rewardGui;
	public GUITexture rewardGui2;
	public GUITexture finishedGui;
	public int smushCnt = 0;

	public void Start(){
	    PlayerPrefs.SetInt("Scoop",0);   
	}

	public void Update () {
		Vector3 dirvector;
		float dist;
		Vector3 dirv;

       Vector3 v;

  	 	// Every delivered item is re-snapped each frame to its matching targetsf2 pose, which
  	 	// keeps it in place at its destination.
  	 	for(int k=0;k<targetIdx;k++){
		    targetsf[k].position = targetsf2[k].position;
		    targetsf[k].rotation = targetsf2[k].rotation;
  	 	}

		// When every job is done, only the finished texture is shown and all crane logic stops.
		if(targetIdx >= targets.Length){
  	 		srcGui.enabled = false;
  	 		tgtGui.enabled = false;
  	 		finishedGui.enabled = true;
  	 		return;
  	 	}

  	 	

		// smushIter counts frames while a reward texture is up; 0 means no reward is shown.
		if(smushIter>0){
			smushIter++;
			
			if(smushIter > 250) {
				rewardGui.enabled=false;
				rewardGui2.enabled=false;
				smushIter=0;
			}
		}

		// Only the current job is tracked, and the markers are placed in 0–1 viewport coordinates.
		int i = targetIdx;
			
		    v = srcGui.transform.position;
			v.x=((Camera.mainCamera.WorldToScreenPoint(targets[i].position)).x/Screen.width);
			srcGui.transform.position=v;

		    v = srcGui.transform.position;
			v.y=((Camera.mainCamera.WorldToScreenPoint(targets[i].position)).y/Screen.height);
			srcGui.transform.position=v;

		    v = tgtGui.transform.position;
			v.x=((Camera.mainCamera.WorldToScreenPoint(targets2[i].position)).x/Screen.width);
			tgtGui.transform.position=v;

		    v = tgtGui.transform.position;
			v.y=((Camera.mainCamera.WorldToScreenPoint(targets2[i].position)).y/Screen.height);
			tgtGui.transform.position=v;

		// A positive screen z means the point is in front of the camera, so markers behind it are
		// hidden.
		srcGui.enabled = Camera.mainCamera.WorldToScreenPoint(targets[i].position).z > 0;

		    tgtGui.enabled = Camera.mainCamera.WorldToScreenPoint(targets2[i].position).z > 0;
		
		
		// hookInbetween is kept at the midpoint between the hook and the crane base.
		hookInbetween.position = hook.position*0.5f+this.transform.position*0.5f;
		
		// While hooked, the item being carried hangs 3 units below the hook and only the
		// destination marker shows; before hooking, only the source marker shows.
		if(hooked!=0) {
			srcGui.enabled = false;
			targetsf[i].position = hook.position;
			v = targetsf[i].position;
			v.y -= 3;
			targetsf[i].position = v;
		} else	
			tgtGui.enabled = false;
			
		// grabIter counts frames while "Scoop" is nonzero and drops back to 0 whenever it is
		// cleared.
		if(PlayerPrefs.GetInt("Scoop")==0 ) grabIter=0;
		else{
			grabIter ++;
			// Past 350 frames the request is cleared, so from the next frame on the crane stops
			// working until "Scoop" is set again.
			if(grabIter>350){
				PlayerPrefs.SetInt("Scoop",0);
						
				if( hook.transform.localPosition.y < 0 )  {
					v = hook.transform.localPosition;
					v.y+=0.01f;
					hook.transform.localPosition = v;
				}
			}


			dirvector = this.transform.position-targets[i].position;
			// The goal is targets[i] before hooking and targets2[i] after it.
			if(hooked!=0) dirvector = this.transform.position-targets2[i].position;
			dist = dirvector.magnitude;
			dirv = dirvector.normalized;
			if(dist<100){
			
				xform.position = this.transform.position;
				dirv = baseUp.forward*(Vector3.Dot(baseUp.forward,dirv))+baseUp.right*(Vector3.Dot(baseUp.right,dirv));
				xform.LookAt(this.transform.position - dirv,baseUp.up );
				Quaternion q1 = xform.rotation;
				Quaternion q2 = this.transform.rotation;   
				this.transform.rotation = Quaternion.Slerp(q2,q1,0.01f );

				// The hook lowers 0.01 per frame down to a local y of −4.
				if( hook.transform.localPosition.y > -4 )  {
					v = hook.transform.localPosition;
					v.y-=0.01f;
					hook.transform.localPosition = v;
				}
				
				if(hooked==0){
					v=(targets[i].position-hook.position);
					v.y=0;
					// Hooking and dropping both test only horizontal distance (y zeroed), so a gap
					// under 2 counts whatever the height.
					if(v.magnitude<2){
						hooked = 1;
					    smushIter = 1;
					    rewardGui.enabled = true;
					}
				}else if(hooked!=0){
					v=(targets2[i].position-hook.position);
					v.y=0;
					if(v.magnitude<2){
						smushIter = 1;
					    rewardGui2.enabled = true;
						hooked = 0;
						// A drop starts the reward timer, clears hooked and moves on to the next
						// job.
						targetIdx++;
					}
				}

				v = this.transform.position-hook.position;
				dirv = targets[i].position-this.transform.position;   
				v.y = 0;
				dirv.y = 0;
				// Within 40 units horizontally, all three arm segments step 0.01 in local −x when
				// the goal is nearer the base than the hook, and in +x otherwise.
				if(hooked==0 && dirv.magnitude<40) {
					if(dirv.magnitude < v.magnitude) {
						v = arm1.localPosition;
						v.x-=0.01f;
						arm1.localPosition = v;
						v = arm2.localPosition;
						v.x-=0.01f;
						arm2.localPosition = v;
						v = arm3.localPosition;
						v.x-=0.01f;
						arm3.localPosition = v;
					}else{
						v = arm1.localPosition;
						v.x+=0.01f;
						arm1.localPosition = v;
						v = arm2.localPosition;
						v.x+=0.01f;
						arm2.localPosition = v;
						v = arm3.localPosition;
						v.x+=0.01f;
						arm3.localPosition = v;
					}
				}
	 
				v = this.transform.position-hook.position;
				dirv = targets2[i].position-this.transform.position;   
				v.y = 0;
				dirv.y = 0;
				if(hooked!=0 && dirv.magnitude<40) {
					if(dirv.magnitude < v.magnitude) {
						v = arm1.localPosition;
						v.x-=0.01f;
						arm1.localPosition = v;
						v = arm2.localPosition;
						v.x-=0.01f;
						arm2.localPosition = v;
						v = arm3.localPosition;
						v.x-=0.01f;
						arm3.localPosition = v;
					}else{
						v = arm1.localPosition;
						v.x+=0.01f;
						arm1.localPosition = v;
						v = arm2.localPosition;
						v.x+=0.01f;
						arm2.localPosition = v;
						v = arm3.localPosition;
						v.x+=0.01f;
						arm3.localPosition = v;
					}
				}
			}
		}

	}
}
