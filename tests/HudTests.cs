/*
 * Checks what the HUD, the cameras and the music show as a run goes on, reading the printed lines
 * for hearts, the force bar fill and the status text. takeExit stands the hero in the middle of
 * the first exit cell and waits 300 frames, within which the next floor is built.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class HudTests
{
    static void takeExit()
    {
        Host.hero.GetComponent<PlayerController>().changePos(FloorTests.exit() + new Vector3(0.5f, 0.5f, 0));
        Host.run("wait 300");
    }

    [Fact]
    public void standingOnAnExitBuildsTheNextFloorKeepingHealthAndTheBossFloorHoldsTheBossRoom()
    {
        Host.game();
        LevelInfo info = LevelInfo.Instance;
        // One hit taken before leaving shows that health carries over: 9 on floor 2, with the same
        // LevelInfo.
        Host.hero.GetComponent<PlayerController>().getHit();
        takeExit();
        Assert.Same(info, LevelInfo.Instance);
        Assert.Equal(2, info.getFloor());
        Assert.Equal(9, info.getPlayerHealth());
        Assert.Contains("text StatusBar: \"Floor: 2\"", Host.run("show"));
        Assert.InRange(GameObject.Find("Grid").transform.Cast<Transform>().Count(), 2, 6);

        // A second exit leads to a floor whose Grid holds only the boss room, with the Boss in its
        // BattleGround.
        takeExit();
        Transform bossRoom = Assert.Single(GameObject.Find("Grid").transform.Cast<Transform>());
        Assert.Equal("BossRoom(Clone)", bossRoom.name);
        Assert.Equal("Boss", bossRoom.Find("BattleGround").Find("Boss").tag);
    }

    [Fact]
    public void heartsForceBarAndFloorFollowTheRunAndTheCamerasFollowThePlayerAndThePointer()
    {
        Host.game();
        string screen = Host.run("show");
        // Health 10 shows as five full hearts, and the full force bar fills 200 wide.
        Assert.Equal(5, screen.Split("image Heart: full").Length - 1);
        Assert.Contains("image Fill: plain alpha 1.00 width 200", screen);
        Assert.Contains("text StatusBar: \"Floor: 1\"", screen);

        var player = Host.hero.GetComponent<PlayerController>();
        // Waiting 80 frames between hits outlasts the hurt immunity, so three hits leave 7 health:
        // three full hearts, a half and an empty. useForce(25) then cuts the fill from 200 to 150.
        for (int hit = 0; hit < 3; hit++)
        {
            player.getHit();
            Host.run("wait 80");
        }
        LevelInfo.Instance.useForce(25);
        screen = Host.run("wait 1\nshow");
        Assert.Contains("image Heart: full alpha 1.00 width 48\nimage Heart: full alpha 1.00 width 48\nimage Heart: full alpha 1.00 width 48\nimage Heart: half alpha 1.00 width 48\nimage Heart: empty", screen);
        Assert.Contains("image Fill: plain alpha 1.00 width 150", screen);

        Transform hero = Host.hero;
        // The camera follows by half the pointer's offset from the hero, capped at 3 in x. A
        // pointer 20 units right gives +3, and one 2 right and 1 down gives +1 and -0.5.
        Host.run($"mouse {hero.position.x + 20} {hero.position.y}\nwait 10");
        Assert.Equal(hero.position.x + 3, Camera.main.transform.position.x, 0.01f);
        Host.run($"mouse {hero.position.x + 2} {hero.position.y - 1}\nwait 10");
        Assert.Equal(hero.position.x + 1, Camera.main.transform.position.x, 0.01f);
        Assert.Equal(hero.position.y - 0.5f, Camera.main.transform.position.y, 0.01f);
        Host.run("press S\nwait 20");
        // After walking down with S, the minimap camera sits over the hero in x and y.
        Assert.Equal((Vector2)hero.position, (Vector2)GameObject.Find("Minimap Camera").transform.position);
    }

    [Fact]
    public void pastTwentyHealthOneHeartAndACountStandForTheRow()
    {
        Host.game();
        // With maxHealth 25 the row folds into one heart image and an x5 count, the five hearts of
        // the current 10 health.
        LevelInfo.Instance.maxHealth = 25;
        string screen = Host.run("wait 1\nshow");
        Assert.Single(screen.Split('\n'), l => l.StartsWith("image Heart"));
        Assert.Contains("text NumHearts: \"x5\"", screen);
    }

    [Fact]
    public void musicStartsWithTheFloorAndTheOptionsVolumeAppliesToNewSounds()
    {
        Host.boot();
        // The volume slid on the menu before the Game scene loads is printed for both the dungeon
        // music and the first footstep, at 0.3.
        Host.run("slide Volume 0.3");
        Host.load(2);
        string screen = Host.run("wait 100\npress D\nwait 20\nshow");
        Assert.Contains("music dungeonMusic 0.3", screen);
        Assert.Contains("step1 0.3", screen);
    }
}
