/*
 * Once, at Awake, places four edge markers and a boundary object at points on the camera's
 * viewport, then moves each onto the world plane y = 0. It also exposes itself through the static
 * ins.
 */
using UnityEngine;

public class Anchors : MonoBehaviour
{
    public static Anchors ins;
    public GameObject top;
    public GameObject bottum;
    public GameObject left;
    public GameObject right;
    public GameObject whiteBoundary;
    public Camera cam;

    void Awake()
    {
        ins = this;

        // Viewport coordinates run from 0 to 1, so (0.5, 1) is the top centre and (0, 0.5) is the
        // left centre. A z of 0 leaves each point at the camera's own depth, which is why the y
        // values are overwritten below.
        top.transform.position = cam.ViewportToWorldPoint(new Vector3(.5f, 1f, 0));
        bottum.transform.position = cam.ViewportToWorldPoint(new Vector3(.5f, 0f, 0));
        left.transform.position = cam.ViewportToWorldPoint(new Vector3(0f, .5f, 0));
        right.transform.position = cam.ViewportToWorldPoint(new Vector3(1f, .5f, 0));

        // The value 0.125 puts the boundary one eighth of the way up from the bottom edge.
        whiteBoundary.transform.position = cam.ViewportToWorldPoint(new Vector3(.5f, .125f, 0));

        top.transform.position = new Vector3(top.transform.position.x, 0, top.transform.position.z);

        bottum.transform.position = new Vector3(bottum.transform.position.x, 0, bottum.transform.position.z);

        left.transform.position = new Vector3(left.transform.position.x, 0, left.transform.position.z);

        right.transform.position = new Vector3(right.transform.position.x, 0, right.transform.position.z);

        whiteBoundary.transform.position = new Vector3(whiteBoundary.transform.position.x, 0, whiteBoundary.transform.position.z);
    }
}
