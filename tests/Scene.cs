using System.Linq;
using UnityEngine;
using Xunit;

// The engine stand-in's state is static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Builds the example's scene and drives it with the commands that a user types.
public abstract class Scene
{
    protected static void Go(string scene, params string[] commands)
    {
        Assert.True(Play.Load(scene));
        Do(commands);
    }

    protected static void Do(params string[] commands)
    {
        foreach (string c in commands) Assert.Equal("", Play.Run(c));
    }

    protected static Transform T(string name) { return GameObject.Find(name).transform; }
    protected static C Get<C>(string name) where C : Component { return GameObject.Find(name).GetComponent<C>(); }
    protected static bool On(string gui) { return Get<GUITexture>(gui).enabled; }
    protected static bool Drawn(string content) { return GUI.drawn.Any(c => c.content == content); }
    protected static float Dist(Vector3 a, Vector3 b) { return (a - b).magnitude; }
    protected static Vector3 Flat(Vector3 v) { v.y = 0; return v; }

    // The course menu's four buttons, from the top: each loads its course.
    protected static void CourseButtonsLoadTheCourses()
    {
        string[] levels = { "Scene3", "Scene0", "Scene1", "Scene2" };
        int[] y = { 545, 455, 360, 283 };
        Assert.Equal(4, GUI.drawn.FindAll(c => c.rect.width == 190).Count);
        for (int i = 0; i < 4; i++)
        {
            Do("click 500 " + y[i]);
            Assert.Equal(levels[i], Application.loadedLevelName);
        }
    }

    // Holds the button down while the mouse goes through the points (pixels from the bottom left).
    protected static void Draw(params int[] xy)
    {
        Do("mouse " + xy[0] + " " + xy[1], "down");
        for (int i = 0; i < xy.Length; i += 2) Do("mouse " + xy[i] + " " + xy[i + 1], "frames 1");
        Do("up", "frames 1");
    }

    // After 200 idle frames, a path of one point is still driven to (not passed at once).
    protected static void DrivesToAOnePointPathAfterIdling(string vehicle, GameObject[] arrows, int x, int y, int frames, float within)
    {
        Do("frames 200");
        Draw(x, y);
        Vector3 point = arrows[0].transform.position;
        Do("frames " + frames);
        Assert.True(Dist(Flat(T(vehicle).position), Flat(point)) < within);
    }
}
