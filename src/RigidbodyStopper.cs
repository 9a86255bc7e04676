/*
 * Freezes its rigidbody in place the first time it touches an Obs-tagged object, and plays the hit
 * sound once at a quarter volume.
 */
using UnityEngine;

public class RigidbodyStopper : MonoBehaviour
{
    public Rigidbody rgbd;
    public AudioClip hitSound;
    bool used = false;
    private void OnCollisionEnter(Collision collision)
    {
        if(collision.gameObject.CompareTag("Obs") && !used)
        {
            AudioManager.ins.playAudio(hitSound,0.25f);
            used = true;

            rgbd.velocity = Vector2.zero;
            rgbd.isKinematic = true;
        }
    }
}
