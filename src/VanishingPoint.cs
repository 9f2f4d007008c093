/*
 * Replaces a camera's projection with an off-axis perspective matrix built from its current field
 * of view, aspect and clip planes, so the matrix must be rebuilt after any of these changes.
 */
using UnityEngine;

public static class VanishingPoint
{
    // Off-centre perspective: the camera's frustum shifted by perspectiveOffset (fractions of the near plane's size).
    public static void SetVanishingPoint(Camera cam, Vector2 perspectiveOffset)
    {
        float near = cam.nearClipPlane;
        float far = cam.farClipPlane;
        float height = 2f * near * Mathf.Tan(cam.fieldOfView * 0.5f * Mathf.Deg2Rad);
        float width = height * cam.aspect;
        // The frustum keeps its size and slides. Offset 0 gives left -w/2, a centred view, and
        // offset.x 0.25 gives left -0.75w and right 0.25w.
        float left = -width * 0.5f - perspectiveOffset.x * width;
        float right = left + width;
        float bottom = -height * 0.5f - perspectiveOffset.y * height;
        float top = bottom + height;

        Matrix4x4 m = new Matrix4x4();
        m.m00 = 2f * near / (right - left);
        // This term is 0 when centred; for offset.x 0.25 it is -0.5w / w = -0.5.
        m.m02 = (right + left) / (right - left);
        m.m11 = 2f * near / (top - bottom);
        m.m12 = (top + bottom) / (top - bottom);
        m.m22 = -(far + near) / (far - near);
        m.m23 = -2f * far * near / (far - near);
        m.m32 = -1f;
        cam.projectionMatrix = m;
    }
}
