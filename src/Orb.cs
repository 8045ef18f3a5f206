/*
 * Destroys its own object on any 2D collision.
 */
using UnityEngine;

public class Orb : MonoBehaviour
{
    void OnCollisionEnter2D(Collision2D collision)
    {
        Destroy(gameObject);
    }
}
