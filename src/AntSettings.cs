/*
 * Walks one ant over a NavMesh to random children of the target transform. A self-restarting
 * coroutine waits for arrival, pauses the leg animations for 2 to 4 seconds, then picks another
 * child. AntParts calls dettachThisPart when a segment is knocked off. Losing the tail only slows
 * the ant; losing any other part kills it once, stops the walk loop and all animations, and
 * reports the ant to the level.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class AntSettings : MonoBehaviour
{
    public Levels lvl;
    public AntParts head, middle, tores, tail;

    public Transform TargetObj;

    public NavMeshAgent agent;

    private bool antDead = false;

    public bool autoStart;

    public GameObject bloodParticle;

    public List<AudioClip> breaking = new List<AudioClip>();

    private void OnEnable()
    {
        if (autoStart)
        {
            changeTarget(TargetObj);
        }
    }

    public void changeTarget(Transform t)
    {
        if (agent == null)
        {
            return;
        }

        TargetObj = t;

        // The integer Random.Range excludes its upper bound, so any child from 0 to childCount - 1
        // can be chosen. TargetObj needs at least one child for GetChild to succeed.
        agent.SetDestination(TargetObj.GetChild(Random.Range(0, TargetObj.childCount)).position);
        StartCoroutine("_changeTarget");
    }

    IEnumerator _changeTarget()
    {
        yield return new WaitForSeconds(2f);

        // Arrival is checked only after 2 seconds, and it means being within stoppingDistance plus
        // 0.15.
        while (agent.remainingDistance > agent.stoppingDistance + 0.15f)
        {
            yield return null;
        }

        StartCoroutine(stopAnim(middle));
        StartCoroutine(stopAnim(tores));
        StartCoroutine(stopAnim(tail));

        yield return new WaitForSeconds(Random.Range(2f, 4f));

        agent.SetDestination(TargetObj.GetChild(Random.Range(0, TargetObj.childCount)).position);

        StartCoroutine(playAnim(middle));
        StartCoroutine(playAnim(tores));
        StartCoroutine(playAnim(tail));

        // Restarts itself by name, giving an endless idle-then-walk loop until the object is
        // disabled or the ant dies.
        StartCoroutine("_changeTarget");
    }

    public void dettachThisPart(AntParts part)
    {
        AudioManager.ins.playAudio(breaking[Random.Range(0, breaking.Count)], 0.05f);

        part.transform.SetParent(null);
        TransformAnimations.ins.scaleDownObj(part.transform, Vector3.zero, 2f, "eo", 4f);
        Destroy(part.gameObject, 7f);

        bloodParticle.transform.position = part.transform.position;
        bloodParticle.SetActive(true);

        // This is matched by GameObject name. Only a part named AntTail takes this path: its
        // animation stops after 0.5 to 1 second and the agent's speed drops to 20 percent.
        if (part.name == "AntTail")
        {
            StartCoroutine(stopAnim(part, Random.Range(0.5f, 1f)));

            if (agent != null)
            {
                agent.speed *= 0.2f;
            }
            return;
        }

        // antDead makes sure that only the first non-tail part reports the death and stops the
        // loop.
        if (antDead)
        {
            return;
        }

        antDead = true;
        StopCoroutine("_changeTarget");

        lvl.antHunted(this);

        if (agent != null && agent.isOnNavMesh)
        {
            agent.isStopped = true;
        }

        StartCoroutine(stopAnim(head));
        StartCoroutine(stopAnim(middle));
        StartCoroutine(stopAnim(tores));
        StartCoroutine(stopAnim(tail));
    }

    IEnumerator stopAnim(AntParts a, float delay = 0)
    {
        yield return new WaitForSeconds(delay);

        // The part may already be gone after its 7 second Destroy, so it is checked before use.
        if (a != null)
        {
            a.anim.Stop();
        }
    }

    IEnumerator playAnim(AntParts a, float delay = 0)
    {
        yield return new WaitForSeconds(delay);

        if (a != null)
        {
            a.anim.Play();
        }
    }
}
