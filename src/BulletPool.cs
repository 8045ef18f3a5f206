/*
 * Builds named queues of pre-instantiated, inactive objects when the scene starts and hands them
 * out on request. Each spawn dequeues the front object, activates and places it, and puts it
 * straight back at the tail. Each queue therefore cycles like a ring: once more objects are
 * requested than the pool holds, the oldest one is moved and reused even if it is still in flight.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BulletPool : MonoBehaviour
{
    public static BulletPool Instance;

    [System.Serializable]
    public class Pool {
        public string tag;
        public GameObject prefab;
        public int size;
    }

    [SerializeField]
    public List<Pool> pools;
    public Dictionary<string, Queue<GameObject>> poolDict;

    private void Awake() {
        Instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        poolDict = new Dictionary<string, Queue<GameObject>>();
        foreach (Pool p in pools) {
            Queue<GameObject> objectPool = new Queue<GameObject>();
            for(int i = 0; i < p.size; i++) {
                GameObject obj = Instantiate(p.prefab);
                obj.SetActive(false);
                objectPool.Enqueue(obj);
            }
            // Two pools with the same tag make Dictionary.Add throw.
            poolDict.Add(p.tag , objectPool);
        }
    }

    public GameObject spawnFromPool(string tag, Vector2 position, Quaternion rotation) {
        // Requires Start to have built poolDict. An unknown tag throws KeyNotFoundException, and a
        // pool of size 0 makes Dequeue throw on an empty queue.
        GameObject obj = poolDict[tag].Dequeue();
        obj.SetActive(true);
        obj.transform.position = position;
        obj.transform.rotation = rotation;
        poolDict[tag].Enqueue(obj);
        return obj;
    }

    public GameObject spawnFromPool(string tag, Vector2 position, float velocity, Quaternion rotation) {
        GameObject obj = poolDict[tag].Dequeue();
        obj.SetActive(true);
        obj.transform.position = position;
        obj.transform.rotation = rotation;
        Rigidbody2D bullet = obj.GetComponent<Rigidbody2D>();
        // Rotation is set first, so the velocity points along the object's local up axis after
        // rotation, at the given speed.
        bullet.velocity = bullet.transform.up * velocity;
        poolDict[tag].Enqueue(obj);
        return obj;
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
