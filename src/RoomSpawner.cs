/*
 * Short-lived spawn marker. 0.1 s after Start it instantiates corridorPrefab at its own position
 * under the Grid. It destroys itself after 1 s, or as soon as it touches a collider tagged Spawn
 * Point. Spawn instead places a random room template chosen by direction.
 */
using UnityEngine;

public class RoomSpawner : MonoBehaviour
{
    /// <summary>
    /// In Spawn, 2 selects the left set, 1 right, 4 up, and any other value down.
    /// </summary>
    public int direction;
    private int rand;
    private float delay;
    private RoomTemplates templates;
    [SerializeField] public GameObject corridorPrefab;
    private GameObject grid;

    // Start is called before the first frame update
    private void Start()
    {
        delay = 1.0f;
        Destroy(gameObject, delay);

        templates = GameObject.FindGameObjectWithTag("Rooms").GetComponent<RoomTemplates>();
        grid = GameObject.Find("Grid");
        Invoke("spawnCorridor", 0.1f);
    }

    private void spawnCorridor()
    {
        GameObject corridor = Instantiate(corridorPrefab, transform.position, Quaternion.identity);
        corridor.transform.SetParent(grid.transform);
        // Forces world z to 0 so the corridor lies in the grid's plane whatever z the marker had.
        corridor.transform.position = new Vector3(corridor.transform.position.x, corridor.transform.position.y, 0);
    }

    private void Spawn()
    {
        GameObject room;

        if (direction == 2)
        {
            rand = Random.Range(0, templates.left.Length);
            room = Instantiate(templates.left[rand], transform.position, templates.left[rand].transform.rotation);
        }
        else if (direction == 1)
        {
            rand = Random.Range(0, templates.right.Length);
            room = Instantiate(templates.right[rand], transform.position, templates.right[rand].transform.rotation);
        }
        else if (direction == 4)
        {
            rand = Random.Range(0, templates.up.Length);
            room = Instantiate(templates.up[rand], transform.position, templates.up[rand].transform.rotation);
        }
        else
        {
            rand = Random.Range(0, templates.down.Length);
            room = Instantiate(templates.down[rand], transform.position, templates.down[rand].transform.rotation);
        }

        room.transform.SetParent(grid.transform);
        room.transform.position = new Vector3(room.transform.position.x, room.transform.position.y, 0);
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.tag == "Spawn Point")
        {
            Destroy(gameObject);
        }
    }
}
