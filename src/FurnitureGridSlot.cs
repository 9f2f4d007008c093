/// <summary>
/// Plain data for one furniture placement: grid cell, direction, room, height and distance offsets,
/// and footprint size.
/// </summary>
public class FurnitureGridSlot
{
    public int GridX;
    public int GridY;
    public int Direction;
    public float DistanceOffset;
    public RoomData Room;
    public float HeightOffset;
    public int Width;
    public int Depth;
}
