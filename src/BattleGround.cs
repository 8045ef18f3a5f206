/*
 * Runs the fight in a room. When the player enters an unvisited room that is not the entry room,
 * it asks the RoomManager to go ACTIVE, and changeState("ACTIVE") then spawns barrels and enemies
 * once, on random floor tiles of the parent tilemap. Enemies are tracked in a list that
 * removeEnemy shrinks; once that list is empty after the fight starts, the room is set back to
 * IDLE one second later. Start fixes the spawn bounds and counts, so it must run before
 * activation, and spawnExit reuses the same bounds.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;
using Random = UnityEngine.Random;

public class BattleGround : MonoBehaviour
{
    private RoomManager roomManager;

    private LevelInfo levelInfo;

    private Rigidbody2D player;

    [SerializeField]
    public GameObject barrelPrefab;

    private List<GameObject> barrels;

    private List<Vector2> barrelPos;

    private bool generated;

    private int numBarrels;

    private int numEnemies;

    private List<GameObject> enemies;

    private List<Vector2> enemyPos;

    /// <summary>
    /// Set once the room is won, so clear is scheduled a single time.
    /// </summary>
    private bool cleared;

    private bool started;

    private Tile floorTile;

    private Tile wallTile;

    private float xMin;
    private float xMax;
    private float yMin;
    private float yMax;

    void Awake()
    {
        cleared = false;
        started = false;
        generated = false;
        roomManager = transform.parent.GetComponent<RoomManager>();
    }

    void Start()
    {
        // The spawn bounds are the scaled extent inset by two units per side, in local
        // coordinates; the spawn code adds transform.position to each sampled value.
        xMin = -transform.localScale.x / 2 + transform.localPosition.x + 2;
        xMax = transform.localScale.x / 2 + transform.localPosition.x - 2;
        yMin = -transform.localScale.y / 2 + transform.localPosition.y + 2;
        yMax = transform.localScale.y / 2 + transform.localPosition.y - 2;

        levelInfo = LevelInfo.Instance;
        player = GameObject.FindGameObjectWithTag("Player").GetComponent<Rigidbody2D>();

        floorTile = levelInfo.getFloorTile();
        wallTile = levelInfo.getWallTile();

        // The cap grows with room size: a 12 by 10 room with factor 0.5 gives (22-8)*0.5 = 7, and
        // Random.Range with int bounds excludes the top, so 0 to 6 barrels.
        int numBarrelsMax = (int)((transform.localScale.x + transform.localScale.y - 8) * levelInfo.getBarrelSpawnFactor());
        numBarrels = Random.Range(0, numBarrelsMax);
        barrelPos = new List<Vector2>();
        barrels = new List<GameObject>();

        int numEnemiesMax = (int)((transform.localScale.x + transform.localScale.y - 8) * levelInfo.getEnemySpawnFactor());
        // The +1 guarantees at least one enemy; with factor 0.25 the same room gives int(3.5) = 3,
        // so 1 to 3 enemies.
        numEnemies = Random.Range(0, numEnemiesMax) + 1;
        enemies = new List<GameObject>();
        enemyPos = new List<Vector2>();
    }

    // Update is called once per frame
    void Update()
    {
        if (!cleared)
        {
            // started is set and spawning runs in the same changeState call, so the list is
            // already filled before Update can see started.
            if (started && enemies.Count == 0)
            {
                cleared = true;
                Invoke("clear", 1);
            }
        }
    }

    void clear()
    {
        roomManager.changeState("IDLE");
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // Only a room still in NEVER that has not started and is not the entry room starts a
        // fight.
        if (collision.gameObject.tag == "Player" && roomManager.getState() == "NEVER" && !started && !roomManager.getIsEntry())
        {
            roomManager.changeState("ACTIVE");
        }
    }

    public void changeState(string newState)
    {
        if (newState == "ACTIVE" && !started)
        {
            started = true;
        }

        if (newState == "ACTIVE" && !generated)
        {
            // Barrels spawn before enemies so that enemy placement can avoid barrel positions.
            generated = true;
            spawnBarrels();
            spawnEnemies();
        }
    }

    public bool getStarted()
    {
        return started;
    }

    private void spawnEnemies()
    {
        GameObject[] enemyPrefabs = levelInfo.getEnemyPrefabs();

        //For every enemy
        for (int k = 0; k < numEnemies; k++)
        {
            bool isValid = false;
            int limit = 100;
            int loopCounter = 0;
            Vector2 temp = new Vector2(0, 0);
            GameObject chosen = enemyPrefabs[Random.Range(0, enemyPrefabs.Length)];

            // Makes up to 100 tries. A sample is rejected if its cell is not the floor tile
            // (compared by name), if it equals the player position exactly, or if it lies within
            // one unit of a placed enemy or barrel. If every try fails, the last sample is still
            // used.
            while (!isValid && loopCounter < limit)
            {
                loopCounter++;
                isValid = true;
                // Enemy samples are inset further, by 3 units horizontally and 4 vertically, and
                // truncated to whole numbers before the offset is added.
                float x = (int)Random.Range(xMin + 3, xMax - 3) + transform.position.x;
                float y = (int)Random.Range(yMin + 4, yMax - 4) + transform.position.y;
                temp = new Vector2(x, y);

                Tilemap map = transform.parent.GetComponent<Tilemap>();
                if (map.GetTile(map.WorldToCell(temp)) == null || map.GetTile(map.WorldToCell(temp)).name != floorTile.name)
                {
                    isValid = false;
                    continue;
                }
                if (temp == player.position)
                {
                    isValid = false;
                    continue;
                }
                foreach (Vector2 each in enemyPos)
                {
                    if ((temp - each).magnitude < 1)
                    {
                        isValid = false;
                        break;
                    }
                }
                foreach (Vector2 each in barrelPos)
                {
                    if ((temp - each).magnitude < 1)
                    {
                        isValid = false;
                        break;
                    }
                }
            }

            enemyPos.Add(temp);
            GameObject enemy = Instantiate(chosen, temp, Quaternion.identity);
            enemies.Add(enemy);
            enemy.transform.SetParent(gameObject.transform);
        }
    }

    private void spawnBarrels()
    {
        //For every barrel
        for (int k = 0; k < numBarrels; k++)
        {
            bool isValid = false;
            int limit = 100;
            int loopCounter = 0;
            Vector2 temp = new Vector2(0, 0);

            while (!isValid && loopCounter < limit)
            {
                loopCounter++;
                isValid = true;
                // Barrels use the full inset bounds and check spacing only against other barrels.
                float x = (int)Random.Range(xMin, xMax) + transform.position.x;
                float y = (int)Random.Range(yMin, yMax) + transform.position.y;
                temp = new Vector2(x, y);

                Tilemap map = transform.parent.GetComponent<Tilemap>();
                if (map.GetTile(map.WorldToCell(temp)) == null || map.GetTile(map.WorldToCell(temp)).name != floorTile.name)
                {
                    isValid = false;
                    continue;
                }
                if (temp == player.position)
                {
                    isValid = false;
                    continue;
                }
                foreach (Vector2 each in barrelPos)
                {
                    if ((temp - each).magnitude < 1)
                    {
                        isValid = false;
                        break;
                    }
                }
            }

            barrelPos.Add(temp);
            GameObject barrel = Instantiate(barrelPrefab, temp, Quaternion.identity);
            barrels.Add(barrel);
            barrel.transform.SetParent(gameObject.transform);
        }
    }

    public void removeBarrel(GameObject barrel)
    {
        barrels.Remove(barrel);
    }

    /// <summary>
    /// Removing the last enemy is what lets Update detect that the room is cleared.
    /// </summary>
    public void removeEnemy(GameObject enemy)
    {
        enemies.Remove(enemy);
    }

    public Vector2 spawnExit(Tile exitTile, Tile exitMinimapTile)
    {
        bool isValid = false;
        Vector2 temp = new Vector2(0, 0);
        Tilemap map = transform.parent.GetComponent<Tilemap>();
        Tilemap minimap = transform.parent.Find("Minimap").GetComponent<Tilemap>();
        int limit = 1000;
        int loopCounter = 0;

        // Allows 1000 tries and checks only that the cell holds the floor tile; on failure it logs
        // and still writes the exit at the last sample.
        while (!isValid && loopCounter < limit)
        {
            loopCounter++;
            isValid = true;
            float x = (int)Random.Range(xMin, xMax) + transform.position.x;
            float y = (int)Random.Range(yMin, yMax) + transform.position.y;
            temp = new Vector2(x, y);
            if(map.GetTile(map.WorldToCell(temp)) == null || map.GetTile(map.WorldToCell(temp)).name != floorTile.name)
            {
                isValid = false;
                continue;
            }
        }
        if (!isValid)
        {
            Debug.Log("exit tile failed to be created.");
        }
        // The exit goes into both the room tilemap and the minimap at the same world position,
        // which is returned to the caller.
        map.SetTile(map.WorldToCell(temp), exitTile);
        minimap.SetTile(minimap.WorldToCell(temp), exitMinimapTile);
        return temp;
    }
}
