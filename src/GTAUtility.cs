/*
 * Two static checks for Unity scenes: whether a transform's position projects inside a camera's
 * screen, and whether any listed transform lies within a radius of a point.
 */
using UnityEngine;
using System.Collections.Generic;

public class GTAUtility : MonoBehaviour
{
    public static bool TransformInViewport(Transform t, Camera cam)
    {
        Vector3 point = cam.WorldToScreenPoint(t.position);
        // Positive z means the point is in front of the camera, and the screen edges themselves
        // count as outside.
        if(point.z > 0 && point.x > 0 && point.x < Screen.width && point.y > 0 && point.y < Screen.height)
            return true;
        return false;
    }

    public static bool CheckSpaceIsFree(Vector3 targetPoint, float radiuse, List<Transform> listTransform)
    {
        // Squared distances are compared to avoid square roots; radius 2 gives 4.
        float r2 = radiuse * radiuse;

        int count = listTransform.Count;
        for (int i = 0; i < count; i++)
        {
            if ((targetPoint - listTransform[i].position).sqrMagnitude <= r2)
            {
                // Returns true at the first transform within the radius.
                return true;
            }
        }

        return false;
    }
}
