/*
 * Controls an enemy unit, either a person or a vehicle. Each unit adds itself to LevelController's
 * obstacle count on Start and removes itself on its second Damage call, swapping to its destroyed
 * model. While playing, FixedUpdate measures the distance to Dino. A person approaches between 15
 * and 35 units, faces Dino and shoots inside 15, and backs away inside 10. Any unit farther than
 * 35 units walks its waypoints in a loop.
 */
using UnityEngine;

public class Character : MonoBehaviour
{
    public Transform[] waypoints;
   
    public float speed;
    public float rotSpeed;

    private int currentWaypoint;
    private Vector3 lookDirection;
    private Quaternion lookRotation;
    private bool destroyed;
    public MeshRenderer[] renderer;
    public GameObject DestroyedTank;
    public ParticleSystem shootPartciles;
    public Transform shootPos;
    private float shootTime;
    public bool isPerson;
    void Start()
    {
        LevelController.Instance.AddObstacles(1);
    }

    /// <summary>
    /// Two Damage calls kill the unit. Later calls reach Kill again, but the destroyed flag stops a
    /// second count.
    /// </summary>
    private int Life = 2;
    private float shootRate = 3f;
    private int shootForce = 80;
    public void Damage()
    {
        Life--;
        if (Life <= 0)
        {
            Kill();
        }
    }

    private void Kill()
    {
        if (destroyed) return;
        // Hides the first two renderers, so the array needs at least two entries.
        renderer[0].enabled = false;
        renderer[1].enabled = false;
        DestroyedTank.SetActive(true);
        SoundsManager.Instance.PlaySound(SoundsManager.sounds.bricks, 1f);
        destroyed = true;
        LevelController.Instance.AddObstacles(-1);
    }

    public void Shoot()
    {
        shootTime = 0;
        shootPartciles.transform.position = shootPos.position;
        shootPartciles.transform.rotation = shootPos.rotation;
        shootPartciles.Play();
        // Each shot pushes Dino with an impulse of 80 along the muzzle's forward axis. The reset
        // shootTime then enforces a 3-second gap before the next shot.
        LevelController.Instance.Dino.GetComponent<Rigidbody>().AddForce(shootPos.forward * shootForce, ForceMode.Impulse);
    }

    private void FixedUpdate()
    {
        if (!LevelController.Instance.playing || destroyed)
            return;

        shootTime += Time.deltaTime;

        if (isPerson)
        {
            // At exactly 15 units neither band applies, so the person neither moves nor shoots
            // that step.
            if (Vector3.Distance(transform.position, LevelController.Instance.Dino.transform.position) < 35 && Vector3.Distance(transform.position, LevelController.Instance.Dino.transform.position) > 15)
            {
                Vector3 lookDinoDirection = (LevelController.Instance.Dino.transform.position - transform.position).normalized;
                lookRotation = Quaternion.LookRotation(lookDinoDirection);
                transform.rotation = Quaternion.Slerp(transform.rotation, lookRotation, 0.25f);
                transform.Translate(Vector3.forward * speed * Time.deltaTime, Space.Self);
            }

            else if(Vector3.Distance(transform.position, LevelController.Instance.Dino.transform.position) < 15)
            {
                Vector3 lookDinoDirection = (LevelController.Instance.Dino.transform.position - transform.position).normalized;
                lookRotation = Quaternion.LookRotation(lookDinoDirection);
                transform.rotation = Quaternion.Slerp(transform.rotation, lookRotation, 0.25f);
                if(shootTime >= shootRate)
                    Shoot();
            }

            // Inside 10 units, this backing off runs alongside the facing and shooting branch
            // above.
            if(Vector3.Distance(transform.position, LevelController.Instance.Dino.transform.position) < 10)
                transform.Translate(Vector3.forward * -speed * Time.deltaTime, Space.Self);
        }

        // Within 35 units every unit skips patrolling, so non-person units stand still while Dino
        // is near.
        if (waypoints.Length < 1 || Vector3.Distance(transform.position, LevelController.Instance.Dino.transform.position) < 35)
            return;

        lookDirection = waypoints[currentWaypoint].position - transform.position;
        
        transform.LookAt(waypoints[currentWaypoint]);
        
        // Within 1 unit of a waypoint the unit advances to the next one, wrapping to index 0 after
        // the last.
        if (Vector3.Distance(transform.position, waypoints[currentWaypoint].position) > 1f)
        {
            transform.Translate(Vector3.forward * speed * Time.fixedDeltaTime, Space.Self);
        }
        else
        {
            currentWaypoint++;
            currentWaypoint %= waypoints.Length;
        }
    }
}
