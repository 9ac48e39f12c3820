/*
 * Runs the construction, crane and drone scenes through text commands and checks the vehicles,
 * camera, overlays and prefs that result. Each test hands a scene name and commands to Go, adds
 * more with Do, and reads state back through Get, T, On and Drawn. Time.deltaTime is timeScale /
 * 60, so "frames 60" is one second of game time, and while timeScale is 0 neither game time nor
 * rigid bodies advance. Engine.Frame clears clicks and touches after OnGUI, so each one acts in a
 * single frame only.
 */
using UnityEngine;
using Xunit;

// Jobs 1 to 9 (SmoothFollow) and 14 to 21 of the construction and crane scenes.
public class ConstructionTests : Scene
{
    /// <summary>
    /// Inside this class the name Camera finds this method first, so the engine's camera type has
    /// to be written as UnityEngine.Camera, as the marker test does.
    /// </summary>
    static SmoothFollow Camera() { return Get<SmoothFollow>("camera"); }

    [Fact]
    public void BulldozerDrivesAlongThePathDrawnOnTheGround()
    {
        Go("construction", "click 512 740", "frames 120");
        // The stroke's points are given as x, y pairs, here four points climbing the screen.
        Draw(512, 420, 520, 450, 530, 480, 540, 510);
        dozer d = Get<dozer>("bulldozer");
        // The stroke must leave at least three arrows, with each pair of neighbours more than 0.3
        // apart.
        Assert.True(d.narrows >= 3);
        for (int i = 1; i < d.narrows; i++)
            Assert.True(Dist(d.arrows[i].transform.position, d.arrows[i - 1].transform.position) > 0.3f);
        Vector3 last = d.arrows[d.narrows - 1].transform.position;
        // After 300 frames every arrow has been used up, and the bulldozer stands on the ground
        // within 1.1 of the last arrow, facing along +z.
        Do("frames 300");
        Assert.Equal(0, d.narrows);
        Assert.True(Dist(Flat(T("bulldozer").position), Flat(last)) < 1.1f);
        Assert.Equal(0, T("bulldozer").position.y);
        Assert.True(T("bulldozer").forward.z > 0.9f);
        // Both track materials' texture offsets have moved below -1, so the treads scrolled while
        // it drove.
        Assert.True(d.mat0.mainTextureOffset.x < -1 && d.mat1.mainTextureOffset.x < -1);
        DrivesToAOnePointPathAfterIdling("bulldozer", d.arrows, 300, 300, 200, 1.1f);
    }

    [Fact]
    public void ANewPressStartsANewPathOnlyAfterSixtyIdleFrames()
    {
        Go("construction", "click 512 740", "frames 120");
        dozer d = Get<dozer>("bulldozer");
        Draw(400, 600, 420, 620);
        // The first two-point stroke sets the arrow count that the next stroke is measured
        // against.
        int first = d.narrows;
        Do("frames 30");
        // Only 30 idle frames have passed, under the sixty in the test's name, so this stroke adds
        // its two points to the old path.
        Draw(600, 600, 620, 620);
        Assert.Equal(first + 2, d.narrows);
        // Sixty-one idle frames have now passed, so the next one-point press starts a new path of
        // a single arrow.
        Do("frames 61");
        Draw(500, 600);
        Assert.Equal(1, d.narrows);
    }

    [Fact]
    public void TouchesDrawThePathOnMobile()
    {
        Go("construction", "platform android", "touch 512 740 0 0", "frames 120");
        // Each touch is fed for one frame only, at y values 450, 470, 490 and 510.
        for (int i = 0; i < 4; i++) Do("touch 512 " + (450 + 20 * i) + " 0 0", "frames 1");
        Assert.True(Get<dozer>("bulldozer").narrows >= 3);
        // Engine.Frame cleared the last touch, so this frame has none and the down count falls
        // back to 0.
        Do("frames 1");
        Assert.Equal(0, Get<dozer>("bulldozer").down);
    }

    [Fact]
    public void RollerIsPushedAlongItsPathAndItsDrumsTurn()
    {
        Go("crane", "click 512 740", "frames 60");
        Draw(380, 400, 370, 450, 360, 480, 350, 500);
        dozerRb r = Get<dozerRb>("roller");
        Vector3 last = r.arrows[r.narrows - 1].transform.position;
        // The drum's rotation is saved so the test can show that it turns once the roller moves.
        Quaternion drum = T("drumF").localRotation;
        Do("frames 40");
        // The roller is pushed through its Rigidbody, so its speed is read from the body's
        // velocity.
        Assert.True(Get<Rigidbody>("roller").velocity.magnitude > 0.5f);
        Assert.NotEqual(drum, T("drumF").localRotation);
        Do("frames 300");
        Assert.True(Dist(Flat(T("roller").position), Flat(last)) < 1.5f);
        // Engine.Step stops a body at a ground collider's height and zeroes its vertical velocity,
        // so the roller ends at y 0, checked to three decimals.
        Assert.Equal(0, T("roller").position.y, 3);
        DrivesToAOnePointPathAfterIdling("roller", r.arrows, 350, 480, 150, 1.5f);
    }

    [Fact]
    public void CameraOrbitsInUntilTheFirstClickThenFollowsBehind()
    {
        Go("construction", "frames 1");
        // With precision 0 the orbit begins at a radius of 100 from the origin.
        Assert.Equal(100, Dist(Flat(T("camera").position), Vector3.zero), 0);
        float yaw = T("camera").eulerAngles.y;
        Do("frames 410");
        // After 410 frames the radius has closed in to 20, checked to one decimal, and the bearing
        // has changed.
        Assert.Equal(20, Dist(Flat(T("camera").position), Vector3.zero), 1);
        Assert.NotEqual(yaw, T("camera").eulerAngles.y, 0);
        Do("click 512 740", "frames 200");
        // After the first click the camera settles at the fixed point (0, 4, -10), within 0.01,
        // looking along +z.
        Assert.True(Dist(T("camera").position, new Vector3(0, 4, -10)) < 0.01f);
        Assert.True(T("camera").forward.z > 0.9f);
    }

    [Fact]
    public void SwapButtonFollowsTheOtherVehicle()
    {
        Go("construction", "frames 1");
        Assert.True(Drawn("excavatorTex"));
        Do("click 180 740", "frames 200");
        Assert.Equal(1, PlayerPrefs.GetInt("bullDzExcTexIdx"));
        Assert.True(Drawn("bulldozerTex"));
        // The swap puts the camera 10 from the excavator on the ground plane.
        Assert.Equal(10, Dist(Flat(T("camera").position), Flat(T("excavator").position)), 1);
    }

    [Fact]
    public void CornerOpensTheCourseMenuWhoseButtonsLoadTheCourses()
    {
        Go("construction", "frames 1", "click 30 700");
        Assert.True(On("camera.largeSignGUI") && !On("camera.smallSignGUI"));
        CourseButtonsLoadTheCourses();
        // A click outside the open menu closes it, and none of its 190-wide buttons is drawn in
        // the next frame.
        Do("click 100 100");
        Assert.False(On("camera.largeSignGUI"));
        Assert.DoesNotContain(GUI.drawn, c => c.rect.width == 190);
    }

    [Fact]
    public void HelpCornerShowsTheWorkerAndPausesUntilAClickOutside()
    {
        Go("construction", "frames 1", "click 1000 700");
        Assert.Equal(0, Time.timeScale);
        Assert.True(On("camera.workerGUI") && On("camera.workerMsgGUI") && !On("camera.smallWorkerGUI"));
        // A click inside the help panel keeps the game paused; only the click at 100, 100 outside
        // it resumes play.
        Do("click 500 400");
        Assert.Equal(0, Time.timeScale);
        Do("click 100 100");
        Assert.Equal(1, Time.timeScale);
        Assert.True(!On("camera.workerGUI") && On("camera.smallWorkerGUI"));
    }

    [Fact]
    public void TapsOpenTheCourseMenuAndTheHelpPanelAndATapOutsideClosesThem()
    {
        // Each tap lasts one frame, so every touch is followed by "frames 1" before its effect is
        // checked.
        Go("construction", "frames 1", "touch 30 700 0 0", "frames 1");
        Assert.True(On("camera.largeSignGUI"));
        Do("touch 1000 700 0 0", "frames 1");
        Assert.Equal(0, Time.timeScale);
        Assert.True(On("camera.workerGUI"));
        Do("touch 100 100 0 0", "frames 1");
        Assert.Equal(1, Time.timeScale);
        Assert.False(On("camera.largeSignGUI") || On("camera.workerGUI"));
    }

    [Fact]
    public void CameraBoxSetsSteeringViewAndZoom()
    {
        Go("construction", "frames 1", "click 920 740");
        Assert.Equal(0, Time.timeScale);
        Assert.True(Drawn("Finger Steer"));
        // While the box is open each option is a click at fixed screen coordinates: 577, 506 turns
        // the gyro on and 430, 508 turns it off.
        Do("click 577 506");
        Assert.Equal(1, PlayerPrefs.GetInt("UseGyro"));
        Assert.Equal(1, Time.timeScale);
        Do("click 920 740", "click 430 508");
        Assert.Equal(0, PlayerPrefs.GetInt("UseGyro"));
        // The click at 572, 586 picks view mode 1, and 646, 646 gives a distance of 3 with a
        // height of 3.2.
        Do("click 920 740", "click 572 586");
        Assert.Equal(1, Camera().viewMode);
        Do("click 920 740", "click 646 646");
        Assert.Equal(3, Camera().distance, 3);
        Assert.Equal(3.2f, Camera().height);
        // A further click at 372, 668 puts the follow distance back to 20.
        Do("click 372 668");
        Assert.Equal(20, Camera().distance);
    }

    [Fact]
    public void SideViewKeepsItsBearingWhileTheVehicleTurns()
    {
        Go("construction", "click 920 740", "click 572 586", "frames 300");
        float yaw = T("camera").eulerAngles.y;
        // Turning the bulldozer 90 degrees must leave the side-view camera's yaw unchanged, to one
        // decimal.
        T("bulldozer").rotation = Quaternion.Euler(0, 90, 0);
        Do("frames 100");
        Assert.Equal(yaw, T("camera").eulerAngles.y, 1);
    }

    [Fact]
    public void ScoopButtonOnlyOnLevelsTwoAndThree()
    {
        Go("crane", "frames 1", "click 850 740", "frames 100");
        // On the crane level the scoop button hooks a load, but the drone level never draws the
        // scoop texture.
        Assert.Equal(1, Get<autoGrab2>("crane").hooked);
        Go("drone", "frames 1");
        Assert.False(Drawn("scoopTex"));
    }

    [Fact]
    public void SwipeInTheLowerRightPublishesADecayingThrottle()
    {
        Go("construction", "frames 1", "touch 950 50 0 5", "frames 1");
        // An upward swipe in the lower right sets the throttle to 1, and each frame without a
        // swipe multiplies it by 0.9.
        Assert.Equal(1, PlayerPrefs.GetFloat("throttle"));
        Do("frames 1");
        Assert.Equal(0.9f, PlayerPrefs.GetFloat("throttle"), 4);
        Do("touch 950 50 0 -5", "frames 1");
        Assert.Equal(-1, PlayerPrefs.GetFloat("throttle"));
        // A swipe at x 500 lies outside the region, so the earlier -1 only decays to -0.9.
        Do("touch 500 50 0 5", "frames 1");
        Assert.Equal(-0.9f, PlayerPrefs.GetFloat("throttle"), 4);
        // Once "finished" is 1 a swipe changes neither the throttle pref nor the camera's
        // throttle.
        Do("pref finished 1", "touch 950 50 0 5", "frames 1");
        Assert.Equal(-0.9f, PlayerPrefs.GetFloat("throttle"), 4);
        Assert.Equal(0, Camera().throttle);
    }

    [Fact]
    public void StartResetsThePrefsPlaysMusicAndHalvesOverlaysOnSmallScreens()
    {
        // Start overwrites the preset playerid 5 and mapview 0 with 1, and sets textstats to 1.
        Go("construction", "pref playerid 5", "pref mapview 0", "screen 480 320", "frames 1");
        Assert.Equal(1, PlayerPrefs.GetInt("playerid"));
        Assert.Equal(1, PlayerPrefs.GetInt("mapview"));
        Assert.Equal(1, PlayerPrefs.GetInt("textstats"));
        AudioSource music = Get<AudioSource>("camera");
        Assert.True(music.isPlaying && music.loop);
        Assert.Equal("BackgroundMusic", music.clip.name);
        // On a 480 by 320 screen the worker icon's inset is 32 square, half of the 64 it has at
        // the default 1024 by 768.
        Assert.Equal(new Rect(-16, -16, 32, 32), Get<GUITexture>("camera.workerGUI").pixelInset);
        Go("construction", "frames 1");
        Assert.Equal(new Rect(-32, -32, 64, 64), Get<GUITexture>("camera.workerGUI").pixelInset);
    }

    [Fact]
    public void CheckButtonConfirmsTheRider()
    {
        Go("construction", "frames 1");
        Assert.True(Drawn("check"));
        Do("click 90 750");
        // Confirming the rider sets selectedF to 1 and the follow distance to 14, and the check
        // icon is no longer drawn.
        Assert.Equal(1, Camera().selectedF);
        Assert.Equal(14, Camera().distance);
        Assert.False(Drawn("check"));
    }

    [Fact]
    public void MarkerSitsOnTheNearestRockAndHidesBehindTheCamera()
    {
        Go("construction", "click 512 740", "frames 100");
        Vector3 s = UnityEngine.Camera.mainCamera.WorldToScreenPoint(T("rock").position);
        Assert.True(On("excavator.srcGui"));
        // The marker's position is the rock's screen point divided by the default 1024 by 768
        // screen, a fraction from 0 to 1.
        Assert.Equal(s.x / 1024, T("excavator.srcGui").position.x, 3);
        Assert.Equal(s.y / 768, T("excavator.srcGui").position.y, 3);
        // Moving the rock 30 back puts it behind the camera, and the marker is hidden.
        Do("move rock 0 0 -30", "frames 1");
        Assert.False(On("excavator.srcGui"));
    }

    [Fact]
    public void ExcavatorScoopsAPushedRockLiftsItAndDropsItOnTheNextToggle()
    {
        Go("construction", "frames 300", "move rock 0 0 -6", "click 850 740", "frames 60");
        autoGrab a = Get<autoGrab>("excavator");
        Assert.Equal(1, a.scooped);
        // The rock's position must print the same as the shovel's, so it rides with the scoop
        // while lifted.
        Assert.Equal(T("shovel").position.ToString(), T("rock").position.ToString());
        Assert.True(T("rock").position.y > 3);
        Assert.False(On("excavator.srcGui"));
        Do("click 850 740", "frames 60");
        Assert.Equal(0, a.scooped);
        Assert.Equal(0, T("rock").position.y);
    }

    [Fact]
    public void ExcavatorLeavesARockOutOfReachAndWaitsAfterARelease()
    {
        Go("construction", "frames 300", "click 850 740", "frames 100");
        autoGrab a = Get<autoGrab>("excavator");
        // A rock out of reach is left alone, and the arm stays at a z angle of 0.
        Assert.Equal(0, T("arm1").localEulerAngles.z);
        // A release followed after one frame by another toggle must not grab, even with the rock
        // pushed into reach.
        Do("move rock 0 0 -6", "click 850 740", "frames 30", "click 850 740", "frames 1", "click 850 740", "frames 100");
        Assert.Equal(0, a.scooped);
        // After 300 idle frames the same toggle scoops the rock again.
        Do("frames 300", "click 850 740", "frames 60");
        Assert.Equal(1, a.scooped);
    }

    [Fact]
    public void CraneDeliversEveryLoadThenShowsOnlyFinished()
    {
        Go("crane", "frames 1", "click 850 740", "frames 60");
        autoGrab2 c = Get<autoGrab2>("crane");
        Assert.Equal(1, c.hooked);
        Assert.True(On("crane.rewardGui"));
        // The hooked load hangs 3 below the hook, checked to one decimal.
        Assert.Equal(T("hook").position.y - 3, T("load1").position.y, 1);
        Do("frames 340");
        Assert.Equal(0, PlayerPrefs.GetInt("Scoop"));
        // After 340 frames the first load lies exactly at its drop point and the Scoop pref is
        // back to 0.
        Assert.Equal(T("drop1").position, T("load1").position);
        Assert.True(On("crane.rewardGui2"));
        Do("click 850 740", "frames 350");
        Assert.Equal(2, c.targetIdx);
        Assert.Equal(T("drop2").position, T("load2").position);
        Assert.Equal(T("drop1").position, T("load1").position);
        Assert.True(On("crane.finishedGui") && !On("crane.srcGui") && !On("crane.tgtGui"));
    }

    [Fact]
    public void CraneMarksTheLoadThenItsDropPoint()
    {
        Go("crane", "click 512 740", "frames 100");
        Assert.True(On("crane.srcGui") && !On("crane.tgtGui"));
        Do("click 850 740", "frames 60");
        Assert.True(!On("crane.srcGui") && On("crane.tgtGui"));
    }

    [Fact]
    public void BlotchHalvesOnEachPassAndRewardsTheFifth()
    {
        // The first pass halves the blotch's height to 0.5, and four more halve it to 0.5 to the
        // fifth, 1/32.
        Go("construction", "frames 1", "move bulldozer 0 0 4", "frames 1", "move bulldozer 0 0 0.2", "frames 1");
        Assert.Equal(0.5f, T("blotch").localScale.y);
        for (int i = 0; i < 4; i++) Do("move bulldozer 0 0 0.3", "frames 1");
        Assert.Equal(1 / 32f, T("blotch").localScale.y);
        // The reward shows on the frame after the fifth pass and is gone 250 frames later.
        Do("frames 1");
        Assert.True(On("blotch.rewardGui"));
        Do("frames 250");
        Assert.False(On("blotch.rewardGui"));
    }

    [Fact]
    public void ConeSquashesOnEachPushThreeTimesAtMost()
    {
        // The first push, of 0.9, leaves the cone at full height; four pushes of 1.5 follow.
        Go("construction", "frames 1", "move cone 0.9 0 0", "frames 1");
        Assert.Equal(1, T("cone").localScale.y);
        for (int i = 0; i < 4; i++) Do("move cone 1.5 0 0", "frames 1");
        // Four pushes yield only three factors of 0.45, so the squash count stops at three.
        Assert.Equal(0.45f * 0.45f * 0.45f, T("cone").localScale.y, 5);
    }

    [Fact]
    public void BoulderRewardsAMoveOnlyAfterItSettles()
    {
        // A move 10 frames in comes before the boulder settles, so even 1000 frames later it
        // brings no reward.
        Go("construction", "frames 10", "move boulder 2 0 0", "frames 1000");
        Assert.False(On("boulder.rewardGui"));
        // The same kind of move after settling shows the reward within 2 frames, and it is gone
        // 260 frames later.
        Do("move boulder 1.5 0 0", "frames 2");
        Assert.True(On("boulder.rewardGui"));
        Do("frames 260");
        Assert.False(On("boulder.rewardGui"));
    }
}
