/*
 * A body segment of an ant that breaks off when a Sweet-tagged collider hits it at a relative
 * speed of at least 10. Detaching happens once per part. It leaves a fading splash behind, frees
 * the rigidbody with an impulse, and reports the part to its AntSettings parent.
 */
using UnityEngine;

public class AntParts : MonoBehaviour
{
    public AntSettings antParent;

    public Animation anim;

    public Rigidbody rgbd;

    public GameObject blood;
    public GameObject shadow;

    public GameObject splash;

    private bool alreadyHit;

    private void OnCollisionEnter(Collision collision)
    {
        if (collision.collider.tag == "Sweet" && !alreadyHit)
        {
            if(collision.relativeVelocity.magnitude < 10)
            {
                return;
            }

            DetachPart(collision);
        }
    }

    void DetachPart(Collision collision = null)
    {
        alreadyHit = true;

        splash.SetActive(true);
        splash.transform.eulerAngles = new Vector3(-90, Random.Range(-180, 180), Random.Range(-180, 180));
        TransformAnimations.ins.changeColor(splash.GetComponent<SpriteRenderer>(), new Color(0, 0, 0, 0), 1f, "l", 3);
        // The splash is placed at a random offset of up to 1 unit on x and z and keeps its own
        // height. It is then unparented so it stays put while the part flies off.
        splash.transform.position = new Vector3(transform.position.x + Random.Range(-1f, 1f), splash.transform.position.y, transform.position.z + Random.Range(-1f, 1f));
        splash.transform.SetParent(null);

        Destroy(splash, 4.5f);

        blood.SetActive(true);
        rgbd.constraints = RigidbodyConstraints.None;
        // This assignment replaces the one above it. The part can now move on x and z and spin
        // about Y, but it stays on its plane.
        rgbd.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ | RigidbodyConstraints.FreezePositionY;
        rgbd.useGravity = true;
        // The impulse points from the hitter toward the part and grows with impact speed. The
        // collision must be non-null because its transform, speed and first contact are read.
        rgbd.AddForceAtPosition((transform.position - collision.transform.position) * collision.relativeVelocity.magnitude, collision.contacts[0].point, ForceMode.Impulse);
        shadow.SetActive(false);

        antParent.dettachThisPart(this);
    }
}
