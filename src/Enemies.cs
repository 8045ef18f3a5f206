/*
 * Follows a room's fight. When the room is set ACTIVE it spawns enemies and starts watching, and
 * on the first later frame with numEnemies at zero it tells the RoomManager to go IDLE.
 */
using System.Collections.Generic;
using UnityEngine;

public class Enemies : MonoBehaviour
{
    private List<GameObject> enemies;
    [SerializeField] public RoomManager roomManager;
    private int numEnemies;
    private bool cleared;
    private bool started;

    private void Awake()
    {
        cleared = false;
        started = false;

        enemies = new List<GameObject>();
        numEnemies = enemies.Count;
    }

    private void Start()
    {

    }

    private void Update()
    {
        if (!cleared && started && numEnemies == 0)
        {
            // cleared keeps this report to a single call.
            cleared = true;
            roomManager.changeState("IDLE");
        }
    }

    public void changeState(string newState)
    {
        if (newState == "ACTIVE")
        {
            spawnEnemies();
            started = true;
        }
    }

    private void spawnEnemies()
    {

    }
}
