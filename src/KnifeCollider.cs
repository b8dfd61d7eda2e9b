/*
 * Lands one 10000-damage hit on the first living Enemy that enters this trigger, then ignores
 * further contacts until the object is enabled again.
 */
using UnityEngine;

public class KnifeCollider : MonoBehaviour {

    private const float damage = 10000;
    private bool enemyKilled = false;


    void OnEnable()
    {
        enemyKilled = false;
    }

    public void OnTriggerEnter(Collider collider)
    {
        if (enemyKilled == false)
        {
            Enemy enemy = collider.gameObject.GetComponent<Enemy>();
            if (enemy != null)
            {
                if (enemy.alive == true)
                {
                    // The hit point is one unit above the enemy's origin.
                    EnemyHitHelpers.HitEnemyLogic(enemy, damage, enemy.transform.position + Vector3.up, null, false);
                    enemyKilled = true;
                }
            }
        }
    }
}
