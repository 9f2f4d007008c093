/*
 * Serializable placement of one furniture item: its data, grid cell and direction.
 */
using System;

[Serializable]
public class FurnitureRoot
{
    public FurnitureItemData Data;
    public int GridX;
    public int GridY;
    public int Direction;
}
