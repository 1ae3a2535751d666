/*
 * Fires a volley of ProjectileCount prefab instances at a target position. Each public launch call
 * picks the target, then starts a coroutine. The coroutine first works out a jittered spawn
 * position and an aimed rotation for every projectile, then creates them one at a time with random
 * gaps. Start sizes the pose arrays from ProjectileCount, so launches must come after Start, and
 * the count must not grow afterwards. ActivateObject lets a checkpoint trigger the volley by
 * message.
 */
using UnityEngine;
using System.Collections;

public class ProjectileController : MonoBehaviour
{
    public bool playerProjectile = true;

    public GameObject Projectile;
    public GameObject Target;

    public int ProjectileCount = 5;
    public float RandomPositionRange = 2;
    public float RotationOffsetRange = 1.5f;

    private Vector3[] positions;
    private Quaternion[] rotations;

    private Vector3 targetPosition;
    private bool trackPlayerAim = false;

    private GameObject alternateTarget = null;

    // Use this for initialization
    void Start ()
    {
        positions = new Vector3[ProjectileCount];
        rotations = new Quaternion[ProjectileCount];
        if (Target != null)
        {
            targetPosition = Target.transform.position;
        }
	}
	
	// Update is called once per frame
	void Update ()
    {
	}

    public void SetAlternateTarget(GameObject target)
    {
        alternateTarget = target;
    }

    /// <summary>
    /// Marks the volley as tracking; launch passes this on to each Fireball only when
    /// playerProjectile is also set.
    /// </summary>
    private void LaunchTrackingProjectile(Vector3 targetPosition)
    {
        this.targetPosition = targetPosition;
        trackPlayerAim = true;
        StartCoroutine(launchAllProjectiles());
    }

    private void LaunchTargetedProjectile(Vector3 targetPosition)
    {
        this.targetPosition = targetPosition;
        trackPlayerAim = false;
        StartCoroutine(launchAllProjectiles());
    }

    /// <summary>
    /// Target precedence is the explicit argument, then alternateTarget, then Target. If all three
    /// are null, targetPosition keeps its last value: the Target position captured in Start, or the
    /// zero vector.
    /// </summary>
    public void LaunchProjectile(GameObject target)
    {
        trackPlayerAim = false;
        if (target != null)
        {
            targetPosition = target.transform.position;
        }
        else if (alternateTarget != null)
        {
            targetPosition = alternateTarget.transform.position;
        }
        else if (Target != null)
        {
            targetPosition = Target.transform.position;
        }
        StartCoroutine(launchAllProjectiles());
    }

    public void LaunchProjectile()
    {
        trackPlayerAim = false;
        if (alternateTarget != null)
        {
            targetPosition = alternateTarget.transform.position;
        }
        else if (Target != null)
        {
            targetPosition = Target.transform.position;
        }
        StartCoroutine(launchAllProjectiles());
    }

    public void ActivateObject()
    {
        LaunchProjectile();
    }

    IEnumerator launchAllProjectiles()
    {
        // For each projectile, moves and turns the launcher's own transform to work out the pose,
        // then restores it, so the launcher ends where it started. Translate works in local space,
        // so the jitter follows the launcher's orientation. Each axis shifts by up to
        // ±RandomPositionRange (±2 by default), and the yaw by up to ±RotationOffsetRange degrees.
        for (int i = 0; i < ProjectileCount; i++)
        {
            float xOffset = Random.Range(-1 * RandomPositionRange, RandomPositionRange);
            float yOffset = Random.Range(-1 * RandomPositionRange, RandomPositionRange);
            float zOffset = Random.Range(-1 * RandomPositionRange, RandomPositionRange);
            float rotationOffset = Random.Range(-1 * RotationOffsetRange, RotationOffsetRange);
            Vector3 launcherPosition = transform.position;
            Quaternion launcherRotation = transform.rotation;

            transform.Translate(new Vector3(xOffset, yOffset, zOffset));
            transform.LookAt(targetPosition);
            transform.Rotate(new Vector3(0, rotationOffset, 0));

            positions[i] = new Vector3(transform.position.x, transform.position.y, transform.position.z);
            rotations[i] = new Quaternion(transform.rotation.x, transform.rotation.y, transform.rotation.z,
                                          transform.rotation.w);

            transform.position = launcherPosition;
            transform.rotation = launcherRotation;
        }

        // All poses are fixed before the first spawn, so moving the launcher during the volley
        // does not change where later projectiles appear.
        for (int i = 0; i < ProjectileCount; i++)
        {
            launch(i);
            // Waits between 0 and 1 second, 0.5 on average, after each projectile, including the
            // last.
            yield return new WaitForSeconds(0.5f + Random.Range(-0.5f, 0.5f));            
        }
    }

    private void launch(int projectileIndex)
    {
        if (Projectile != null)
        {
            Object projectileObject = Instantiate(Projectile, positions[projectileIndex], rotations[projectileIndex]);
            if (projectileObject is GameObject)
            {
                GameObject projectile = (GameObject)projectileObject;
                Fireball fireball = projectile.GetComponent<Fireball>();
                if (fireball != null)
                {
                    // Tracking needs both the per-launcher playerProjectile flag and the tracking
                    // launch mode.
                    fireball.SetTrackPlayerAim(playerProjectile && trackPlayerAim);
                }
            }
        }
    }
}
