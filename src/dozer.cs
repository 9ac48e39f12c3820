/*
 * Moves a vehicle along a path the player draws by touch or mouse. Pointer hits on layer 20 drop
 * arrow markers at least 0.3 units apart, and the vehicle steers toward them in order. It moves
 * 0.05 units per frame through the CharacterController and is held at y = 0. Dozer mode scrolls
 * the track textures and roller mode spins the rollers.
 */
using UnityEngine;

[RequireComponent(typeof(CharacterController))]
[System.Serializable]
public class dozer : MonoBehaviour
{
    public Vector3 pt = new Vector3(0,0,0);
    public Vector3 dir = new Vector3(0,0,0);
    public Vector3 gPt = new Vector3(0,0,0);
    public int mx = 0;
    public int my = 0;
    public int down = 0;
    public Material mat0;
    public Material mat1;

	public GameObject[] arrows;
	public Vector3[] ctlPts;
	public int narrows;
	public int onarrow;
	public Vector3 dir3;
	public Vector3 dir3filt = Vector3.forward;
	public int tryIter;
	public int notDownIter;
	public int dir3filtinit;
	public int amdozer = 1;
	public int amroller;
	public Transform[] rollerFB;

	public void Start () {
		for(int i=0;i<arrows.Length;i++){
			GameObject arr;
			// Arrow markers are hidden clones of the scene object named "zarrow", one for each
			// slot in arrows.
			arr=(GameObject)Instantiate(GameObject.Find("zarrow"));
			arrows[i] = arr;
			arr.renderer.enabled = false;
		}
	}
	
	public void Update () {
        // Motion
		int x1 = 0,y1 = 0;
		Vector3 dv=new Vector3(0,0,0);
		if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer )
		{
			int c = Input.touchCount;
			for(int j=0;j<c;j++){
				Touch t=Input.GetTouch(j);
   				if(t.phase == TouchPhase.Began) {

		        	// A press after more than 60 idle frames discards the old path and starts a
		        	// new one; a quicker press extends the current path.
		        	if(down==0 && notDownIter > 60){
		        		narrows = 0;
	        			onarrow = 0;
		        	}
   				  	down = 1;
   				  	notDownIter = 0;
   				}

		  		x1 = (int)(t.position.x);
  				y1 = (int)(t.position.y);
			}
			if(c==0 ) down=0;
		}
		if(Application.platform != RuntimePlatform.Android && Application.platform != RuntimePlatform.IPhonePlayer )
		{
			x1 = (int)(Input.mousePosition.x);
	   		y1 = (int)(Input.mousePosition.y);
			
	   		if(Input.GetMouseButtonDown(0)){
		        if(down==0 && notDownIter > 60){
		        	narrows = 0;
	        		onarrow = 0;
		        }
   				down = 1;
   				notDownIter = 0;
	   		}
	   		if(Input.GetMouseButtonUp(0)) down = 0;
		}
		
		if(down==0) notDownIter++;

	    if(down!=0){

	   		// Raycasts only against physics layer 20.
	   		int layerMask = 1 << 20;

			RaycastHit hit = new RaycastHit();
			Ray ray= Camera.mainCamera.ScreenPointToRay(new Vector3(x1,y1,0) );
			if (Physics.Raycast(ray.origin,ray.direction, out hit, Mathf.Infinity, layerMask ) ){
			    if( (hit.point-gPt).magnitude > 0.3f ){
			    mx = x1;
			    my = y1;
			    
				// At most arrows.Length − 1 points are stored, which leaves the last slot spare.
				if(narrows < arrows.Length-1){
					this.pt = ray.origin;
					this.dir = ray.direction;			

					this.gPt = hit.point;

		 			arrows[narrows].transform.position = hit.point;
					// Each later arrow sits 0.0001 higher than the one before it.
					float f = 0.01f+0.0001f*narrows;
					Vector3 v = arrows[narrows].transform.position;
					v.y = f;
					arrows[narrows].transform.position = v;
		
					narrows++;
				}
			    
			    

				
			    }
			
			}
	   }	    
		// Each arrow is turned to face the next one in the path.
		for(int j=0;j<narrows-1;j++)
			arrows[j].transform.LookAt(arrows[j].transform.position+
				(arrows[j+1].transform.position-arrows[j].transform.position).normalized);

		// Heads for arrow onarrow on the ground plane only; with no path the direction is zeroed
		// and the vehicle does not move.
		dir3 = arrows[onarrow].transform.position - this.transform.position;
		
		dir3.y=0; float dist3 = dir3.magnitude; dir3 = dir3.normalized;
		
		if(this.narrows==0){
		    dir3=Vector3.zero;
		}else{

			dv = dir3*0.05f;

				// Heading is smoothed as 80% old plus 20% new; the first path snaps straight to
				// the target direction.
				dir3filt = (dir3filt*0.8f+dir3*0.2f).normalized;
				if(dir3filtinit==0){
				    dir3filtinit = 1;
				    dir3filt = dir3;
				}
				this.transform.LookAt(this.transform.position+dir3filt*10,Vector3.up);

			if(amdozer!=0){
				float f;
				Vector2 v;
				// Track textures scroll by −0.02 per frame and wrap to 0.05 once past −10.
				f = mat0.mainTextureOffset.x-0.02f;
				v = mat0.mainTextureOffset;
				v.x=f;
				mat0.mainTextureOffset=v;
				if(mat0.mainTextureOffset.x<-10){
					f = 0.05f;
					v = mat0.mainTextureOffset;
					v.x=f;
					mat0.mainTextureOffset=v;
				}
				f = mat1.mainTextureOffset.x-0.02f;
				v = mat1.mainTextureOffset;
				v.x=f;
				mat1.mainTextureOffset=v;
				if(mat1.mainTextureOffset.x<-10){
					f = 0.05f;
					v = mat1.mainTextureOffset;
					v.x=f;
					mat1.mainTextureOffset=v;
				}
			}

			if(amroller!=0){
				rollerFB[0].RotateAroundLocal(Vector3.right,0.1f*dir3.magnitude);
				rollerFB[1].RotateAroundLocal(Vector3.right,0.1f*dir3.magnitude);
			}
		}

		if(narrows>0) tryIter ++;
		// Steps to the next arrow when within 1 unit or after 100 frames without reaching it, and
		// clears the path when every arrow is done.
		if( ((dist3<1) && onarrow<narrows) || (narrows>0 && tryIter>100)){
			onarrow++;
			tryIter = 0;
		}
		if(onarrow == narrows){
			narrows = 0;
			onarrow = 0;
		}
		
		// Arrows already passed are hidden, and upcoming ones are shown.
		for(int j=0;j<onarrow+1;j++)
			arrows[j].renderer.enabled = false;
		for(int j=onarrow+1;j<narrows-1;j++)
			arrows[j].renderer.enabled = true;
			
		if(narrows > 0)
		    for(int j=narrows-1;j<arrows.Length;j++)
				arrows[j].renderer.enabled = false;
			
		
		CharacterController cc = (CharacterController)GetComponent(typeof(CharacterController));
		CollisionFlags cflags = cc.Move(dv);
	}
	public void LateUpdate(){
		// Runs after the move to pin the vehicle to y = 0, whether it rose or sank.
		if( transform.position.y > 0){
			float f;
			Vector3 v;
			f = 0;
			v = transform.position;
			v.y=f;
			transform.position=v;
			}
		if( transform.position.y < 0){
			float f;
			Vector3 v;
			f = 0;
			v = transform.position;
			v.y=f;
			transform.position=v;
			}
	}
	
}
