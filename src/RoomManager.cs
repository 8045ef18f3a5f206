/*
 * Runs one room. A string state machine (NEVER, ACTIVE, IDLE, INACTIVE) is forwarded to its
 * Filter's Activator, its BattleGround and its Door children, and an exit tile can end the floor.
 * Each room registers with RoomTemplates on Start and queues its Corridor children there, which is
 * how generation spreads. Corridor uses getCorridorOffset and getArea to place and test a new
 * room, and RoomTemplates calls setEntry and spawnExit.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;

public class RoomManager : MonoBehaviour
{
    private Transform filter;
    private Transform field;

    private List<GameObject> doors;
    private string state;

    private Activator activator;
    private BattleGround battleGround;
    private Transform player;
    private Vector2 playerPos;

    [SerializeField] private Tile exitTile;
    private Tile exitMinimapTile;
    private Vector2 exitPos;
    private bool hasExit;
    private bool isEntry;
    private bool exiting;

    private LevelInfo levelInfo;
    private RoomTemplates template;

    private void Awake()
    {
        isEntry = false;
        exiting = false;
        state = "NEVER";
        filter = transform.Find("Filter");
        field = transform.Find("BattleGround");

        activator = filter.GetComponent<Activator>();
        if (field != null) battleGround = field.GetComponent<BattleGround>();

        doors = new List<GameObject>();

        foreach (Transform child in transform)
        {
            if (child.tag == "Door") doors.Add(child.gameObject);
        }
    }

    private void Start()
    {
        // setEntry runs right after Instantiate, after Awake but before this call, so the entry
        // room starts IDLE rather than NEVER.
        changeState(state);

        player = GameObject.FindGameObjectWithTag("Player").transform;

        template = GameObject.FindGameObjectWithTag("Rooms").GetComponent<RoomTemplates>();
        template.addRoom(gameObject);

        levelInfo = LevelInfo.Instance;

        hasExit = false;

        addCorridors();
    }

    private void Update()
    {
        playerPos = player.position;
        if (hasExit)
        {
            // exitPos is treated as a cell corner, so the player must be within 1 unit of a point
            // half a unit up and right of it. exiting makes nextFloor fire once.
            if ((playerPos - exitPos + new Vector2(-0.5f, -0.5f)).magnitude < 1 && !exiting)
            {
                exiting = true;
                levelInfo.nextFloor();
            }
        }
    }

    /// <summary>
    /// Allowed moves are: the same state again, which is re-sent to the Activator and also to the
    /// doors while NEVER; ACTIVE to IDLE when the fight ends; IDLE to anything; NEVER to ACTIVE
    /// except for the entry room; and INACTIVE to IDLE. Every other request is ignored.
    /// </summary>
    public void changeState(string newState)
    {
        if (state == newState)
        {
            activator.changeState(newState);

            if (state == "NEVER")
            {
                foreach (GameObject door in doors)
                {
                    if (door != null) door.GetComponent<Door>().changeState(newState);
                }
            }
        }
        else if (state == "ACTIVE")
        {
            if (newState == "IDLE")
            {
                player.GetComponent<PlayerController>().setIsFighting(false);
                activator.changeState(newState);

                foreach (GameObject door in doors)
                {
                    if (door != null) door.GetComponent<Door>().changeState(newState);
                }

                state = newState;
            }
        }
        else if (state == "IDLE")
        {
            activator.changeState(newState);
            state = newState;
        }
        else if (state == "NEVER")
        {
            // Entering a room starts the fight: the player is flagged as fighting, the
            // BattleGround is activated and the doors close.
            if (newState == "ACTIVE" && !isEntry)
            {
                player.GetComponent<PlayerController>().setIsFighting(true);

                activator.changeState(newState);
                state = newState;

                battleGround.changeState(newState);

                foreach (GameObject door in doors)
                {
                    if (door != null) door.GetComponent<Door>().changeState(newState);
                }
            }
        }
        else if (state == "INACTIVE" && newState == "IDLE")
        {
            activator.changeState(newState);
            state = newState;
        }
    }

    private void addCorridors()
    {
        foreach (Transform child in transform)
        {
            if (child.tag == "Corridor")
            {
                template.addCorridor(child.gameObject);
            }
        }
    }

    /// <summary>
    /// Returns the negated local position of the child corridor facing opposite to direction
    /// (heading differs by 2). Adding it to a room placed at a corridor's end moves that corridor
    /// onto the join. Returns zero if no child matches.
    /// </summary>
    public Vector3 getCorridorOffset(int direction)
    {
        foreach (Transform child in transform)
        {
            if (child.tag == "Corridor")
            {
                if (Mathf.Abs(child.GetComponent<Corridor>().getDirection() - direction) == 2)
                {
                    return -child.localPosition;
                }
            }
        }
        return new Vector3(0, 0, 0);
    }

    public Vector2[] getArea()
    {
        return activator.getArea();
    }

    public void spawnExit()
    {
        // RoomTemplates may pick a room more than once; repeats do nothing.
        if (hasExit) return;

        exitMinimapTile = levelInfo.getExitMinimapTile();
        exitPos = battleGround.spawnExit(exitTile, exitMinimapTile);
        print(exitPos);
        hasExit = true;
    }

    /// <summary>
    /// Sets state directly, bypassing changeState's transition rules.
    /// </summary>
    public void setEntry()
    {
        isEntry = true;
        state = "IDLE";
    }

    public bool getIsEntry()
    {
        return isEntry;
    }

    public string getState()
    {
        return state;
    }
}
