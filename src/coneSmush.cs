/*
 * Squashes this object to 45% of its Y height each time it moves more than 1 unit from its last
 * reference point, at most three times.
 */
using UnityEngine;

[System.Serializable]
public class coneSmush : MonoBehaviour
{
    public Vector3 xfOrig;
    public int smushed;


	public void Start(){
		xfOrig=transform.position;   
	}

	public void Update () {

		Vector3 v;
		float f;
		
		if( smushed > 2) return;

		if((transform.position-xfOrig).magnitude>1)	{
		    xfOrig = transform.position;
		    
		   	v = transform.localScale;
			f = v.y*0.45f;
			v.y=f;
			transform.localScale=v;
			
		    smushed ++;
		}   

	}
}
