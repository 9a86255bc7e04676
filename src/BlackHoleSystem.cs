/*
 * Paired portals. When the object named Striker enters one, its velocity is saved, it shrinks to
 * nothing and becomes kinematic. The linked outPost then grows it back, moves it to its own
 * position after 0.6 seconds and restores the saved velocity. A used flag on each end blocks
 * re-entry and clears 0.8 seconds after sending or receiving.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BlackHoleSystem : MonoBehaviour
{
    public BlackHoleSystem outPost;

    Vector3 savedVelocity;

    Vector3 cutterScale;

    bool used;

    private void OnTriggerEnter(Collider collision)
    {
        // Both the tag and the exact name are required; StrikerManager gives the active striker
        // this name.
        if (collision.CompareTag("Sweet") && collision.gameObject.name.Equals("Striker") && !used)
        {
            used = true;

            Rigidbody r = collision.gameObject.GetComponent<Rigidbody>();

            savedVelocity = r.velocity;
            r.velocity = Vector3.zero;

            cutterScale = collision.transform.localScale;

            TransformAnimations.ins.scaleDownObj(collision.transform, Vector3.zero, 0.33f, "l", 0f);

            r.isKinematic = true;

            outPost.AcceptInComing(r, cutterScale, savedVelocity);

            StartCoroutine("giveBack");
        }
    }

    public void AcceptInComing(Rigidbody r, Vector3 scale, Vector3 velocity)
    {
        if (used)
        {
            return;
        }

        // The receiver is marked used before the striker reappears inside its own trigger, so it
        // is not sent straight back.
        used = true;

        TransformAnimations.ins.scaleDownObj(r.transform, scale, 0.33f, "l", 0.33f);

        StartCoroutine(givePhysicsAgain(r, velocity));
    }

    IEnumerator givePhysicsAgain(Rigidbody r, Vector3 velocity)
    {
        yield return new WaitForSeconds(0.6f);
        r.isKinematic = false;
        r.transform.position = transform.position;
        r.velocity = velocity;

        yield return new WaitForSeconds(0.2f);
        used = false;
    }

    IEnumerator giveBack()
    {
        yield return new WaitForSeconds(0.8f);
        used = false;
    }
}
