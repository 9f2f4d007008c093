using UnityEngine;

public class Wall : MonoBehaviour
{
    public RoomData FrontRoom;
    public RoomData BackRoom;
    public float Rotation;

    public static Wall AttachRoomData(GameObject slice, RoomData room, bool invert, float rotation, bool secondary)
    {
        Wall wall = slice.GetComponent<Wall>();
        if (wall == null)
        {
            wall = slice.AddComponent<Wall>();
        }
        if (invert)
        {
            wall.BackRoom = room;
        }
        else
        {
            wall.FrontRoom = room;
        }
        wall.Rotation = rotation;
        if (!secondary)
        {
            room.TotalWallSpace++;
        }
        // a two-sided slice paints its back room with the second material
        Material material = invert && slice.renderer.sharedMaterials.Length > 1 ? slice.renderer.materials[1] : slice.renderer.material;
        room.Wall = FurnitureLibrary.FindWallFromMaterial(material);
        return wall;
    }

    // The slice's front side faces its local +x (turned by the slice's extra rotation); the camera sees it when looking against it.
    public bool FacingFront
    {
        get
        {
            Vector3 front = Quaternion.Euler(0f, Rotation, 0f) * transform.right;
            return Vector3.Dot(GameLogic.Current.Camera.transform.forward, front) < 0f;
        }
    }

    private void Update()
    {
        if (renderer == null)
        {
            return;
        }
        Material[] materials = renderer.sharedMaterials;
        bool twoSided = materials.Length > 1;
        bool changed = Show(materials, 0, twoSided ? FrontRoom : FrontRoom ?? BackRoom);
        if (twoSided)
        {
            changed |= Show(materials, 1, BackRoom);
        }
        if (changed)
        {
            renderer.sharedMaterials = materials;
        }
    }

    // WallData is the unaccepted purchase while the room is dirty, so it shows at once
    private static bool Show(Material[] materials, int index, RoomData room)
    {
        if (room == null || room.WallData == null || index >= materials.Length)
        {
            return false;
        }
        Material material = room.WallData.Material;
        if (material == null || materials[index] == material)
        {
            return false;
        }
        materials[index] = material;
        return true;
    }
}
