/*
 * Steers a rigidbody along a path drawn by pressing and dragging on the ground, where each raycast
 * hit at least 0.3 units from the last recorded one places the next pooled arrow marker. Every
 * frame the body is pushed horizontally toward the current target arrow. It moves on to the next
 * arrow within 1 unit or after 100 frames of trying, and reaching the last arrow clears the path.
 */
using UnityEngine;

[System.Serializable]
public class dozerRb : MonoBehaviour {
	public Vector3 pt;
	public Vector3 dir;
	public Vector3 gPt;
	public int mx;
	public int my;
	
	public int down;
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
	
	public int amdozer = 1;  // these two as boolean
	public int amroller;
	public Transform[] rollerFB;
	
	
	public void Start () {
		for (int i=0; i<arrows.Length; i++) {
			// Pool size comes from arrows.Length as set before Start; each slot gets a hidden
			// clone of the "zarrow" object.
			GameObject go = (GameObject)Instantiate(GameObject.Find("zarrow"));
			arrows[i] = go;
			go.renderer.enabled = false;
		}
	}

	public void Update () {
		
		int x=0;
		int y=0;
		
		Vector3 vfwd = new Vector3(0,0,0);
		
		if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform==RuntimePlatform.Android) {
			int touchCount = Input.touchCount;
			for (int i=0; i<touchCount; i++) {
				Touch touch = Input.GetTouch(i);
				if (touch.phase == TouchPhase.Began) {
					if (down == 0) {
						// A press after more than 60 frames without contact discards the old path,
						// while a quicker re-press extends it.
						if (notDownIter > 60) {
							narrows = 0;
							onarrow = 0;
						}
					}
					down = 1;
					notDownIter = 0;
				}
				x = (int)touch.position.x;
				y = (int)touch.position.y;
			}
			
			if (touchCount==0) down = 0;
			
		}
		
		if (Application.platform != RuntimePlatform.IPhonePlayer && Application.platform!=RuntimePlatform.Android) {
			x = (int)Input.mousePosition.x;
			y = (int)Input.mousePosition.y;
			
			if(Input.GetMouseButtonDown(0)) {
				if (down == 0) {
					if (notDownIter > 60) {
						narrows = 0;
						onarrow = 0;
					}
				}
				down = 1;
				notDownIter = 0;
			}
			if(Input.GetMouseButtonUp(0))
				down = 0;
		}
		
		if (down == 0)
			notDownIter++;
		
		if (down > 0) {
			RaycastHit hit = new RaycastHit();
			
			Ray ray = Camera.mainCamera.ScreenPointToRay(new Vector3(x, y, 0));
			
			if(Physics.Raycast(ray.origin, ray.direction, out hit) ) {
				
				if ((hit.point-gPt).magnitude > 0.3f ) {
					mx = x;
					my = y;
					// The last pool slot is never filled, so 10 slots hold at most 9 points.
					if (narrows < arrows.Length-1) {
						pt = ray.origin;
						dir = ray.direction;
						gPt = hit.point;
				
						arrows[narrows].transform.position = hit.point;
						narrows++;
					}
				}
			}
			
			
			
		}
		
		// The newest marker has no successor and keeps its rotation.
		for (int i=0; i<narrows-1; i++) 
		    arrows[i].transform.LookAt(arrows[i].transform.position + (arrows[i+1].transform.position - arrows[i].transform.position).normalized);
		
		
		// With no path, onarrow is 0 so arrows[0] is still read, but dir3 is zeroed below.
		dir3 = arrows[onarrow].transform.position - transform.position;
		dir3.y = 0;
		float dist = dir3.magnitude;
		dir3 = dir3.normalized;
		
		
		
		
		
		
		if (narrows==0) {
			dir3 = Vector3.zero;
		}
		else {
			// After the 100x scale in AddForce this gives a horizontal force of 5.
			vfwd = 50.0f*0.001f*dir3;
			
			// 80% old heading plus 20% new each frame, seeded with dir3 on first use.
			dir3filt = (0.8f*dir3filt + 0.2f*dir3).normalized;
			if (dir3filtinit == 0) {
				dir3filtinit = 1;
				dir3filt = dir3;
			}
			
			if (amdozer != 0) {
				float  x2 = (mat0.mainTextureOffset.x - 0.02f);
				Vector2  artVar1 = mat0.mainTextureOffset;
				artVar1.x = x2;
				mat0.mainTextureOffset = artVar1;
				// Scrolling 0.02 per frame, the offset wraps to 0.05 after roughly 500 frames.
				if (mat0.mainTextureOffset.x < -10)
				{
					float  x4 = (0.05f);
					Vector2  artVar2 = mat0.mainTextureOffset;
					artVar2.x = x4;
					mat0.mainTextureOffset = artVar2;
				}
			
			
				float  x3 = (mat1.mainTextureOffset.x - 0.02f);
				Vector2  artVar3 = mat1.mainTextureOffset;
				artVar3.x = x3;
				mat1.mainTextureOffset = artVar3;
				if (mat1.mainTextureOffset.x < -10)
				{
					float  x5 = (0.05f);
					Vector2  artVar4 = mat1.mainTextureOffset;
					artVar4.x = x5;
					mat1.mainTextureOffset = artVar4;
				}
			}
			
			
			if (amroller != 0) {
				rollerFB[0].RotateAroundLocal(Vector3.right, 0.1f*dir3.magnitude);
				rollerFB[1].RotateAroundLocal(Vector3.right, 0.1f*dir3.magnitude);
			}
		}
		
		
		if (narrows > 0) tryIter++;
		if ((dist < 1.0f && onarrow<narrows) || (narrows > 0 && tryIter > 100)) {
			onarrow++;
			tryIter = 0;
		}
		
		if (onarrow == narrows) {
			narrows = 0;
			onarrow = 0;
		}
		
		// Markers up to the current target are hidden and later ones shown, except the newest,
		// which stays hidden.
		for (int i=0; i<onarrow+1; i++) arrows[i].renderer.enabled = false;
		for (int i=onarrow+1; i<narrows-1; i++) arrows[i].renderer.enabled = true;
		
		
		if (narrows > 0) {
			for (int i=narrows-1; i<arrows.Length; i++) arrows[i].renderer.enabled = false;
		}
		// This adds a downward force of 10 every frame, even with no path.
		vfwd.y = vfwd.y - 0.1f;
		rigidbody.AddForce(100.0f*vfwd);
	}
}
