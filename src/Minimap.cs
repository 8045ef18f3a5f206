/*
 * Moves this object to the player's x and y each frame while keeping its own z, so it follows at a
 * fixed depth.
 */
using UnityEngine;

public class Minimap : MonoBehaviour
{
    [SerializeField] public Transform player;

    void Update()
    {
        Vector3 newPos = player.position;
        newPos.z = transform.position.z;
        transform.position = newPos;
    }
}
