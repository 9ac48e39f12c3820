/*
 * Drives the menu scene through Scene's Go and Do commands and checks the camera, GUITexture
 * flags, drawn GUI content, PlayerPrefs and the audio volume. Each test starts from Go, and later
 * assertions rely on the clicks and frames sent before them.
 */
using UnityEngine;
using Xunit;

// Jobs 10 to 13: the menu camera, SmoothFollowGui.
public class MenuTests : Scene
{
    [Fact]
    public void IntroCameraClosesInAndMovesToTheNextVehicleEvery601Frames()
    {
        Go("menu", "frames 1");
        // Flat drops the height, so only ground distance counts, and the zero precision rounds it
        // to whole units.
        Assert.Equal(100, Dist(Flat(T("camera").position), Flat(T("bulldozer").position)), 0);
        Do("frames 601");
        Assert.Equal(1, Get<SmoothFollowGui>("camera").bullDzExcTexIdx);
        Assert.Equal(20, Dist(Flat(T("camera").position), Flat(T("excavator").position)), 0);
        // 1202 frames is two more 601-frame periods, after which the index is expected back at 0.
        Do("frames 1202");
        Assert.Equal(0, Get<SmoothFollowGui>("camera").bullDzExcTexIdx);
    }

    [Fact]
    public void FirstClickShowsTheLevelMenuAndTheTutorialButton()
    {
        Go("menu", "frames 1");
        Assert.True(On("camera.mainGUI0") && On("camera.smallSignGUI"));
        Assert.False(Drawn("Tutorial"));
        // The first click can land anywhere, because no button is drawn yet.
        Do("click 100 100");
        Assert.True(!On("camera.mainGUI0") && !On("camera.mainGUI3") && !On("camera.smallSignGUI") && On("camera.largeSignGUI"));
        Assert.True(Drawn("Tutorial"));
        CourseButtonsLoadTheCourses();
    }

    [Fact]
    public void TutorialShowsItsOverlaysUntilTheNextClick()
    {
        // The second click hits the Tutorial button, which the first click made visible.
        Go("menu", "frames 1", "click 100 100", "click 512 52");
        for (int i = 0; i < 6; i++) Assert.True(On("tut" + i));
        Assert.True(Drawn("scoopTex") && Drawn("cameraTex") && !On("camera.largeSignGUI"));
        Do("click 790 740", "click 860 740");
        // The tutorial overlays stay on after these clicks, with time stopped.
        Assert.True(PlayerPrefs.GetInt("Scoop") == 1 && Time.timeScale == 0 && On("tut0"));
        Do("click 100 100");
        for (int i = 0; i < 6; i++) Assert.False(On("tut" + i));
        Assert.False(Drawn("scoopTex"));
    }

    [Fact]
    public void TapsWorkLikeClicks()
    {
        // Unlike the clicks, every touch is followed by one frame before asserting.
        Go("menu", "frames 1", "touch 100 100 0 0", "frames 1");
        Assert.True(Drawn("Tutorial") && !On("camera.mainGUI0"));
        Do("touch 512 52 0 0", "frames 1");
        Assert.True(On("tut0"));
        Do("touch 790 740 0 0", "frames 1");
        Assert.True(PlayerPrefs.GetInt("Scoop") == 1 && On("tut0"));
        Do("touch 100 100 0 0", "frames 1");
        Assert.False(On("tut0"));
    }

    [Fact]
    public void MusicRisesWithThrottleAngAndSmallScreensScaleTheOverlays()
    {
        Go("menu", "pref throttleAng 10.0", "screen 480 320", "frames 1");
        Assert.Equal(0.2f + 17 / 64f, Get<AudioSource>("camera").volume, 4);
        Assert.Equal(new Rect(-16, -16, 32, 32), Get<GUITexture>("tut0").pixelInset);
        Assert.Equal(new Rect(-16, -16, 32, 32), Get<GUITexture>("camera.largeSignGUI").pixelInset);
        // At 480 by 320 the small sign's left inset is the 32-pixel size scaled by 0.7.
        Assert.Equal(-32 * 0.7f, Get<GUITexture>("camera.smallSignGUI").pixelInset.x, 4);
    }
}
