/*
 * Resolves what a thrown bomb does on touching a trigger, based on its own tag (Projectile from
 * the player, EnemyProjectile from an enemy) and the tag of what it touched. Every case that
 * reacts ends in spawnEffect, which shows a short-lived hit effect and deactivates the bomb. A
 * bomb touching its own side, or an untagged object, passes through unchanged.
 */
using UnityEngine;

public class Bomb : MonoBehaviour
{
    public GameObject hitEffect;

    private void OnTriggerEnter2D(Collider2D collision) {
        if(collision.gameObject.tag == "Enemy") {
            // Handle if thrown by player
            if(gameObject.tag == "Projectile") {
                collision.gameObject.GetComponent<Enemy>().getHit();
                // getHit runs first and sets the enemy's dying flag, so its Update returns early
                // and does not overwrite this knockback velocity for the 0.2 s stun.
                collision.gameObject.GetComponent<Enemy>().knockback(1f * transform.GetComponent<Rigidbody2D>().velocity);
                spawnEffect();
            }
        } else if (collision.gameObject.tag == "Player") {
            // Handle if thrown by enemy
            if(gameObject.tag == "EnemyProjectile") {
                collision.gameObject.GetComponent<PlayerController>().getHit();
                spawnEffect();
            }
        } else if(collision.gameObject.tag == "Map" || collision.gameObject.tag == "Corridor") {
            spawnEffect();
        } else if(collision.gameObject.tag == "Object") {
            spawnEffect();
            collision.gameObject.GetComponent<Barrel>().getHit();
        } else if(collision.gameObject.tag == "Boss") {
            spawnEffect();
            collision.gameObject.GetComponent<Boss>().getHit();
        }
    }

    private void spawnEffect() {
        GameObject effect = Instantiate(hitEffect, transform.position, transform.rotation);
        effect.transform.Rotate(new Vector3(0f, 0f, 90f));
        Destroy(effect, 0.4f);
        // The bomb is only deactivated, not destroyed, so a pool that dequeues it later can
        // reactivate it.
        gameObject.SetActive(false);
    }
}
