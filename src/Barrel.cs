using UnityEngine;

public class Barrel : MonoBehaviour
{
    private int health = 6;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Only a hit on an object tagged "Map" destroys the barrel; the two projectile tag checks
    /// never change the result.
    /// </summary>
    private void OnCollisionEnter2D(Collision2D collision) {
        
        if(collision.gameObject.tag != "Projectile" && collision.gameObject.tag != "EnemyProjectile" && collision.gameObject.tag == "Map") {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Each call takes one point, so a barrel lasts six hits; health is checked with ==, so calls
    /// after it reaches zero do nothing more.
    /// </summary>
    public void getHit() {
        health -= 1;
        if (health == 0) {
            // Deregister from the parent BattleGround before Destroy so it stops tracking this
            // barrel.
            transform.parent.GetComponent<BattleGround>().removeBarrel(gameObject);
            Destroy(gameObject);
        }
    }
}
