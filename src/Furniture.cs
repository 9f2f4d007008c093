/*
 * Places grid-snapped furniture pieces in the house, selects them and removes them again.
 * AddOrReplaceFurnitureItem and AddFurnitureItem build a piece from its FurnitureItemData. The
 * prefab instance and a hidden floor underlay both hang under a Parent transform that carries the
 * rotation. Snap asks TryFindSnapPos for the free slot nearest a requested cell, then records the
 * piece in its room and in the HouseConfiguration furniture grid for its placement type;
 * RemoveAllReferences and DestroyThis undo those records. The static Selected property holds the
 * one selected piece and switches the cameras, while Update previews the drag target with the
 * underlay.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Added at runtime to the prefab instance by AddFurnitureItem; the instance is a child of Parent,
/// so destroying Parent removes it together with its underlay.
/// </summary>
public class Furniture : MonoBehaviour
{
    /// <summary>
    /// Holds the item data, the grid origin and Direction (0 to 3, in quarter turns), which Snap
    /// and TryFindSnapPos read and write.
    /// </summary>
    public FurnitureRoot Root = new FurnitureRoot();
    public BoxCollider BoxCollider;
    /// <summary>
    /// Wrapper object created for each piece; its Y rotation is Direction*90 degrees and its
    /// position is the placed corner, so the instance and Underlay move and turn with it.
    /// </summary>
    public Transform Parent;
    public bool IsNew;

    /// <summary>
    /// Aims at the ground under the screen point a quarter of the way across and halfway down; if
    /// the ray misses, the position of the camera's grandparent is used. With a piece selected,
    /// that piece is destroyed with a refund and the new item takes its grid cell and direction, so
    /// the aimed point only matters when nothing is selected.
    /// </summary>
    public static Furniture AddOrReplaceFurnitureItem(FurnitureItemData furnitureItem, bool select)
    {
        Vector3 Pos = Camera.main.transform.parent.parent.position;

        Ray ray = Camera.main.ScreenPointToRay(new Vector2(Screen.width * 0.25f, Screen.height * 0.5f));

        float distance = 0.0f;
        if (GameLogic.Current.Ground.Raycast(ray, out distance))
        {
            Pos = ray.GetPoint(distance);
        }

        // The point is converted to a grid cell, then passed through IndoorOrOutdoorPosition with
        // the item's outdoor flag, size and placement type.
        Vector2 position = Pos.WorldToGrid();
        position = HouseConfiguration.Current.IndoorOrOutdoorPosition(position, furnitureItem.IsOutdoor, furnitureItem.Dimensions.x, furnitureItem.Dimensions.y, furnitureItem.PlacementType);

        if(Selected != null)
        {
            int gridX = Selected.Root.GridX;
            int gridY = Selected.Root.GridY;
            int dir = Selected.Root.Direction;

            // DestroyThis also drops the selection, so the select argument decides whether the
            // replacement becomes selected.
            Selected.DestroyThis(true);

            return AddFurnitureItem(furnitureItem, gridX, gridY, dir, select);
        }
        else
        {
            return AddFurnitureItem(furnitureItem, Mathf.FloorToInt(position.x), Mathf.FloorToInt(position.y), 0, select);
        }
    }

	/// <summary>
	/// Builds a piece at the given cell and direction and snaps it to the nearest valid slot; if no
	/// slot fits in any of the four directions, the piece is destroyed, with a refund only when
	/// select is true.
	/// </summary>
	public static Furniture AddFurnitureItem(FurnitureItemData furnitureItem, int gridX, int gridY, int direction, bool select)
	{
	    // Raised for the whole of construction and lowered again before returning.
	    configuringFurniture = true;

		GameObject instance = Instantiate(furnitureItem.GameObject, Vector3.zero, furnitureItem.GameObject.transform.rotation) as GameObject;
		instance.transform.localScale = furnitureItem.GameObject.transform.localScale;

		// The collider covers the footprint in grid units and is centred over it, one unit high,
		// or two for wall items; e.g. a 2x1 item gets centre (1, 0.5, 0.5) and size (2, 1, 1)
		// before the prefab rotation is applied to the size.
		BoxCollider boxCollider = instance.AddComponent<BoxCollider>();
		boxCollider.center = new Vector3(furnitureItem.Dimensions.x*0.5f, 0.5f, furnitureItem.Dimensions.y*0.5f);
		boxCollider.size = instance.transform.rotation * new Vector3(furnitureItem.Dimensions.x, (furnitureItem.PlacementType == FurnitureItemData.PlacementTypes.Wall ? 2 : 1), furnitureItem.Dimensions.y);
        
        Furniture obj = instance.AddComponent<Furniture>();

        obj.Root.Data = furnitureItem;
        obj.Root.Direction = direction;

		// Because each piece gets its own parent, DestroyThis can remove the instance and the
		// underlay with one Destroy of Parent.
		obj.Parent = new GameObject().transform;
		obj.transform.parent = obj.Parent;
		obj.Parent.transform.localEulerAngles = new Vector3(0.0f, direction*90.0f, 0.0f);

		// The cube is scaled to width by depth and one unit thick, then turned 90 degrees about X
		// so it lies flat; its texture tiles once per cell, e.g. 3 by 2 times for a 3x2 item.
		obj.Underlay = GameObject.CreatePrimitive(PrimitiveType.Cube);
		obj.Underlay.transform.parent = obj.Parent;
		obj.Underlay.transform.localScale = new Vector3(furnitureItem.Dimensions.x, furnitureItem.Dimensions.y, 1.0f);
		obj.Underlay.transform.localPosition = new Vector3(furnitureItem.Dimensions.x * 0.5f, 0.1f, furnitureItem.Dimensions.y * 0.5f);
		obj.Underlay.transform.Rotate(90, 0, 0);
		obj.Underlay.renderer.material.mainTexture = FurnitureLibrary.Current.Underlay;
		obj.Underlay.renderer.material.shader = FurnitureLibrary.Current.UnderlayShader;
		obj.Underlay.renderer.material.mainTextureScale = new Vector2(furnitureItem.Dimensions.x, furnitureItem.Dimensions.y);
		// Hidden until Update shows it while this piece is selected and being dragged.
		obj.Underlay.SetActive(false);

	    // Snap may turn the piece up to three times before it gives up.
	    if (!obj.Snap(gridX, gridY))
	    {
	        obj.DestroyThis(select);
	    }
	    else if (select)
	    {
	        Selected = obj;
	    }

        configuringFurniture = false;

	    return obj;
	}

    private static Furniture _selected;
    /// <summary>
    /// Assigning the current selection again deselects it, so the setter works as a toggle. A
    /// non-null selection moves the orthographic camera pivot over the underlay and switches to
    /// orthographic mode with the grid shown.
    /// </summary>
    public static Furniture Selected
    {
        get
        {
            return _selected;
        }
        set
        {
            //We can't select stuff while the room configuration is open
            if (GameLogic.Current.SelectedFloor != null || GameLogic.Current.SelectedWall != null)
            {
                return;
            }

            //If there's no selection and the new value is null do nothing
            if (value == null && _selected == null)
            {
                return;
            }

            //Enable/Disable the isSelected boolean on Furniture
            if (_selected != null)
            {
                _selected.IsSelected = false;    
            }
            if (_selected == value)
            {
                value = null;
            }

            //Store the new selection
            _selected = value;

            //Update the selection if its not null
            if (_selected != null)
            {
                _selected.IsSelected = true;
                GameLogic.Current.RefreshObjectPanel(_selected.Room);
                HouseConfiguration.Current.SetGridEnabled(true);
                GameLogic.Current.OrthographicMode = true;

                GameLogic.Current.OrthographicCameraPos.transform.parent.position = new Vector3(value.Underlay.transform.position.x, 0.0f, value.Underlay.transform.position.z);

                float yAngle = GameLogic.Current.PerspectiveCameraPos.transform.eulerAngles.y;
                Transform t = GameLogic.Current.OrthographicCameraPos.transform;
                Vector3 euler = t.eulerAngles;

                // Snaps the orthographic view to the quarter turn nearest the perspective camera's
                // yaw, e.g. 100 degrees gives 90 and 300 gives 270; exactly 45, 135 and 225 go to
                // the higher turn, while exactly 315 falls to 270.
                if(yAngle < 45.0f || yAngle > 315.0f)
                {
                    euler.y = 0;
                } else if(yAngle >= 45.0f && yAngle < 135.0f)
                {
                    euler.y = 90;
                } else if (yAngle >= 135.0f && yAngle < 225.0f)
                {
                    euler.y = 180;
                } else
                {
                    euler.y = 270;
                }

                t.eulerAngles = euler;
            }
            else
            {
                HouseConfiguration.Current.SetGridEnabled(false);
                GameLogic.Current.OrthographicMode = false;
                // After deselecting, the perspective pivot stays where the orthographic view was
                // looking.
                GameLogic.Current.PerspectiveCameraPos.transform.parent.position = GameLogic.Current.OrthographicCameraPos.transform.parent.position;
            }
        }
    }

    /// <summary>
    /// A refund subtracts Cost from OwedAmount when the item's BonusPoints is zero; otherwise it
    /// subtracts BonusPoints from OwedBPAmount.
    /// </summary>
    public void DestroyThis(bool refund)
    {
        if (refund)
        {
            if (Root.Data.BonusPoints == 0)
            {
                GameLogic.Current.OwedAmount -= Root.Data.Cost;
            }
            else
            {
                GameLogic.Current.OwedBPAmount -= Root.Data.BonusPoints;
            }
        }

        // References are cleared before Destroy, so no grid cell or room list keeps pointing at
        // the destroyed object.
        RemoveAllReferences();

        if (this == Selected)
        {
            Selected = null;
        }
        Destroy(Parent.gameObject);
    }

    /// <summary>
    /// Clears every cell that points to this piece in the grid for its placement type, scanning the
    /// whole grid rather than only the footprint; Normal and any other type use FurnitureGrid.
    /// </summary>
    public void RemoveAllReferences()
	{
        if (Room != null)
        {
            Room.RemoveFurniture(this);
            Room = null;
        }

        Furniture[][] grid = null;
        switch (Root.Data.PlacementType)
        {
            case FurnitureItemData.PlacementTypes.Ground:
                grid = HouseConfiguration.Current.GroundFurnitureGrid;
                break;
            case FurnitureItemData.PlacementTypes.Wall:
                grid = HouseConfiguration.Current.WallFurnitureGrid;
                break;
            default:
                grid = HouseConfiguration.Current.FurnitureGrid;
                break;
        }

        for (int x = 0; x < HouseConfiguration.Current.AdjustedHouseSizeX; ++x)
        {
            for (int y = 0; y < HouseConfiguration.Current.HouseSizeY; ++y)
            {
                if (grid[x][y] == this)
                {
                    grid[x][y] = null;
                }
            }
        }
	}
    
	private Material[] Materials;

	public GameObject Underlay;

    //Room this thing is in
    public RoomData Room;

    //Is this currently configurable by the player
    public static bool configuringFurniture = false;

	/// <summary>
	/// A plain flag; in this class only the Selected setter changes it.
	/// </summary>
	public bool IsSelected
	{
		get
		{
			return _isSelected;
		}
		set
		{
			_isSelected = value;
		}
	}

	private Material[] originalMaterials;
	private bool _isSelected;

    /// <summary>
    /// Advances one quarter turn, wrapping from 3 to 0, and snaps again from the current origin,
    /// which may move the piece to a nearby slot.
    /// </summary>
    public bool Turn()
    {
		Root.Direction = (Root.Direction + 1) % 4;
        // When Snap finds no slot it calls Turn, so the two together try up to four directions,
        // counted by snapFails.
        return Snap(Root.GridX, Root.GridY);
    }

    public void FixRotation()
    {
        Parent.transform.localEulerAngles = new Vector3(0.0f, Root.Direction * 90.0f, 0.0f);
    }

    public FurnitureGridSlot TryFindSnapPos(Vector2 pos)
    {
        return TryFindSnapPos(Mathf.FloorToInt(pos.x), Mathf.FloorToInt(pos.y));
    }

    /// <summary>
    /// Tests every grid cell as the origin corner of the footprint and returns the valid slot
    /// closest to (gridx, gridy), or null when none exists. On a tie the first slot found is kept:
    /// lowest x, then lowest y. Width and Depth are filled in only on the returned slot.
    /// </summary>
    public FurnitureGridSlot TryFindSnapPos(int gridx, int gridy)
    {
        List<FurnitureGridSlot> SnapPositions = new List<FurnitureGridSlot>();

	    var Width = (int)Root.Data.Dimensions.x;
        var Depth = (int)Root.Data.Dimensions.y;

        // Odd directions swap the footprint, e.g. a 3x1 item facing direction 1 covers 1 cell
        // across and 3 deep.
        if (Root.Direction == 1 || Root.Direction == 3)
        {
            Width = (int)Root.Data.Dimensions.y;
            Depth = (int)Root.Data.Dimensions.x;
        }

        for (int x = 0; x < HouseConfiguration.Current.AdjustedHouseSizeX; ++x)
        {
            for (int y = 0; y < HouseConfiguration.Current.HouseSizeY; ++y)
            {
                bool ValidArea = true;
                RoomData tempRoom = null;
                RoomRectangle tempRectangle = null;

                for (int x2 = x; x2 < x + Width; ++x2)
                {
                    if (!ValidArea) break;

                    for (int y2 = y; y2 < y + Depth; ++y2)
                    {
                        RoomData thisRoom = HouseConfiguration.Current.GetRoomAtGrid(x2, y2);

                        // Every footprint cell must lie in one enabled room, in rectangles that
                        // agree on Disconnected and HeightOffset, and must hold no other furniture
                        // of the same placement type; cells this piece already holds count as
                        // free, so it can move partly onto itself.
                        if (thisRoom == null || !thisRoom.GetEnabled() ||
                            (tempRoom != null && tempRoom != thisRoom))
                        {
                            ValidArea = false;
                            break;
                        }

                        RoomRectangle thisRectangle = thisRoom.GetRectangle(x2, y2);

                        if (thisRectangle == null ||
                            (tempRectangle != null && tempRectangle.Disconnected != thisRectangle.Disconnected) ||
                            (tempRectangle != null && tempRectangle.HeightOffset != thisRectangle.HeightOffset))
                        {
                            ValidArea = false;
                            break;
                        }

                        Furniture furnitureInRoom = HouseConfiguration.Current.GetFurnitureAtGrid(x2, y2, Root.Data.PlacementType);

                        if (furnitureInRoom != null && furnitureInRoom != this)
                        {
                            ValidArea = false;
                            break;
                        }

                        tempRoom = thisRoom;
                        tempRectangle = thisRectangle;
                    }
                }

                if (ValidArea)
                {
                    int Dir = Root.Direction;

                    //Wall furnitures get adjusted dynamically
                    if (Root.Data.PlacementType == FurnitureItemData.PlacementTypes.Wall)
                    {
                        // Wall items are checked only against the walls of the origin cell; a cell
                        // with no walls is skipped.
                        Wall Top = HouseConfiguration.Current.WallGrid[x][y][HouseConfiguration.WallTop];
                        Wall Left = HouseConfiguration.Current.WallGrid[x][y][HouseConfiguration.WallLeft];
                        Wall Right = HouseConfiguration.Current.WallGrid[x][y][HouseConfiguration.WallRight];
                        Wall Bottom = HouseConfiguration.Current.WallGrid[x][y][HouseConfiguration.WallBottom];

                        if(Top == null && Left == null && Right == null && Bottom == null)
                        {
                            continue;
                        }

                        // Turns Dir onward until the item backs onto a wall: direction 0 needs
                        // Bottom, 1 needs Left, 2 needs Top and 3 needs Right. At least one wall
                        // exists here, so the loop ends within four steps; e.g. Dir 0 with only a
                        // Right wall goes 0, 1, 2, 3.
                        while(true)
                        {
                            if (Dir == 0 && Bottom != null)
                                break;
                            if (Dir == 1 && Left != null)
                                break;
                            if (Dir == 2 && Top != null)
                                break;
                            if (Dir == 3 && Right != null)
                                break;

                            Dir = (Dir + 1) % 4;
                        }

                        //The area above was checked for Root.Direction's footprint
                        if (Width != Depth && (Dir - Root.Direction) % 2 != 0)
                        {
                            continue;
                        }
                    }

                    // HeightOffset comes from the last rectangle checked, and every rectangle in
                    // the footprint shares it.
                    SnapPositions.Add(new FurnitureGridSlot()
                    {
                        GridX = x,
                        Direction = Dir,
                        GridY = y,
                        DistanceOffset = Functions.Distance2(x,y,gridx,gridy),
                        Room = tempRoom,
                        HeightOffset = tempRectangle.HeightOffset
                    });
                }
            }
        }

        FurnitureGridSlot BestOption = null;
        foreach (FurnitureGridSlot option in SnapPositions)
        {
            if (BestOption == null)
            {
                BestOption = option;
            }
            else if (option.DistanceOffset < BestOption.DistanceOffset)
            {
                BestOption = option;
            }
        }

        if (BestOption != null)
        {
            BestOption.Width = Width;
            BestOption.Depth = Depth;
        }

        return BestOption;
    }

    public bool Snap(Vector2 pos)
    {
        return Snap(Mathf.FloorToInt(pos.x), Mathf.FloorToInt(pos.y));
    }

    /// <summary>
    /// On failure it rotates and retries through Turn. After three failed turns, snapFails is reset
    /// and false is returned, leaving Direction three quarter turns from where it started.
    /// </summary>
    public bool Snap(int gridx, int gridy)
	{
        FurnitureGridSlot BestOption = TryFindSnapPos(gridx, gridy);

        //Could not find any good places
        if (BestOption == null)
        {
            if (snapFails == 3)
            {
                snapFails = 0;
                return false;
            }

            snapFails++;
            return Turn();
        }

        //This can now be placed - remove it from everything it was referenced to before
        RemoveAllReferences();

        // Room and grid entries are written only after the old ones are removed, so a move onto
        // overlapping cells keeps the new entries.
        Room = BestOption.Room;
        Room.AddFurniture(this);
        
        Root.GridX = BestOption.GridX;
        Root.GridY = BestOption.GridY;

        // The position uses the slot's direction, which for wall items may differ from
        // Root.Direction until it is copied below.
        Parent.position = PlaceOnGrid(BestOption);

        Furniture[][] grid = null;
        switch (Root.Data.PlacementType)
        {
            case FurnitureItemData.PlacementTypes.Ground:
                grid = HouseConfiguration.Current.GroundFurnitureGrid;
                break;
            case FurnitureItemData.PlacementTypes.Wall:
                grid = HouseConfiguration.Current.WallFurnitureGrid;
                break;
            default:
                grid = HouseConfiguration.Current.FurnitureGrid;
                break;
        }

        // Marks Width by Depth cells from the origin, the same rotated footprint that
        // TryFindSnapPos checked.
        for (int x = BestOption.GridX; x < BestOption.GridX + BestOption.Width; ++x)
		{
            for (int y = BestOption.GridY; y < BestOption.GridY + BestOption.Depth; ++y)
			{
                grid[x][y] = this;
			}
		}

        Root.Direction = BestOption.Direction;
        FixRotation();

        snapFails = 0;

        GameLogic.Current.RefreshObjectPanel(BestOption.Room);

        // Only the selected piece spawns the impact effect, and its sound is skipped when SFX are
        // off.
        if (this == Selected)
            {
                GameObject collisionEffect = Instantiate(GameLogic.Current.ImpactEffect, Underlay.transform.position, Quaternion.identity) as GameObject;
                if (!GameLogic.Current.SFXOff)
                {
                    collisionEffect.GetComponent<AudioSource>().Play();
                }
            }

        return true;
    }

    //Get a world position from grid positions, direciton and furnitureSize
    Vector3 PlaceOnGrid(FurnitureGridSlot bestOption)
    {
        // Rotating the parent about Y swings the footprint to the negative side of its pivot, so
        // the pivot is pushed to the matching corner of the slot. For direction 2, a 2x1 item
        // moves 2 right and 1 forward; direction 0 needs no shift.
        Vector3 newPos = Functions.GridToWorld(new Vector2(bestOption.GridX, bestOption.GridY));
        switch (bestOption.Direction)
        {
            case 1:
                newPos += Vector3.forward * bestOption.Depth;
                break;
            case 2:
                newPos += Vector3.forward * bestOption.Depth;
                newPos += Vector3.right * bestOption.Width;
                break;
            case 3:
                newPos += Vector3.right * bestOption.Width;
                break;
        }

        // The height comes from the room rectangle's offset, not from GridToWorld.
        newPos.y = bestOption.HeightOffset;
        return newPos;
    }

    /// <summary>
    /// Caches the collider added by AddFurnitureItem and copies the renderer's materials when the
    /// instance root has a renderer.
    /// </summary>
    void Start()
    {
        BoxCollider = this.GetComponent<BoxCollider>();

        if (renderer == null)
        {
            return;
        }

        Materials = new Material[renderer.materials.Length];
        for (int i = 0; i < renderer.materials.Length; i++)
        {
            Materials[i] = renderer.materials[i];
        }
    }

    /// <summary>
    /// Counts consecutive failed Snap attempts; it is reset on success and when Snap gives up.
    /// </summary>
    private int snapFails;

    /// <summary>
    /// Each frame, the selected piece moves its underlay to where a drop would snap, whether or not
    /// it is being dragged; other pieces only hide the underlay.
    /// </summary>
    void Update()
    {
        //Display the underlay if this is selected
        Underlay.SetActive(Selected == this && GameLogic.Current.IsDragging);

        if (Selected != this)
        {
            return;
        }

        //Where should the underlay be shown for snapping?
        int toGridX = Root.GridX;
        int toGridY = Root.GridY;

        if (GameLogic.Current.IsDragging)
        {
            // The drag offset in world x and z is rounded to whole cells, e.g. a dx of 1.6 and a
            // dz of -0.4 give +2 and 0.
            toGridX += Mathf.RoundToInt(GameLogic.Current.DragPoint.x - GameLogic.Current.OriginalDragPoint.x);
            toGridY += Mathf.RoundToInt(GameLogic.Current.DragPoint.z - GameLogic.Current.OriginalDragPoint.z);
        }

        //Either try and find a spot for it next to the grid position it currently sits on or the first grid square
        FurnitureGridSlot BestOption = TryFindSnapPos(toGridX,toGridY);

        //No snapping available
        if (BestOption == null)
        {
            // When nothing fits, the underlay stays where it was.
            return;
        }
        
        Underlay.transform.position = PlaceOnGrid(BestOption);
        
        //This extra part is needed to position the underlay
        Underlay.transform.position += (Quaternion.Euler(0.0f, 90 * BestOption.Direction, 0.0f) * new Vector3(Root.Data.Dimensions.x * 0.5f, 0.1f, Root.Data.Dimensions.y * 0.5f));
		// The footprint centre, turned by the slot direction, puts the underlay over the middle of
		// the slot 0.1 above its floor height; resetting the local rotation keeps it flat inside
		// the rotated Parent.
		Underlay.transform.localEulerAngles = new Vector3(90.0f, 0.0f, 0.0f);
	}
}
