/*
 * Runs a third-person follow camera and a touch overlay for a driving-style game. Start resets a
 * set of PlayerPrefs keys, starts looping music and halves overlay textures on narrow screens.
 * OnGUI draws immediate-mode buttons that load scenes, switch the followed vehicle, and pick
 * steering mode, view mode and zoom. Each frame, LateUpdate turns touches, or mouse clicks off
 * mobile, into overlay toggles and a decaying throttle, then places the camera behind the selected
 * entry of targets. The methods share state through fields such as bullDzExcTexIdx, viewMode,
 * distance, height and mainGUIinit, through PlayerPrefs keys, and by pausing the game through
 * Time.timeScale.
 */
using UnityEngine;

[AddComponentMenu("Camera-Control/Smooth Follow")]
public class SmoothFollow : MonoBehaviour {
	
	public Transform target;
	public float distance = 10.0f;
	/// <summary>
	/// Base follow distance. Start copies it into distance, and the zoom buttons scale it by 2, 1
	/// or 0.3; with 10 that gives 20, 10 and 3.
	/// </summary>
	public float distanceOrig = 10.0f;

	public float height = 4.0f;
	
	public float heightDamping = 2.0f;
	public float rotationDamping = 3.0f;

	/// <summary>
	/// Yaw offset in degrees added to the target's heading. It grows by one each frame until the
	/// first tap, so the camera circles the target, and stays 0 after that.
	/// </summary>
	float angle;
	int startAngleIter = 0;
	/// <summary>
	/// Counts the intro pull-in: LateUpdate subtracts it from 100 to get the follow distance and
	/// adds 0.2 to it each frame.
	/// </summary>
	public float distIter = 0.0f;
	public int largeSign = 0;
	public int largeWorker = 0;
	public int selected = 0;
	public int selectedF = 0;
	public int satellite = 0;
	public int viewMode = 0;
	/// <summary>
	/// Indexed by bullDzExcTexIdx, which toggles between 0 and 1, so the camera follows entry 0 or
	/// entry 1.
	/// </summary>
	public Transform[] targets;
	public float throttle = 0.0f;
	public float timeoffset;


	public int level = 0;
	public int cameraPres = 0;
	

	public Texture2D[] bullDzExcTex;
	public int bullDzExcTexIdx = 0;
	public GameObject[] bullDzExcObjs;

	public GUITexture mainGUI0;
	public GUITexture mainGUI1;
	public GUITexture mainGUI2;
	public GUITexture mainGUI3;
	/// <summary>
	/// Stays 0 until the first touch or mouse press. While it is 0, the intro orbit and zoom-in run
	/// and the mainGUI textures stay visible.
	/// </summary>
	public int mainGUIinit = 0;

	public GUITexture niceWorkGUI;
	public GUITexture goodJobGUI;
	public GUITexture wayToGoGUI;
	public GUITexture largeSignGUI;
	public GUITexture smallSignGUI;
	public GUITexture workerGUI;
	public GUITexture workerMsgGUI;
	public GUITexture workerThoughtGUI;
	public GUITexture smallWorkerGUI;


	public GUIStyle myGuiStyle;
	
	public Texture2D homeBtn;

	public Texture2D cameraTex;
	public Texture2D scoopTex;
	public Texture2D check;
	
	private float selx;
	private float sely;

	public AudioClip BackgroundMusic;
	private AudioSource backgroundMusic;
	
	public void Start() 
	{
		// PlayerPrefs persists between scenes and sessions, so these keys are overwritten with
		// starting values each time the component starts.
		PlayerPrefs.SetInt("bullDzExcTexIdx", bullDzExcTexIdx);
		PlayerPrefs.SetInt("doingMenu", 0);
		PlayerPrefs.SetInt("mapview", 1);
		PlayerPrefs.SetInt("textstats", 1);
		PlayerPrefs.SetInt("szoom", 0);
		PlayerPrefs.SetFloat("throttle", 0);
		PlayerPrefs.SetInt("trollsToast", 0);
		PlayerPrefs.SetInt("lapcompleteiter", 10000);
		PlayerPrefs.SetInt("gateiter", 10000);
		
		// The write and read-back leave selected unchanged; the point is that its value is now
		// stored under playerid.
		PlayerPrefs.SetInt("playerid", selected);
		selected = PlayerPrefs.GetInt("playerid");

		// The music source is created at runtime on this object and loops until the object is
		// destroyed.
		backgroundMusic = (AudioSource) this.gameObject.AddComponent(typeof(AudioSource));
		backgroundMusic.loop = true;
		backgroundMusic.playOnAwake = true;
		backgroundMusic.clip = BackgroundMusic;
		backgroundMusic.volume = 1.0f;
		backgroundMusic.Play();

		PlayerPrefs.SetInt("go", 0);
		timeoffset = Time.time;

		// Undoes any zoom picked earlier, so each start begins at the base distance.
		distance = distanceOrig;


		//low res screen
		if(Screen.width < 600)
		{
			// Each overlay inset is halved in both position and size; for example, (20, 40, 128,
			// 64) becomes (10, 20, 64, 32).
			Rect inset;

			inset = smallWorkerGUI.pixelInset;
			inset.x = inset.x*0.5f;
			inset.y = inset.y*0.5f;
			inset.width = inset.width*0.5f;
			inset.height = inset.height*0.5f;
			smallWorkerGUI.pixelInset = inset;

			inset = workerGUI.pixelInset;
			inset.x = inset.x*0.5f;
			inset.y = inset.y*0.5f;
			inset.width = inset.width*0.5f;
			inset.height = inset.height*0.5f;
			workerGUI.pixelInset = inset;

			inset = workerMsgGUI.pixelInset;
			inset.x = inset.x*0.5f;
			inset.y = inset.y*0.5f;
			inset.width = inset.width*0.5f;
			inset.height = inset.height*0.5f;
			workerMsgGUI.pixelInset = inset;

			inset = workerThoughtGUI.pixelInset;
			inset.x = inset.x*0.5f;
			inset.y = inset.y*0.5f;
			inset.width = inset.width*0.5f;
			inset.height = inset.height*0.5f;
			workerThoughtGUI.pixelInset = inset;

			inset = smallSignGUI.pixelInset;
			inset.x = inset.x*0.5f;
			inset.y = inset.y*0.5f;
			inset.width = inset.width*0.5f;
			inset.height = inset.height*0.5f;
			smallSignGUI.pixelInset = inset;

			inset = largeSignGUI.pixelInset;
			inset.x = inset.x*0.5f;
			inset.y = inset.y*0.5f;
			inset.width = inset.width*0.5f;
			inset.height = inset.height*0.5f;
			largeSignGUI.pixelInset = inset;

			inset = mainGUI0.pixelInset;
			inset.x = inset.x*0.5f;
			inset.y = inset.y*0.5f;
			inset.width = inset.width*0.5f;
			inset.height = inset.height*0.5f;
			mainGUI0.pixelInset = inset;

			inset = mainGUI1.pixelInset;
			inset.x = inset.x*0.5f;
			inset.y = inset.y*0.5f;
			inset.width = inset.width*0.5f;
			inset.height = inset.height*0.5f;
			mainGUI1.pixelInset = inset;

			inset = mainGUI2.pixelInset;
			inset.x = inset.x*0.5f;
			inset.y = inset.y*0.5f;
			inset.width = inset.width*0.5f;
			inset.height = inset.height*0.5f;
			mainGUI2.pixelInset = inset;

			inset = mainGUI3.pixelInset;
			inset.x = inset.x*0.5f;
			inset.y = inset.y*0.5f;
			inset.width = inset.width*0.5f;
			inset.height = inset.height*0.5f;
			mainGUI3.pixelInset = inset;
			
		}

	}
	
	
	public void OnGUI()
	{

		float ang = (1.7f*PlayerPrefs.GetFloat("throttleAng"));
		int ang2 = (int)ang;
		if(ang2 > 8) ang2 = 8;
		
		// Icon edge in pixels for the top-row buttons; the Screen.width offsets below place them
		// from the right edge using this size.
		int sz = Screen.width >= 970 ? 64 : 48;

		// The four scene buttons sit within 90 to 100 pixels of the centre horizontally and within
		// 196 pixels vertically. That keeps them inside the central 140 by 220 box, where
		// LateUpdate does not treat a tap as a dismissal.
		if(largeSign != 0)
		{
			//scale screen for res
			float ssc = 1;
			if(Screen.width < 600)
				ssc = 0.5f;
			
			if(GUI.Button(new Rect (Screen.width/2 - 90*ssc, Screen.height/2 - 196*ssc, 190*ssc, 70*ssc), "", myGuiStyle))
			{
				GUI.Button(new Rect (Screen.width/2 - 90*ssc, Screen.height/2 - 196*ssc, 190*ssc, 70*ssc), "");
				Application.LoadLevel("Scene3");
			}
			if(GUI.Button(new Rect (Screen.width/2 - 90*ssc, Screen.height/2 - 106*ssc, 190*ssc, 70*ssc), "", myGuiStyle))
			{
				GUI.Button(new Rect (Screen.width/2 - 90*ssc, Screen.height/2 - 106*ssc, 190*ssc, 70*ssc), "");
				Application.LoadLevel("Scene0");
			}
			if(GUI.Button(new Rect (Screen.width/2 - 90*ssc, Screen.height/2 - 11*ssc, 190*ssc, 70*ssc), "", myGuiStyle))
			{
				GUI.Button(new Rect (Screen.width/2 - 90*ssc, Screen.height/2 - 11*ssc, 190*ssc, 70*ssc), "");
				Application.LoadLevel("Scene1");
			}
			if(GUI.Button(new Rect (Screen.width/2 - 90*ssc, Screen.height/2 + 66*ssc, 190*ssc, 70*ssc), "", myGuiStyle))
			{
				GUI.Button(new Rect (Screen.width/2 - 90*ssc, Screen.height/2 + 66*ssc, 190*ssc, 70*ssc), "");
				Application.LoadLevel("Scene2");
			}
		}
		
		if(bullDzExcTex.Length > 0)
		{
			// The button shows the texture of the other index, so it previews the choice a press
			// will make. Pressing it flips the index between 0 and 1, which also changes which
			// entry of targets the camera follows.
			if(GUI.Button(new Rect (84+sz, 0, 4+sz, 4+sz), bullDzExcTex[(bullDzExcTexIdx+1)%2]))
			{
				bullDzExcTexIdx = (bullDzExcTexIdx+1)%2;
				PlayerPrefs.SetInt("bullDzExcTexIdx", bullDzExcTexIdx);
			}
		}

		if(level == 2 || level == 3)
			if(GUI.Button(new Rect(Screen.width-64-10-2*sz, 0, sz, sz), scoopTex))
				PlayerPrefs.SetInt("Scoop", 1);


		if(GUI.Button(new Rect(Screen.width-64-1*sz, 0, sz, sz), cameraTex))
		{
			// Opening the settings panel freezes the game. Each panel choice except zoom closes
			// the panel and sets timeScale back to 1.
			cameraPres = (cameraPres == 0) ? 1 : 0;
			if(cameraPres != 0)
				Time.timeScale = 0;
			else
				Time.timeScale = 1;
		}		

		if(cameraPres != 0)
		{
			GUI.BeginGroup(new Rect (Screen.width/2-200, 50, 400, 250));
				GUI.Box(new Rect (0, 0, 400, 250), "");
			
				if(GUI.Button(new Rect(70, 190, 100, 45), "Finger Steer")){
					PlayerPrefs.SetInt("UseGyro", 0);
					cameraPres = 0;
					Time.timeScale = 1;
				}
				if(GUI.Button(new Rect(215, 190, 100, 45), "Tilt Steer"))
				{
					PlayerPrefs.SetInt("UseGyro", 1);
					cameraPres = 0;
					Time.timeScale = 1;
				}

				if(GUI.Button(new Rect(100, 100, 50, 64), "Follow"))
					{viewMode = 0; cameraPres = 0; Time.timeScale = 1;}
				if(GUI.Button(new Rect(235, 100, 50, 64), "Side"))
					{viewMode = 1; cameraPres = 0; Time.timeScale = 1;}

				// The zoom buttons change only distance and height and leave the panel open, so
				// the effect appears once it is closed.
				if(GUI.Button(new Rect(30, 20, 64, 64), "Zoom 1x"))
					{distance = distanceOrig*2; height = 4.5f;}
				if(GUI.Button(new Rect(160, 20, 64, 64), "Zoom 2x"))
					{distance = distanceOrig*1; height = 4;}
				if(GUI.Button(new Rect(300, 40, 64, 64), "Zoom 3x"))
					{distance = distanceOrig*0.3f; height = 3.2f;}
			
			GUI.EndGroup();
		}


		// The check button is shown once, while selectedF is 0 and selected is positive. Pressing
		// it sets selectedF to 1, which hides it, and applies a fixed close view.
		if(selectedF == 0)
		{
			int p = 85;
			if(Screen.width > 970)
				p = 128;
			if(selected > 0)
			{
				// With p = 85, d = -255/4, which truncates to -63. If selx is left of centre, d
				// becomes +63 and the button sits to its right; otherwise it sits to its left. The
				// button is 42 pixels square and 20 pixels above sely.
				int d = -3*p/4;
				if(selx < Screen.width/2)
					d = -d;
				
				if(GUI.Button(new Rect(selx-p/4+d, sely-p/8-p/8, p/2, p/2), check))
				{
					selectedF = 1;
					distance = 14.0f;
					height = 4;
					angle = 0; 
				}
			}
		}
	}
	
	
	
	public void LateUpdate() {
		
		// Only target is tested here; the camera actually follows targets[bullDzExcTexIdx].
		if (!target)
			return;
		
		var touchCount = Input.touchCount;
		for(int i = 0; i < touchCount; i++)
		{			
			var t = Input.GetTouch(i);
			var diff = t.deltaPosition;
			
			if(t.position.x > 150 && t.position.y > 150)
				startAngleIter = 0;

			// Overlay toggles react only to the first frame of a touch, so holding a finger does
			// not flip them back and forth.
			if(t.phase == TouchPhase.Began)
			{
				mainGUI0.enabled = false;
				mainGUI1.enabled = false;
				mainGUI2.enabled = false;
				mainGUI3.enabled = false;
				// The first tap also clears largeWorker, closing any worker panel that was open
				// before play began.
				if(mainGUIinit == 0)
					largeWorker = 0;
				mainGUIinit = 1;

				if(largeSign == 0)
				{
					largeSignGUI.enabled = false;
					smallSignGUI.enabled = true;
				}
				
				// Touch coordinates start at the bottom-left, so this region is the top-left
				// corner, 64 by 128 pixels.
				if(t.position.x < 64 && t.position.y > Screen.height - 128)
				{
					largeSign = (largeSign != 0) ? 0 : 1;
					if(largeSign != 0)
					{
						largeSignGUI.enabled = true;
						smallSignGUI.enabled = false;
					}
					else
					{
						largeSignGUI.enabled = false;
						smallSignGUI.enabled = true;
					}
				}
				else if(Mathf.Abs(t.position.x-Screen.width/2) > 140 ||
				        Mathf.Abs(t.position.y-Screen.height/2) > 220)
				{
					// A tap outside the central box closes the large sign, and a tap inside it
					// leaves the sign open, so its scene buttons stay pressable.
					largeSign = 0;
					largeSignGUI.enabled = false;
					smallSignGUI.enabled = true;
				}


				if(largeWorker == 0)
				{
					workerGUI.enabled = false;
					workerMsgGUI.enabled = false;
					workerThoughtGUI.enabled = false;
					smallWorkerGUI.enabled = true;
				}

				// The worker panel toggles from the top-right corner and pauses the game while it
				// is open.
				if(t.position.x > Screen.width - 64 && t.position.y > Screen.height - 128)
				{
					largeWorker = (largeWorker != 0) ? 0 : 1;
					if(largeWorker != 0)
					{
						Time.timeScale = 0;
						workerGUI.enabled = true;
						workerMsgGUI.enabled = true;
						workerThoughtGUI.enabled = true;
						smallWorkerGUI.enabled = false;
					}
					else
					{
						Time.timeScale = 1;
						workerGUI.enabled = false;
						workerMsgGUI.enabled = false;
						workerThoughtGUI.enabled = false;
						smallWorkerGUI.enabled = true;
					}
				}
				else if(Mathf.Abs(t.position.x-Screen.width/2) > 140 ||
				        Mathf.Abs(t.position.y-Screen.height/2) > 220)
				{
					largeWorker = 0;
					workerGUI.enabled = false;
					workerMsgGUI.enabled = false;
					workerThoughtGUI.enabled = false;
					smallWorkerGUI.enabled = true;
					Time.timeScale = 1;
				}
				

			}
					

			// Any drag in the bottom-right strip, 200 by 128 pixels, sets throttle to +1 or -1
			// depending on the vertical direction, and to no other value.
			if(t.position.x > Screen.width-200 && t.position.y < 128)
			{
				if(t.deltaPosition.y > 0)
					throttle = 1.0f;
				if(t.deltaPosition.y < 0)
					throttle = -1.0f;
			}
		}

		//test for editor
		if(Application.platform != RuntimePlatform.Android && Application.platform != RuntimePlatform.IPhonePlayer 
		   && Input.GetMouseButtonDown(0)) {
			// Mirrors the touch handling for mouse presses, except that it does not clear
			// largeWorker on the first press.
			mainGUI0.enabled = false;
			mainGUI1.enabled = false;
			mainGUI2.enabled = false;
			mainGUI3.enabled = false;
			mainGUIinit = 1;

			if(largeSign == 0)
			{
				largeSignGUI.enabled = false;
				smallSignGUI.enabled = true;
			}
			
			if(Input.mousePosition.x < 64 && Input.mousePosition.y > Screen.height - 128)
			{
				largeSign = (largeSign != 0) ? 0 : 1;
				if(largeSign != 0)
				{
					largeSignGUI.enabled = true;
					smallSignGUI.enabled = false;
				}
				else
				{
					largeSignGUI.enabled = false;
					smallSignGUI.enabled = true;
				}
			}
			else if(Mathf.Abs(Input.mousePosition.x-Screen.width/2) > 140 ||
			        Mathf.Abs(Input.mousePosition.y-Screen.height/2) > 220)
			{
				largeSign = 0;
				largeSignGUI.enabled = false;
				smallSignGUI.enabled = true;
			}
			
			
			if(largeWorker == 0)
			{
				workerGUI.enabled = false;
				workerMsgGUI.enabled = false;
				workerThoughtGUI.enabled = false;
				smallWorkerGUI.enabled = true;
			}
			
			if(Input.mousePosition.x > Screen.width - 64 && Input.mousePosition.y > Screen.height - 128)
			{
				largeWorker = (largeWorker != 0) ? 0 : 1;
				if(largeWorker != 0)
				{
					workerGUI.enabled = true;
					workerMsgGUI.enabled = true;
					workerThoughtGUI.enabled = true;
					smallWorkerGUI.enabled = false;
					Time.timeScale = 0;
				}
				else
				{
					workerGUI.enabled = false;
					workerMsgGUI.enabled = false;
					workerThoughtGUI.enabled = false;
					smallWorkerGUI.enabled = true;
					Time.timeScale = 1;
				}
			}
			else if(Mathf.Abs(Input.mousePosition.x-Screen.width/2) > 140 ||
			        Mathf.Abs(Input.mousePosition.y-Screen.height/2) > 220)
			{
				largeWorker = 0;
				workerGUI.enabled = false;
				workerMsgGUI.enabled = false;
				workerThoughtGUI.enabled = false;
				smallWorkerGUI.enabled = true;
				Time.timeScale = 1;
			}		
		}


		//disable hide down arrow menu switch
		PlayerPrefs.SetInt("mainGUI0disabled", (mainGUIinit == 0) ? 0 : 1);

		float inc2 = (Screen.width >= 970) ? 6 : 4.4f;
		int p2 = (int)(inc2*PlayerPrefs.GetFloat("throttleAng"));
		// Once the first tap has happened, angle is held at 0 every frame, so the camera settles
		// behind the target's heading.
		if(mainGUIinit == 1)
			angle = 0.0f;
		if(mainGUIinit == 0)
		{
			angle++;
		}

		int finished = PlayerPrefs.GetInt("finished");
		if (finished != 0)
			throttle = 0;
		else
		{
			// The value is published before it decays, so a drag that sets 1.0 publishes 1.0, then
			// 0.9, then 0.81 on the next frames if no new drag comes. A nonzero "finished" stops
			// both the publishing and the decay.
			PlayerPrefs.SetFloat("throttle", throttle);
			throttle *= 0.9f;
		}
		
		Transform sstarget = targets[bullDzExcTexIdx];
		float wantedRotationAngle = sstarget.eulerAngles.y+angle;
		// In side view the target's heading is ignored and the camera keeps a fixed world yaw,
		// equal to angle.
		if(viewMode == 1)
			wantedRotationAngle = angle;
		float wantedHeight = sstarget.position.y + height;
		
		float currentRotationAngle = transform.eulerAngles.y;
		float currentHeight = transform.position.y;

		// When timeScale is 0, deltaTime is 0, so the lerp factor is 0 and yaw and height hold
		// still while paused.
		currentRotationAngle = Mathf.LerpAngle (currentRotationAngle, wantedRotationAngle, rotationDamping * Time.deltaTime);
		
		// Convert the angle into a rotation
		Quaternion currentRotation = Quaternion.Euler (0, currentRotationAngle, 0);

		float d = distance;
		
		// Damp the height
		currentHeight = Mathf.Lerp (currentHeight, wantedHeight, heightDamping * Time.deltaTime);
		
		if(mainGUIinit == 0)
		{
				// The distance falls from 100 by 0.2 per frame and is clamped at 20 after 400
				// frames. It counts frames, not time, so it keeps shrinking during a pause.
				d = 100.0f - distIter;
				distIter = distIter + 0.2f;
				if(d < 20.0f)
					d = 20.0f;
			
			// While in that intro, the camera is raised to a height of 10 before being moved,
			// and its height is damped from there, so the intro view stays raised.
			if(transform.position.y < 10.0f)
			{
				Vector3 raised = transform.position;
				raised.y = 10.0f;
				transform.position = raised;
				currentHeight = Mathf.Lerp (raised.y, wantedHeight, heightDamping * Time.deltaTime);
			}
		}

		// Set the position of the camera on the x-z plane to:
		// distance meters behind the target
		transform.position = sstarget.position;
		// The camera is put on the target, then moved d units back along the damped yaw; the
		// height is set separately below.
		transform.position -= currentRotation * Vector3.forward * d;
		
		// Set the height of the camera
		Vector3 pos = transform.position;
		pos.y = currentHeight;
		transform.position = pos;
		
		// Always look at the target
		transform.LookAt(sstarget);
	}
}
