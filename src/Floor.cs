using UnityEngine;

public class Floor : MonoBehaviour
{
    public RoomData Room;

    private void Update()
    {
        // FloorData is the unaccepted purchase while the room is dirty, so it shows at once
        if (Room == null || Room.FloorData == null || renderer == null)
        {
            return;
        }
        Material material = Room.FloorData.Material;
        if (material != null && renderer.sharedMaterial != material)
        {
            renderer.sharedMaterial = material;
        }
    }
}
