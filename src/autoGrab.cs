/*
 * Drives a two-segment scoop arm toward whichever target is nearest, solving the segment angles
 * with planar inverse kinematics and turning its own base a little each frame. Update picks the
 * nearest target, places an on-screen marker over it, and then reads the "Scoop" preference as a
 * toggle between grabbing and releasing. The grab is solved only after the release cooldown ends
 * and the target is within range. When the scoop point gets close enough, the target is pinned to
 * it each frame until a release is requested.
 */
using UnityEngine;

[System.Serializable]
public class autoGrab : MonoBehaviour
{
    public Transform[] targets;
    public Transform baseUp;
	public Transform arm1;
	public Transform arm2;
	public Transform arm3;
    public Transform shovelMid;
	public Transform lookat0;
	public Transform lookat1;
	public Transform lookat2;
	public Transform lookat3;
	public Transform alookat0;
	public Transform alookat1;
	public Transform alookat2;
	public Transform alookat3;

    public Transform xform;

    public int grabIter = 0;
	public float l1 = 0f;
	public float l2 = 0f;
	public float ang1 = 30;
	public float ang2 = 263;
 	public float d3bLen;
 	public float gth2; 	
 	public float gax;
 	public float gay; 	
 	
 	public int ScoopLoc = 0;
   	public int scooped = 0;
   	public int scoopedIter = 0;
    public int releaseIter = 10000;


	public GUITexture[] srcGui;
   	public int targetIdx = 0;

	public int smushIter = 0;
	public GUITexture rewardGui;
	public int smushCnt = 0;

	public void Start(){
	    PlayerPrefs.SetInt("Scoop",0);   
		// Fixed segment lengths are measured once from the scene pose; the IK below treats them as
		// the link lengths a and b.
		l1 = (arm1.position-arm2.position).magnitude;   
		l2 = (arm2.position-shovelMid.position).magnitude;   
	}

	public void Update () {

		releaseIter ++;

		// Linear scan for the nearest target; with an empty array mintidx stays 0 and targetDist
		// stays 10000, so the range block is skipped.
		float targetDist = 10000;
		int mintidx=0;
		for(int i=0;i<targets.Length;i++){
		    
		    Vector3 dirv;
		    float dist;
		    dirv = this.transform.position-targets[i].position;
		    dist = dirv.magnitude;
		    dirv = dirv.normalized;
		    
		    if(dist<targetDist){
		        mintidx = i;
		        targetDist = dist;
		    }
		
		}

		int gidx=0;
		for(int i=0;i<srcGui.Length;i++) 
		    srcGui[i].enabled = false;
		
		// Marker and carry logic run only when the nearest target is within 100 units of this
		// object.
		if(targetDist<100){


				
		    if(scooped!=0) {
		        // For the first 49 frames after a scoop, arm1 tilts up 0.2 degrees and arm3 tilts
		        // down 0.4 degrees per frame, a curl of about 10 and 20 degrees in total.
		        if(++scoopedIter<50){
			    	Vector3 vc1;
					float f1 = arm1.localEulerAngles.z+0.2f;
					vc1 =arm1.localEulerAngles;
					vc1.z=f1;
					arm1.localEulerAngles=vc1;

		    		Vector3 vc2;
					float f2 = arm3.localEulerAngles.z-0.4f;
					vc2 =arm3.localEulerAngles;
					vc2.z=f2;
					arm3.localEulerAngles=vc2;
		        }
		    
		        // The carried target copies the scoop pose and has its velocities zeroed every
		        // frame, so physics cannot pull it out of the shovel.
		        targets[mintidx].position = shovelMid.position;
		        targets[mintidx].rotation = shovelMid.rotation;
		        
		        targets[mintidx].rigidbody.velocity = Vector3.zero;
		        targets[mintidx].rigidbody.angularVelocity = Vector3.zero;
		    }
		    
		   	Vector3 v;
			v = srcGui[gidx].transform.position;
			// Screen pixels divided by screen size give the 0–1 viewport coordinates used to place
			// the marker.
			v.x=((Camera.mainCamera.WorldToScreenPoint(targets[mintidx].position)).x/Screen.width);
			srcGui[gidx].transform.position=v;

		    v = srcGui[gidx].transform.position;
			v.y=((Camera.mainCamera.WorldToScreenPoint(targets[mintidx].position)).y/Screen.height);
			srcGui[gidx].transform.position=v;


		    srcGui[gidx++].enabled = scooped==0?true:false;

		    // Negative screen z means the target is behind the camera, so the marker is hidden
		    // there.
		    if(  scooped==0 ) srcGui[gidx-1].enabled = Camera.mainCamera.WorldToScreenPoint(targets[mintidx].position).z > 0;
		    
		}
			
		
		
		
		
			
		// A nonzero "Scoop" preference is a one-shot request, reset here: it drops a carried
		// target and restarts the 350-frame release cooldown, or otherwise arms a fresh 250-frame
		// grab window.
		if(PlayerPrefs.GetInt("Scoop")!=0 ){
			PlayerPrefs.SetInt("Scoop",0);
			if( scooped !=0) {
			    scooped = 0;	
			    ScoopLoc = 0;	
			    releaseIter=0;		
			}
			else {
			    ScoopLoc = 1;
				grabIter =0;
			}
		}   
		    
		if(scooped==0) {
			grabIter ++;
			// After 250 frames without a scoop, arm3 is reset to zero and the rest of Update is
			// skipped, so the arm stops reaching.
			if(grabIter>250){
			
				Vector3 vc;
				float f = 0f;
				vc =arm3.localEulerAngles;
				vc.z=f;
				arm3.localEulerAngles=vc;
				
				return;
							
			}
		}
		    

		// Grabbing needs the cooldown to have passed and arm1 to be within 50 units of the target.
		if((releaseIter>350) && scooped==0){	
			Vector3 dirvector = arm1.position-targets[mintidx].position;
			float dist = dirvector.magnitude;
			Vector3 dirv = dirvector.normalized;
			if(dist<50){

				xform.position = this.transform.position;
				// Keeps only the part of the direction that lies in the base's forward/right
				// plane, so the base turns about baseUp.up alone; Slerp at 0.01 closes 1% of the
				// gap per frame.
				dirv = baseUp.forward*(Vector3.Dot(baseUp.forward,dirv))+baseUp.right*(Vector3.Dot(baseUp.right,dirv));
				xform.LookAt(this.transform.position - dirv,baseUp.up );
				Quaternion q1 = xform.rotation;
				Quaternion q2 = this.transform.rotation;   
				this.transform.rotation = Quaternion.Slerp(q2,q1,0.01f );

				Vector3 res = targets[mintidx].position-baseUp.position;
	   			d3bLen = res.magnitude;
				float d = Vector3.Dot(res,baseUp.forward);
				float h = Vector3.Dot(res,baseUp.up);
				float a = l1;
				float b = l2;
				float ds = d*d;
				float hs = h*h;
				// Equals tan²(th2/2) for a two-link arm reaching distance r, with r² = d² + h².
				// Example: a=b=1, d=h=1 gives (4−2)/(2−0)=1. A negative value means r exceeds a+b,
				// so the target is out of reach and nothing moves.
				float gth = ((a+b)*(a+b)-(ds+hs))/(ds+hs-(a-b)*(a-b));  

				
				if(gth>=0){
				    // Continuing the example, th2 = −2·atan(1) = −90°; th9 = 45°, th10 = atan2(−1,
				    // 1) = −45°, so th11 = 90°, giving ang1 = 90 and ang2 = −90.
				    float th2 = -2 * Mathf.Atan(Mathf.Sqrt(gth) );
				    gax = d;
				    gay = h;
				    gth2 = th2;	
					float th9 = Mathf.Atan2(h,d);
					float th10 = Mathf.Atan2(b*Mathf.Sin(th2),a+b*Mathf.Cos(th2) );
					float th11 = th9-th10;
				
					ang1 = (th11 ) * 180/3.14159f;
					ang2 = ( th2 ) * 180/3.14159f;
	
					{
						Vector3 vc1;
						float f1 = ang1;
						vc1 =arm1.localEulerAngles;
						vc1.z=f1;
						arm1.localEulerAngles=vc1;
					}

					{
						Vector3 vc2;
						// arm2 gets the sum of both solved angles, ang1 + ang2.
						float f2 = ang1+ang2;
						vc2 =arm2.localEulerAngles;
						vc2.z=f2;
						arm2.localEulerAngles=vc2;
					}
					
					// A scoop counts once the shovel centre is within 3.8 units; the one-shot
					// request is also cleared.
					if( ((shovelMid.position-targets[mintidx].position).magnitude) < 3.8f  ){
						PlayerPrefs.SetInt("Scoop",0);
						
					    scooped = 1;
					    scoopedIter = 0;				
					}
					
				}
				
			}
		}

	}
}
