/*
 * Computes the pinch and twist of the first two touches in screen pixels for this frame. Both are
 * zero with fewer than two touches, and they stay in the static fields until the next Calculate.
 */
using UnityEngine;

public static class DetectTouchMovement
{
    public static float turnAngleDelta;
    public static float pinchDistanceDelta;

    public static void Calculate()
    {
        turnAngleDelta = 0f;
        pinchDistanceDelta = 0f;
        if (Input.touchCount < 2)
        {
            return;
        }
        Touch[] touches = Input.touches;
        Vector2 now1 = touches[0].position;
        Vector2 now2 = touches[1].position;
        Vector2 before1 = now1 - touches[0].deltaPosition;
        Vector2 before2 = now2 - touches[1].deltaPosition;
        pinchDistanceDelta = Vector2.Distance(now1, now2) - Vector2.Distance(before1, before2);
        // DeltaAngle keeps the turn within -180 to 180 degrees: a line going from 170° to -170°
        // gives 20, not -340.
        turnAngleDelta = Mathf.DeltaAngle(Angle(before1, before2), Angle(now1, now2));
    }

    private static float Angle(Vector2 a, Vector2 b)
    {
        return Mathf.Atan2(b.y - a.y, b.x - a.x) * Mathf.Rad2Deg;
    }
}
