/*
 * Grows a random-walk corridor of floor tiles out of a room, walls it in, and tries to attach a
 * new room at its far end. RoomTemplates calls spawnCorridor on each queued corridor. checkArea
 * first removes a corridor that has another one close by. Up to ten walks are then tried, each
 * followed by spawnRoom, which places a room facing back along the last step and drops it if its
 * area overlaps another Filter. On success the Filter child is stretched over the corridor; on
 * failure, or once LevelInfo reports the room cap, setBarrier seals the doorway and the Filter
 * goes INACTIVE.
 */
using UnityEngine;
using UnityEngine.Tilemaps;

public class Corridor : MonoBehaviour
{
    /// <summary>
    /// Heading out of the room: 0 steps x-1, 1 steps y+1, 2 steps x+1, 3 steps y-1, so opposite
    /// headings differ by 2.
    /// </summary>
    public int startDir;
    private Vector2 currPos;
    private Tile wall;
    private Tile minimapTile;
    private Tile floor;
    private GameObject grid;
    private RoomTemplates templates;
    private Tilemap tiles;
    private Tilemap minimap;
    private LevelInfo levelInfo;

    /// <summary>
    /// Heading of the last step and the world position of the last cell; spawnRoom places the new
    /// room from these.
    /// </summary>
    private int finalDir;
    private Vector2 finalPos;
    private Transform filter;
    private Activator activator;
    /// <summary>
    /// Set only after a room is attached, so later calls to spawnCorridor return early.
    /// </summary>
    private bool spawned;

    // Start is called before the first frame update
    private void Start()
    {
        templates = GameObject.FindGameObjectWithTag("Rooms").GetComponent<RoomTemplates>();

        levelInfo = LevelInfo.Instance;
        wall = levelInfo.getWallTile();
        floor = levelInfo.getFloorTile();
        minimapTile = levelInfo.getMinimapTile();

        filter = transform.Find("Filter");
        activator = filter.GetComponent<Activator>();

        changeState("NEVER");
    }

    // Update is called once per frame
    private void Update()
    {

    }

    public void changeState(string state)
    {
        activator.changeState(state);
    }

    /// <summary>
    /// Puts a wall and a minimap mark on each neighbour of tilePos that is empty in both this
    /// tilemap and the parent room's tilemap, matched by world position. With no heading all four
    /// neighbours are tried. A vertical heading (1 or 3) tries only left and right, and a
    /// horizontal one only above and below, so the cell straight ahead stays open for the room.
    /// </summary>
    private void setWalls(Vector3Int tilePos, int currDir = -1)
    {
        int[,] dirs;
        if (currDir == -1) dirs = new int[,] { { 1, 0 }, { -1, 0 }, { 0, 1 }, { 0, -1 } };
        else if (currDir == 1 || currDir == 3) dirs = new int[,] { { 1, 0 }, { -1, 0 } };
        else dirs = new int[,] { { 0, 1 }, { 0, -1 } };

        for (int i = 0; i < dirs.GetLength(0); i++)
        {
            bool okay = true;
            Vector3Int pos = tilePos;
            pos.x += dirs[i, 0];
            pos.y += dirs[i, 1];

            Tilemap roomTiles = transform.parent.GetComponent<Tilemap>();
            if (tiles.GetTile<Tile>(pos) != null) okay = false;
            else if (roomTiles.GetTile<Tile>(roomTiles.WorldToCell(tiles.CellToWorld(pos))) != null) okay = false;

            if (okay)
            {
                minimap.SetTile(pos, minimapTile);
                tiles.SetTile(pos, wall);
            }
        }
    }

    /// <summary>
    /// Picks a random template whose entrance faces back along finalDir (heading 2, moving +x,
    /// takes a left room), places it at finalPos and shifts it by getCorridorOffset. One collider
    /// named Filter inside the room's area is accepted; a second means something already occupies
    /// the space, so the room is destroyed and false returned.
    /// </summary>
    private bool spawnRoom()
    {
        int randRoom;
        GameObject room;
        if (finalDir == 2)
        {
            randRoom = Random.Range(0, templates.left.Length);
            room = Instantiate(templates.left[randRoom], finalPos, templates.left[randRoom].transform.rotation);
        }
        else if (finalDir == 0)
        {
            randRoom = Random.Range(0, templates.right.Length);
            room = Instantiate(templates.right[randRoom], finalPos, templates.right[randRoom].transform.rotation);
        }
        else if (finalDir == 3)
        {
            randRoom = Random.Range(0, templates.up.Length);
            room = Instantiate(templates.up[randRoom], finalPos, templates.up[randRoom].transform.rotation);
        }
        else
        {
            randRoom = Random.Range(0, templates.down.Length);
            room = Instantiate(templates.down[randRoom], finalPos, templates.down[randRoom].transform.rotation);
        }

        room.transform.SetParent(grid.transform);
        room.transform.position = new Vector3(room.transform.position.x, room.transform.position.y, 0);
        room.transform.position += room.GetComponent<RoomManager>().getCorridorOffset(finalDir);

        bool found = false;
        Vector2[] area = room.GetComponent<RoomManager>().getArea();
        Collider2D[] cols = Physics2D.OverlapAreaAll(area[0], area[1]);
        foreach (Collider2D col in cols)
        {
            if (col.name == "Filter")
            {
                if (found)
                {
                    Destroy(room);
                    return false;
                }
                else found = true;
            }
        }

        if (room == null) return false;
        return true;
    }

    /// <summary>
    /// Does nothing if checkArea removed this corridor or if a room is already attached.
    /// </summary>
    public void spawnCorridor()
    {
        if (!checkArea())
        {
            return;
        }

        // Fails after first try
        if (spawned) return;

        grid = GameObject.Find("Grid");

        currPos = transform.position;
        tiles = GetComponent<Tilemap>();
        minimap = transform.Find("Minimap").GetComponent<Tilemap>();
        Vector3Int tilePos = tiles.WorldToCell(new Vector3(currPos.x, currPos.y, 0));

        int lastDir = startDir;
        int tries;
        bool success;
        // At the room cap no walk is tried: the loop is skipped and the doorway is sealed below.
        if (levelInfo.getMaxRoomsReached())
        {
            success = false;
            tries = 0;
        }
        else
        {
            tries = 10;
            success = true;
        }
        for (int i = 0; i < tries; i++)
        {
            if (success && i != 0) break;

            // Bounding box of the floor plus a one-cell wall margin, as {minX, maxX, minY, maxY},
            // seeded to cover the start cell.
            int[] minMax = new int[] { -1, 1, -1, 1 };
            success = true;
            tilePos = tiles.WorldToCell(new Vector3(currPos.x, currPos.y, 0));
            // The integer Random.Range excludes its top, so a walk is 4 to 9 steps.
            int length = Random.Range(4, 10);

            tiles.SetTile(tilePos, floor);
            setWalls(tilePos);
            for (int j = 0; j < length; j++)
            {
                // Values 4 and 5 become startDir, so before the rules below the walk keeps its
                // first heading about half the time.
                int d = Random.Range(0, 6);
                if (d > 3) d = startDir;

                // Never step back toward the room, and never reverse the previous step.
                if (Mathf.Abs(d - startDir) == 2) d = startDir;
                else if (Mathf.Abs(d - lastDir) == 2) d = lastDir;

                // The first two steps leave straight out of the doorway, and the last three repeat
                // lastDir. With length 4 every step is startDir.
                if (j <= 1) d = startDir;
                if (j >= length - 3) d = lastDir;

                switch (d)
                {
                    case 0:
                        tilePos.x -= 1;
                        break;
                    case 1:
                        tilePos.y += 1;
                        break;
                    case 2:
                        tilePos.x += 1;
                        break;
                    case 3:
                        tilePos.y -= 1;
                        break;
                }

                lastDir = d;

                if (!success) break;
                // A turn can land on a cell that an earlier step walled. The floor tile replaces
                // that wall, and its minimap mark is cleared.
                tiles.SetTile(tilePos, floor);
                minimap.SetTile(tilePos, null);

                // The last cell passes its heading so the cell ahead stays open for the room.
                if (j == length - 1) setWalls(tilePos, lastDir);
                else setWalls(tilePos);

                if (tilePos.x + 1 > minMax[1]) minMax[1] = tilePos.x + 1;
                else if (tilePos.x - 1 < minMax[0]) minMax[0] = tilePos.x - 1;

                if (tilePos.y + 1 > minMax[3]) minMax[3] = tilePos.y + 1;
                else if (tilePos.y - 1 < minMax[2]) minMax[2] = tilePos.y - 1;
            }

            if (success)
            {
                finalDir = lastDir;
                finalPos = new Vector2(transform.position.x + tilePos.x, transform.position.y + tilePos.y);
            }

            success = spawnRoom();

            if (success)
            {
                // Max edges become exclusive so that max minus min is a width. One cell is then
                // trimmed at each end along the start and end headings, and the offset keeps the
                // box centred. Example: four straight steps with startDir 2 give {-1,5,-1,1},
                // which becomes {-1,6,-1,2}. The scale (7,3) trims to (5,3), the offsets cancel,
                // and the centre is (2.5,0.5) from currPos.
                minMax[1]++;
                minMax[3]++;
                Vector2 scale = new Vector2(minMax[1] - minMax[0], minMax[3] - minMax[2]);
                Vector2 offset = new Vector2(0, 0);

                if (startDir == 0)
                {
                    scale.x -= 1;
                    offset.x -= 0.5f;
                }
                else if (startDir == 1)
                {
                    scale.y -= 1;
                    offset.y += 0.5f;
                }
                else if (startDir == 2)
                {
                    scale.x -= 1;
                    offset.x += 0.5f;
                }
                else
                {
                    scale.y -= 1;
                    offset.y -= 0.5f;
                }

                if (finalDir == 0)
                {
                    scale.x -= 1;
                    offset.x += 0.5f;
                }
                else if (finalDir == 1)
                {
                    scale.y -= 1;
                    offset.y -= 0.5f;
                }
                else if (finalDir == 2)
                {
                    scale.x -= 1;
                    offset.x -= 0.5f;
                }
                else
                {
                    scale.y -= 1;
                    offset.y += 0.5f;
                }

                filter.localScale = scale;
                filter.position = (new Vector2(minMax[1], minMax[3]) + new Vector2(minMax[0], minMax[2])) / 2 + currPos + offset;

                break;
            }
            else
            {
                tiles.ClearAllTiles();
                minimap.ClearAllTiles();
            }
        }

        if (!success)
        {
            setBarrier();
            activator.changeState("INACTIVE");
        }
        else spawned = true;
    }

    /// <summary>
    /// Walls the cell just behind the first tile, toward the room (startDir 0 puts it at x+1), and
    /// marks it on the parent's minimap. It then destroys the first Door child of the parent within
    /// 3 units.
    /// </summary>
    private void setBarrier()
    {
        Vector3Int pos = new Vector3Int(0, 0, 0);
        if (startDir == 0) pos.x += 1;
        else if (startDir == 1) pos.y -= 1;
        else if (startDir == 2) pos.x -= 1;
        else pos.y += 1;
        tiles.SetTile(pos, wall);

        Tilemap mapTilemap = transform.parent.Find("Minimap").GetComponent<Tilemap>();
        mapTilemap.SetTile(mapTilemap.WorldToCell(tiles.CellToWorld(pos)), minimapTile);

        foreach (Transform child in transform.parent.transform)
        {
            if (child.gameObject.tag == "Door" && (child.transform.position - transform.position).magnitude < 3)
            {
                Destroy(child.gameObject);
                return;
            }
        }
    }

    private bool checkArea()
    {
        Collider2D[] hits = Physics2D.OverlapCircleAll(transform.position, 5f);
        foreach (Collider2D hit in hits)
        {
            if (hit != null && hit.gameObject.tag == "Corridor")
            {
                Destroy(gameObject);
                return false;
            }
        }

        return true;
    }

    public int getDirection()
    {
        return startDir;
    }
}
