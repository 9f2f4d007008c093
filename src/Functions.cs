/*
 * Shared helpers: mapping 2D grid coordinates onto the world's x–z plane at height 0, tile
 * footprints and centres from an object's renderers, array builders, string checks, and input and
 * UI utilities.
 */
using System.Text.RegularExpressions;
using UnityEngine;

public static class Functions
{
    public static Vector3 GridToWorld(Vector2 grid)
    {
        return GridToWorld(grid.x, grid.y);
    }

    public static Vector3 GridToWorld(float x, float y)
    {
        return new Vector3(x, 0f, y);
    }

    public static Vector2 WorldToGrid(this Vector3 world)
    {
        return new Vector2(world.x, world.z);
    }

    /// <summary>
    /// Footprint in whole cells from the combined bounds of all renderers, inactive ones included.
    /// For example, 2.3 by 0.4 gives 3 by 1, and an object with no renderers counts as 1 by 1.
    /// </summary>
    public static Vector2 TileBounds(this GameObject gameObject)
    {
        Bounds bounds;
        if (!RendererBounds(gameObject, out bounds))
        {
            return Vector2.one;
        }
        // a small tolerance keeps float noise (1.0001) from adding a whole cell
        return new Vector2(Mathf.Max(1, Mathf.CeilToInt(bounds.size.x - 0.01f)), Mathf.Max(1, Mathf.CeilToInt(bounds.size.z - 0.01f)));
    }

    public static Vector3 GetMidPoint(GameObject gameObject)
    {
        Bounds bounds;
        return RendererBounds(gameObject, out bounds) ? bounds.center : gameObject.transform.position;
    }

    private static bool RendererBounds(GameObject gameObject, out Bounds bounds)
    {
        Renderer[] renderers = gameObject.GetComponentsInChildren<Renderer>(true);
        bounds = new Bounds();
        if (renderers.Length == 0)
        {
            return false;
        }
        // Starting from the first renderer's bounds instead of a default Bounds keeps the world
        // origin out of the union.
        bounds = renderers[0].bounds;
        for (int i = 1; i < renderers.Length; i++)
        {
            bounds.Encapsulate(renderers[i].bounds);
        }
        return true;
    }

    public static float Distance2(float x1, float y1, float x2, float y2)
    {
        float dx = x2 - x1;
        float dy = y2 - y1;
        // Squared distance with no square root: (0,0) to (3,4) gives 25.
        return dx * dx + dy * dy;
    }

    public static T[][] Init2DArray<T>(int x, int y)
    {
        T[][] array = new T[x][];
        for (int i = 0; i < x; i++)
        {
            array[i] = new T[y];
        }
        return array;
    }

    public static T[][][] Init3DArray<T>(int x, int y, int z)
    {
        T[][][] array = new T[x][][];
        for (int i = 0; i < x; i++)
        {
            array[i] = Init2DArray<T>(y, z);
        }
        return array;
    }

    public static T[] AddToArray<T>(T[] array, T item)
    {
        // Null counts as empty. A new array one longer is returned and the input is left
        // unchanged.
        int length = array == null ? 0 : array.Length;
        T[] result = new T[length + 1];
        for (int i = 0; i < length; i++)
        {
            result[i] = array[i];
        }
        result[length] = item;
        return result;
    }

    public static string UncamelCase(string text)
    {
        // Adds a space where a lowercase letter or digit meets a capital, so OutOfMoney becomes
        // Out Of Money, while an all-caps name stays as it is.
        return Regex.Replace(text, "(?<=[a-z0-9])(?=[A-Z])", " ");
    }

    public static Rect GetScreenCoords(RectTransform rectTransform)
    {
        Vector3 position = rectTransform.position;
        Vector3 scale = rectTransform.lossyScale;
        Rect rect = rectTransform.rect;
        return new Rect(position.x + rect.x * scale.x, position.y + rect.y * scale.y, rect.width * scale.x, rect.height * scale.y);
    }

    public static float KeyAxis(KeyCode negative, KeyCode positive)
    {
        // Gives -1, 0 or 1; holding both keys cancels to 0.
        return (Input.GetKey(positive) ? 1f : 0f) - (Input.GetKey(negative) ? 1f : 0f);
    }

    public static bool IsEmail(string text)
    {
        return text != null && Regex.IsMatch(text.Trim(), @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
    }
}
