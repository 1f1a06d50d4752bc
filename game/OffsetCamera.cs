/*
 * Shifts a camera's vanishing point by rebuilding its projection matrix as an off-center
 * perspective frustum with the same size and clip planes.
 */
using UnityEngine;

public class OffsetCamera
{
    // if offsetting the perspective upwards, Vector2.x = 0, Vector2.y = 1
    // the camera moves upwards, but the vanishing point is offset downwards
    public static void SetVanishingPoint(Camera cam, Vector2 perspectiveOffset)
    {
        Matrix4x4 m = cam.projectionMatrix;
        // The near-plane width and height are recovered from the current projection, where m00 is
        // 2n/w and m11 is 2n/h.
        float w = 2.0f * cam.nearClipPlane / m.m00;
        float h = 2.0f * cam.nearClipPlane / m.m11;

        // The offset is in near-plane units: with width 2 and offset x 0.5, left goes from -1 to
        // -1.5 and right from 1 to 0.5.
        float left = -w / 2 - perspectiveOffset.x;
        float right = left + w;
        float bottom = -h / 2 - perspectiveOffset.y;
        float top = bottom + h;
        cam.projectionMatrix = PerspectiveOffCenter(left, right, bottom, top, cam.nearClipPlane, cam.farClipPlane);
    }

    public static Matrix4x4 PerspectiveOffCenter(float left, float right, float bottom, float top, float near, float far) {
        // This builds the standard OpenGL-style off-center perspective matrix, with a and b
        // skewing the frustum toward the offset.
        var x = 2.0 * near / (right - left);
        var y = 2.0 * near / (top - bottom);
        float a = (right + left) / (right - left);
        float b = (top + bottom) / (top - bottom);
        float c = -(far + near) / (far - near);
        double d= -(2.0 * far * near) / (far - near);
        double e = -1.0;
        Matrix4x4 m = new Matrix4x4();
        m[0, 0] = (float)x;
        m[0, 1] = 0;
        m[0, 2] = a;
        m[0, 3] = 0;
        m[1, 0] = 0;
        m[1, 1] = (float)y;
        m[1, 2] = b;
        m[1, 3] = 0;
        m[2, 0] = 0;
        m[2, 1] = 0;
        m[2, 2] = c;
        m[2, 3] = (float)d;
        m[3, 0] = 0;
        m[3, 1] = 0;
        // The -1 copies negative view-space z into w for the perspective divide.
        m[3, 2] = (float)e;
        m[3, 3] = 0;
        return m;
    }
}
