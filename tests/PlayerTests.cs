/*
 * Drives the hero with scripted Host input. Each Host.run string lists press, release, mouse, wait
 * and show commands, and show returns screen text for the tests to search. The assertions then
 * read hero, weapon and bullet state after the waits.
 */
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class PlayerTests
{
    /// <summary>
    /// FindGameObjectsWithTag returns only active objects, so a bullet handed back to its pool
    /// drops out of this list.
    /// </summary>
    static GameObject[] flying(string tag) => GameObject.FindGameObjectsWithTag(tag);

    [Fact]
    public void keysMoveThePlayerNoFasterOnDiagonalsWallsStopItTheWeaponAimsAndStepsAreRateLimited()
    {
        Host.game();
        Transform hero = Host.hero;
        string screen = Host.run("press D\nwait 50\nrelease D\nwait 1\nshow");
        Assert.InRange(hero.position.x, 5.45f, 5.55f);
        // The footstep sound appears only four or five times over about fifty waits of walking.
        Assert.InRange(Regex.Matches(screen, "step1").Count, 4, 5);

        Vector3 from = hero.position;
        Host.run("press W\npress LeftArrow\nwait 21\nrelease W\nrelease LeftArrow");
        // Two keys held together still cover only about 2 units in 21 waits, so the diagonal
        // speeds do not add up.
        Assert.InRange((hero.position - from).magnitude, 1.95f, 2.05f);

        Host.run("press UpArrow\nwait 150\nrelease UpArrow");
        Assert.InRange(hero.position.y, 9.55f, 9.65f);

        Transform weapon = hero.Find("FireObject").Find("Weapon");
        Host.run($"mouse {hero.position.x - 6} {hero.position.y}\nwait 10");
        Assert.InRange(weapon.position.x - hero.position.x, -1.01f, -0.99f);
        Host.run($"mouse {hero.position.x} {hero.position.y - 6}\nwait 10");
        Assert.InRange(weapon.position.y - hero.position.y, -1.01f, -0.99f);
    }

    [Fact]
    public void fire1ShootsPooledBulletsAlongTheAimAtTheFireRateAndAWallStopsThem()
    {
        Host.game();
        // Holding Fire1 for 12 waits and pressing it again at once still gives one bullet, because
        // the fire rate gates repeat shots.
        string screen = Host.run("mouse 8.5 3.5\nwait 2\npress Fire1\nwait 12\nrelease Fire1\npress Fire1\nwait 1\nrelease Fire1\nshow");
        GameObject bullet = Assert.Single(flying("Projectile"));
        // The expected velocity is the unit vector along (8, 3) times 12, about (11.24, 4.21).
        Assert.InRange((new Vector2(8, 3).normalized * 12 - bullet.GetComponent<Rigidbody2D>().velocity).magnitude, 0, 0.01f);
        Assert.Single(Regex.Matches(screen, "laser"));

        Host.run("wait 2\npress Fire1\nwait 1\nrelease Fire1");
        Assert.Equal(2, flying("Projectile").Length);
        Host.run("wait 40");
        Assert.Empty(flying("Projectile"));
        Assert.InRange(bullet.transform.position.x, 9.5f, 10);
        Assert.NotNull(GameObject.Find("hit(Clone)"));
    }

    [Fact]
    public void aPlayerBulletLeavingTheRoomVanishes()
    {
        Host.game();
        Host.run("mouse -30 0.5\nwait 2\npress Fire1\nwait 1\nrelease Fire1");
        GameObject bullet = Assert.Single(flying("Projectile"));
        Host.run("wait 60");
        Assert.False(bullet.activeInHierarchy);
        // The bullet is switched off near x -10 as it leaves the room, and it leaves no impact
        // effect behind.
        Assert.InRange(bullet.transform.position.x, -10.6f, -10);
        Assert.Null(GameObject.Find("hit(Clone)"));
    }
}
