/*
 * Steers an ant from two sphere casts each frame: one looks for objects on the target layers and
 * one for objects on the obstacle layers. Each finder keeps its current hit while that hit stays
 * inside the cast, and otherwise takes the first hit. It leaves a candidate rotation, a distance
 * and a speed multiplier in fields. The coroutine started in Start then applies one of the two
 * rotations and sets the velocity from the matching multiplier.
 */
using System.Collections;
using UnityEngine;

public class AntBehaviour : MonoBehaviour
{
    private Rigidbody rgbd;

    public LayerMask masksTarget;
    public LayerMask masksObstacle;

    /// <summary>
    /// A child object at the ant's origin that is used only to get LookAt rotations. Both finders
    /// reuse it, and the obstacle finder runs second.
    /// </summary>
    private GameObject lookAtHelper;

    Transform currentFollowingT;
    Transform currentFollowingO;

    Quaternion rotationT;
    Quaternion rotationO;

    float diffT;
    float diffO;

    [Range(0, 10)]
    [SerializeField]
    private float normalSpeed = 1;

    float sphereCastRadiusT = 10;
    float sphereCastRadiusO = 5;

    float multiplierT = 1;
    float multiplierO = 1;


    private void Start()
    {
        lookAtHelper = new GameObject();
        lookAtHelper.transform.SetParent(transform);
        lookAtHelper.transform.localPosition = Vector3.zero;

        rgbd = GetComponent<Rigidbody>();

        StartCoroutine("_moveAnt");
    }

    IEnumerator _moveAnt()
    {
        while (true)
        {
            yield return null;
            sweetFinder();
            obstacleFinder();

            // A finder that finds nothing leaves its distance at 0. With no obstacle in range
            // (diffO 0), any target takes this branch. With no target (diffT 0), the else branch
            // runs. When neither is found, the else branch reapplies the last rotationO.
            if (diffO < diffT)
            {
                transform.rotation = rotationT;

                // Speed along forward is 1 plus 0.25 times the multiplier times normalSpeed. For
                // example, a multiplier of 1 and normalSpeed of 1 give 1.25.
                rgbd.velocity = transform.forward + transform.forward * 0.25f * multiplierT * normalSpeed;
            }
            else
            {
                transform.rotation = rotationO;

                rgbd.velocity = transform.forward + transform.forward * 0.25f * multiplierO * normalSpeed;
            }
        }
    }

    void sweetFinder()
    {
        diffT = 0;
        // With a cast distance of 0 the sphere is not swept forward. It stays at the ant's
        // position with a radius of 10.
        var sphereCastT = Physics.SphereCastAll(transform.position, sphereCastRadiusT, transform.forward, 0, masksTarget);

        if (sphereCastT.Length > 0)
        {
            // The current target is kept while it is still among the hits. Only when it drops out
            // is the first entry of the returned array taken.
            if (currentFollowingT == null)
            {
                currentFollowingT = sphereCastT[0].transform;
            }
            else
            {
                var contains = false;
                foreach (var hit in sphereCastT)
                {
                    if (hit.transform == currentFollowingT)
                    {
                        contains = true;
                        break;
                    }
                }

                if (!contains)
                {
                    currentFollowingT = sphereCastT[0].transform;
                }
            }

            lookAtHelper.transform.LookAt(currentFollowingT);
            diffT = Mathf.Abs(Vector3.Distance(transform.position, currentFollowingT.position));
            // Eases toward |14 - distance|, floored at 1 when that value is under 1, at a rate of
            // deltaTime times 2. For example, a target 4 away gives a goal of 10, and one 13.5
            // away gives 1.
            multiplierT = Mathf.Lerp(multiplierT, Mathf.Abs(sphereCastRadiusT * 1.4f - diffT) < 1 ? 1 : Mathf.Abs(sphereCastRadiusT * 1.4f - diffT), Time.deltaTime * 2);
            // Combines the helper's y and w with the ant's x and z, then Lerp moves part way
            // toward that by deltaTime times multiplierT, so a larger multiplier turns faster.
            // Quaternion.Lerp normalizes its result.
            rotationT = Quaternion.Lerp(transform.rotation, new Quaternion(transform.rotation.x, lookAtHelper.transform.rotation.y, transform.rotation.z, lookAtHelper.transform.rotation.w), Time.deltaTime * multiplierT);
        }
        else
        {
            multiplierT = 1;
            currentFollowingT = null;
        }
    }

    void obstacleFinder()
    {
        //obstacle Finder

        diffO = 0;

        // Unlike the target cast, this sphere of radius 5 is swept 5 units ahead along forward.
        var sphereCastO = Physics.SphereCastAll(transform.position, sphereCastRadiusO, transform.forward, 5, masksObstacle);

        if (sphereCastO.Length > 0)
        {
            if (currentFollowingO == null)
            {
                currentFollowingO = sphereCastO[0].transform;
            }
            else
            {
                var contains = false;
                foreach (var hit in sphereCastO)
                {
                    if (hit.transform == currentFollowingO)
                    {
                        contains = true;
                        break;
                    }
                }

                if (!contains)
                {
                    currentFollowingO = sphereCastO[0].transform;
                }
            }

            lookAtHelper.transform.LookAt(currentFollowingO);
            diffO = Mathf.Abs(Vector3.Distance(transform.position, currentFollowingO.position));
            // This value is not smoothed: an obstacle 3 away gives |10 - 3| = 7 at once.
            multiplierO = Mathf.Abs(sphereCastRadiusO * 2 - diffO);
            // For a pure yaw rotation, negating y while keeping w mirrors the angle, so a look yaw
            // of 30 degrees becomes -30. The fixed factor of deltaTime times 20 turns faster than
            // the target path usually does.
            rotationO = Quaternion.Lerp(transform.rotation, new Quaternion(transform.rotation.x, -lookAtHelper.transform.rotation.y, transform.rotation.z, lookAtHelper.transform.rotation.w), Time.deltaTime * 20);
        }
        else
        {
            multiplierO = 1;
            currentFollowingO = null;
        }
    }
}
