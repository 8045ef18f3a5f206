/*
 * Checks the floor that the Game scene builds from the rooms listed by the RoomTemplates object
 * tagged Rooms. Tiles are found by name, both in each room's tilemap and in the own tilemap of
 * each Corridor child. A corridor counts as carved when its origin cell holds a tile. The tests
 * then check room spacing, that carved corridors join another room, the room cap, and the refusal
 * of a room that would overlap another.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Tilemaps;
using Xunit;

public class FloorTests
{
    static List<GameObject> rooms => GameObject.FindGameObjectWithTag("Rooms").GetComponent<RoomTemplates>().rooms;

    static IEnumerable<Corridor> corridors(GameObject room) => room.transform.Cast<Transform>().Select(t => t.GetComponent<Corridor>()).Where(c => c != null);

    /// <summary>
    /// Maps startDir 0 to 3 onto the offsets (1,0), (0,-1), (-1,0) and (0,1). For example, the
    /// opening found by startDir 0 in the overlap test has its gap one cell to the right of its
    /// origin.
    /// </summary>
    static Vector3Int gap(Corridor c) => new Vector3Int(new[] { 1, 0, -1, 0 }[c.startDir], new[] { 0, -1, 0, 1 }[c.startDir], 0);

    static bool carved(Corridor c) => c.GetComponent<Tilemap>().GetTile(new Vector3Int(0, 0, 0)) != null;

    // Walled in its own tilemap at the room's gap, with the room's door there removed.
    static bool sealedOff(Corridor c)
    {
        return c.GetComponent<Tilemap>().GetTile(gap(c))?.name == "wall"
            && !c.transform.parent.Cast<Transform>().Any(d => d.tag == "Door" && (d.position - c.transform.position).magnitude < 3);
    }

    /// <summary>
    /// Scans the 80 by 80 cells from -40 to 39 on each axis and yields the world position of each
    /// match's lower left corner. Tiles beyond that square are never seen.
    /// </summary>
    static IEnumerable<Vector3> cellsNamed(Tilemap map, string name)
    {
        for (int x = -40; x < 40; x++)
        {
            for (int y = -40; y < 40; y++)
            {
                if (map.GetTile(new Vector3Int(x, y, 0))?.name == name) yield return map.CellToWorld(new Vector3Int(x, y, 0));
            }
        }
    }

    /// <summary>
    /// Gives the corner of the first exit cell across all rooms; callers add half a unit to stand
    /// in its middle.
    /// </summary>
    public static Vector3 exit() => rooms.SelectMany(r => cellsNamed(r.GetComponent<Tilemap>(), "exit")).First();

    [Fact]
    public void floorGrowsFromTheEntryRoomThroughCarvedCorridorsUpToTheCapWithExitsElsewhere()
    {
        Host.game();
        Assert.Equal(Vector3.zero, rooms[0].transform.position);
        Assert.True(rooms[0].GetComponent<RoomManager>().getIsEntry());
        Assert.InRange(rooms.Count, 3, 6);
        foreach (GameObject a in rooms)
        {
            foreach (GameObject b in rooms.Where(b => b != a))
            {
                Vector3 d = a.transform.position - b.transform.position;
                Assert.True(Mathf.Abs(d.x) >= 20 || Mathf.Abs(d.y) >= 20);
            }
        }

        // Each opening of a room on the floor is carved to another room, walled off, or gone.
        foreach (Corridor c in rooms.SelectMany(corridors))
        {
            if (!carved(c))
            {
                Assert.True(sealedOff(c));
                continue;
            }
            var floor = cellsNamed(c.GetComponent<Tilemap>(), "floor").ToList();
            // A carved corridor must reach another room. One of its floor cells needs a floor cell
            // of some other room one unit away in one of the four directions, looked up through
            // that room's own WorldToCell.
            Assert.Contains(rooms.Where(r => r != c.transform.parent.gameObject), r => floor.Any(f => new[] { new Vector3(1, 0, 0), new Vector3(0, 1, 0), new Vector3(-1, 0, 0), new Vector3(0, -1, 0) }
                .Any(n => r.GetComponent<Tilemap>().GetTile(r.GetComponent<Tilemap>().WorldToCell(f + n))?.name == "floor")));
            Assert.NotEmpty(cellsNamed(c.transform.Find("Minimap").GetComponent<Tilemap>(), "minimapWall"));
        }
        // The entry room holds no exit, and the last room that does hold one marks it on its
        // minimap.
        Assert.Empty(cellsNamed(rooms[0].GetComponent<Tilemap>(), "exit"));
        Assert.NotEmpty(cellsNamed(rooms.Last(r => cellsNamed(r.GetComponent<Tilemap>(), "exit").Any()).transform.Find("Minimap").GetComponent<Tilemap>(), "minimapExit"));

        // The right opening was walled off: the screen and the minimap show the wall.
        string screen = Host.run("mouse 0.5 0.5\nwait 2\nshow");
        Assert.Contains("   0 |   .      ...........@.........#", screen);
        Assert.Contains("   0 |                         #", screen.Substring(screen.IndexOf("Minimap Camera")));
    }

    [Fact]
    public void pastTheRoomCapOpeningsAreWalledOffAndTheirDoorsRemoved()
    {
        // This uses boot instead of game, so that maxRooms 2 is set before the 250 frames that
        // build the floor. The entry then keeps one carved corridor and one door, and every
        // uncarved opening is sealed.
        Host.boot(2);
        LevelInfo.Instance.maxRooms = 2;
        Host.run("wait 250");
        Assert.Equal(2, rooms.Count);
        Assert.Single(corridors(rooms[0]), carved);
        Assert.All(rooms.SelectMany(corridors).Where(c => !carved(c)), c => Assert.True(sealedOff(c)));
        Assert.Single(rooms[0].transform.Cast<Transform>(), d => d.tag == "Door");
    }

    [Fact]
    public void aRoomThatWouldOverlapAnotherIsRefusedAndItsOpeningWalledOff()
    {
        Host.boot(2);
        // Another room's cover, filling everything left of the entry room's wall.
        var taken = new GameObject("Filter", typeof(BoxCollider2D));
        taken.GetComponent<BoxCollider2D>().isTrigger = true;
        // Read as a unit box scaled by 200, this trigger centred at x -111 spans x from -211 to
        // -11.
        taken.transform.position = new Vector3(-111, 0, 0);
        taken.transform.localScale = new Vector3(200, 200, 1);
        Host.run("wait 250");
        Corridor left = corridors(rooms[0]).First(c => c.startDir == 0);
        Assert.False(carved(left));
        Assert.True(sealedOff(left));
        // The left opening, startDir 0, was sealed instead of carved, and no room lies at or left
        // of x -11.
        Assert.All(rooms, r => Assert.True(r.transform.position.x > -11));
    }
}
