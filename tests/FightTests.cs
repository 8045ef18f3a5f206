/*
 * Checks combat through the Host driver: each test boots the Game scene afresh, often through
 * Host.fight so that a battle room holds one enemy of a single kind and no barrels. Each test then
 * moves the player with changePos and steps frames with wait commands. It reads the result from
 * public getters, the printed screen, or private fields through Host.hidden. Positions are given
 * relative to the battle room's position. Because every boot reseeds the random generator with the
 * same value, frame counts and positions repeat from run to run.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Tilemaps;
using Xunit;

public class FightTests
{
    /// <summary>
    /// Half a unit past whole numbers, so relative to a room's position this is the centre of a
    /// cell left of the room's origin.
    /// </summary>
    static readonly Vector3 inside = new Vector3(-5.5f, 0.5f, 0);

    /// <summary>
    /// Host.hidden walks up the base types for the field, so health also works for a Boss passed as
    /// an Enemy.
    /// </summary>
    static string state(Enemy e) => Host.hidden<string>(e, "state");

    static int health(Enemy e) => Host.hidden<int>(e, "health");

    /// <summary>
    /// Only direct children of BattleGround are searched, which is where the spawned enemies and
    /// barrels are found; children without the component are dropped.
    /// </summary>
    static IEnumerable<T> inField<T>(GameObject room) => room.transform.Find("BattleGround").Cast<Transform>().Select(t => t.GetComponent<T>()).Where(c => c != null);

    static IEnumerable<Transform> doors(GameObject room) => room.transform.Cast<Transform>().Where(t => t.tag == "Door");

    [Fact]
    public void enteringARoomShutsItsDoorsForAFightAndClearingItOpensThemASecondLater()
    {
        Host.game();
        GameObject room = Host.battleRoom, entry = Host.room(0);
        var player = Host.hero.GetComponent<PlayerController>();
        // Before it is entered, the battle room's Filter is fully opaque.
        Assert.Equal(1, room.transform.Find("Filter").GetComponent<SpriteRenderer>().color.a);

        player.changePos(room.transform.position + inside);
        string screen = Host.run("wait 2");
        var tiles = room.GetComponent<Tilemap>();
        // Two frames after entry the fight has spawned, and every spawned child stands on a cell
        // whose tile is named floor.
        Assert.NotEmpty(inField<Enemy>(room));
        Assert.All(inField<Transform>(room), t => Assert.Equal("floor", tiles.GetTile(tiles.WorldToCell(t.position)).name));
        screen = Host.run("wait 60\nshow");
        // Sixty frames in, the doors are shut, with colliders on and sprites opaque. Entering
        // clears this room's Filter and lights its minimap fully, while the room just left is
        // dimmed to a filter alpha of 0.3 and a minimap alpha of 0.7.
        Assert.Equal("ACTIVE", room.GetComponent<RoomManager>().getState());
        Assert.True(player.getIsFighting());
        Assert.All(doors(room), d => Assert.True(d.GetComponent<BoxCollider2D>().enabled && d.GetComponent<SpriteRenderer>().color.a == 1));
        Assert.Contains("door 1", screen);
        Assert.Equal(0, room.transform.Find("Filter").GetComponent<SpriteRenderer>().color.a);
        Assert.Equal(1, room.transform.Find("Minimap").GetComponent<Tilemap>().color.a);
        Assert.Equal(0.3f, entry.transform.Find("Filter").GetComponent<SpriteRenderer>().color.a);
        Assert.Equal(0.7f, entry.transform.Find("Minimap").GetComponent<Tilemap>().color.a);

        // Twenty damage each empties the room. The room is still ACTIVE 45 frames later and IDLE
        // by 55, which brackets the delay before the doors open.
        foreach (Enemy e in inField<Enemy>(room)) e.getHit(20);
        Host.run("wait 45");
        Assert.Equal("ACTIVE", room.GetComponent<RoomManager>().getState());
        screen = Host.run("wait 10\nshow");
        Assert.Equal("IDLE", room.GetComponent<RoomManager>().getState());
        Assert.False(player.getIsFighting());
        // An open door has both its collider off and its sprite fully transparent.
        Assert.All(doors(room), d => Assert.False(d.GetComponent<BoxCollider2D>().enabled || d.GetComponent<SpriteRenderer>().color.a > 0));
        Assert.Contains("door 1", screen);

        // Back in the entry room, which reveals itself again and starts no fight.
        player.changePos(new Vector3(0.5f, 0.5f, 0));
        Host.run("wait 60");
        Assert.Equal("IDLE", entry.GetComponent<RoomManager>().getState());
        Assert.Equal(0, entry.transform.Find("Filter").GetComponent<SpriteRenderer>().color.a);
        Assert.False(player.getIsFighting());
    }

    [Fact]
    public void aRoomMovesOnlyAlongItsAllowedStateChanges()
    {
        Host.game();
        var room = Host.battleRoom.GetComponent<RoomManager>();
        // Each call starts from the state the previous one left, so the asserts read as a
        // transition table. A refused change leaves the state as it was. From NEVER only ACTIVE is
        // taken, from ACTIVE only IDLE, from INACTIVE only IDLE, and from IDLE both INACTIVE and
        // NEVER are taken, among the targets tried.
        string after(string next)
        {
            room.changeState(next);
            return room.getState();
        }
        // The unvisited battle room reports NEVER, since a refused IDLE leaves it there.
        Assert.Equal("NEVER", after("IDLE"));
        Assert.Equal("NEVER", after("INACTIVE"));
        Assert.Equal("ACTIVE", after("ACTIVE"));
        Assert.Equal("ACTIVE", after("INACTIVE"));
        Assert.Equal("ACTIVE", after("NEVER"));
        Assert.Equal("IDLE", after("IDLE"));
        Assert.Equal("INACTIVE", after("INACTIVE"));
        Assert.Equal("INACTIVE", after("ACTIVE"));
        Assert.Equal("IDLE", after("IDLE"));
        Assert.Equal("NEVER", after("NEVER"));
    }

    [Fact]
    public void anEnemyPatrolsAlertsOnSightChasesAndLosesThePlayerFarAwayOrBehindAWall()
    {
        // Sight 5, with the player put in the room's upper left corner, so the enemy's first state
        // is PATROL.
        Enemy enemy = Host.fight(0, 5, new Vector3(-8.5f, 8.5f, 0));
        var player = Host.hero.GetComponent<PlayerController>();
        Host.run("wait 10");
        Assert.Equal("PATROL", state(enemy));

        // Two units away is within sight 5. The enemy turns ALERT within two frames, with an alert
        // child spawned on it, and it is chasing 55 frames later.
        player.changePos(enemy.transform.position + new Vector3(2, 0, 0));
        Host.run("wait 2");
        Assert.Equal("ALERT", state(enemy));
        Assert.NotNull(enemy.transform.Find("alert(Clone)"));
        Host.run("wait 55");
        Assert.Equal("CHASE", state(enemy));

        // This picks the lower corner on the side of the room away from the enemy in x. Out there,
        // the chase drops straight back to PATROL within two frames.
        player.changePos(Host.battleRoom.transform.position + (enemy.transform.position.x < Host.battleRoom.transform.position.x ? new Vector3(8.5f, -8.5f, 0) : new Vector3(-8.5f, -8.5f, 0)));
        Host.run("wait 2");
        Assert.Equal("PATROL", state(enemy));

        player.changePos(enemy.transform.position + new Vector3(2, 0, 0));
        Host.run("wait 60");
        Assert.Equal("CHASE", state(enemy));
        // The point (12.5, 5.5) lies past the room's wall. Here the enemy passes through ALERT
        // first and is back on PATROL 55 frames after that.
        player.changePos(Host.battleRoom.transform.position + new Vector3(12.5f, 5.5f, 0));
        Host.waitFor(() => state(enemy) == "ALERT");
        Host.run("wait 55");
        Assert.Equal("PATROL", state(enemy));

        // A hit given with no argument makes the enemy chase at once, with no frame run.
        enemy.getHit();
        Assert.Equal("CHASE", state(enemy));
    }

    [Fact]
    public void troopersFireSingleShotsBurstTroopersThreeAtATimeMinigunsFastAndBatonsSwingUpClose()
    {
        // Each tuple holds an enemy prefab index and the allowed count of enemyLaser lines printed
        // in 50 frames of chasing. Kind 0 fires 1 to 2, kind 2 fires 5 to 6, and kind 1 fires
        // exactly 6. Host.fight reboots the engine each time, so no count carries over.
        foreach (var (kind, low, high) in new[] { (0, 1, 2), (2, 5, 6), (1, 6, 6) })
        {
            Enemy enemy = Host.fight(kind, 12, inside);
            Host.waitFor(() => state(enemy) == "CHASE");
            int shots = Regex.Matches(Host.run("wait 50\nshow"), "enemyLaser").Count;
            Assert.InRange(shots, low, high);
            // This counts the pooled EnemyBullets lying away from the world origin and expects one
            // for each printed shot.
            Assert.Equal(shots, BulletPool.Instance.poolDict["EnemyBullet"].Count(b => ((Vector2)b.transform.position).magnitude > 0));
        }

        Enemy baton = Host.fight(3, 12, inside);
        // The baton's blow shows as the player's health dropping below its starting 10. The
        // trooper must then be within two units of the hero.
        Host.waitFor(() => LevelInfo.Instance.getPlayerHealth() < 10);
        Assert.Contains("batonSwing", Host.run("show"));
        Assert.InRange((baton.transform.position - Host.hero.position).magnitude, 0, 2);
    }

    [Fact]
    public void playerBulletsCostEnemiesHealthKnockThemBackStunThemAndRestoreForceUntilTheyDie()
    {
        Enemy enemy = Host.fight(0, 12, inside);
        LevelInfo info = LevelInfo.Instance;
        // useForce(50) takes the bar off full so that the gains can show. From the 100 implied by
        // the HUD test's fill widths, 50 remain, and one hit brings the bar to 53.
        info.useForce(50);
        Vector3 before = enemy.transform.position;
        Host.fireAt("PlayerBullet", enemy.transform);
        // One bullet takes health from 3 to 2, sets dying as a stun, plays st_hurt and knocks the
        // enemy right, away from the bullet that came from its left.
        Assert.Equal(2, health(enemy));
        Assert.Equal(53, info.getForceBar());
        Assert.True(Host.hidden<bool>(enemy, "dying"));
        Assert.Equal("st_hurt", enemy.GetComponent<Animator>().state);
        Assert.True(enemy.transform.position.x > before.x + 0.2f);
        Host.run("wait 11");
        // The stun is over within 11 frames.
        Assert.False(Host.hidden<bool>(enemy, "dying"));

        // Waiting 11 frames between shots outlasts each stun. The second and third hits together
        // add 11 force, bringing the bar to 64.
        Host.fireAt("PlayerBullet", enemy.transform);
        Host.run("wait 11");
        Host.fireAt("PlayerBullet", enemy.transform);
        Assert.Equal(0, health(enemy));
        Assert.Equal(64, info.getForceBar());
        Assert.Equal("st_dying", enemy.GetComponent<Animator>().state);
        Assert.All(enemy.GetComponents<Collider2D>(), c => Assert.False(c.enabled));
        // The dying enemy still exists at 38 frames and is destroyed by 40. Unity-style equality
        // with null is what shows the destruction.
        Host.run("wait 38");
        Assert.True(enemy != null);
        Host.run("wait 2");
        Assert.True(enemy == null);
        Host.run("wait 50");
        // With its only enemy gone and no barrels, the room turns IDLE.
        Assert.Equal("IDLE", Host.battleRoom.GetComponent<RoomManager>().getState());
    }

    [Fact]
    public void impactsCostEnemiesHealthFromThirtyUnitsASecondTouchesHurtThePlayerAndOffTheFloorTheyDie()
    {
        Enemy enemy = Host.fight(0, 0.1f, inside);
        Vector3 room = Host.battleRoom.transform.position;
        // Each pass sets the enemy at (5.5, 5.5) and knocks it right at the given speed. At 29
        // units a second health stays at 3, while at 31 it drops to 2, which puts the damage
        // threshold between them.
        foreach (var (speed, left) in new[] { (29f, 3), (31f, 2) })
        {
            enemy.transform.position = room + new Vector3(5.5f, 5.5f, 0);
            enemy.immobilize(1);
            enemy.knockback(new Vector2(speed, 0));
            Host.run("wait 25");
            Assert.Equal(left, health(enemy));
        }

        Host.run("wait 30");
        Host.hero.GetComponent<PlayerController>().changePos(room + new Vector3(-3.5f, -5.5f, 0));
        // The enemy is knocked at 10 units a second into the player two units to its right, which
        // costs the player one half heart, from 10 to 9.
        enemy.transform.position = room + new Vector3(-5.5f, -5.5f, 0);
        enemy.immobilize(1);
        enemy.knockback(new Vector2(10, 0));
        Host.run("wait 10");
        Assert.Equal(9, LevelInfo.Instance.getPlayerHealth());

        // Moved onto a cell at (-10.5, -5.5) that is not floor, the enemy starts dying within two
        // frames, with its health pushed below zero.
        enemy.transform.position = room + new Vector3(-10.5f, -5.5f, 0);
        Host.run("wait 2");
        Assert.Equal("st_dying", enemy.GetComponent<Animator>().state);
        Assert.True(health(enemy) < 0);

        // Past the wall, on a cell where the room holds no tile at all.
        enemy = Host.fight(0, 0.1f, inside);
        enemy.transform.position = Host.battleRoom.transform.position + new Vector3(-12.5f, -5.5f, 0);
        Host.run("wait 2");
        Assert.Equal("st_dying", enemy.GetComponent<Animator>().state);
    }

    [Fact]
    public void sixPlayerBulletsDestroyABarrelAndItsRoomForgetsItAndOneThrownIntoAWallBreaks()
    {
        Host.game(info =>
        {
            info.barrelSpawnFactor = 1;
            info.enemySight = 0;
        });
        GameObject room = Host.battleRoom;
        Host.hero.GetComponent<PlayerController>().changePos(room.transform.position + inside);
        Host.run("wait 2");
        Assert.Equal("ACTIVE", room.GetComponent<RoomManager>().getState());
        Barrel[] barrels = inField<Barrel>(room).ToArray();
        Assert.True(barrels.Length >= 2);
        var field = room.transform.Find("BattleGround").GetComponent<BattleGround>();

        // Five bullets leave the first barrel standing and the sixth destroys it. After that,
        // BattleGround's private barrels list no longer holds it.
        for (int hit = 0; hit < 5; hit++) Host.fireAt("PlayerBullet", barrels[0].transform);
        Assert.True(barrels[0] != null);
        Host.fireAt("PlayerBullet", barrels[0].transform);
        Assert.True(barrels[0] == null);
        Assert.DoesNotContain(barrels[0].gameObject, Host.hidden<List<GameObject>>(field, "barrels"));

        // The second barrel slides right at 5 units a second from (5.5, 5.5) and is destroyed
        // within 60 frames.
        barrels[1].transform.position = room.transform.position + new Vector3(5.5f, 5.5f, 0);
        barrels[1].GetComponent<Rigidbody2D>().velocity = new Vector2(5, 0);
        Host.run("wait 60");
        Assert.True(barrels[1] == null);
    }

    [Fact]
    public void hitsCostHalfHeartsThenBlinkAndShakeUnhurtableAndAtZeroTheRespawnScreenStartsAFreshRun()
    {
        Host.game();
        LevelInfo info = LevelInfo.Instance;
        Transform hero = Host.hero;
        var noise = GameObject.Find("Virtual Camera").GetComponent<Cinemachine.CinemachineBasicMultiChannelPerlin>();
        // An enemy bullet costs one half heart and sets the virtual camera's noise amplitude to 2.
        Host.fireAt("EnemyBullet", hero);
        Assert.Equal(9, info.getPlayerHealth());
        Assert.Contains("image Heart: half", Host.run("show"));
        Assert.Equal(2, noise.m_AmplitudeGain);
        var seen = new List<float>();
        // Each frame adds the length of the wait's printout to the hero's alpha. The values 0 and
        // 1 can then only appear if waiting prints nothing, and seeing both shows the blink.
        for (int frame = 0; frame < 10; frame++) seen.Add(Host.run("wait 1").Length + hero.GetComponent<SpriteRenderer>().color.a);
        Assert.Contains(0f, seen);
        Assert.Contains(1f, seen);
        // Sixteen frames after the hit the shake has ended, yet a second bullet still does no
        // harm.
        Host.run("wait 6");
        Assert.Equal(0, noise.m_AmplitudeGain);
        Host.fireAt("EnemyBullet", hero);
        Assert.Equal(9, info.getPlayerHealth());

        Host.run("wait 80");
        // The 80 frames outlast the blink, so the lack of damage here comes from vanish(1) alone.
        hero.GetComponent<PlayerController>().vanish(1);
        Host.fireAt("EnemyBullet", hero);
        Assert.Equal(9, info.getPlayerHealth());

        // Each loop waits out the immunity so that every bullet lands, down to 1 health. The last
        // bullet takes health to 0 and sets the time scale to 0.
        while (info.getPlayerHealth() > 1)
        {
            Host.run("wait 80");
            Host.fireAt("EnemyBullet", hero);
        }
        Host.run("wait 80");
        Host.fireAt("EnemyBullet", hero);
        Assert.Equal(0, info.getPlayerHealth());
        Assert.Equal(0, Time.timeScale);
        // The Respawn scene replaces Game between 60 and 100 frames after death, with music set to
        // none.
        Host.run("wait 60");
        Assert.Equal("Game", Host.scene);
        string screen = Host.run("wait 40\nshow");
        Assert.Equal("Respawn", Host.scene);
        Assert.Contains("music none", screen);

        // Respawning builds a new LevelInfo. Health 10 shows as five full hearts and the floor is
        // back to 1.
        screen = Host.run("click Respawn\nwait 250\nshow");
        Assert.NotSame(info, LevelInfo.Instance);
        Assert.Equal(10, LevelInfo.Instance.getPlayerHealth());
        Assert.Contains("text StatusBar: \"Floor: 1\"", screen);
        Assert.Equal(5, screen.Split("image Heart: full").Length - 1);
    }

    [Fact]
    public void theBossChasesToHalfItsSightFiresFastAndDiesAfterSixHits()
    {
        // This uses boot instead of game, so that bossFloor 1 is set before the floor is built
        // during the 500 waited frames and the boss appears on the first floor.
        Host.boot(2);
        LevelInfo.Instance.bossFloor = 1;
        Assert.DoesNotContain("Exception", Host.run("wait 500\nshow"));
        Boss boss = GameObject.FindGameObjectWithTag("Boss").GetComponent<Boss>();
        // The boss closes in and stops 3.2 to 3.6 units from the hero with zero velocity, then
        // prints 4 to 6 shots in 50 frames.
        Assert.InRange((boss.transform.position - Host.hero.position).magnitude, 3.2f, 3.6f);
        Assert.Equal(Vector2.zero, boss.GetComponent<Rigidbody2D>().velocity);
        Assert.InRange(Regex.Matches(Host.run("wait 50\nshow"), "enemyLaser").Count, 4, 6);

        // Five hits ten frames apart leave 1 health. The sixth starts the dying animation, and the
        // boss is destroyed within 40 frames.
        for (int hit = 0; hit < 5; hit++)
        {
            Host.fireAt("PlayerBullet", boss.transform);
            Host.run("wait 10");
        }
        Assert.Equal(1, health(boss));
        Host.fireAt("PlayerBullet", boss.transform);
        Assert.Equal("st_dying", boss.GetComponent<Animator>().state);
        Host.run("wait 40");
        Assert.True(boss == null);
    }
}
