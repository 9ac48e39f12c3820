// The host's part, which Unity's player and its scenes play in the engine: builds one of the scenes
// in code from the scripts in src/ (blank placeholders for art and sound), then reads commands from
// standard input, one a line, runs frames through the engine stand-in and prints what the screen shows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;

/// <summary>
/// Holds one scene at a time. Load calls Engine.Clear and empties materials before it builds, and
/// Run changes the static Screen, Input, Application and PlayerPrefs values that the next frames
/// read.
/// </summary>
public static class Play
{
    /// <summary>
    /// Mat fills this list so that Show can print each scrolling material's texture offset. Load
    /// empties it so that no material from an earlier scene is listed.
    /// </summary>
    static readonly List<Material> materials = new List<Material>();

    public static int Main(string[] args)
    {
        // Load runs only when there is exactly one argument, because of the short-circuit. A
        // missing, extra or unknown scene name gives the usage line and exit code 1.
        if (args.Length != 1 || !Load(args[0]))
        {
            Console.WriteLine("usage: Play menu|construction|crane|drone");
            return 1;
        }
        string line;
        // Reads until the end of input. Run's output already ends in a newline or is empty, so it
        // is written as it is.
        while ((line = Console.ReadLine()) != null)
            Console.Write(Run(line));
        return 0;
    }

    // Builds the scene of that name; false for a name it doesn't know.
    public static bool Load(string scene)
    {
        // With the invariant culture, the "0.##" formats, Vector3 and Rect printing, and the
        // int.TryParse in pref all use a dot decimal whatever the machine's locale, so 1.5 never
        // prints as 1,5.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Engine.Clear();
        materials.Clear();
        switch (scene)
        {
            case "menu": Menu(); return true;
            case "construction": Construction(); return true;
            case "crane": Crane(); return true;
            case "drone": Drone(); return true;
        }
        return false;
    }

    // Runs one command and returns what it prints.
    public static string Run(string line)
    {
        string[] w = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
        // A blank line or a line starting with # prints nothing.
        if (w.Length == 0 || w[0].StartsWith("#")) return "";
        if (!arity.TryGetValue(w[0], out int need)) return "unknown command: " + w[0] + "\n";
        // Arity is a minimum, so extra words are ignored. Example: "frames" alone gives "frames
        // takes 1 values".
        if (w.Length - 1 < need) return w[0] + " takes " + need + " values\n";
        // n[0] is the word after the command. A word that is not a number becomes NaN instead of
        // failing, so commands such as platform and axis read their name from w[1] and skip n[0].
        float[] n = w.Skip(1).Select(s => float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : float.NaN).ToArray();
        switch (w[0])
        {
            // The cast truncates toward zero: "screen 800.7 600" gives a width of 800.
            case "screen": Screen.width = (int)n[0]; Screen.height = (int)n[1]; break;
            // Any word other than android selects WindowsPlayer.
            case "platform": Application.platform = w[1] == "android" ? RuntimePlatform.Android : RuntimePlatform.WindowsPlayer; break;
            case "mouse": Input.mousePosition = new Vector3(n[0], n[1], 0); break;
            // This only sets the flag and runs no frame. A later frames or click command runs the
            // frame that sees it.
            case "down": Input.mouseButtonDown = true; break;
            case "up": Input.mouseButtonUp = true; break;
            // The press comes on one frame and the release on the next, so a click always advances
            // two frames. The mouse stays at the clicked point afterwards.
            case "click":
                Input.mousePosition = new Vector3(n[0], n[1], 0);
                Input.mouseButtonDown = true;
                Engine.Frame();
                Input.mouseButtonUp = true;
                Engine.Frame();
                break;
            case "touch":
                // Each touch is added with phase Began. Nothing here removes earlier touches from
                // the list.
                Input.touches.Add(new Touch { position = new Vector2(n[0], n[1]), deltaPosition = new Vector2(n[2], n[3]), phase = TouchPhase.Began });
                break;
            case "tilt": Input.acceleration = new Vector3(n[0], n[1], n[2]); break;
            // The axis name is w[1] and its value is n[1], the third word.
            case "axis": Input.axes[w[1]] = n[1]; break;
            case "pref":
                // A whole number is stored as an int, anything else as a float. Example: "pref
                // level 2" stores int 2, "pref vol 0.5" stores 0.5f, and "pref vol x" stores NaN.
                if (int.TryParse(w[2], out int i)) PlayerPrefs.SetInt(w[1], i);
                else PlayerPrefs.SetFloat(w[1], n[1]);
                break;
            case "move":
                GameObject go = GameObject.Find(w[1]);
                // Find returns the first object with that exact name. The offset is added to its
                // world position.
                if (!go) return "no object " + w[1] + "\n";
                go.transform.position = go.transform.position + new Vector3(n[1], n[2], n[3]);
                break;
            case "frames":
                // The bound is a float, so "frames 2.5" runs three frames (k = 0, 1, 2). A NaN
                // bound runs none, because every comparison with NaN is false.
                for (int k = 0; k < n[0]; k++) Engine.Frame();
                break;
            case "show": return Show();
        }
        return "";
    }

    /// <summary>
    /// This is the least number of words each command needs after its name. Run checks it before
    /// the switch, so n[0] to n[3] are always in range for the command that reads them.
    /// </summary>
    static readonly Dictionary<string, int> arity = new Dictionary<string, int> {
        { "screen", 2 }, { "platform", 1 }, { "mouse", 2 }, { "down", 0 }, { "up", 0 }, { "click", 2 }, { "touch", 4 },
        { "tilt", 3 }, { "axis", 2 }, { "pref", 2 }, { "move", 4 }, { "frames", 1 }, { "show", 0 } };

    // What the screen shows: the overlays that are on, the controls drawn on the last frame, the
    // objects that are shown (and the camera), the music, the scrolling materials and the prefs.
    public static string Show()
    {
        var s = new StringBuilder();
        // The level prints "-" while no level name is set.
        s.AppendFormat("frame {0}, timeScale {1}, level {2}\n", Time.frameCount, Time.timeScale, Application.loadedLevelName ?? "-");
        foreach (GameObject o in Engine.objects)
        {
            GUITexture g = o.GetComponent<GUITexture>();
            // Overlays print with their viewport position (0 to 1) and their pixel inset. Ones
            // that are disabled are left out.
            if (g && g.enabled)
                s.AppendFormat("gui {0} at ({1:0.##}, {2:0.##}) inset {3}\n", o.name, o.transform.position.x, o.transform.position.y, g.pixelInset);
        }
        foreach (GUIControl c in GUI.drawn)
            s.AppendFormat("{0} \"{1}\" at {2}{3}\n", c.kind, c.content, c.rect, Mathf.Abs(c.angle) > 0.5f ? string.Format(" turned {0:0}", c.angle) : "");
        foreach (GameObject o in Engine.objects)
        {
            // An object with a renderer is listed only while that renderer is enabled. One without
            // a renderer is listed only if it has a Camera, so hidden parts, the ground and xform
            // never appear.
            if (o.renderer ? !o.renderer.enabled : !o.GetComponent<Camera>()) continue;
            Vector3 r = o.transform.eulerAngles, sc = o.transform.localScale;
            s.Append(o.name + " at " + o.transform.position);
            // Euler angles come back in 0..360, so an angle within 0.05 of 0 or 360, such as
            // 359.97, counts as no rotation.
            if (new[] { r.x, r.y, r.z }.Any(a => a > 0.05f && a < 359.95f)) s.Append(" rot " + r);
            if ((sc - new Vector3(1, 1, 1)).magnitude > 1e-4f) s.Append(" scale " + sc);
            s.Append('\n');
            // Only sources on listed objects are checked, and each playing one prints its clip
            // name and volume.
            foreach (Component c in o.components)
                if (c is AudioSource && ((AudioSource)c).isPlaying)
                    s.AppendFormat("  playing {0}, volume {1:0.##}\n", ((AudioSource)c).clip.name, ((AudioSource)c).volume);
        }
        foreach (Material m in materials)
            s.AppendFormat("material {0} offset {1:0.##}\n", m.name, m.mainTextureOffset.x);
        s.Append("prefs");
        foreach (var p in PlayerPrefs.values)
            s.AppendFormat(" {0}={1:0.##}", p.Key, p.Value);
        return s.Append('\n').ToString();
    }

    /// <summary>
    /// The parent is set before the local values, so x, y, z and the identity rotation are taken in
    /// the parent's space, rotated and scaled by it. Example: arm2 at (5, 0, 0) under an arm1 that
    /// is turned -90° about y sits 5 along arm1's x axis, not the world's.
    /// </summary>
    static GameObject Obj(string name, float x, float y, float z, Transform parent = null, bool shown = true)
    {
        var go = new GameObject(name);
        if (shown) go.AddComponent<Renderer>();
        go.transform.parent = parent;
        go.transform.localRotation = Quaternion.identity;
        go.transform.localPosition = new Vector3(x, y, z);
        return go;
    }

    /// <summary>
    /// This is the same as Obj under a parent object, but it returns the transform, which is what
    /// the scripts' part fields hold.
    /// </summary>
    static Transform Part(string name, float x, float y, float z, GameObject parent, bool shown = true)
    {
        return Obj(name, x, y, z, parent.transform, shown).transform;
    }

    /// <summary>
    /// Each overlay starts centred on the screen at (0.5, 0.5) with a 64-pixel square inset around
    /// that point. It is hidden unless shown is true.
    /// </summary>
    static GUITexture Gui(string name, bool shown = false)
    {
        var g = new GameObject(name).AddComponent<GUITexture>();
        g.transform.position = new Vector3(0.5f, 0.5f, 0);
        g.pixelInset = new Rect(-32, -32, 64, 64);
        g.enabled = shown;
        return g;
    }

    static Texture2D Tex(string name) { return new Texture2D { name = name }; }

    static Material Mat(string name)
    {
        // Registering the material here is what makes Show print its offset.
        materials.Add(new Material { name = name });
        return materials[materials.Count - 1];
    }

    // Adds the script and fills its fields as a scene saved in the editor would: empty arrays, a
    // style, and a blank overlay, texture or sound for every one that it reads.
    static readonly string[] shownAtStart = { "mainGUI0", "mainGUI1", "mainGUI2", "mainGUI3", "smallSignGUI", "smallWorkerGUI", "damageBar" };
    /// <summary>
    /// GetFields() returns the public fields, static ones included, so a public static field of
    /// these types is filled too. Fields of other types, such as Transform or GameObject, stay as
    /// they are for the scene builders to set. An array the script already creates keeps its value.
    /// </summary>
    static T Script<T>(GameObject go) where T : Component
    {
        T script = go.AddComponent<T>();
        foreach (var f in typeof(T).GetFields())
        {
            Type type = f.FieldType;
            if (type == typeof(GUITexture)) f.SetValue(script, Gui(go.name + "." + f.Name, shownAtStart.Contains(f.Name)));
            else if (type == typeof(Texture2D)) f.SetValue(script, Tex(f.Name));
            else if (type == typeof(AudioClip)) f.SetValue(script, new AudioClip { name = f.Name });
            else if (type == typeof(GUIStyle)) f.SetValue(script, new GUIStyle());
            else if (type.IsArray && f.GetValue(script) == null) f.SetValue(script, Array.CreateInstance(type.GetElementType(), 0));
        }
        return script;
    }

    static GameObject Cam(float x, float y, float z)
    {
        // The camera has no renderer; Show lists it because of its Camera component.
        GameObject cam = Obj("camera", x, y, z, null, false);
        cam.AddComponent<Camera>();
        return cam;
    }

    static SmoothFollow Follow(int level, params GameObject[] targets)
    {
        // targets must hold at least one object, or targets[0] throws. The first one becomes the
        // followed target.
        SmoothFollow f = Script<SmoothFollow>(Cam(0, 4, -10));
        f.level = level;
        f.target = targets[0].transform;
        f.targets = targets.Select(t => t.transform).ToArray();
        // One texture is made per target when there are several, and none for a single target.
        // Example: Follow(2, bull, exc) makes bulldozerTex and excavatorTex.
        f.bullDzExcTex = targets.Length > 1 ? targets.Select(t => Tex(t.name + "Tex")).ToArray() : new Texture2D[0];
        return f;
    }

    static void Ground(int layer)
    {
        // The ground is invisible but carries a Collider on the given layer: Construction uses 20
        // and Crane uses 0.
        Obj("ground", 0, 0, 0, null, false).AddComponent<Collider>().gameObject.layer = layer;
        // zarrow is kept in the scene but starts hidden, so Show leaves it out until a script
        // enables its renderer.
        Obj("zarrow", 0, 0, 0).renderer.enabled = false;
    }

    static void Menu()
    {
        SmoothFollowGui g = Script<SmoothFollowGui>(Cam(0, 4, -10));
        // The three vehicles stand 20 apart along x, with the bulldozer at the origin as the first
        // target.
        g.targets = new[] { Obj("bulldozer", 0, 0, 0), Obj("excavator", 20, 0, 0), Obj("crane", 40, 0, 0) }.Select(o => o.transform).ToArray();
        g.target = g.targets[0];
        // These are six hidden tutorial overlays, tut0 to tut5.
        g.tutGuiTex = Enumerable.Range(0, 6).Select(i => Gui("tut" + i)).ToArray();
    }

    // The bulldozer draws its path on the ground; the excavator's arm turns in the plane of its
    // baseUp, and its rock starts out of reach until pushed (move) toward it.
    static void Construction()
    {
        Ground(20);
        GameObject bull = Obj("bulldozer", 0, 0, 0), exc = Obj("excavator", 12, 0, 0);
        dozer d = Script<dozer>(bull);
        // This replaces the empty array that Script made with 20 null slots.
        d.arrows = new GameObject[20];
        d.mat0 = Mat("treadL");
        d.mat1 = Mat("treadR");
        autoGrab a = Script<autoGrab>(exc);
        // baseUp is a hidden pivot 2 above the excavator. arm1 to arm3 chain 5 apart along each
        // parent's x, and the shovel sits 0.5 beyond arm3.
        a.baseUp = Part("baseUp", 0, 2, 0, exc, false);
        a.arm1 = Part("arm1", 0, 0, 0, a.baseUp.gameObject);
        a.arm1.localEulerAngles = new Vector3(0, -90, 0);
        a.arm2 = Part("arm2", 5, 0, 0, a.arm1.gameObject);
        a.arm3 = Part("arm3", 5, 0, 0, a.arm2.gameObject);
        a.shovelMid = Part("shovel", 0.5f, 0, 0, a.arm3.gameObject);
        a.xform = Obj("xform", 0, 0, 0, null, false).transform;
        // Each rock gets a Rigidbody. The first is 14 ahead of the excavator at (12, 0, 0); rock2
        // is much farther off.
        a.targets = new[] { Obj("rock", 12, 0, 14), Obj("rock2", 40, 0, 30) }.Select(o => o.AddComponent<Rigidbody>().transform).ToArray();
        a.srcGui = new[] { Gui("excavator.srcGui") };
        Script<blotchSmush>(Obj("blotch", 0, 0, 5)).target = bull.transform;
        Script<coneSmush>(Obj("cone", -3, 0, 3));
        Script<boulderReward>(Obj("boulder", 3, 0, 3));
        SmoothFollow f = Follow(2, bull, exc);
        // Index 1 in the follow targets is the excavator, so the excavator starts selected.
        f.selected = 1;
    }

    // The crane's arm slides along its jib, which points the way the crane faces; the hook hangs
    // below the arm's end.
    static void Crane()
    {
        Ground(0);
        GameObject crane = Obj("crane", 0, 0, 0), roller = Obj("roller", -4, 0, 2);
        autoGrab2 c = Script<autoGrab2>(crane);
        c.baseUp = Part("baseUp", 0, 0, 0, crane, false);
        // The jib is 10 up and turned -90° about y. arm1 to arm3 follow 3 apart along its x, with
        // the hook 1 beyond arm3.
        c.arm0 = Part("jib", 0, 10, 0, crane);
        c.arm0.localEulerAngles = new Vector3(0, -90, 0);
        c.arm1 = Part("arm1", 3, 0, 0, c.arm0.gameObject);
        c.arm2 = Part("arm2", 3, 0, 0, c.arm1.gameObject);
        c.arm3 = Part("arm3", 3, 0, 0, c.arm2.gameObject);
        c.hook = Part("hook", 1, 0, 0, c.arm3.gameObject);
        // The cable is a top-level object, not a child of the arm.
        c.hookInbetween = Obj("cable", 0, 0, 0).transform;
        c.xform = Obj("xform", 0, 0, 0, null, false).transform;
        // targets and targetsf are the same array object, as are targets2 and targetsf2 below, so
        // a change to one is seen through the other.
        c.targets = c.targetsf = new[] { Obj("load1", 3, 0, 10.5f), Obj("load2", 8, 0, 6) }.Select(o => o.transform).ToArray();
        // The drop points are hidden and lie on the other side of the crane from the loads.
        c.targets2 = new[] { Obj("drop1", -4, 0, 9, null, false), Obj("drop2", -8, 0, 5, null, false) }.Select(o => o.transform).ToArray();
        c.targetsf2 = c.targets2;
        dozerRb r = Script<dozerRb>(roller);
        // A drag of 3 slows the roller in the physics step that Engine.Frame runs.
        roller.AddComponent<Rigidbody>().drag = 3;
        r.arrows = new GameObject[20];
        r.amdozer = 0;
        r.amroller = 1;
        // The drums sit 1.5 in front of and 1.5 behind the roller's centre.
        r.rollerFB = new[] { Part("drumF", 0, 0, 1.5f, roller), Part("drumB", 0, 0, -1.5f, roller) };
        Follow(3, crane, roller);
    }

    // Fourteen targets in a row 100 ahead of the runway, 20 apart; the weapons, flaps, gear and
    // both models are parts of the drone.
    static readonly string[] kinds = { "tank", "hmmvv", "jeep", "jeep", "building", "building", "building", "building",
                                       "building", "building", "bunker", "bunker", "howitzer", "howitzer" };
    static void Drone()
    {
        Obj("zarrow", 0, 0, 0).renderer.enabled = false;
        GameObject dr = Obj("drone", 0, 10, 0);
        drone d = Script<drone>(dr);
        d.level = 1;
        d.zfactor = 0.07f;
        // The hidden attach points sit where the visible missiles start, under each wing at x =
        // ±1.5.
        d.missileAttach = new[] { Part("attachL", -1.5f, -0.5f, 0, dr, false), Part("attachR", 1.5f, -0.5f, 0, dr, false) };
        d.missiles = new[] { Part("missileL", -1.5f, -0.5f, 0, dr), Part("missileR", 1.5f, -0.5f, 0, dr) };
        // missilesOrig, firem, smokem, firing and firingIter each hold one entry per missile, two
        // in all.
        d.missilesOrig = new Vector3[2];
        d.firem = d.missiles.Select(m => Emitter(m.name + "Fire", m.gameObject)).ToArray();
        d.smokem = d.missiles.Select(m => Emitter(m.name + "Smoke", m.gameObject)).ToArray();
        d.fire = Emitter("fire", dr);
        d.smoke = Emitter("smoke", dr);
        d.firing = new int[2];
        d.firingIter = new int[2];
        // Eight tracers start 2 ahead of the drone, and posOrig holds one slot for each.
        d.bullets = Enumerable.Range(0, 8).Select(i => Part("tracer" + i, 0, 0, 2, dr)).ToArray();
        d.posOrig = new Vector3[8];
        d.flapsL = new[] { Part("flapL", -2, 0, -0.5f, dr) };
        d.flapsR = new[] { Part("flapR", 2, 0, -0.5f, dr) };
        // landingGear and landingGearRender are the same array.
        d.landingGear = d.landingGearRender = new[] { Part("gearL", -0.5f, -1, 0, dr), Part("gearR", 0.5f, -1, 0, dr) };
        d.predator = new[] { Part("predator", 0, 0, 0, dr) };
        d.reaper = new[] { Part("reaper", 0, 0, 0, dr) };
        // x = -130 + 20·i puts target 0 at -130 and target 13 at 130, all at z = 100. The three
        // 14-slot arrays below hold one entry per target, matching the length of kinds.
        d.trolls = kinds.Select((k, i) => Obj(k, -130 + 20 * i, 0, 100).transform).ToArray();
        d.mlock = new int[14];
        d.burned = new int[14];
        d.bulletHoles = new int[14];
        d.runwayXform = Obj("runway", 0, 0, 0).transform;
        d.incoming = new[] { Obj("incoming", 50, 10, 400).transform };
        // These are four hidden waypoints at height 5.
        d.target = new[] { Obj("wp0", 0, 5, -40, null, false), Obj("wp1", 0, 5, 40, null, false), Obj("wp2", 60, 5, 80, null, false),
                           Obj("wp3", 120, 5, 40, null, false) }.Select(o => o.transform).ToArray();
        d.arrows = new GameObject[12];
        // With a single target, the follow camera gets no per-target textures.
        d.cam = Follow(1, dr).gameObject.GetComponent<Camera>();
    }

    static Transform Emitter(string name, GameObject parent)
    {
        // The emitter is a visible part at its parent's origin, carrying a ParticleEmitter.
        Transform t = Part(name, 0, 0, 0, parent);
        t.gameObject.AddComponent<ParticleEmitter>();
        return t;
    }
}
