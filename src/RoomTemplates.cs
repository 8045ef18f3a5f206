/*
 * Holds the room prefabs and drives floor generation. Start places a starting room, or on a boss
 * floor only the first boss prefab with no generation. Rooms then register through addRoom and
 * their corridors through addCorridor. spawnDungeon works the corridor list as a first-in
 * first-out queue until it is empty, then places exits.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RoomTemplates : MonoBehaviour
{
    public GameObject[] left;
    public GameObject[] right;

    public GameObject[] up;
    public GameObject[] down;

    public GameObject[] boss;

    public GameObject[] starting;
    public GameObject grid;

    public List<GameObject> rooms;
    public List<GameObject> corridors;

    private LevelInfo levelInfo;
    private int rand;

    private void Start()
    {
        rooms = new List<GameObject>();

        levelInfo = LevelInfo.Instance;

        if (!levelInfo.onBossFloor())
        {
            rand = UnityEngine.Random.Range(0, starting.Length);
            GameObject startingRoom = Instantiate(starting[rand], transform.position, Quaternion.identity);
            startingRoom.transform.SetParent(grid.transform);
            startingRoom.GetComponent<RoomManager>().setEntry();

            StartCoroutine(spawnDungeon(0.1f));
        }
        else
        {
            GameObject startingRoom = Instantiate(boss[0], transform.position, Quaternion.identity);
            startingRoom.transform.SetParent(grid.transform);
        }
    }

    public void addRoom(GameObject room)
    {
        rooms.Add(room);

        // Recomputed on every registration; Corridor reads this flag to stop adding rooms.
        if (rooms.Count >= levelInfo.getMaxRooms())
        {
            levelInfo.setMaxRoomsReached(true);
        }
        else levelInfo.setMaxRoomsReached(false);
    }

    public void addCorridor(GameObject corridor)
    {
        corridors.Add(corridor);
    }

    private void spawnExit()
    {
        // The integer range excludes its top, so 13 rooms give 1 to 3 picks. Index 0, the first
        // room registered, is never chosen, and the same room can be picked twice.
        int count = UnityEngine.Random.Range(1, 2 + rooms.Count / 6);
        for (int i = 0; i < count; i++)
        {
            rand = UnityEngine.Random.Range(1, rooms.Count);
            rooms[rand].GetComponent<RoomManager>().spawnExit();
        }
    }

    private IEnumerator spawnDungeon(float delay)
    {
        // Each wait lets rooms made by the last corridor run Start and queue their corridors
        // before the emptiness check.
        yield return new WaitForSeconds(delay);

        while (corridors.Count != 0)
        {
            GameObject corridor = corridors[0];
            corridors.RemoveAt(0);
            corridor.GetComponent<Corridor>().spawnCorridor();
            yield return new WaitForSeconds(delay);
        }

        spawnExit();
    }
}
