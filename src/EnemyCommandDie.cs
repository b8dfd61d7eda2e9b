/*
 * Plays an enemy's death: it marks the enemy dead, stops shooting and switches the animation
 * controller to "die" with a 0.3 blend. An armored enemy's shield is detached and thrown as a
 * physics object, and GetShieldBack is called 20 s later. StartCommand does not set isDone; the
 * private SetIsDone does.
 */
using UnityEngine;

[System.Serializable]
public class EnemyCommandDie : EnemyCommand
{
    AnimationStateController animController;
    protected float targetVelocity;
    protected string targetMovingState;

	public static string CommandName()
    {
		return "Die";
    }

    /// <summary>
    /// Only clones drop the controller reference before being destroyed.
    /// </summary>
    public override void Destroy()
    {
        if(!isClone)
        {
            return;
        }

        animController = null;
        base.Destroy();
    }

    protected override EnemyCommand InitClone(EnemyCommand other)
    {
        return other;
    }

	public override void StartCommand (Enemy enemy)
    {
        base.StartCommand(enemy);
		EnemyShooting shooting = enemy.GetComponent<EnemyShooting>();

        enemy.alive = false;

        if (shooting)
        {
            shooting.StopShooting();
        }

        animController = enemy.gameObject.GetComponent<AnimationStateController>();

        // Falls back to a child, since the controller may sit below the enemy's root object.
        if (animController == null)
        {
            animController = enemy.gameObject.GetComponentInChildren<AnimationStateController>();
        }

        // The other animation axes are set to a single space.
        animController.stateMoving = "die";
        animController.stateDirection = " ";
        animController.statePosture = " ";
        animController.stateAction = " ";
        animController.stateWeapon = " ";

        animController.SetCurrentAnim(0.3f);

        if (enemy.kind.Equals("armored") && enemy.shieldGO != null)
        {
            // Reparents the shield directly under its topmost ancestor and gives it a collider and
            // a rigidbody so that it falls freely.
            enemy.shieldGO.transform.parent = enemy.shieldGO.transform.root;
            enemy.shieldBoxCollider = enemy.shieldGO.AddComponent<BoxCollider>();
            enemy.shieldRigidbody = enemy.shieldGO.AddComponent<Rigidbody>();
            enemy.shieldRigidbody.interpolation = RigidbodyInterpolation.Interpolate;
            enemy.shieldRigidbody.detectCollisions = true;
            enemy.shieldRigidbody.collisionDetectionMode = CollisionDetectionMode.Discrete;
            enemy.shieldRigidbody.mass = 1;

            // A 200-force blast centered 1 unit along -x from the shield, with radius 3, plus a
            // spin.
            enemy.shieldRigidbody.AddExplosionForce(200f , enemy.shieldGO.transform.position - new Vector3(1, 0, 0), 3);
            enemy.shieldRigidbody.AddTorque(new Vector3(10, 10, 10));

            var timer = UnityHelpers.Delayed.Call(20.0f, () => { enemy.GetShieldBack(); });
        }
    }

    void SetIsDone()
    {
        isDone = true;
    }

    public override void FixedUpdate ()
    {

    }
}
