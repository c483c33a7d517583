using UnityEngine;

/// <summary>
/// Helpers the scripts share. The ground plane is x/z, so a Vector2 (x, y) stands for (x, 0, y).
/// </summary>
public static class Extensions
{
    public static Vector2 toVector2(this Vector3 v)
    {
        return new Vector2(v.x, v.z);
    }

    public static Vector3 toVector3(this Vector2 v)
    {
        return new Vector3(v.x, 0f, v.y);
    }

    /// <summary>Shuffles the array in place with Unity's Random.</summary>
    public static void ShuffleArray<T>(this T[] array)
    {
        for (int i = array.Length - 1; i > 0; i--)
        {
            int j = Random.Range(0, i + 1);
            T tmp = array[i];
            array[i] = array[j];
            array[j] = tmp;
        }
    }

    /// <summary>Steps value toward target by at most step, never past it.</summary>
    public static float increment(this float value, float target, float step)
    {
        return Mathf.MoveTowards(value, target, step);
    }
}
