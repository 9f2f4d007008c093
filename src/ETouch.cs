/*
 * Measures two-finger zoom and rotation on a ground plane rather than on screen, by projecting
 * both touches through the camera. Each frame UpdateTouch should run before SetNewPoints.
 * UpdateTouch compares the current ground points with the pair stored on the previous frame, and
 * SetNewPoints then stores the current pair.
 */
using UnityEngine;

public static class ETouch
{
    public static float ZoomDelta;
    public static float AngleDelta;

    // the frame whose touches point1 and point2 hold; -1 when none
    private static int pointsFrame = -1;
    private static Vector3 point1;
    private static Vector3 point2;

    public static void UpdateTouch(Camera cam, Plane ground)
    {
        ZoomDelta = 0f;
        AngleDelta = 0f;
        Vector3 p1, p2;
        // Deltas are reported only if a pair was stored on the frame just before. After a frame
        // with fewer than two touches or a missed ray, the next frame gives zeros instead of a
        // jump.
        if (pointsFrame != Time.frameCount - 1 || !GroundPoints(cam, ground, out p1, out p2))
        {
            return;
        }
        ZoomDelta = Distance(p1, p2) - Distance(point1, point2);
        AngleDelta = Mathf.DeltaAngle(Angle(point1, point2), Angle(p1, p2));
    }

    public static void SetNewPoints(Camera cam, Plane ground)
    {
        pointsFrame = GroundPoints(cam, ground, out point1, out point2) ? Time.frameCount : -1;
    }

    private static bool GroundPoints(Camera cam, Plane ground, out Vector3 p1, out Vector3 p2)
    {
        p1 = p2 = Vector3.zero;
        if (Input.touchCount < 2)
        {
            return false;
        }
        Touch[] touches = Input.touches;
        return Project(cam, ground, touches[0].position, out p1) && Project(cam, ground, touches[1].position, out p2);
    }

    private static bool Project(Camera cam, Plane ground, Vector2 screen, out Vector3 point)
    {
        Ray ray = cam.ScreenPointToRay(screen);
        float distance;
        // Raycast is false when the ray is parallel to the plane or meets it behind the camera,
        // and the point is then zero.
        bool hit = ground.Raycast(ray, out distance);
        point = hit ? ray.GetPoint(distance) : Vector3.zero;
        return hit;
    }

    private static float Distance(Vector3 a, Vector3 b)
    {
        // Distance and angle use only x and z, ignoring height.
        return Mathf.Sqrt(Functions.Distance2(a.x, a.z, b.x, b.z));
    }

    private static float Angle(Vector3 a, Vector3 b)
    {
        return Mathf.Atan2(b.z - a.z, b.x - a.x) * Mathf.Rad2Deg;
    }
}
