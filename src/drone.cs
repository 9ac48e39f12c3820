/*
 * Flies one aircraft, the instance whose id matches the PlayerPrefs "playerid", and runs its two
 * missiles, tracer bullets, minimap and HUD. Update turns tilt (accelerometer on mobile, arrow
 * axes elsewhere) into Euler angles through fHysterFilter, then moves the CharacterController in
 * proportion to accumulated throttle. OnGUI turns button presses into the FireMissile/FireBullet
 * flags and checks and clears them in the same call, starting the firing and tracing counters that
 * Update then advances frame by frame. LateUpdate picks the unburned troll nearest a point ahead
 * of the craft, places the lock markers and rewrites mlock, which the missile homing in Update
 * reads on the next frame. Kill counts and mode switches are shared through PlayerPrefs, and
 * burned, mlock and bulletHoles are parallel to trolls. Start must run first to cache rest
 * positions and build the route arrows.
 */
using System;
using UnityEngine;

[Serializable]
[RequireComponent(typeof(CharacterController))]
public class drone : MonoBehaviour
{
    public float steer = 0;
    /// <summary>
    /// Per-frame throttle step: on mobile it is read from PlayerPrefs "throttle", elsewhere from
    /// the Vertical axis.
    /// </summary>
    public float throttle = 0;
    public float throttleLast = 0;
    public float ang = 0;
    public Vector3 yblend = Vector3.up;
    public float steerb = 0;
    /// <summary>
    /// Running sum of throttle, kept strictly between 0 and 80 by Update; it scales both flight
    /// speed and missile speed.
    /// </summary>
    public float totalThRot = 0;
    /// <summary>
    /// Only the instance whose id equals PlayerPrefs "playerid" reads input, tilts and moves; the
    /// others still animate flaps, gear, missiles and tracers.
    /// </summary>
    public int id = 0;
    public float height;
    public Vector3 v;
    /// <summary>
    /// Sets the altitude ceiling: the player is pushed back down to 40 * level.
    /// </summary>
    public int level;
    public int statsPres = 0;
    /// <summary>
    /// Minimap scale; Start multiplies it by 0.4 on screens narrower than 970 pixels.
    /// </summary>
    public float zfactor = 1.0f;
    public Texture2D tankTexture;
    public Texture2D jeepTexture;
    public Texture2D hmmvvTexture;
    public Texture2D bunkerTexture;
    public Texture2D buildingTexture;
    public Texture2D howitzerTexture;
    public Texture2D ownShipTex;
    public Texture2D airfield;
    public Texture2D enemyTex;
    public Texture2D checkListTex;
    /// <summary>
    /// Tilt angles smoothed by fHysterFilter; tilt1 and tilt2 are their further-smoothed forms that
    /// drive pitch, yaw and roll.
    /// </summary>
    public float a = 0;
    public float b = 0;
    public float tilt1 = 0;
    public float tilt2 = 0;
    /// <summary>
    /// Desktop only: these add up the negated axis input every frame, so holding a key keeps the
    /// tilt target growing.
    /// </summary>
    public float totala = 0;
    public float totalb = 0;
    /// <summary>
    /// Grows by one per frame for each incoming transform within 10 units; at 256 the game-over GUI
    /// shows and throttle is zeroed.
    /// </summary>
    public int damage = 0;
    public Transform[] incoming;
    /// <summary>
    /// Nonzero means airborne: gear retracts and full velocity applies; zero scales velocity by 0.1
    /// and lowers the gear.
    /// </summary>
    public int flying = 1;
    public int soaring = 0;
    public int soaringIter = 0;
    public int flapping = 0;
    public int flappingIter = 0;
    /// <summary>
    /// Two launch slots, indexed the same as missiles, missileAttach, firem and smokem; firingIter
    /// counts frames since a slot was reset.
    /// </summary>
    public int[] firing;
    public int[] firingIter;
    public int missileLast = 0;
    public int tracing = 0;
    public int tracingIter = 0;
    public Transform[] bullets;
    /// <summary>
    /// Rest local positions of the bullets, filled in Start; it must be at least as long as
    /// bullets.
    /// </summary>
    public Vector3[] posOrig;
    public Transform[] missileAttach;
    public GUITexture lockPlane0;
    public GUITexture lockPlane0b;
    public GUITexture lockPlane1;
    public GUITexture damageBar;
    public GUITexture missionComplete;
    public GUITexture targetAttained;
    public int targetAttainedIter = 0;
    public GUITexture gameOverGui;
    public Camera cam;
    public int atRunway = 0;
    public GUITexture missionTargets;
    public Transform runwayXform;
    public Transform fire;
    public Transform smoke;
    public Transform[] firem;
    public Transform[] smokem;
    public float speed = 0;
    public float ramp = 0.01f;
    public Transform[] flapsL;
    public Transform[] flapsR;
    public Transform[] landingGear;
    public Transform[] landingGearRender;
    public float landingGearAng = 0;
    public Transform[] trolls;
    /// <summary>
    /// These three arrays are indexed in step with trolls: mlock marks the troll currently locked,
    /// burned marks destroyed ones, bulletHoles counts tracer hits.
    /// </summary>
    public int[] mlock;
    public int[] burned;
    public int[] bulletHoles;
    public Transform[] missiles;
    /// <summary>
    /// Rest local positions of the missiles, restored after a missile hits.
    /// </summary>
    public Vector3[] missilesOrig;
    public Transform[] predator;
    public Transform[] reaper;
    public int amReaper = 0;
    /// <summary>
    /// Counts OnGUI calls so the model choice is re-applied only during the first 99 calls or while
    /// a menu is open.
    /// </summary>
    private int riter = 0;
    /// <summary>
    /// Number of route arrows placed in arrows by Start; arrows must have room for six per interior
    /// target point.
    /// </summary>
    public int narrows = 0;
    public GameObject[] arrows;
    public Transform[] target;
    public AudioClip SonicBoom;
    private AudioSource sonicBoom;
    public AudioClip MissileBoom;
    private AudioSource missileBoom;

    /// <summary>
    /// Dead-band filter: the result stays at mid while val lies within wid of it, otherwise mid
    /// shifts just far enough that val sits on the band edge. Example: mid 10, wid 1, val 13 gives
    /// dif 2 and returns 12; val 9.5 returns 10 unchanged.
    /// </summary>
    public virtual float fHysterFilter(float mid, float val, float wid)
    {
        float midr;
        midr = mid;
        if (val < (mid - wid))
        {
            float dif = (mid - wid) - val;
            midr = midr - dif;
        }
        else
        {
            if (val > (mid + wid))
            {
                float dif = val - mid - wid;
                midr = midr + dif;
            }
        }
        return midr;
    }

    public virtual void Start()
    {
        amReaper = PlayerPrefs.GetInt("amreaper");
        // Narrow screens get a smaller minimap scale and, in OnGUI, 48-pixel buttons instead of
        // 64.
        if (Screen.width < 970)
        {
            zfactor *= 0.4f;
        }
        if (amReaper != 0)
        {
            int i = 0;
            while (i < predator.Length)
            {
                predator[i].renderer.enabled = false;
                i++;
            }
            int j = 0;
            while (j < reaper.Length)
            {
                reaper[j].renderer.enabled = true;
                j++;
            }
        }
        if (amReaper == 0)
        {
            int k = 0;
            while (k < predator.Length)
            {
                predator[k].renderer.enabled = true;
                k++;
            }
            int l = 0;
            while (l < reaper.Length)
            {
                reaper[l].renderer.enabled = false;
                l++;
            }
        }
        // Clear the fire flags so a value left in PlayerPrefs from an earlier run does not fire on
        // the first frame.
        PlayerPrefs.SetInt("FireMissile", 0);
        PlayerPrefs.SetInt("FireBullet", 0);
        sonicBoom = (AudioSource)gameObject.AddComponent(typeof(AudioSource));
        sonicBoom.loop = false;
        sonicBoom.playOnAwake = false;
        sonicBoom.clip = SonicBoom;
        sonicBoom.volume = 1;
        missileBoom = (AudioSource)gameObject.AddComponent(typeof(AudioSource));
        missileBoom.loop = false;
        missileBoom.playOnAwake = false;
        missileBoom.clip = MissileBoom;
        missileBoom.volume = 1;
        int n;
        // Hide every tracer and remember where it rests, so each burst can restart from here.
        for (n = 0; n < bullets.Length; n++)
        {
            bullets[n].renderer.enabled = false;
            posOrig[n] = bullets[n].transform.localPosition;
        }
        int o;
        for (o = 0; o < missiles.Length; o++)
        {
            missilesOrig[o] = missiles[o].localPosition;
        }
        int p = 0;
        while (p < reaper.Length)
        {
            reaper[p].renderer.enabled = false;
            p++;
        }
        if (fire && smoke)
        {
            fire.particleEmitter.renderer.enabled = false;
            smoke.particleEmitter.renderer.enabled = false;
        }
        // Builds the route: for each interior target q, the neighbours q-1, q, q+1 define a
        // quadratic B-spline piece running from the midpoint of p0,p1 to the midpoint of p1,p2,
        // and arrows are dropped along it.
        if (target != null)
        {
            int q;
            // With fewer than three targets this loop does not run and no arrows are made.
            for (q = 1; q < target.Length - 1; q++)
            {
                float steps = 0.15f;
                float a_ = 0.1f;
                // a_ takes the values 0.1, 0.25, 0.4, 0.55, 0.7 and 0.85 before reaching 1.0 and
                // stopping, so each interior target adds six arrows.
                do
                {
                    // Clones the scene object named "zarrow"; such an object must exist for this
                    // to work.
                    GameObject tempo = (GameObject)Instantiate(GameObject.Find("zarrow"));
                    Vector3 p0 = target[q - 1].position;
                    Vector3 p1 = target[q].position;
                    Vector3 p2 = target[q + 1].position;
                    // Power-basis coefficients: P(t) = 0.5 * (a t^2 + b t + c), equal to 0.5 *
                    // ((1-t)^2 p0 + (1 + 2t - 2t^2) p1 + t^2 p2).
                    float ax = p0.x - 2 * p1.x + p2.x;
                    float bx = -2 * p0.x + 2 * p1.x;
                    float cx = p0.x + p1.x;
                    float ay = p0.y - 2 * p1.y + p2.y;
                    float by = -2 * p0.y + 2 * p1.y;
                    float cy = p0.y + p1.y;
                    float az = p0.z - 2 * p1.z + p2.z;
                    float bz = -2 * p0.z + 2 * p1.z;
                    float cz = p0.z + p1.z;
                    Vector3 Q = default(Vector3);
                    float N = 0.5f * a_ * a_;
                    float O = 0.5f * a_;
                    float P = 0.5f;
                    float Px = N * ax + O * bx + P * cx;
                    float Pz = N * az + O * bz + P * cz;
                    // Dx, Dy and Dz are weights, not axes: the tangent is t * a + 0.5 * b, the
                    // derivative of P(t).
                    float Dx = a_;
                    float Dy = 0.5f;
                    float Dz = 0;
                    float tx = Dx * ax + Dy * bx + Dz * cx;
                    float ty = Dx * ay + Dy * by + Dz * cy;
                    float tz = Dx * az + Dy * bz + Dz * cz;
                    Vector3 tvec = new Vector3(tx, ty, tz);
                    Vector3 direc = tvec.normalized;
                    Q.x = Px;
                    // Arrows sit at a fixed height of 0.5; only x and z come from the curve,
                    // though the tangent keeps its y part.
                    Q.y = 0.5f;
                    Q.z = Pz;
                    tempo.transform.position = Q;
                    tempo.transform.LookAt(Q + direc);
                    tempo.renderer.enabled = true;
                    arrows[narrows++] = tempo;
                }
                while ((a_ += steps) < 0.9);
            }
        }
        int r;
        // Second pass: each arrow except the last is stretched along z to reach the next one,
        // moved to the midpoint between them and turned to face it, so the arrows join into a
        // path. Example: arrows 10 apart get z scale 0.05 + 10.2 = 10.25.
        for (r = 0; r < narrows - 1; r++)
        {
            float tdist = 0.05f + 1.02f * ((arrows[r].transform.position - arrows[r + 1].transform.position).magnitude);
            Vector3 tscal = arrows[r].transform.localScale;
            tscal.z = tdist;
            arrows[r].transform.localScale = tscal;
            Vector3 tscal2 = arrows[r].transform.localScale;
            tscal2.x = 8;
            arrows[r].transform.localScale = tscal2;
            arrows[r].transform.position = (arrows[r].transform.position + arrows[r + 1].transform.position) * 0.5f;
            arrows[r].transform.LookAt(arrows[r + 1].transform.position);
        }
    }

    public virtual void OnGUI()
    {
        // riter rises on every call, so this block runs for the first 99 calls and afterwards only
        // while "doingMenu" is set.
        if ((riter += 1) < 100 || PlayerPrefs.GetInt("doingMenu") != 0)
        {
            amReaper = PlayerPrefs.GetInt("amreaper");
            if (amReaper != 0)
            {
                int i = 0;
                while (i < reaper.Length)
                {
                    reaper[i].renderer.enabled = true;
                    i++;
                }
                int j = 0;
                while (j < predator.Length)
                {
                    predator[j].renderer.enabled = false;
                    j++;
                }
            }
            if (amReaper == 0)
            {
                int k = 0;
                while (k < predator.Length)
                {
                    predator[k].renderer.enabled = true;
                    k++;
                }
                int l = 0;
                while (l < reaper.Length)
                {
                    reaper[l].renderer.enabled = false;
                    l++;
                }
            }
        }
        int rsc = Screen.width < 970 ? 48 : 64;
        // The checklist button toggles the stats panel and pauses time; Update and LateUpdate
        // return early while timeScale is near zero.
        if (PlayerPrefs.GetInt("textstats") != 0 && GUI.Button(new Rect(Screen.width - 33 - 3 * rsc, 0, rsc, rsc), checkListTex))
        {
            statsPres = (statsPres != 0) ? 0 : 1;
            if (statsPres != 0)
            {
                Time.timeScale = 0;
            }
            else
            {
                Time.timeScale = 1;
            }
        }
        // Pressing these only sets a flag; the flags are checked and cleared further down this
        // same method.
        if (GUI.Button(new Rect(Screen.width - 10 - rsc, Screen.height / 2 - rsc - 5, rsc, rsc), "Missile")) PlayerPrefs.SetInt("FireMissile", 1);
        if (GUI.Button(new Rect(Screen.width - 10 - rsc, Screen.height / 2 + 5, rsc, rsc), "Guns")) PlayerPrefs.SetInt("FireBullet", 1);
        if (statsPres != 0)
        {
            GUI.BeginGroup(new Rect(Screen.width / 2 - 200, 50, 400, 250));
            GUI.Box(new Rect(0, 0, 400, 250), string.Empty);
            GUI.Label(new Rect(20, 10, 96, 96), tankTexture);
            GUI.Label(new Rect(150, 10, 96, 96), hmmvvTexture);
            GUI.Label(new Rect(290, 10, 96, 96), jeepTexture);
            GUI.Label(new Rect(20, 125, 96, 96), buildingTexture);
            GUI.Label(new Rect(150, 125, 96, 96), bunkerTexture);
            GUI.Label(new Rect(290, 125, 96, 96), howitzerTexture);
            GUI.Label(new Rect(58, 101, 60, 30), PlayerPrefs.GetInt("tanksToast") + "/1");
            GUI.Label(new Rect(188, 101, 60, 30), PlayerPrefs.GetInt("hmmvvsToast") + "/1");
            GUI.Label(new Rect(328, 101, 60, 30), PlayerPrefs.GetInt("jeepsToast") + "/2");
            // The building count shown is capped at 6, the number required.
            GUI.Label(new Rect(58, 215, 60, 30), Mathf.Min(6, PlayerPrefs.GetInt("buildingsToast")) + "/6");
            GUI.Label(new Rect(188, 215, 60, 30), PlayerPrefs.GetInt("bunkersToast") + "/2");
            GUI.Label(new Rect(328, 215, 60, 30), PlayerPrefs.GetInt("howitzersToast") + "/2");
            GUI.EndGroup();
        }
        // All six target quotas met, using the same thresholds shown in the stats panel.
        if (PlayerPrefs.GetInt("tanksToast") >= 1 && PlayerPrefs.GetInt("hmmvvsToast") >= 1 && PlayerPrefs.GetInt("jeepsToast") >= 2 && PlayerPrefs.GetInt("buildingsToast") >= 6 && PlayerPrefs.GetInt("bunkersToast") >= 2 && PlayerPrefs.GetInt("howitzersToast") >= 2)
        {
            // atRunway latches to 1 once the craft comes within 250 units of the runway; nothing
            // here resets it.
            if ((runwayXform.position - transform.position).magnitude < 250)
            {
                atRunway = 1;
            }
            if (atRunway != 0)
            {
                missionComplete.enabled = true;
                missionTargets.enabled = false;
                if (GUI.Button(new Rect(Screen.width / 2 - 100, Screen.height / 2 + Screen.height / 8, 200, 40), "Return To Home Screen"))
                {
                    Application.LoadLevel("HoverPodGUI");
                }
            }
            else
            {
                missionTargets.enabled = true;
            }
        }
        if (PlayerPrefs.GetInt("mapview") != 0)
        {
            GUI.BeginGroup(new Rect(0, 0.7f * Screen.height, 0.3f * Screen.width, 0.3f * Screen.height));
            GUI.Box(new Rect(0, 0, 0.3f * Screen.width, 0.3f * Screen.height), string.Empty);
            // maxr is the distance to the farthest unburned troll, so that troll lands screenFact
            // pixels from the minimap centre.
            float maxr = 0;
            int k;
            for (k = 0; k < trolls.Length; k++)
            {
                if (burned[k] == 0)
                {
                    Vector3 ss_ = trolls[k].position - transform.position;
                    float r_ = ss_.magnitude;
                    if (r_ > maxr)
                    {
                        maxr = r_;
                    }
                }
            }
            // No unburned trolls (or none at all) leaves maxr near zero; the runway distance is
            // used instead to avoid dividing by zero.
            if (maxr < 0.0001f)
            {
                maxr = (runwayXform.position - transform.position).magnitude;
            }
            // Example: zfactor 1 with missionTargets shown gives 300; a troll 500 units east with
            // maxr 1000 is drawn 150 pixels right of centre.
            float screenFact = zfactor * 1500;
            if (missionTargets.enabled)
            {
                screenFact *= 0.2f;
            }
            int l;
            for (l = 0; l < trolls.Length; l++)
            {
                if (burned[l] == 0)
                {
                    Vector3 ss = trolls[l].position - transform.position;
                    float sx = ss.x * screenFact / maxr;
                    // z is negated because GUI y grows downward, so world north is drawn up.
                    float sz = -ss.z * screenFact / maxr;
                    GUI.Label(new Rect((float)(0.15 * Screen.width - 8 + sx), (float)(sz + 0.15 * Screen.height - 8), 16, 16), enemyTex);
                }
            }
            Vector3 sss = runwayXform.position - transform.position;
            float sx2 = sss.x * screenFact / maxr;
            float sz2 = -sss.z * screenFact / maxr;
            GUI.Label(new Rect((float)(0.15 * Screen.width - 8 + sx2), (float)(sz2 + 0.15 * Screen.height - 8), 16, 16), airfield);
            Matrix4x4 matrixBackup = GUI.matrix;
            Vector2 pivot = default(Vector2);
            Rect ownShipRect = new Rect((float)(0.15 * Screen.width - 8), (float)(0.15 * Screen.height - 8), 16, 16);
            pivot.x = ownShipRect.x + (ownShipRect.width * 0.5f);
            pivot.y = ownShipRect.y + (ownShipRect.height * 0.5f);
            // Rotates the own-ship icon by the heading in degrees (atan2 of forward x over z,
            // times 180/pi) about its centre; the saved matrix is restored so later GUI is not
            // rotated.
            GUIUtility.RotateAroundPivot((float)(57.29583 * Mathf.Atan2(transform.forward.x, transform.forward.z)), pivot);
            GUI.DrawTexture(ownShipRect, ownShipTex);
            GUI.matrix = matrixBackup;
            GUI.EndGroup();
        }
        if (damageBar)
        {
            // Bar width is 128 - damage / 2 with integer division, floored at 0; damage 100 gives
            // 78, damage 256 gives 0.
            int sy = Mathf.Max(0, 128 - damage / 2);
            Rect inset = damageBar.pixelInset;
            inset.width = sy;
            damageBar.pixelInset = inset;
            if (damage >= 256)
            {
                gameOverGui.enabled = true;
                if (fire && smoke)
                {
                    fire.particleEmitter.renderer.enabled = true;
                    smoke.particleEmitter.renderer.enabled = true;
                }
            }
        }
        if (PlayerPrefs.GetInt("FireMissile") != 0)
        {
            // A missile launches from slot missileLast only if that slot is idle and the other
            // slot's counter has passed 20; the slot then alternates. The flag is cleared either
            // way, so a press made during the wait is dropped.
            if (firingIter[(missileLast + 1) % 2] > 20 && firing[missileLast] == 0)
            {
                firing[missileLast] = 1;
                firingIter[missileLast] = 0;
                missileLast = (missileLast + 1) % 2;
                missileBoom.Play();
            }
            PlayerPrefs.SetInt("FireMissile", 0);
        }
        if (PlayerPrefs.GetInt("FireBullet") != 0)
        {
            // A burst starts only once the previous one has run more than 30 frames.
            if (tracingIter > 30)
            {
                tracing = 1;
                tracingIter = 0;
            }
            PlayerPrefs.SetInt("FireBullet", 0);
        }
    }

    public virtual void Update()
    {
        if (Time.timeScale < 0.0001f) return;
        CharacterController controller = (CharacterController)GetComponent(typeof(CharacterController));
        // The "target attained" notice hides 120 frames after the last kill, which resets this
        // counter.
        if ((targetAttainedIter += 1) == 120)
        {
            targetAttained.enabled = false;
        }
        if (PlayerPrefs.GetInt("playerid") == id)
        {
            // Publishes throttle for other readers, scaled so the 0 to 80 range maps to about 0 to
            // 20.5.
            PlayerPrefs.SetFloat("throttleAng", totalThRot / 3.9f);
            if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
            {
                Vector3 accel = Input.acceleration;
                // In right landscape the device axes are reversed, so x and y are negated to keep
                // tilt directions consistent.
                if (Screen.orientation == ScreenOrientation.LandscapeRight)
                {
                    accel.x = -accel.x;
                    accel.y = -accel.y;
                }
                // Roll and pitch of the device in degrees, filtered with a 1-degree dead band so
                // small jitter is ignored.
                a = fHysterFilter(a, (float)(57.29578 * Mathf.Atan2(accel.x, -accel.z)), 1);
                b = fHysterFilter(b, (float)(57.29578 * Mathf.Atan2(accel.y, -accel.z)), 1);
                // tilt1 = 0.5 * tilt1 + a settles at 2a for steady a.
                tilt1 = 0.5f * tilt1 + 1 * a;
                tilt2 = 0.5f * tilt2 + 1 * b;
                throttle = PlayerPrefs.GetFloat("throttle");
            }
            else
            {
                throttle = Input.GetAxis("Vertical");
                transform.RotateAround(transform.position, transform.forward, 30 * steer);
                totala += -Input.GetAxis("Vertical");
                totalb += -Input.GetAxis("Horizontal");
                a = fHysterFilter(a, totala, 3);
                b = fHysterFilter(b, totalb, 3);
                // Here tilt1 settles at -a and tilt2 at b.
                tilt1 = 0.5f * tilt1 - 0.5f * a;
                tilt2 = 0.5f * tilt2 + 0.5f * b;
            }
        }
        // A step that would leave the open range 0 to 80 is skipped, not clamped: at 79.5 a
        // throttle of 1 leaves it at 79.5.
        if (totalThRot + throttle < 80 && totalThRot + throttle > 0)
        {
            totalThRot += throttle;
        }
        if (damage >= 256)
        {
            totalThRot = 0;
        }
        if (throttle > 0.01f)
        {
            throttleLast = throttle;
        }
        throttleLast *= 0.99f;
        Vector3 moveDirection = Vector3.zero;
        int finished = PlayerPrefs.GetInt("finished");
        if (finished != 0)
        {
            // After "finished" is set the throttle decays by 1% per frame.
            totalThRot *= 0.99f;
        }
        if (PlayerPrefs.GetInt("playerid") == id)
        {
            // Pitch and roll are set absolutely from tilt, while yaw changes by -0.02 * tilt2 each
            // frame, so a steady bank keeps turning the craft.
            float fa = 0.15f * tilt1;
            Vector3 angles = gameObject.transform.localEulerAngles;
            angles.x = fa;
            gameObject.transform.localEulerAngles = angles;
            float fb = (gameObject.transform.localEulerAngles.y + -0.02f * tilt2);
            angles = gameObject.transform.localEulerAngles;
            angles.y = fb;
            gameObject.transform.localEulerAngles = angles;
            float fc = 0.4f * tilt2;
            angles = gameObject.transform.localEulerAngles;
            angles.z = fc;
            gameObject.transform.localEulerAngles = angles;
            Vector3 forward = gameObject.transform.TransformDirection(Vector3.forward);
            Vector3 up = gameObject.transform.TransformDirection(Vector3.up);
            // Velocity runs along the nose with a slight downward push; speed raises it from its
            // base of 20.
            v = (20 + 20 * speed) * forward - 2 * up;
            if (gameObject.transform.position.y > 40f * level)
            {
                Vector3 pos = gameObject.transform.position;
                pos.y = 40f * level;
                gameObject.transform.position = pos;
            }
            if (flying == 0)
            {
                v *= 0.1f;
            }
            // Movement scales with accumulated throttle: totalThRot 50 with speed 0 moves about 2
            // units along the nose per frame, plus a constant 0.1 sink.
            moveDirection += (totalThRot * 0.002f * v);
            height += 0.03f * v.y;
            moveDirection.y += -0.1f;
        }
        // Positive tilt2 deflects only the left flaps and negative tilt2 only the right; flapsR is
        // indexed by the flapsL count, so it must be at least as long.
        int fl;
        for (fl = 0; fl < flapsL.Length; fl++)
        {
            float fb = 1.1f * tilt2;
            float fc;
            if (fb < 0) fb = 0;
            fc = -1.1f * tilt2;
            if (fc < 0) fc = 0;
            Vector3 angles = flapsL[fl].localEulerAngles;
            angles.x = fb;
            flapsL[fl].localEulerAngles = angles;
            angles = flapsR[fl].localEulerAngles;
            angles.x = fc;
            flapsR[fl].localEulerAngles = angles;
        }
        // The gear angle moves 0.4 degrees per frame between 0 and 90, taking 225 frames end to
        // end; above 60 the gear models are hidden.
        if (flying != 0)
        {
            landingGearAng += 0.4f;
            if (landingGearAng > 90)
            {
                landingGearAng = 90;
            }
        }
        else
        {
            landingGearAng -= 0.4f;
            if (landingGearAng < 0)
            {
                landingGearAng = 0;
            }
        }
        Vector3 gearAngles = landingGear[0].localEulerAngles;
        gearAngles.x = landingGearAng;
        landingGear[0].localEulerAngles = gearAngles;
        gearAngles = landingGear[1].localEulerAngles;
        gearAngles.x = -landingGearAng;
        landingGear[1].localEulerAngles = gearAngles;
        if (landingGearAng > 60)
        {
            landingGearRender[0].renderer.enabled = false;
            landingGearRender[1].renderer.enabled = false;
        }
        else
        {
            landingGearRender[0].renderer.enabled = true;
            landingGearRender[1].renderer.enabled = true;
        }
        int i;
        // Each slot is simulated only when both its exhaust fire and smoke are assigned.
        for (i = 0; i < 2; i++)
        {
            if (firem[i] && smokem[i])
            {
                firingIter[i] = firingIter[i] + 1;
                // A missile flies for up to 200 frames after launch.
                if (firing[i] != 0 && (firingIter[i] < 200))
                {
                    firem[i].particleEmitter.renderer.enabled = true;
                    smokem[i].particleEmitter.renderer.enabled = true;
                    float md = 100000;
                    int lock_ = -1;
                    int k;
                    // Homes on the nearest troll that LateUpdate marked as locked and that is not
                    // burned; with none found the missile keeps its own heading.
                    for (k = 0; k < trolls.Length; k++)
                    {
                        float d = (trolls[k].position - missiles[i].position).magnitude;
                        if (mlock[k] != 0 && burned[k] == 0 && !(d >= md))
                        {
                            md = d;
                            lock_ = k;
                        }
                    }
                    Vector3 v = default(Vector3);
                    if (lock_ >= 0)
                    {
                        v = trolls[lock_].position - missiles[i].position;
                        // Aims one unit above the troll.
                        v.y = v.y + 1;
                        v = v.normalized;
                    }
                    else
                    {
                        v = missiles[i].forward;
                    }
                    // Early frames keep the missile mostly on its current heading; the blends
                    // compound, so at frame 10 only about 1.5% of the weight goes to the target
                    // direction.
                    if (firingIter[i] < 50) v = 0.5f * v + 0.5f * missiles[i].forward;
                    if (firingIter[i] < 30) v = 0.3f * v + 0.7f * missiles[i].forward;
                    if (firingIter[i] < 15) v = 0.1f * v + 0.9f * missiles[i].forward;
                    v = v.normalized;
                    // Speed grows with throttle and flight time, capped at 4: totalThRot 40 at
                    // frame 20 gives 2 + 1 = 3 units per frame.
                    float step = Mathf.Min(4, 0.05f * totalThRot + (firingIter[i] * 0.05f));
                    missiles[i].position = missiles[i].position + step * v;
                    // An unlocked missile moves one extra unit per frame.
                    if (lock_ < 0) missiles[i].position = missiles[i].position + 1 * v;
                    missiles[i].LookAt(missiles[i].position + 18 * v);
                    int n;
                    for (n = 0; n < trolls.Length; n++)
                    {
                        // A missile within 12 units of any troll ends its flight; only an unburned
                        // troll is destroyed and counted.
                        if (!((trolls[n].position - missiles[i].position).magnitude >= 12))
                        {
                            if (burned[n] == 0)
                            {
                                burned[n] = 1;
                                PlayerPrefs.SetInt("trollsToast", 1 + PlayerPrefs.GetInt("trollsToast"));
                                PlayerPrefs.SetInt("trollsToast" + n.ToString(), 1);
                                // The per-type key is the troll's name plus "sToast", so a troll
                                // named "tank" raises the "tanksToast" count that OnGUI checks.
                                PlayerPrefs.SetInt(trolls[n].name + "sToast", 1 + PlayerPrefs.GetInt(trolls[n].name + "sToast"));
                                // The missile returns to its rest pose; LateUpdate snaps it to its
                                // attach point once the slot is idle.
                                missiles[i].localPosition = missilesOrig[i];
                                Quaternion fa = missiles[i].localRotation;
                                fa.eulerAngles = Vector3.zero;
                                missiles[i].localRotation = fa;
                                sonicBoom.Play();
                                targetAttained.enabled = true;
                                targetAttainedIter = 0;
                            }
                            // Jumps the counter to 195 so the flight ends within five frames.
                            firingIter[i] = 195;
                        }
                    }
                }
                else
                {
                    // After destruction the exhaust is left as it is instead of being hidden.
                    if (damage < 256)
                    {
                        firem[i].particleEmitter.renderer.enabled = false;
                        smokem[i].particleEmitter.renderer.enabled = false;
                    }
                    firing[i] = 0;
                }
                // Idle counters also wrap back to 0 after 220 frames.
                if (firingIter[i] > 220)
                {
                    firem[i].particleEmitter.renderer.enabled = false;
                    smokem[i].particleEmitter.renderer.enabled = false;
                    firingIter[i] = 0;
                    firing[i] = 0;
                }
            }
        }
        tracingIter++;
        if (tracing != 0 && (tracingIter < 30))
        {
            int l;
            for (l = 0; l < bullets.Length; l++)
            {
                // Tracer l is launched at frame 4l, so with bursts lasting 30 frames, tracers from
                // index 8 onward never launch.
                if (tracingIter == 4 * l)
                {
                    bullets[l].renderer.enabled = true;
                    Quaternion fa = bullets[l].localRotation;
                    fa.eulerAngles = Vector3.zero;
                    bullets[l].localRotation = fa;
                    bullets[l].transform.localPosition = posOrig[l];
                }
                if (tracingIter > 4 * l)
                {
                    // Launched tracers move 8 units per frame along their forward axis.
                    bullets[l].transform.position = bullets[l].transform.position + 8 * bullets[l].transform.forward;
                }
                int o;
                for (o = 0; o < trolls.Length; o++)
                {
                    if (!((trolls[o].position - bullets[l].position).magnitude >= 10))
                    {
                        // A target burns on its seventh hit, and is counted then only; every
                        // frame a tracer is within 10 units counts as one hit.
                        if ((bulletHoles[o] = bulletHoles[o] + 1) > 6 && burned[o] == 0)
                        {
                            burned[o] = 1;
                            PlayerPrefs.SetInt("trollsToast", 1 + PlayerPrefs.GetInt("trollsToast"));
                            PlayerPrefs.SetInt("trollsToast" + o.ToString(), 1);
                            PlayerPrefs.SetInt(trolls[o].name + "sToast", 1 + PlayerPrefs.GetInt(trolls[o].name + "sToast"));
                            bullets[l].localPosition = posOrig[l];
                            Quaternion fa = bullets[l].localRotation;
                            fa.eulerAngles = Vector3.zero;
                            bullets[l].localRotation = fa;
                            sonicBoom.Play();
                            targetAttained.enabled = true;
                            targetAttainedIter = 0;
                        }
                    }
                }
            }
        }
        // At the end of a burst all tracers are hidden.
        if (tracingIter == 30)
        {
            int l;
            for (l = 0; l < bullets.Length; l++)
            {
                bullets[l].renderer.enabled = false;
            }
        }
        CollisionFlags flags = controller.Move(moveDirection);
        // Keeps the craft at least 1 unit above the ground plane.
        if (transform.position.y < 1)
        {
            Vector3 pos = transform.position;
            pos.y = 1;
            transform.position = pos;
        }
        if (incoming != null)
        {
            int g;
            for (g = 0; g < incoming.Length; g++)
            {
                // Each incoming transform within 10 units adds one damage per frame, so 256 frames
                // of contact reach the game-over level.
                if (!((transform.position - incoming[g].position).magnitude >= 10))
                {
                    damage++;
                }
            }
        }
    }

    public virtual void LateUpdate()
    {
        if (Time.timeScale < 0.0001f) return;
        // Missiles not in flight are snapped to their attach points after all movement, so they
        // stay fixed to the airframe.
        if (firing[0] == 0)
        {
            missiles[0].transform.position = missileAttach[0].position;
            missiles[0].transform.rotation = missileAttach[0].rotation;
        }
        if (firing[1] == 0)
        {
            missiles[1].transform.position = missileAttach[1].position;
            missiles[1].transform.rotation = missileAttach[1].rotation;
        }
        float mindist = 100000;
        int i = 0;
        int k;
        for (k = 0; k < trolls.Length; k++)
        {
            // Chooses the unburned troll nearest a point 60 units ahead of the nose; if none is
            // unburned, i stays 0 and mindist stays 100000, which hides the markers below. trolls
            // must not be empty.
            float d = (trolls[k].position - (transform.position + 60 * transform.forward)).magnitude;
            if (burned[k] == 0 && !(d >= mindist))
            {
                mindist = d;
                i = k;
            }
        }
        if (PlayerPrefs.GetInt("doingMenu") != 0 && PlayerPrefs.GetInt("selectedF") < 4) return;
        Vector3 look = trolls[i].position - transform.position;
        look.y = look.y + 1;
        look = look.normalized;
        Vector3 lock0 = lockPlane0.transform.position;
        // Screen position divided by screen size gives the 0 to 1 viewport coordinates that
        // GUITexture positions use.
        lock0.x = cam.WorldToScreenPoint(trolls[i].position).x / Screen.width;
        lock0.y = cam.WorldToScreenPoint(trolls[i].position).y / Screen.height;
        lockPlane0.transform.position = lock0;
        lockPlane0b.transform.position = lockPlane0.transform.position;
        Vector3 lock1 = lockPlane1.transform.position;
        // The second marker sits 20 units from the craft toward the troll, one unit above it.
        lock1.x = cam.WorldToScreenPoint(transform.position + look * 20).x / Screen.width;
        lock1.y = cam.WorldToScreenPoint(transform.position + look * 20).y / Screen.height;
        lockPlane1.transform.position = lock1;
        float rr = 0.05f;
        // The capture radius widens from 0.05 to 0.2 once locked, so a lock holds through small
        // aiming drift.
        if (mlock[i] != 0) rr = 0.2f;
        bool near = (lockPlane1.transform.position - lockPlane0.transform.position).magnitude < rr;
        bool closeenough = (lockPlane1.transform.position - lockPlane0.transform.position).magnitude < 0.3f;
        // plane0 shows while aiming and plane0b once near; all markers hide beyond 900 units or
        // when the markers are 0.3 or more apart.
        lockPlane0.enabled = mindist < 900 && !near && closeenough;
        lockPlane0b.enabled = mindist < 900 && near && closeenough;
        lockPlane1.enabled = mindist < 900 && closeenough;
        // At most one troll is locked at a time: all entries are cleared, then only the chosen
        // troll may be set.
        int j;
        for (j = 0; j < trolls.Length; j++)
        {
            mlock[j] = 0;
        }
        mlock[i] = (near) ? 1 : 0;
    }
}
