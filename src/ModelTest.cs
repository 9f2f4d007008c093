/*
 * Frames each furniture prefab in the camera and saves its picture as a shop icon. Start spawns
 * every prefab in the furniture library, hidden and turned 180° about Y. SwitchObject shows one
 * object at a time and moves the camera to fit its renderer bounds. The arrow keys step through
 * the list. Once Space is pressed, Update captures a screenshot and then advances every half
 * second, until the last object is captured.
 */
using UnityEngine;
using System.Collections.Generic;

public class ModelTest : MonoBehaviour
{

    /// <summary>
    /// Index into gameobjects of the object currently shown.
    /// </summary>
    int index;
    List<GameObject> gameobjects = new List<GameObject>();
    bool screenshotmode;
    float captureDelay;

    void Start()
    {
        foreach (var tab in FurnitureLibrary.Current.FurnitureTabs)
        {
            foreach (var type in tab.Type)
            {
                foreach (var item in type.Items)
                {
                    // Items without a prefab are skipped, so list positions need not match library
                    // positions.
                    if (item.GameObject == null)
                        continue;
                    var newItem = Instantiate(item.GameObject, Vector3.zero, Quaternion.Euler(new Vector3(0f, 180f, 0f))) as GameObject;
                    gameobjects.Add(newItem);
                    newItem.SetActive(false);
                }
            }
        }
        // Needs at least one spawned prefab, because SwitchObject indexes the list directly.
        SwitchObject(0);
    }

    /// <summary>
    /// Returns the largest corner of the world-space renderer bounds of the object and all its
    /// descendants. Vector3.zero stands for no renderer, so a zero result on either side is
    /// replaced by the other, and a bound lying exactly at the origin counts as none.
    /// </summary>
    public static Vector3 GetMaxBounds(GameObject gameobject)
    {
        Vector3 maxBounds = Vector3.zero;

        if (gameobject.renderer != null)
        {
            Bounds bounds = gameobject.renderer.bounds;
            maxBounds = bounds.max;
        }

        foreach (Transform child in gameobject.transform)
        {
            Vector3 newBound = GetMaxBounds(child.gameObject);

            if (maxBounds == Vector3.zero) maxBounds = newBound;
            else if (newBound != Vector3.zero)
            {
                maxBounds.x = Mathf.Max(maxBounds.x, newBound.x);
                maxBounds.y = Mathf.Max(maxBounds.y, newBound.y);
                maxBounds.z = Mathf.Max(maxBounds.z, newBound.z);
            }
        }
        return maxBounds;
    }

    /// <summary>
    /// Same walk as GetMaxBounds, taking minimums instead.
    /// </summary>
    public static Vector3 GetMinBounds(GameObject gameobject)
    {
        Vector3 minBounds = Vector3.zero;

        if (gameobject.renderer != null)
        {
            Bounds bounds = gameobject.renderer.bounds;
            minBounds = bounds.min;
        }

        foreach (Transform child in gameobject.transform)
        {
            Vector3 newBound = GetMinBounds(child.gameObject);

            if (minBounds == Vector3.zero) minBounds = newBound;
            else if (newBound != Vector3.zero)
            {
                minBounds.x = Mathf.Min(minBounds.x, newBound.x);
                minBounds.y = Mathf.Min(minBounds.y, newBound.y);
                minBounds.z = Mathf.Min(minBounds.z, newBound.z);
            }
        }
        return minBounds;
    }

    /// <summary>
    /// Returns the gap in pixels between the highest projected corner and the top of the screen; a
    /// top corner at y 900 on a 1000 px screen gives 100.
    /// </summary>
    float MaxScreenY(List<Vector3> Corners)
    {
        bool isFirst = true;
        float y = 0f;
        foreach (Vector3 pos in Corners)
        {
            var relPos = camera.WorldToScreenPoint(pos);

            if (isFirst || relPos.y > y)
            {
                y = relPos.y;
            }
            isFirst = false;
        }
        return Mathf.Abs(y - Screen.height);
    }

    /// <summary>
    /// Returns the gap in pixels between the lowest projected corner and the bottom of the screen.
    /// </summary>
    float MinScreenY(List<Vector3> Corners)
    {
        bool isFirst = true;
        float y = 0f;
        foreach (Vector3 pos in Corners)
        {
            var relPos = camera.WorldToScreenPoint(pos);

            if (isFirst || relPos.y < y)
            {
                y = relPos.y;
            }
            isFirst = false;
        }
        return Mathf.Abs(y);
    }

    /// <summary>
    /// True only when the point projects strictly inside the screen edges.
    /// </summary>
    bool ContainsWorldPoint(Vector3 position)
    {
        var relPos = camera.WorldToScreenPoint(position);
        return relPos.x > 0 && relPos.x < Screen.width && relPos.y > 0 && relPos.y < Screen.height;
    }

    /// <summary>
    /// Marker spheres at the eight corners of the current bounds, created hidden and replaced on
    /// every switch.
    /// </summary>
    List<GameObject> cubes = new List<GameObject>();

    void SwitchObject(int i)
    {
        gameobjects[index].SetActive(false);
        // Clamping keeps arrow presses past either end on the first or last object.
        index = Mathf.Clamp(i, 0, gameobjects.Count - 1);
        gameobjects[index].SetActive(true);
        var minbounds = GetMinBounds(gameobjects[index]);
        var maxbounds = GetMaxBounds(gameobjects[index]);
        // The camera starts at the bounds centre, inside the object, before it backs off.
        camera.transform.position = (minbounds + maxbounds) * 0.5f;

        List<Vector3> Corners = new List<Vector3>();
        Corners.Add(new Vector3(minbounds.x, minbounds.y, minbounds.z));
        Corners.Add(new Vector3(minbounds.x, minbounds.y, maxbounds.z));
        Corners.Add(new Vector3(maxbounds.x, minbounds.y, minbounds.z));
        Corners.Add(new Vector3(maxbounds.x, minbounds.y, maxbounds.z));
        Corners.Add(new Vector3(minbounds.x, maxbounds.y, minbounds.z));
        Corners.Add(new Vector3(minbounds.x, maxbounds.y, maxbounds.z));
        Corners.Add(new Vector3(maxbounds.x, maxbounds.y, minbounds.z));
        Corners.Add(new Vector3(maxbounds.x, maxbounds.y, maxbounds.z));

        foreach (var cube in cubes)
        {
            Destroy(cube);
        }

        cubes = new List<GameObject>();
        foreach (var corner in Corners)
        {
            var cube = GameObject.CreatePrimitive(PrimitiveType.Sphere);
            cube.transform.position = corner;
            cube.transform.localScale *= 0.1f;
            cubes.Add(cube);
            cube.SetActive(false);
        }

        // An object with no renderers leaves the camera at the origin with no framing.
        if (minbounds == Vector3.zero && maxbounds == Vector3.zero)
            return;

        // Backs off along the view direction in 0.01 steps until all eight corners are on screen.
        while (true)
        {
            bool allZoomIn = true;
            foreach (var corner in Corners)
            {
                if (!ContainsWorldPoint(corner))
                {
                    allZoomIn = false;
                }
            }

            if (allZoomIn)
                break;
            else
            {
                camera.transform.position += camera.transform.rotation * new Vector3(0, 0, -0.01f);
            }
        }

        // By the code, topmost holds the bottom margin and lowest the top margin. Margins within
        // 10% of screen height of each other count as centred.
        var topmost = MinScreenY(Corners);
        var lowest = MaxScreenY(Corners);
        if (Mathf.Abs(topmost - lowest) < Screen.height * 0.1f)
            return;
        // A larger bottom margin means the object sits high, so the camera moves up to lower it;
        // otherwise it moves down. The loop stops when the margins cross, or returns after about
        // 500 steps.
        bool invert = topmost > lowest;
        float movementFactor = invert ? 0.01f : -0.01f;
        int limit = 500;
        while (true)
        {
            if (invert)
            {
                if (MinScreenY(Corners) <= MaxScreenY(Corners))
                    break;
            }
            else
            {
                if (MinScreenY(Corners) >= MaxScreenY(Corners))
                    break;
            }
            camera.transform.position += new Vector3(0, movementFactor, 0);
            limit--;
            if (limit < 0)
                return;
        }
        // Moves forward in 0.01 steps until a corner leaves the screen, then steps back once for
        // the tightest fit.
        while (true)
        {
            foreach (var corner in Corners)
            {
                if (!ContainsWorldPoint(corner))
                {
                    camera.transform.position -= camera.transform.rotation * new Vector3(0, 0, 0.01f);
                    return;
                }
            }

            camera.transform.position += camera.transform.rotation * new Vector3(0, 0, 0.01f);
        }
    }

    void triggerScreenshot()
    {
        // For example, an instance named Chair_pfb_01(Clone) is saved as
        // Assets/Resources/_icons/Chair_iconShop_01.png.
        Application.CaptureScreenshot("Assets/Resources/_icons/" + gameobjects[index].name.Replace("(Clone)", string.Empty).Replace("_pfb_", "_iconShop_") + ".png");
        // Update advances to the next object once this delay runs out.
        captureDelay = 0.5f;
    }

    void Update()
    {
        // GetKey is true on every frame Space is held, so the current object is captured again on
        // each of those frames.
        if (Input.GetKey(KeyCode.Space))
        {
            screenshotmode = true;
            triggerScreenshot();
        }

        if (screenshotmode)
        {
            captureDelay -= Time.deltaTime;
            if (captureDelay < 0)
            {
                SwitchObject(index + 1);
                // The mode ends on reaching the last object, after its capture below.
                if (index == gameobjects.Count - 1)
                {
                    screenshotmode = false;
                }
                triggerScreenshot();
            }
        }

        if (Input.GetKeyUp(KeyCode.RightArrow))
        {
            SwitchObject(index + 1);
        }

        if (Input.GetKeyUp(KeyCode.LeftArrow))
        {
            SwitchObject(index - 1);
        }
    }
}
