/*
 * Flies the drone scene through commands and checks its throttle, attitude, waypoint arrows,
 * weapons, minimap, damage and mission end. Before puts the drone a set distance short of one of
 * its 14 targets so that a lock, a missile or a gun burst can land on it. The Missile, Guns and
 * Checklist strings are clicks at fixed screen points. Burned targets are counted by kind in
 * prefs, and the mission is complete once all 14 are burned.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// Jobs 22 to 31: the drone, with SmoothFollow as its camera.
public class DroneTests : Scene
{
    static drone D() { return Get<drone>("drone"); }

    // The drone 30 short of target k, which lies ahead of it; the guns can fire after 30 frames.
    static void Before(int k) { T("drone").position = new Vector3(-130 + 20 * k, 1, 70); }
    /// <summary>
    /// A drone target for k = 7 has x -130 + 140 = 10, at the same z of 70.
    /// </summary>
    const string Missile = "click 980 420", Guns = "click 980 368", Checklist = "click 830 740";

    [Fact]
    public void KeysPitchRollAndBuildThrottleThatMovesTheDrone()
    {
        Go("drone", "frames 1", "axis Vertical 1", "axis Horizontal 1", "frames 60");
        Assert.Equal(60, D().totalThRot);
        Assert.True(PlayerPrefs.GetFloat("throttleAng") > 15);
        Assert.True(T("drone").position.z > 30);
        Assert.True(T("drone").localEulerAngles.x > 1 && T("drone").localEulerAngles.z > 180);
        Assert.True(T("flapR").localEulerAngles.x > 1);
        Assert.Equal(0, T("flapL").localEulerAngles.x);
        Assert.True(Get<Renderer>("gearL").enabled);
        Do("frames 100");
        Assert.False(Get<Renderer>("gearL").enabled);
    }

    [Fact]
    public void ThrottleStaysBetweenZeroAndEightyAndAltitudeBetweenOneAndForty()
    {
        Go("drone", "axis Vertical 1", "frames 100");
        // A hundred frames of full up give 79 and a hundred of full down give 1, so the throttle
        // never reaches either end of the range.
        Assert.Equal(79, D().totalThRot);
        Do("axis Vertical -1", "frames 100");
        Assert.Equal(1, D().totalThRot);
        Do("axis Vertical 0", "move drone 0 100 0", "frames 1");
        Assert.True(T("drone").position.y <= 40);
        Do("move drone 0 -100 0", "frames 1");
        // A drop of 100 is clamped back to the floor height of exactly 1.
        Assert.Equal(1, T("drone").position.y);
    }

    [Fact]
    public void TiltAndSwipeFlyOnMobile()
    {
        Go("drone", "platform android", "tilt 0.5 0 -0.8", "frames 1", "touch 950 50 0 5", "frames 30");
        Assert.True(D().totalThRot > 5);
        Assert.True(T("drone").localEulerAngles.x > 5);
    }

    [Fact]
    public void DeadBandMovesTheMiddleOnlyToTheBandEdge()
    {
        Go("drone");
        // The middle 10 moves to within the band of 1 of the input: 13 gives 12, 7 gives 8, and
        // 10.5, inside the band, leaves 10.
        Assert.Equal(12, D().fHysterFilter(10, 13, 1));
        Assert.Equal(8, D().fHysterFilter(10, 7, 1));
        Assert.Equal(10, D().fHysterFilter(10, 10.5f, 1));
    }

    [Fact]
    public void WaypointArrowsAreLaidAlongTheCurvesAndStretchedToMeet()
    {
        Go("drone", "frames 1");
        Assert.Equal(12, D().narrows);
        for (int r = 0; r < 11; r++)
        {
            Transform a = D().arrows[r].transform;
            // Each of the first 11 arrows is shown at height 0.5 with an x scale of 8.
            Assert.True(a.gameObject.renderer.enabled && a.position.y == 0.5f && a.localScale.x == 8);
        }
        Transform last = D().arrows[11].transform, before = D().arrows[10].transform;
        Assert.True(Vector3.Dot(before.forward, (last.position - before.position).normalized) > 0.999f);
        // The second-to-last arrow points at the last one, and its z scale is 0.05 + 2.04 times
        // the gap between them, so a gap of 5 gives 10.25.
        Assert.Equal(0.05f + 1.02f * 2 * Dist(before.position, last.position), before.localScale.z, 3);
        Assert.True(Dist(last.position, new Vector3(81, 0.5f, 65.1f)) < 0.1f);
    }

    [Fact]
    public void AmReaperShowsTheReaperOrThePredator()
    {
        Go("drone", "frames 1");
        Assert.True(Get<Renderer>("predator").enabled && !Get<Renderer>("reaper").enabled);
        Do("pref amreaper 1", "frames 1");
        Assert.True(!Get<Renderer>("predator").enabled && Get<Renderer>("reaper").enabled);
    }

    [Fact]
    public void LockMarkersFollowTheTargetAheadAndLockWhenTheyOverlap()
    {
        Go("drone", "frames 40");
        Before(7);
        Do("frames 2");
        Vector3 s = D().cam.WorldToScreenPoint(D().trolls[7].position);
        Assert.Equal(s.x / 1024, T("drone.lockPlane0").position.x, 2);
        // Once the two markers overlap, the "0b" marker and marker 1 show, marker 0 is hidden, and
        // target 7 counts as locked.
        Assert.True(On("drone.lockPlane0b") && On("drone.lockPlane1") && !On("drone.lockPlane0"));
        Assert.Equal(1, D().mlock[7]);
        Before(7);
        // Moving the drone 200 back puts target 7 out of reach, and the lock drops to 0.
        T("drone").position = T("drone").position + new Vector3(0, 0, -200);
        Do("frames 2");
        Assert.Equal(0, D().mlock[7]);
    }

    [Fact]
    public void MissileHomesOnTheLockedTargetAndBurnsIt()
    {
        Go("drone", "frames 40");
        Before(7);
        Do("frames 2", Missile, "frames 60");
        Assert.Equal(1, D().burned[7]);
        Assert.Equal(1, PlayerPrefs.GetInt("buildingsToast"));
        Assert.Equal(1, PlayerPrefs.GetInt("trollsToast7"));
        Assert.True(On("drone.targetAttained"));
        Do("frames 120");
        Assert.False(On("drone.targetAttained"));
    }

    [Fact]
    public void MissilesAlternateAndARequestDuringTheCooldownIsDropped()
    {
        Go("drone", "frames 40", Missile);
        // The first request fires launcher 0; a second in the same frame is dropped and leaves no
        // FireMissile pref.
        Assert.Equal(new[] { 1, 0 }, D().firing);
        Do(Missile);
        Assert.Equal(new[] { 1, 0 }, D().firing);
        Assert.Equal(0, PlayerPrefs.GetInt("FireMissile"));
        // After 20 frames the next request fires the other launcher.
        Do("frames 20", Missile);
        Assert.Equal(new[] { 1, 1 }, D().firing);
    }

    [Fact]
    public void TracerBurstBurnsATargetAndCountsItOnce()
    {
        Go("drone", "frames 40");
        Before(5);
        Do(Guns, "frames 30");
        Assert.Equal(1, D().burned[5]);
        Assert.True(D().bulletHoles[5] > 6);
        // A second burst on target 5, already burned, adds nothing to either count.
        Do(Guns, "frames 30");
        Assert.Equal(1, PlayerPrefs.GetInt("trollsToast"));
        Assert.Equal(1, PlayerPrefs.GetInt("buildingsToast"));
    }

    [Fact]
    public void ChecklistPausesAndCountsEachKind()
    {
        Go("drone", "frames 40");
        Before(0);
        Do(Guns, "frames 30", Checklist);
        Assert.Equal(0, Time.timeScale);
        // One jeep is burned, so its count shows 1/1, next to 0/1, 0/2 and 0/6 for other kinds.
        Assert.True(Drawn("1/1") && Drawn("0/1") && Drawn("0/2") && Drawn("0/6"));
        Do(Checklist);
        Assert.Equal(1, Time.timeScale);
        Assert.False(Drawn("1/1"));
    }

    [Fact]
    public void MinimapShowsLiveTargetsTheRunwayAndTheHeading()
    {
        Go("drone", "frames 40");
        // All 14 targets are alive, and burning target 3 leaves 13 markers.
        Assert.Equal(14, GUI.drawn.FindAll(c => c.content == "enemyTex").Count);
        Assert.True(Drawn("airfield"));
        T("drone").rotation = Quaternion.Euler(0, 90, 0);
        Do("frames 1");
        // The ship icon turns with the drone's heading: 90 degrees of yaw gives 90 in the recorded
        // control angle.
        Assert.Equal(90, GUI.drawn.Find(c => c.content == "ownShipTex").angle, 0);
        Before(3);
        T("drone").rotation = Quaternion.identity;
        Do(Guns, "frames 30");
        Assert.Equal(13, GUI.drawn.FindAll(c => c.content == "enemyTex").Count);
    }

    [Fact]
    public void IncomingObjectsDamageUntilTheGameIsOver()
    {
        Go("drone", "move incoming -50 -9 -400", "frames 128");
        Assert.Equal(64, Get<GUITexture>("drone.damageBar").pixelInset.width);
        Do("frames 127");
        Assert.False(On("drone.gameOverGui"));
        // Full throttle input after the fatal hit leaves totalThRot at 0.
        Do("axis Vertical 1", "frames 2");
        Assert.True(On("drone.gameOverGui"));
        Assert.Equal(0, Get<GUITexture>("drone.damageBar").pixelInset.width);
        Assert.True(Get<Renderer>("fire").enabled && Get<Renderer>("smoke").enabled);
        Assert.Equal(0, D().totalThRot);
    }

    [Fact]
    public void BurningEveryTargetNearTheRunwayCompletesTheMission()
    {
        Go("drone", "frames 40");
        for (int k = 0; k < 14; k++)
        {
            Assert.False(Drawn("Return To Home Screen"));
            Before(k);
            Do(Guns, "frames 30");
        }
        // The counts by kind, 1 + 1 + 2 + 6 + 2 + 2, add up to the 14 targets burned in the loop.
        Assert.Equal(new[] { 1, 1, 2, 6, 2, 2 }, new[] { "tank", "hmmvv", "jeep", "building", "bunker", "howitzer" }
            .Select(k => PlayerPrefs.GetInt(k + "sToast")).ToArray());
        Assert.True(On("drone.missionComplete") && !On("drone.missionTargets"));
        // The button at 512, 268 asks for the HoverPodGUI level, which Application.LoadLevel only
        // records.
        Do("click 512 268");
        Assert.Equal("HoverPodGUI", Application.loadedLevelName);
    }
}
