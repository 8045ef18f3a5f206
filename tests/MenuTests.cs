/*
 * Drives the Menu, Opening and Respawn scenes with the commands the start reads, clicking,
 * selecting, toggling and sliding controls by their names. The tests read the printout, where a
 * scene's heading starts with ==, so a quit shows as no heading being printed at all.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests
{
    [Fact]
    public void startPlaysHoverAndClickThenOpensTheOpeningAfterItsDelay()
    {
        Host.boot();
        // Clicking Start plays the hover and click sounds at volume 1. The scene is still Menu 15
        // frames later and Opening by 25.
        string screen = Host.run("click Start\nwait 15\nshow");
        Assert.Contains("== Menu", screen);
        Assert.Contains("sounds buttonHover 1, buttonClick 1", screen);
        Assert.Contains("== Opening", Host.run("wait 10\nshow"));
    }

    [Fact]
    public void quitEndsTheRun()
    {
        Host.boot();
        Assert.DoesNotContain("==", Host.run("click Quit\nshow"));
    }

    [Fact]
    public void optionsListResolutionsWithAspectRatiosAndSetScreenAndVolume()
    {
        Host.boot();
        string screen = Host.run("wait 1\nshow");
        // Each resolution is listed with a ratio in brackets where one is shown and a blank where
        // not, as for 1366 x 768. The current 1920 x 1080 is selected and full screen is on.
        Assert.Contains("dropdown Resolution: 1920 x 1080 (16:9) (options: 1280 x 720 (16:9), 1280 x 1024 (5:4), 1366 x 768 , 1920 x 1080 (16:9), 2560 x 1080 )", screen);
        Assert.Contains("toggle FullScreen: on", screen);

        // Option 2 is 1366 x 768, the toggle turns full screen off, and the 0.4 volume applies to
        // the sounds of the Start click that follows.
        screen = Host.run("select Resolution 2\ntoggle FullScreen\nslide Volume 0.4\nclick Start\nshow");
        Assert.Equal(1366, Screen.currentResolution.width);
        Assert.Equal(768, Screen.currentResolution.height);
        Assert.False(Screen.fullScreen);
        Assert.Contains("sounds buttonHover 0.4, buttonClick 0.4", screen);
    }

    [Fact]
    public void cursorTextureIsDrawnCentredOnThePointerAndOptionsChangeIt()
    {
        Host.boot();
        string screen = Host.run("mouse 500 400\nwait 1\nshow");
        // The 64-pixel cursor is drawn centred on the pointer, with y measured from the top of the
        // 1080-high screen: 500 - 32 = 468 and 1080 - 400 - 32 = 648.
        Assert.Contains("drawn arrow at (468, 648), 64 x 64", screen);
        Assert.Contains("system cursor hidden", screen);
        Assert.Contains("drawn crosshair at (468, 648)", Host.run("click Crosshair\nwait 1\nshow"));

        // Back at the menu from the respawn screen, the kept cursor alone is drawn and takes the
        // chosen texture.
        Host.load(3);
        Host.run("click Menu\nwait 2");
        screen = Host.run("click Arrow\nwait 1\nshow");
        Assert.Single(Regex.Matches(screen, "drawn "));
        Assert.Contains("drawn arrow at (468, 648)", screen);
    }

    [Fact]
    public void openingTypesLinesThenClicksCompleteAndSkipThemAndTheGameLoadsAfterTheFade()
    {
        Host.boot(1);
        Text text = Host.find<Text>("Opening");
        Host.run("wait 50");
        // After 50 frames only 14 to 20 letters are typed. StartsWith takes the shown text as the
        // prefix the full line must begin with.
        Assert.StartsWith(text.text, "A long time ago on a planet far, far away...");
        Assert.InRange(text.text.Length, 14, 20);

        // A click mid-line completes the line, the next click clears it, and one frame later the
        // next line has begun with T. The wait's empty printout adds nothing to that T.
        Host.run("press Fire1\nwait 1\nrelease Fire1\nwait 3");
        Assert.Equal("A long time ago on a planet far, far away...", text.text);
        Host.run("press Fire1\nwait 1\nrelease Fire1");
        Assert.Equal("", text.text);
        Assert.Equal("T", Host.run("wait 1") + text.text);

        // Eight more lines, each completed and then skipped, end the text. It starts fading while
        // the scene is still Opening, and Game is loaded within 300 more frames.
        for (int line = 1; line < 9; line++) Host.run("press Fire1\nwait 1\nrelease Fire1\nwait 3\npress Fire1\nwait 1\nrelease Fire1\nwait 1");
        Assert.True(text.color.a < 1);
        Assert.Equal("Opening", Host.scene);
        Host.run("wait 300");
        Assert.Equal("Game", Host.scene);
    }

    [Fact]
    public void respawnScreenFadesItsPanelAndItsButtonsLoadTheGameTheMenuOrQuit()
    {
        Host.boot(3);
        // The panel starts opaque and is gone within 60 frames.
        Assert.Contains("image Panel: plain alpha 1.00", Host.run("show"));
        Host.run("wait 60");
        Assert.Null(GameObject.Find("Panel"));

        // Each button is tried on a freshly loaded Respawn scene.
        Host.run("click Respawn\nwait 1");
        Assert.Equal("Game", Host.scene);
        Host.load(3);
        Host.run("click Menu\nwait 1");
        Assert.Equal("Menu", Host.scene);
        Host.load(3);
        Assert.DoesNotContain("==", Host.run("click Quit\nshow"));
    }
}
