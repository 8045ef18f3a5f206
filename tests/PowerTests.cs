/*
 * Exercises the force powers through scripted Host input: blink on F, echo on Alpha1, hold on
 * Fire2, push on Alpha2, sense on Space and heal on Q. After each step the tests read the shared
 * force bar, speeds and health from LevelInfo.Instance. A power's cost shows as a drop in the bar,
 * and a refused power as a bar that does not change.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Tilemaps;
using Xunit;

public class PowerTests
{
    static LevelInfo info => LevelInfo.Instance;

    static PlayerController player => Host.hero.GetComponent<PlayerController>();

    /// <summary>
    /// The bodies that the Abilities component is dragging at the moment; an empty list means
    /// nothing is held.
    /// </summary>
    static List<Rigidbody2D> held => Host.hidden<List<Rigidbody2D>>(Host.hero.GetComponent<Abilities>(), "dragging");

    /// <summary>
    /// Checks every child tilemap of Grid at the point and returns the first tile name found, or
    /// null where no room has a tile there.
    /// </summary>
    static string tileUnder(Vector3 at) => GameObject.Find("Grid").transform.Cast<Transform>()
        .Select(room => room.GetComponent<Tilemap>()).Select(map => map.GetTile(map.WorldToCell(at))?.name).FirstOrDefault(n => n != null);

    [Fact]
    public void blinkMovesThePlayerToThePointerAtMostThreeUnitsAwayOntoFloorButNotIntoACorridorDuringAFight()
    {
        Host.game();
        Host.run("mouse 2.5 1.5\nwait 10\npress F\nwait 1\nrelease F");
        Assert.Equal(90, info.getForceBar());
        Assert.True(player.isVanished());
        // Blink takes 10 from the full bar of 100 and leaves the sprite fully transparent. After
        // 26 more waits the hero appears exactly at the pointer.
        Assert.Equal(0, Host.hero.GetComponent<SpriteRenderer>().color.a);
        Host.run("wait 26");
        Assert.Equal(new Vector2(2.5f, 1.5f), (Vector2)Host.hero.position);
        Assert.False(player.isVanished());

        Host.run("mouse 12.5 5.5\nwait 30\npress F\nwait 1\nrelease F\nwait 30");
        Vector2 moved = (Vector2)Host.hero.position - new Vector2(2.5f, 1.5f);
        // The pointer offset is (10, 4), about 10.77 units long, so the jump is cut to 3 units
        // along that direction.
        Assert.Equal(3, moved.magnitude, 0.01f);
        Assert.Equal(new Vector2(10, 4).normalized, moved.normalized);

        // Into the wall: stepped back to the floor.
        player.changePos(new Vector3(8.5f, 3.5f, 0));
        Host.run("mouse 20 3.5\nwait 30\npress F\nwait 1\nrelease F\nwait 30");
        // From x 8.5, a three-unit jump would end at 11.5, so the hero is moved back to a floor
        // tile between 9.1 and 10.
        Assert.InRange(Host.hero.position.x, 9.1f, 10);
        Assert.Equal("floor", tileUnder(Host.hero.position));

        // Into the carved corridor left of the entry room: refused during a fight, taken outside one.
        player.changePos(new Vector3(-9.5f, 0.5f, 0));
        player.setIsFighting(true);
        Host.run("mouse -12.5 0.5\nwait 30\npress F\nwait 1\nrelease F\nwait 30");
        Assert.Equal(-9.5f, Host.hero.position.x);
        player.setIsFighting(false);
        Host.run("wait 10\npress F\nwait 1\nrelease F\nwait 30");
        Assert.Equal(-12.5f, Host.hero.position.x);
        Assert.Equal(50, info.getForceBar());
    }

    [Fact]
    public void echoReturnsThePlayerToTheOriginAfterASecondWithTheCameraButNotDuringAFight()
    {
        Host.game();
        player.setIsFighting(true);
        // While fighting, Alpha1 spends nothing and the hero stays near x 3.5, where walking right
        // left it.
        Host.run("press D\nwait 30\nrelease D\nwait 1\npress Alpha1\nwait 1\nrelease Alpha1\nwait 60");
        Assert.Equal(100, info.getForceBar());
        Assert.InRange(Host.hero.position.x, 3.4f, 3.6f);

        player.setIsFighting(false);
        Host.run("mouse 3.5 0.5\nwait 10\npress Alpha1\nwait 1\nrelease Alpha1\nwait 20");
        // Outside a fight, echo costs 15 and hides the hero, who is still at x 3.5 twenty waits
        // later.
        Assert.Equal(85, info.getForceBar());
        Assert.True(player.isVanished());
        Assert.InRange(Host.hero.position.x, 3.4f, 3.6f);
        Host.run("wait 31");
        // By 51 waits after the key, the hero and the camera are both back at the origin.
        Assert.Equal(Vector3.zero, Host.hero.position);
        Assert.Equal(Vector2.zero, (Vector2)Camera.main.transform.position);
        Host.run("wait 60");
        Assert.Equal(3, GameObject.Find("CameraPos").GetComponent<CameraTarget>().threshold);
    }

    [Fact]
    public void holdDragsBarrelsAndEnemiesToThePointerPushThrowsThemAndADeathOrAnEmptyBarLetsGo()
    {
        // Every room gets barrels, enemies get a tiny sight range, and enemy spawning is scaled to
        // zero.
        Host.game(tune =>
        {
            tune.barrelSpawnFactor = 1;
            tune.enemySpawnFactor = 0;
            tune.enemySight = 0.1f;
        });
        // The first room that holds barrels once its fight starts.
        GameObject room = GameObject.FindGameObjectWithTag("Rooms").GetComponent<RoomTemplates>().rooms.Skip(1).First(r =>
        {
            // The predicate moves the player into each room after the first and waits two steps,
            // so the search leaves the player inside the room it returns.
            player.changePos(r.transform.position + new Vector3(-5.5f, 0.5f, 0));
            Host.run("wait 2");
            return r.transform.Find("BattleGround").Cast<Transform>().Count(t => t.tag == "Object") >= 2;
        });
        Transform barrel = room.transform.Find("BattleGround").Cast<Transform>().First(t => t.tag == "Object");
        Vector3 from = barrel.position;
        Host.run($"mouse {from.x} {from.y}\nwait 10\npress Fire2\nwait 1");
        Assert.Equal(barrel.GetComponent<Rigidbody2D>(), Assert.Single(held));
        Host.run($"mouse {from.x + 2} {from.y}\nwait 10");
        Assert.InRange(barrel.position.x - from.x, 1.5f, 2.5f);
        // Holding drains force by 1/3 per wait, so after 11 waits the bar is 100 - 11/3, about
        // 96.33.
        Assert.Equal(100 - 11 / 3f, info.getForceBar(), 0.01f);

        Host.run("press Alpha2\nwait 1\nrelease Alpha2");
        Assert.Empty(held);
        Assert.Equal(40, barrel.GetComponent<Rigidbody2D>().velocity.magnitude, 0.01f);
        // Push empties the hold, throws the barrel at speed 40 and costs 10, on top of a twelfth
        // wait of drain: 100 - 4 - 10 = 86.
        Assert.Equal(100 - 12 / 3f - 10, info.getForceBar(), 0.01f);
        Host.run("wait 60");
        Assert.True(barrel == null);

        Enemy enemy = room.transform.Find("BattleGround").Cast<Transform>().Select(t => t.GetComponent<Enemy>()).Single(e => e != null);
        Host.run($"mouse {enemy.transform.position.x} {enemy.transform.position.y}\nwait 10\nrelease Fire2\nwait 1\npress Fire2\nwait 5");
        Assert.Equal(enemy.GetComponent<Rigidbody2D>(), Assert.Single(held));
        Assert.False(Host.hidden<bool>(enemy, "mobile"));
        Host.run("release Fire2\nwait 1");
        Assert.Empty(held);
        Host.run("wait 60");

        // A held enemy that dies is passed over while the hold goes on.
        Host.run($"mouse {enemy.transform.position.x} {enemy.transform.position.y}\nwait 10\npress Fire2\nwait 1");
        Assert.Single(held);
        enemy.getHit(20);
        float force = info.getForceBar();
        string screen = Host.run("wait 60");
        Assert.True(enemy == null);
        Assert.DoesNotContain("Exception", screen);
        // The dead enemy is passed over without an exception, and 60 more waits of holding drain
        // 60/3 = 20.
        Assert.Equal(force - 20, info.getForceBar(), 0.01f);

        // An empty bar lets go.
        Host.run("release Fire2\nwait 1");
        // This leaves 0.5 in the bar, which is enough for one drain of 1/3 but not a second, so
        // the hold ends after the next wait.
        info.useForce(info.getForceBar() - 0.5f);
        Transform other = room.transform.Find("BattleGround").Cast<Transform>().First(t => t.tag == "Object");
        Host.run($"mouse {other.position.x} {other.position.y}\nwait 10\npress Fire2\nwait 1");
        Assert.NotEmpty(held);
        Host.run("wait 1");
        Assert.Empty(held);
    }

    [Fact]
    public void senseSlowsEnemiesBulletsInFlightAndThePlayerForSixSecondsAndWaitsOutItsCooldown()
    {
        Enemy enemy = Host.fight(0, 12, new Vector3(-5.5f, 0.5f, 0));
        Host.waitFor(() => GameObject.FindGameObjectsWithTag("EnemyProjectile").Length > 0);
        Rigidbody2D bullet = GameObject.FindGameObjectsWithTag("EnemyProjectile")[0].GetComponent<Rigidbody2D>();
        Assert.Equal(8, bullet.velocity.magnitude, 0.01f);

        Host.run("press Space\nwait 1\nrelease Space");
        Assert.Equal(70, info.getForceBar());
        // Sense costs 30 and divides by 6 both the bullet already in flight and the enemy, player
        // and bullet speeds.
        Assert.Equal(8 / 6f, bullet.velocity.magnitude, 0.01f);
        Assert.Equal(2 / 6f, info.getEnemySpeed(), 0.001f);
        Assert.Equal(5 / 6f, info.getPlayerSpeed(), 0.001f);
        Assert.Equal(12 / 6f, info.getBulletSpeed(), 0.001f);
        Host.run("press Space\nwait 1\nrelease Space\nwait 250");
        // A second press while the slow is on spends nothing, and the slow is still in force 252
        // waits after the first press.
        Assert.Equal(70, info.getForceBar());
        Assert.Equal(2 / 6f, info.getEnemySpeed(), 0.001f);

        Host.run("wait 50");
        // By 302 waits the speeds are back to 2 and 5, and the enemy fire rate is 1.
        Assert.Equal(2, info.getEnemySpeed(), 0.001f);
        Assert.Equal(5, info.getPlayerSpeed(), 0.001f);
        Assert.Equal(1, info.getEnemyFireRate(), 0.001f);
        Host.run("press Space\nwait 1\nrelease Space");
        // Right after the slow ends, a press is still refused; 50 waits later it succeeds and
        // costs 30.
        Assert.Equal(70, info.getForceBar());
        Host.run("wait 50\npress Space\nwait 1\nrelease Space");
        Assert.Equal(40, info.getForceBar());
    }

    [Fact]
    public void healRestoresOneHealthPointWhenHurtAndNothingAtFullHealth()
    {
        Host.game();
        // At full health, heal shows no effect on screen and leaves the bar at 100.
        Assert.DoesNotContain("heal", Host.run("press Q\nwait 1\nrelease Q\nshow"));
        Assert.Equal(100, info.getForceBar());
        Host.fireAt("EnemyBullet", Host.hero);
        Assert.Equal(9, info.getPlayerHealth());
        Assert.Contains("heal", Host.run("press Q\nwait 1\nrelease Q\nshow"));
        Assert.Equal(10, info.getPlayerHealth());
        // One enemy bullet takes health from 10 to 9, and heal gives that point back for 50 force.
        Assert.Equal(50, info.getForceBar());
    }

    [Fact]
    public void tooLittleForceRefusesAPowerSpendsNothingAndFlashesTheBarRedAndTheBarStopsAtItsMaximum()
    {
        Host.game();
        info.useForce(95);
        Host.fireAt("EnemyBullet", Host.hero);
        string screen = Host.run("mouse 2.5 0.5\nwait 10\npress F\nwait 1\nrelease F\nshow");
        Assert.Equal(5, info.getForceBar());
        Assert.False(player.isVanished());
        // The refused blink leaves the bar at 5, and the fill is drawn at width 10 in #7C001E.
        Assert.Contains("image Fill: plain alpha 1.00 width 10 colour #7C001E", screen);
        Host.run("press Q\nwait 1\nrelease Q");
        Assert.Equal(9, info.getPlayerHealth());
        Assert.Equal(5, info.getForceBar());
        // Heal is refused too, and twenty waits later the fill is back to #3366FF.
        Assert.Contains("image Fill: plain alpha 1.00 width 10 colour #3366FF", Host.run("wait 20\nshow"));

        info.restoreForce(200);
        // restoreForce caps the bar at 100 even when given 200.
        Assert.Equal(100, info.getForceBar());
    }
}
