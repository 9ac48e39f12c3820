/*
 * Drives a camera that orbits and follows a rotating list of targets, and overlays an intro
 * screen, a tutorial and a four-level menu. LateUpdate reads touches and clicks, moves the camera
 * and changes shared state; OnGUI then draws buttons from that state. Together they form a state
 * machine on doingTut and largeSign: the first press outside the tutorial buttons hides the intro
 * textures, sets largeSign so the level menu appears, and sets doingTut to 0 so the Tutorial
 * button appears. PlayerPrefs carries values to and from other code, including throttle,
 * throttleAng and finished.
 */
using System;
using UnityEngine;

[Serializable, AddComponentMenu("Camera-Control/Smooth Follow")]
public class SmoothFollowGui : MonoBehaviour
{
    public Transform target;
    public float distance;
    public float distanceOrig;
    public float height;
    public float heightDamping;
    public float rotationDamping;
    private float angle;
    private int startAngleIter;
    public float distIter;
    public int largeSign;
    public int largeWorker;
    public int selected;
    public int selectedF;
    public int satellite;
    public int viewMode;
    public Transform[] targets;
    public float throttle;
    public float timeoffset;
    public int level;
    public int cameraPres;
    public int bullDzExcTexIdx;
    public int bullDzExcTexIdxIter;
    public GUITexture[] tutGuiTex;
    public int doingTut;
    public GUITexture mainGUI0;
    public GUITexture mainGUI1;
    public GUITexture mainGUI2;
    public GUITexture mainGUI3;
    public int mainGUIinit;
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
    public AudioClip SonicBoom;
    private AudioSource sonicBoom;
    public AudioClip Beep;
    private AudioSource beep;
    public int playedBeep;

    public SmoothFollowGui()
    {
        // Used as the follow distance once the intro fly-in ends; Start copies distanceOrig over
        // it.
        this.distance = 10f;
        this.distanceOrig = 10f;
        this.height = 4f;
        this.heightDamping = 2f;
        this.rotationDamping = 3f;
        // -1 keeps the Tutorial button hidden until the first press sets doingTut to 0.
        this.doingTut = -1;
    }

    public virtual void Start()
    {
        // Overwrites shared PlayerPrefs keys each time this component starts, so values left from
        // an earlier session are replaced.
        PlayerPrefs.SetInt("doingMenu", 0);
        PlayerPrefs.SetInt("mapview", 1);
        PlayerPrefs.SetInt("textstats", 1);
        PlayerPrefs.SetInt("szoom", 0);
        PlayerPrefs.SetFloat("throttle", 0);
        PlayerPrefs.SetInt("trollsToast", 0);
        PlayerPrefs.SetInt("lapcompleteiter", 10000);
        PlayerPrefs.SetInt("gateiter", 10000);
        // Stores the serialized selection under playerid; reading it straight back leaves selected
        // unchanged.
        PlayerPrefs.SetInt("playerid", this.selected);
        this.selected = PlayerPrefs.GetInt("playerid");
        // The music source is created here at runtime, so OnGUI's volume line depends on Start
        // having run first.
        this.backgroundMusic = (AudioSource) this.gameObject.AddComponent(typeof(AudioSource));
        this.backgroundMusic.loop = true;
        this.backgroundMusic.playOnAwake = true;
        this.backgroundMusic.clip = this.BackgroundMusic;
        this.backgroundMusic.volume = 1f;
        this.backgroundMusic.Play();
        PlayerPrefs.SetInt("go", 0);
        this.timeoffset = Time.time;
        this.distance = this.distanceOrig;
        // On screens narrower than 600 px the overlay textures shrink to fit. Indexing tutGuiTex
        // up to 5 requires at least six entries.
        if (Screen.width < 600)
        {
            ScaleInset(this.tutGuiTex[0], 0.5f);
            ScaleInset(this.tutGuiTex[3], 0.5f);
            ScaleInset(this.tutGuiTex[4], 0.5f);
            ScaleInset(this.tutGuiTex[5], 0.5f);
            ScaleInset(this.smallWorkerGUI, 0.7f);
            ScaleInset(this.workerGUI, 0.5f);
            ScaleInset(this.workerMsgGUI, 0.5f);
            ScaleInset(this.workerThoughtGUI, 0.5f);
            ScaleInset(this.smallSignGUI, 0.7f);
            ScaleInset(this.largeSignGUI, 0.5f);
            ScaleInset(this.mainGUI0, 0.5f);
            ScaleInset(this.mainGUI1, 0.5f);
            ScaleInset(this.mainGUI2, 0.5f);
            ScaleInset(this.mainGUI3, 0.5f);
        }
    }

    /// <summary>
    /// Scales both the position and the size of the inset, for example (100, 40, 200, 80) at 0.5
    /// becomes (50, 20, 100, 40). Rect is a struct, so the changed copy must be assigned back.
    /// </summary>
    private static void ScaleInset(GUITexture guiTexture, float factor)
    {
        Rect inset = guiTexture.pixelInset;
        inset.x *= factor;
        inset.y *= factor;
        inset.width *= factor;
        inset.height *= factor;
        guiTexture.pixelInset = inset;
    }

    public virtual void OnGUI()
    {
        int size;
        // Music gets louder with throttleAng: at 10, d is 17 and volume is 0.2 + 17/64, about
        // 0.47.
        float d = 1.7f * PlayerPrefs.GetFloat("throttleAng");
        int ang2 = (int) d;
        if (ang2 > 8)
        {
            ang2 = 8;
        }
        this.backgroundMusic.volume = 0.2f + (d / 64f);
        // This size and the 970 px threshold must match OnTutButton, or presses on the tutorial
        // buttons would end the tutorial.
        if (Screen.width >= 970)
        {
            size = 64;
        }
        else
        {
            size = 48;
        }
        // The level menu appears only after the first tap or click; each of the four buttons loads
        // its own scene, and ssc halves the layout below 600 px width.
        if (this.largeSign != 0)
        {
            // At full scale the four rows start 196, 106 and 11 px above centre and 66 px below
            // it, each 70 px tall. At 480 px width, ssc 0.5 gives 95 px wide buttons starting at x
            // = 240 - 45 = 195.
            float ssc = 1f;
            if (Screen.width < 600)
            {
                ssc = 0.5f;
            }
            if (GUI.Button(new Rect((Screen.width / 2) - (90f * ssc), (Screen.height / 2) - (196f * ssc), 190f * ssc, 70f * ssc), string.Empty, this.myGuiStyle))
            {
                GUI.Button(new Rect((Screen.width / 2) - (90f * ssc), (Screen.height / 2) - (196f * ssc), 190f * ssc, 70f * ssc), string.Empty);
                Application.LoadLevel("Scene3");
            }
            if (GUI.Button(new Rect((Screen.width / 2) - (90f * ssc), (Screen.height / 2) - (106f * ssc), 190f * ssc, 70f * ssc), string.Empty, this.myGuiStyle))
            {
                GUI.Button(new Rect((Screen.width / 2) - (90f * ssc), (Screen.height / 2) - (106f * ssc), 190f * ssc, 70f * ssc), string.Empty);
                Application.LoadLevel("Scene0");
            }
            if (GUI.Button(new Rect((Screen.width / 2) - (90f * ssc), (Screen.height / 2) - (11f * ssc), 190f * ssc, 70f * ssc), string.Empty, this.myGuiStyle))
            {
                GUI.Button(new Rect((Screen.width / 2) - (90f * ssc), (Screen.height / 2) - (11f * ssc), 190f * ssc, 70f * ssc), string.Empty);
                Application.LoadLevel("Scene1");
            }
            if (GUI.Button(new Rect((Screen.width / 2) - (90f * ssc), (Screen.height / 2) + (66f * ssc), 190f * ssc, 70f * ssc), string.Empty, this.myGuiStyle))
            {
                GUI.Button(new Rect((Screen.width / 2) - (90f * ssc), (Screen.height / 2) + (66f * ssc), 190f * ssc, 70f * ssc), string.Empty);
                Application.LoadLevel("Scene2");
            }
        }
        // Appears only once doingTut is 0. Pressing it enables every tutorial texture, and the
        // next press elsewhere disables them again.
        if ((this.doingTut == 0) && GUI.Button(new Rect((Screen.width / 2) - (size * 2), (Screen.height - 20) - size, 4 * size, size), "Tutorial"))
        {
            this.doingTut = 1;
            for (int i = 0; i < this.tutGuiTex.Length; i++)
            {
                this.tutGuiTex[i].enabled = true;
            }
            this.smallSignGUI.enabled = true;
        }
        // These two rectangles, 270 and 190 px left of the right edge, are the ones OnTutButton
        // tests.
        if ((this.doingTut > 0) && GUI.Button(new Rect(Screen.width - 270, 0, size, size), this.scoopTex))
        {
            PlayerPrefs.SetInt("Scoop", 1);
        }
        if ((this.doingTut > 0) && GUI.Button(new Rect(Screen.width - 190, 0, size, size), this.cameraTex))
        {
            // Toggles pause: timeScale 0 makes Time.deltaTime zero, so LateUpdate's damped
            // rotation and height stop changing until the button is pressed again.
            this.cameraPres = (this.cameraPres != 0) ? 0 : 1;
            if (this.cameraPres != 0)
            {
                Time.timeScale = 0f;
            }
            else
            {
                Time.timeScale = 1f;
            }
        }
    }

    public virtual void LateUpdate()
    {
        // target only gates this method; the camera actually follows an entry of targets.
        if (!this.target)
        {
            return;
        }
        int touchCount = Input.touchCount;
        for (int i = 0; i < touchCount; i++)
        {
            Touch touch = Input.GetTouch(i);
            Vector2 deltaPosition = touch.deltaPosition;
            if ((touch.position.x > 150f) && (touch.position.y > 150f))
            {
                this.startAngleIter = 0;
            }
            // Any new touch but one on a tutorial button hides the main overlays, opens the level menu
            // and ends the tutorial; the mouse branch below does the same on non-mobile platforms.
            if ((touch.phase == TouchPhase.Began) && !this.OnTutButton(touch.position))
            {
                this.mainGUI0.enabled = false;
                this.mainGUI1.enabled = false;
                this.mainGUI2.enabled = false;
                this.mainGUI3.enabled = false;
                this.smallSignGUI.enabled = false;
                this.largeSign = 1;
                if (this.doingTut > 0)
                {
                    for (int j = 0; j < this.tutGuiTex.Length; j++)
                    {
                        this.tutGuiTex[j].enabled = false;
                    }
                    this.smallSignGUI.enabled = false;
                }
                this.doingTut = 0;
            }
            // Vertical swipes in the bottom-right strip (200 px wide, 128 px high, measured from
            // the bottom) set full forward or reverse throttle for this frame.
            if ((touch.position.x > (Screen.width - 200)) && (touch.position.y < 128f))
            {
                if (touch.deltaPosition.y > 0f)
                {
                    this.throttle = 1f;
                }
                if (touch.deltaPosition.y < 0f)
                {
                    this.throttle = -1f;
                }
            }
        }
        if (((Application.platform != RuntimePlatform.IPhonePlayer) && (Application.platform != RuntimePlatform.Android)) && Input.GetMouseButtonDown(0) && !this.OnTutButton(new Vector2(Input.mousePosition.x, Input.mousePosition.y)))
        {
            this.mainGUI0.enabled = false;
            this.mainGUI1.enabled = false;
            this.mainGUI2.enabled = false;
            this.mainGUI3.enabled = false;
            this.smallSignGUI.enabled = false;
            this.largeSign = 1;
            if (this.doingTut > 0)
            {
                for (int i = 0; i < this.tutGuiTex.Length; i++)
                {
                    this.tutGuiTex[i].enabled = false;
                }
                this.smallSignGUI.enabled = false;
            }
            this.doingTut = 0;
        }
        // The large sign shows only while doingTut is 0, that is after the first press and outside
        // the tutorial.
        this.largeSignGUI.enabled = this.doingTut == 0;
        PlayerPrefs.SetInt("mainGUI0disabled", this.mainGUI0.enabled ? 0 : 1);
        float inc2 = Screen.width >= 970 ? 6f : 4.4f;
        int p2 = (int) (inc2 * PlayerPrefs.GetFloat("throttleAng"));
        // mainGUIinit 1 pins the orbit angle to 0; at 0 the camera spins 1 degree per frame. Any
        // other value keeps the last angle.
        if (this.mainGUIinit == 1)
        {
            this.angle = 0f;
        }
        if (this.mainGUIinit == 0)
        {
            this.angle += 1f;
        }
        int finished = PlayerPrefs.GetInt("finished");
        // Once finished is set, throttle is zeroed without being written, so the PlayerPrefs value
        // keeps its last setting. Otherwise it is published and then decays by 10% per frame: 1,
        // 0.9, 0.81 and so on.
        if (finished != 0)
        {
            this.throttle = 0f;
        }
        else
        {
            PlayerPrefs.SetFloat("throttle", this.throttle);
            this.throttle *= 0.9f;
        }
        // Each target is followed for 601 frames before the index advances and wraps to 0, so
        // targets must be non-empty. The frame that switches still uses the old target.
        Transform followTarget = this.targets[this.bullDzExcTexIdx];
        this.bullDzExcTexIdxIter++;
        if (this.bullDzExcTexIdxIter > 600)
        {
            this.bullDzExcTexIdx++;
            this.bullDzExcTexIdxIter = 0;
            if (this.bullDzExcTexIdx >= this.targets.Length)
            {
                this.bullDzExcTexIdx = 0;
            }
        }
        float wantedRotationAngle = followTarget.eulerAngles.y + this.angle;
        // viewMode 1 ignores the target's heading and orbits at the absolute angle.
        if (this.viewMode == 1)
        {
            wantedRotationAngle = this.angle;
        }
        float wantedHeight = followTarget.position.y + this.height;
        float currentRotationAngle = this.transform.eulerAngles.y;
        float currentHeight = this.transform.position.y;
        // The blend factor is damping times frame time: with rotationDamping 3 at 60 fps, the
        // camera covers 5% of the remaining angle each frame.
        currentRotationAngle = Mathf.LerpAngle(currentRotationAngle, wantedRotationAngle, this.rotationDamping * Time.deltaTime);
        Quaternion currentRotation = Quaternion.Euler(0f, currentRotationAngle, 0f);
        float d = this.distance;
        currentHeight = Mathf.Lerp(currentHeight, wantedHeight, this.heightDamping * Time.deltaTime);
        // The intro fly-in starts 100 units out and closes 0.2 per frame, for example 80 at frame
        // 100, and stops at 20 after 400 frames.
        if (this.mainGUIinit == 0)
        {
            d = 100f - this.distIter;
            this.distIter += 0.2f;
            if (d < 20f)
            {
                d = 20f;
            }
            // The camera is raised to a height of 10 before being moved, and its height is damped
            // from there, so the intro view stays raised.
            if (this.transform.position.y < 10f)
            {
                Vector3 raised = this.transform.position;
                raised.y = 10f;
                this.transform.position = raised;
                currentHeight = Mathf.Lerp(raised.y, wantedHeight, this.heightDamping * Time.deltaTime);
            }
        }
        // Places the camera at the target, backs it off d units along the damped heading, then
        // overrides its height before aiming at the target.
        this.transform.position = followTarget.position;
        this.transform.position -= currentRotation * Vector3.forward * d;
        Vector3 pos = this.transform.position;
        pos.y = currentHeight;
        this.transform.position = pos;
        this.transform.LookAt(followTarget);
    }

    // While the tutorial shows, a press on its scoop or camera button (drawn by OnGUI after
    // LateUpdate) is left to that button and does not end the tutorial.
    private bool OnTutButton(Vector2 point)
    {
        int size = (Screen.width >= 970) ? 64 : 48;
        // Touch and mouse positions count y from the bottom, while GUI rectangles count from the
        // top. At 800 px height a press at y 780 becomes 20, inside the button row.
        point.y = Screen.height - point.y;
        return (this.doingTut > 0) && (new Rect(Screen.width - 270, 0, size, size).Contains(point) || new Rect(Screen.width - 190, 0, size, size).Contains(point));
    }

    /// <summary>
    /// Has no body; Unity's Start, OnGUI and LateUpdate messages drive all behaviour here.
    /// </summary>
    public virtual void Main()
    {
    }
}
