/*
 * A projectile that aims and bounces. While idle, its Start coroutine casts a ray forward every
 * frame and draws a three-point aim line to the first hit and on past the mirrored reflector.
 * shoot launches it at 50 times the given power. Each new Obs or Sweet contact reflects its
 * heading and lowers its speed. Four seconds after the shot it freezes, shrinks, tells the
 * manager, and is destroyed two seconds later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Striker : MonoBehaviour
{
    public StrikerManager manager;
    private Rigidbody rgbd;
    public GameObject meshCutter;
    public GameObject raycaster;
    public List<AudioClip> shootSound = new List<AudioClip>();
    public List<AudioClip> colliding = new List<AudioClip>();
    private bool shooted;
    public AnimationCurve anims;
    public ParticleSystem particle;
    public LineRenderer first;
    public GameObject reflector;

    public GameObject endPointLineRenderer;

    float p = 0;
    float b = 0;
    float h = 0;
    float forcem;
    float limiter;

    GameObject col;
    float initialForce;

    public void shoot(float forceMultiplier = 1)
    {
        limiter = 1;
        forcem = forceMultiplier;
        // A full charge of 1 gives speed 50, and the minimum charge of 0.1 gives 5.
        initialForce = 50 * forceMultiplier;

        AudioManager.ins.playAudio(shootSound[Random.Range(0, shootSound.Count)], .25f);

        rgbd.constraints = RigidbodyConstraints.None;
        // Keeps it on its plane with no rotation from physics, so its heading changes only through
        // the code below.
        rgbd.constraints = RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ;

        shooted = true;
        first.enabled = false;

        rgbd.velocity = transform.forward * initialForce;

        StartCoroutine("SpeedCheck");
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (shooted)
        {
            if (collision.collider.tag == "Obs" || collision.collider.tag == "Sweet")
            {
                // col holds the last object hit, so repeated contacts with that same object do not
                // bounce it again until something else is hit.
                if (collision.gameObject != col)
                {
                    col = collision.gameObject;
                    AudioManager.ins.playAudio(colliding[Random.Range(0, colliding.Count)], .1f);

                    // Mirrors forward about the contact normal. For example, forward (1,0,1)
                    // against a wall with normal (-1,0,0) becomes (-1,0,1).
                    Vector3 reflectingDirection = Vector3.Reflect(transform.forward, collision.contacts[0].normal);

                    transform.rotation = Quaternion.LookRotation(reflectingDirection);

                    rgbd.velocity = Vector3.zero;

                    // Each bounce keeps 20 percent less of the launch speed: 1, 0.8, 0.6 and so
                    // on; below 0.1 it resets to 0.1 so the striker never stops dead.
                    limiter -= .2f;

                    if (limiter < .1f)
                    {
                        limiter = .1f;
                    }

                    rgbd.velocity = transform.forward * limiter * initialForce;
                    // Clears any pitch or roll that LookRotation adds when the normal has a y
                    // component.
                    transform.eulerAngles = new Vector3(0, transform.eulerAngles.y, 0);
                }
            }
        }
    }

    IEnumerator Start()
    {
        rgbd = GetComponent<Rigidbody>();

        while (true)
        {

            RaycastHit hit;
            // The ray starts at the raycaster object, while the debug rays are drawn from the
            // striker's own position.
            if (Physics.Raycast(raycaster.transform.position, transform.forward, out hit, Mathf.Infinity))
            {
                Debug.DrawRay(transform.position, transform.forward * Vector3.Distance(transform.position, hit.point), Color.yellow);
                Debug.DrawRay(hit.point, hit.normal * 5, Color.red);

                first.SetPosition(0, first.transform.position);
                first.SetPosition(1, hit.point);

                // h, p and b form a right triangle between the striker and the hit point, and
                // anglex is the angle opposite the x offset. For example, h 5 and p 3 give b 4 and
                // about 36.9 degrees.
                h = Vector3.Distance(transform.position, hit.point);
                p = Mathf.Abs(transform.position.x - hit.point.x);
                b = Mathf.Sqrt(h * h - p * p);

                float anglex = Mathf.Rad2Deg * Mathf.Atan(p / b);
                reflector.transform.position = hit.point;
                reflector.transform.rotation = Quaternion.LookRotation(Vector3.Reflect(transform.forward, hit.normal));

                first.SetPosition(2, endPointLineRenderer.transform.position);

                Debug.DrawRay(hit.point, reflector.transform.forward, Color.black);
            }

            transform.eulerAngles = new Vector3(0, transform.eulerAngles.y, 0);
            // Spins meshCutter about Y by easing toward 25 degrees past its current yaw at a rate
            // of deltaTime times 10, which is about 4 degrees per frame at 60 frames per second.
            meshCutter.transform.eulerAngles = Vector3.Lerp(meshCutter.transform.eulerAngles, new Vector3(0, meshCutter.transform.eulerAngles.y + 25, 0), Time.deltaTime * 10);
            yield return null;
        }
    }

    IEnumerator SpeedCheck()
    {
        // The lifetime after the shot is a fixed 4 seconds regardless of speed. StopAllCoroutines
        // also ends the aiming loop.
        yield return new WaitForSeconds(4);

        rgbd.isKinematic = true;
        
        Destroy(this.gameObject, 2);
        TransformAnimations.ins.scaleDownObj(transform, Vector3.zero, 1, "l", 0);

        manager.strikerDestroyed(this, 1);

        StopAllCoroutines();
    }
}
