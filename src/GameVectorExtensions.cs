/*
 * Converts a vector's height into depth for ordering on the z axis.
 */
using UnityEngine;

public static class GameVectorExtensions
{
    public static Vector3 GameZOffset(this Vector3 v)
    {
        // Drops x and z and puts five times y into z; for example, (3, 2, 1) gives (0, 0, 10).
        return new Vector3(0, 0, v.y * 5);
    }
}
