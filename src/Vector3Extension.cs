/*
 * Projects a vector onto the horizontal plane by setting its y component to zero.
 */
using UnityEngine;

public static class Vector3Extension
{
    public static Vector3 xz(this Vector3 self)
    {
        return new Vector3(self.x, 0.0f, self.z);
    }
}
