/// <summary>
/// Builds the grid model of the house in the current scene and binds the scene's floor and wall
/// meshes to its rooms. Awake sizes the room, furniture and wall grids and publishes the instance
/// through the static Current. Start then fills the room grid, matches slices to rooms by world
/// position, picks the car room, appends a synthetic outside room, applies any challenge setup and
/// restores saved state. RoomCount recomputes the tallies, furnishing value and target-market
/// appeal shown in the UI, and runs after loading and after each accept or reject. Serialise and
/// Deserialise share a '~'-separated record format whose room records follow Rooms order.
/// </summary>
public class HouseConfiguration : UnityEngine.MonoBehaviour {
	/// <summary>
	/// Added to HouseSizeX when HasUpstairs, so the upstairs floor occupies columns past the ground
	/// floor; a 30-wide house with upstairs gets 130 columns.
	/// </summary>
	public static int UpstairsOffset=100;
	public int HouseSizeX=30;
	public int HouseSizeY=30;
	/// <summary>
	/// Alternative wall and floor sets; SetConversion shows the one matching the chosen conversion
	/// and hides the rest.
	/// </summary>
	public ConversionInfo[] Conversions;
	
	public RoomData PurchasedExtension;
	
	public bool HasUpstairs;
	
	public bool MyFirstHomeMode;
	
	public bool IsReady;
	
	/// <summary>
	/// One-load handoff flags: Awake copies them into the instance and clears them, so they must be
	/// set before the scene's instance wakes.
	/// </summary>
	public static bool SetMyFirstHomeMode;
	
	public static bool SetStaticChallengeConfiguration;
	
	/// <summary>
	/// Copied into ChallengeConfiguration only when SetStaticChallengeConfiguration is set; if
	/// SetMyFirstHomeMode is also set, Awake returns before reading this flag and leaves it set.
	/// </summary>
	public static ChallengeConfiguration StaticChallengeConfiguration;
	
	/// <summary>
	/// Assigned in Awake; several methods here act through Current rather than through this.
	/// </summary>
	public static HouseConfiguration Current;
	
	[UnityEngine.HideInInspector]
	public System.Collections.Generic.HashSet<FurnitureItemData.Mandatories> Mandatories = new System.Collections.Generic.HashSet<FurnitureItemData.Mandatories>();
	
	[UnityEngine.HideInInspector]
	public System.Collections.Generic.HashSet<string> Likes = new System.Collections.Generic.HashSet<string>();
	
	[UnityEngine.HideInInspector]
	public System.Collections.Generic.HashSet<string> Loves = new System.Collections.Generic.HashSet<string>();
	
	[UnityEngine.HideInInspector]
	public System.Collections.Generic.HashSet<string> Hates = new System.Collections.Generic.HashSet<string>();
	
	[UnityEngine.HideInInspector]
	public bool IsDirty;
	
	/// <summary>
	/// First dimension of every grid and the X bound of every grid lookup.
	/// </summary>
	public int AdjustedHouseSizeX {
		get {
			return this.HasUpstairs ? (this.HouseSizeX + HouseConfiguration.UpstairsOffset) : this.HouseSizeX;
		}
	}
	
	public UnityEngine.Material OutsideMaterial;
	
	/// <summary>
	/// Side indices into the third dimension of WallGrid, which Awake sizes to 4.
	/// </summary>
	public const int WallBottom = 0;
	
	public const int WallLeft = 1;
	
	public const int WallTop = 2;
	
	public const int WallRight = 3;
	
	public ChallengeConfiguration ChallengeConfiguration;
	
	public bool DebugMode=false;
	
	public UnityEngine.Texture DebugTexture;
	
	public RoomData OutsideRoom;
	
	public RoomData[] Rooms;
	
	/// <summary>
	/// Written only by SetCarRoom.
	/// </summary>
	RoomData _carRoom;
	
	public RoomData CarRoom {
		get {
			return this._carRoom;
		}
	}
	
	/// <summary>
	/// For each cell, every rectangle that covers it, including those of disabled rooms;
	/// GetRoomAtGrid filters them.
	/// </summary>
	public System.Collections.Generic.List<RoomRectangle>[][] RoomGrid;
	
	/// <summary>
	/// Occupancy grids per placement type; GetFurnitureAtGrid picks the Wall or Ground grid and
	/// uses this one for any other type.
	/// </summary>
	public Furniture[][] FurnitureGrid;
	
	public Furniture[][] WallFurnitureGrid;
	
	public Furniture[][] GroundFurnitureGrid;
	
	/// <summary>
	/// Indexed [x][y][side] with the Wall* constants as side.
	/// </summary>
	public Wall[][][] WallGrid;
	
	/// <summary>
	/// Base wall and floor objects stay visible only for Conversions.None; each conversion set is
	/// visible only when it matches. Ordinary and hallway rooms are enabled only when their
	/// ConversionType equals the chosen one, so choosing None disables every converted room.
	/// </summary>
	public void SetConversion(ConversionInfo.Conversions Conversion) {
		foreach (UnityEngine.GameObject wall in this.WallObjects) {
			wall.SetActive(Conversion==ConversionInfo.Conversions.None);
		}
		foreach (UnityEngine.GameObject floor in this.FloorObjects) {
			floor.SetActive(Conversion==ConversionInfo.Conversions.None);
		}
		foreach (ConversionInfo conversion in this.Conversions) {
			foreach (UnityEngine.GameObject wall in conversion.Walls) {
				wall.SetActive(Conversion==conversion.Conversion);
			}
			foreach (UnityEngine.GameObject floor in conversion.Floors) {
				floor.SetActive(Conversion==conversion.Conversion);
			}
		}
		foreach (RoomData room in this.Rooms) {
			if (room.SpecialType==RoomData.SpecialTypes.None || room.SpecialType==RoomData.SpecialTypes.Hallway) {
				room.SetEnabled(Conversion==room.ConversionType);
			}
		}
		foreach (RoomData room in this.Rooms) {
			// Re-snaps each item at its own root cell; the ToArray copy keeps the loop stable if
			// FurnitureList changes during Snap.
			foreach (Furniture furniture in room.FurnitureList.ToArray()) {
				furniture.Snap(furniture.Root.GridX, furniture.Root.GridY);
			}
		}
	}
	
	public UnityEngine.GameObject CarObject;
	
	/// <summary>
	/// With null, picks the first enabled room in Rooms order that has parking. If none exists,
	/// _carRoom becomes null and the car marker is left where it was. The marker is instantiated
	/// once and then moved.
	/// </summary>
	public void SetCarRoom(RoomData value) {
		if (value==null)
		{
			foreach (RoomData room in this.Rooms)
			{
				if (room.GetEnabled() && room.ParkingSpaces>0)
				{
					value = room;
					break;
				}
			}
		}
		this._carRoom = value;
		if (value == null)
		{
			return;
		}
		if (HouseConfiguration.Current.CarObject==null)
		{
			HouseConfiguration.Current.CarObject = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(GameLogic.Current.CarIcon);
		}
		// A stored car position is used only when both components exceed 1; otherwise, such as at
		// (0,0), the marker goes to the midpoint of the room's first linked object, lifted 0.2
		// above it.
		if (value.CarPosition.x > 1f && value.CarPosition.y > 1f)
		{
			HouseConfiguration.Current.CarObject.transform.position = Functions.GridToWorld(value.CarPosition) + new UnityEngine.Vector3(0f, 0.2f, 0f);
			return;
		}
		HouseConfiguration.Current.CarObject.transform.position = Functions.GetMidPoint(value.LinkedGameObjects[0]) + new UnityEngine.Vector3(0f, 0.2f, 0f);
	}
	
	public TargetMarket TargetMarket;
	
	/// <summary>
	/// One-shot flags for the marketing effects. Nothing here resets them, so each effect fires at
	/// most once per instance.
	/// </summary>
	bool _selectedRightCarBefore;
	
	bool _selectedRightParkingSpacesBefore;
	
	bool _selectedRightBedroomsBefore;
	
	bool _selectedRightBathroomsBefore;
	
	[UnityEngine.HideInInspector]
	public int InitialValue;
	
	/// <summary>
	/// Highest like/love score reached so far; RoomCount plays an effect only when the score beats
	/// it. It starts at 0, so the first positive score qualifies.
	/// </summary>
	float maxLikesLoves;
	
	float maxMandatories;
	
	[UnityEngine.HideInInspector]
	public int ExtensionsValue;
	
	[UnityEngine.HideInInspector]
	public int FurnishingsValue;
	
	[UnityEngine.HideInInspector]
	public float StarAverage;
	
	[UnityEngine.HideInInspector]
	public int TotalRooms;
	
	[UnityEngine.HideInInspector]
	public int CompletedRooms;
	
	[UnityEngine.HideInInspector]
	public float TargetAppeal;
	
	[UnityEngine.HideInInspector]
	public int Bathrooms;
	
	[UnityEngine.HideInInspector]
	public int Bedrooms;
	
	[UnityEngine.HideInInspector]
	public int ParkingSpaces;
	
	/// <summary>
	/// Roots whose renderer-bearing descendants are the floor and wall slices that Start matches to
	/// grid cells.
	/// </summary>
	public UnityEngine.GameObject[] FloorObjects;
	
	public UnityEngine.GameObject[] WallObjects;
	
	/// <summary>
	/// Attached with secondary set, so they add no floor space, and wall slots they fill can be
	/// overwritten by the primary slices attached afterwards.
	/// </summary>
	public UnityEngine.GameObject[] SecondaryFloorObjects;
	
	public UnityEngine.GameObject[] SecondaryWallObjects;
	
	public void SetGridEnabled(bool enabled) {
		foreach (RoomData room in this.Rooms) {
			room.SetGridEnabled(enabled);
		}
	}
	
	/// <summary>
	/// Sets the private _enabled field directly on every room before any grid exists. Special rooms
	/// are disabled later in Start.
	/// </summary>
	private void Awake() {
		foreach (RoomData room in this.Rooms) {
			room._enabled = true;
		}
		HouseConfiguration.Current = this;
		// Allocates every grid at AdjustedHouseSizeX by HouseSizeY; the loop below gives each
		// RoomGrid cell an empty list so Start can add to it and GetRoomAtGrid can iterate it.
		this.RoomGrid = Functions.Init2DArray<System.Collections.Generic.List<RoomRectangle>>(this.AdjustedHouseSizeX, this.HouseSizeY);
		this.WallFurnitureGrid = Functions.Init2DArray<Furniture>(this.AdjustedHouseSizeX, this.HouseSizeY);
		this.GroundFurnitureGrid = Functions.Init2DArray<Furniture>(this.AdjustedHouseSizeX, this.HouseSizeY);
		this.FurnitureGrid = Functions.Init2DArray<Furniture>(this.AdjustedHouseSizeX, this.HouseSizeY);
		this.WallGrid = Functions.Init3DArray<Wall>(this.AdjustedHouseSizeX, this.HouseSizeY, 4);
		for (int i = 0; i < this.AdjustedHouseSizeX; i++)
		{
			for (int j = 0; j < this.HouseSizeY; j++)
			{
				this.RoomGrid[i][j] = new System.Collections.Generic.List<RoomRectangle>();
			}
		}
		if (HouseConfiguration.SetMyFirstHomeMode)
		{
			this.MyFirstHomeMode = true;
			HouseConfiguration.SetMyFirstHomeMode = false;
			return;
		}
		if (HouseConfiguration.SetStaticChallengeConfiguration)
		{
			this.ChallengeConfiguration = HouseConfiguration.StaticChallengeConfiguration;
			HouseConfiguration.SetStaticChallengeConfiguration = false;
		}
	}
	
	/// <summary>
	/// Collects the renderer-bearing descendants of each given object but never the given objects
	/// themselves. A null collection yields an empty list and null entries are skipped. Order is
	/// depth-first, children before their parent.
	/// </summary>
	public static System.Collections.Generic.List<UnityEngine.GameObject> ExtractChildren(System.Collections.Generic.IEnumerable<UnityEngine.GameObject> parent) {
		System.Collections.Generic.List<UnityEngine.GameObject> list = new System.Collections.Generic.List<UnityEngine.GameObject>();
		if (parent == null)
		{
			return list;
		}
		foreach (UnityEngine.GameObject obj in parent)
		{
			if (obj != null)
			{
				foreach (UnityEngine.Transform item in obj.transform)
				{
					list.AddRange(HouseConfiguration.ExtractChildren(item.gameObject));
				}
			}
		}
		return list;
	}
	
	/// <summary>
	/// Post-order walk that adds obj itself last when it has a Renderer.
	/// </summary>
	static System.Collections.Generic.List<UnityEngine.GameObject> ExtractChildren(UnityEngine.GameObject obj) {
		System.Collections.Generic.List<UnityEngine.GameObject> list = new System.Collections.Generic.List<UnityEngine.GameObject>();
		if (obj == null)
		{
			return null;
		}
		foreach (UnityEngine.Transform transform in obj.transform)
		{
			list.AddRange(HouseConfiguration.ExtractChildren(transform.gameObject));
		}
		if (obj.GetComponent<UnityEngine.Renderer>()!=null)
		{
			list.Add(obj);
		}
		return list;
	}
	
	/// <summary>
	/// Matches each cell of the rectangle to a floor slice whose origin sits at x equal to the
	/// column and z one past the row. Each match gets a Floor component bound to the room. Primary
	/// matches add to TotalFloorSpace. Every match overwrites room.Floor with that slice's
	/// material, so the last matched slice decides. Rooms of other special types match nothing.
	/// </summary>
	void AttachFloors(RoomData room, RoomRectangle rectangle, System.Collections.Generic.List<UnityEngine.GameObject> roomFloorSlices, bool secondary) {
		for (int i = rectangle.GridX; i < rectangle.GridX + rectangle.Width; i++)
		{
			for (int j = rectangle.GridY; j < rectangle.GridY + rectangle.Length; j++)
			{
				if (room.SpecialType!=RoomData.SpecialTypes.None && room.SpecialType!=RoomData.SpecialTypes.Hallway)
				{
					continue;
				}
				UnityEngine.GameObject target = null;
				foreach (UnityEngine.GameObject test in roomFloorSlices)
				{
					if (test.transform.position.x==i)
					{
						if (test.transform.position.z==j+1)
						{
							UnityEngine.Mesh meshData = test.GetComponent<UnityEngine.MeshFilter>().mesh;
							// Meshes with fewer than 4 vertices are half tiles. On rows other than
							// the last, one is taken only when its second vertex x is not 1; on
							// the last row, only when it is 1. A name containing "tile_B" lifts
							// the restriction. For GridY=2 and Length=3 the last row is 4.
							if (meshData.vertices.Length < 4)
							{
								bool flag = meshData.vertices[1].x!=1f;
								bool lastRow = j==rectangle.GridY + rectangle.Length - 1;
								if (flag==lastRow && !test.name.Contains("tile_B"))
								{
									continue;
								}
								// A taken half tile drops this rectangle from the cell's RoomGrid
								// list, so the cell stops resolving to this room.
								this.RoomGrid[i][j].Remove(rectangle);
							}
							target = test;
							break;
						}
					}
				}
				if (target == null)
				{
					// An unmatched cell is only printed; it adds no floor space and gets no Floor
					// component.
					UnityEngine.MonoBehaviour.print("Cannot find tile at " + i + ":" + j);
				}
				else
				{
					Floor floor = target.AddComponent<Floor>();
					floor.Room = room;
					if (!secondary)
					{
						room.TotalFloorSpace++;
					}
					room.Floor = FurnitureLibrary.FindFloorFromMaterial(target.renderer.material);
				}
			}
		}
	}
	
	/// <summary>
	/// Probes grid lines around the rectangle. The bottom edge is at GridY and the top at
	/// GridY+Length, and the top result is stored on the last row with invert flipped. Columns work
	/// the same way: GridX=3 and Width=2 probe x=3 and x=5, storing the right wall on column 4.
	/// Later calls overwrite the same slot.
	/// </summary>
	public void AttachWalls(RoomData room, RoomRectangle rectangle, System.Collections.Generic.List<UnityEngine.GameObject> slices, bool secondary) {
		if (slices.Count > 0 && !rectangle.Outside)
		{
			for (int i = rectangle.GridX; i < rectangle.GridX + rectangle.Width; i++)
			{
				HouseConfiguration.SliceResult match = this.FindHorizontalSlice(slices, i, rectangle.GridY);
				if (match != null)
				{
					this.WallGrid[i][rectangle.GridY][HouseConfiguration.WallBottom] = Wall.AttachRoomData(match.slice, room, match.invert, match.rotation, secondary);
				}
				match = this.FindHorizontalSlice(slices, i, rectangle.GridY + rectangle.Length);
				if (match != null)
				{
					this.WallGrid[i][rectangle.GridY + rectangle.Length - 1][HouseConfiguration.WallTop] = Wall.AttachRoomData(match.slice, room, !match.invert, match.rotation, secondary);
				}
			}
			for (int j = rectangle.GridY; j < rectangle.GridY + rectangle.Length; j++)
			{
				HouseConfiguration.SliceResult match = this.FindVerticalSlice(slices, rectangle.GridX, j);
				if (match != null)
				{
					this.WallGrid[rectangle.GridX][j][HouseConfiguration.WallLeft] = Wall.AttachRoomData(match.slice, room, match.invert, match.rotation, secondary);
				}
				match = this.FindVerticalSlice(slices, rectangle.GridX + rectangle.Width, j);
				if (match != null)
				{
					this.WallGrid[rectangle.GridX + rectangle.Width - 1][j][HouseConfiguration.WallRight] = Wall.AttachRoomData(match.slice, room, !match.invert, match.rotation, secondary);
				}
			}
		}
	}
	
	/// <summary>
	/// Order matters: rooms are registered and attached before the car room is chosen, the outside
	/// room is appended only after attachment, and RoomCount runs before and after Deserialise.
	/// </summary>
	void Start() {
		System.Collections.Generic.List<UnityEngine.GameObject> wallslices = HouseConfiguration.ExtractChildren(this.WallObjects);
		System.Collections.Generic.List<UnityEngine.GameObject> floorSlices = HouseConfiguration.ExtractChildren(this.FloorObjects);
		System.Collections.Generic.List<UnityEngine.GameObject> secondaryWallslices = HouseConfiguration.ExtractChildren(this.SecondaryWallObjects);
		System.Collections.Generic.List<UnityEngine.GameObject> secondaryFloorSlices = HouseConfiguration.ExtractChildren(this.SecondaryFloorObjects);
		foreach (RoomData room in this.Rooms)
		{
			// Rooms owned from the start cost nothing; for them the fallback below leaves
			// ExtensionValue at 0.
			if (room.PurchasedAtStart)
			{
				room.ExtensionValue=0;
				room.ExtensionCost=0;
				room.LinkGameObjects();
			}
			// Every room starts accepted, so RejectChanges never disables a starting room.
			room.Accepted = true;
			if (room.ExtensionValue==0)
			{
				room.ExtensionValue=room.ExtensionCost;
			}
			foreach (RoomRectangle rectangle in room.Rectangles)
			{
				rectangle.Room=room;
				for (int j = rectangle.GridX; j < rectangle.GridX + rectangle.Width; j++)
				{
					for (int k = rectangle.GridY; k < rectangle.GridY + rectangle.Length; k++)
					{
						// Rectangle cells outside the grid are skipped rather than rejected.
						if (j >= 0 && k >= 0 && j < this.AdjustedHouseSizeX && k < this.HouseSizeY)
						{
							this.RoomGrid[j][k].Add(rectangle);
						}
					}
				}
			}
			// Special rooms other than hallways and balconies start disabled unless already
			// purchased, which excludes them from car-room selection below.
			if ((room.SpecialType!=RoomData.SpecialTypes.None && room.SpecialType!=RoomData.SpecialTypes.Hallway && room.SpecialType!=RoomData.SpecialTypes.Balcony) && !room.PurchasedAtStart)
			{
				room.SetEnabled(false);
			}
			UnityEngine.Color color = new UnityEngine.Color(UnityEngine.Random.value, UnityEngine.Random.value, UnityEngine.Random.value);
			foreach (RoomRectangle rectangle in room.Rectangles)
			{
				if (this.DebugMode)
				{
					UnityEngine.GameObject plane = UnityEngine.GameObject.CreatePrimitive(UnityEngine.PrimitiveType.Quad);
					plane.transform.position += new UnityEngine.Vector3(0.5f, 0.5f, 0f);
					plane.renderer.material.mainTexture = this.DebugTexture;
					plane.renderer.material.color = color;
					UnityEngine.GameObject container = new UnityEngine.GameObject();
					plane.transform.parent = container.transform;
					container.transform.localScale = new UnityEngine.Vector3(rectangle.Width, rectangle.Length, 0f);
					container.transform.position = Functions.GridToWorld(new UnityEngine.Vector2(rectangle.GridX, rectangle.GridY));
					container.transform.position += new UnityEngine.Vector3(0f, 0.1f, 0f);
					container.transform.Rotate(90f, 0f, 0f);
					room.DebugMeshes.Add(container);
				}
				// Converted rooms use only their conversion's floor slices, rebuilt for each
				// rectangle. Other rooms get the secondary floors attached first and then the
				// primary floors.
				System.Collections.Generic.List<UnityEngine.GameObject> floorsToUse = floorSlices;
				if (room.ConversionType!=ConversionInfo.Conversions.None)
				{
					floorsToUse=new System.Collections.Generic.List<UnityEngine.GameObject>();
					foreach (ConversionInfo conversion in this.Conversions)
					{
						if (conversion.Conversion==room.ConversionType)
						{
							floorsToUse.AddRange(HouseConfiguration.ExtractChildren(conversion.Floors));
						}
					}
				}
				else
				{
					this.AttachFloors(room, rectangle, secondaryFloorSlices, true);
				}
				this.AttachFloors(room, rectangle, floorsToUse, false);
				System.Collections.Generic.List<UnityEngine.GameObject> wallstouse = new System.Collections.Generic.List<UnityEngine.GameObject>();
				if (room.ConversionType!=ConversionInfo.Conversions.None)
				{
					foreach (ConversionInfo conversion in this.Conversions) {
						if (conversion.Conversion==room.ConversionType)
						{
							foreach (UnityEngine.GameObject wall in conversion.Walls)
							{
								wallstouse.AddRange(HouseConfiguration.ExtractChildren(wall));
							}
						}
					}
				}
				else
				{
					// Ordinary and hallway rooms use the main wall slices, with secondary walls
					// attached first so primary matches win. Other special rooms get walls only
					// when ForceAttachWalls is set, taken from their own linked objects; otherwise
					// the list stays empty and nothing attaches.
					if (room.SpecialType==RoomData.SpecialTypes.None || room.SpecialType==RoomData.SpecialTypes.Hallway)
					{
						wallstouse.AddRange(wallslices);
						this.AttachWalls(room, rectangle, secondaryWallslices, true);
					}
					else
					{
						if (room.ForceAttachWalls)
						{
							wallstouse.AddRange(HouseConfiguration.ExtractChildren(room.LinkedGameObjects));
						}
					}
				}
				this.AttachWalls(room, rectangle, wallstouse, false);
			}
			// Runs once all of the room's rectangles have floors and walls attached.
			room.recalculate();
		}
		
		this.SetCarRoom(null);
		if (this.CarRoom == null)
		{
			throw new System.Exception("No enabled parking space at start");
		}
		// The outside room is appended after the loop, so it gets no slices and no RoomGrid
		// entries. GetRoomAtGrid returns it as the fallback, and later loops over Rooms include
		// it.
		this.OutsideRoom = new RoomData();
		this.OutsideRoom.SpecialType = RoomData.SpecialTypes.Outside;
		this.OutsideRoom.Rectangles = new RoomRectangle[]
		{
			new RoomRectangle
			{
				Width=this.HouseSizeX,
				Length=this.HouseSizeY,
				HeightOffset=-0.5f
			}
		};
		this.Rooms = Functions.AddToArray<RoomData>(this.Rooms, this.OutsideRoom);
		if (TargetMarketLibrary.Current == null)
		{
			throw new UnityEngine.UnityException("Can't find target market library, please drag '_targetMarkets' object into the scene from the prefabs folder");
		}
		foreach (RoomData room in this.Rooms)
		{
			// Any room still lacking a floor or floor material falls back to the named chipboard
			// floor.
			if (room.Floor==null || room.Floor.Material==null)
			{
				room.Floor = FurnitureLibrary.FindFloorFromName("_mtl_floor_chipboard");
			}
		}
		
		bool challengeSaved = false;
		
		if (this.ChallengeConfiguration!=null)
		{
			
			this.TargetMarket = TargetMarketLibrary.Current.GetTargetMarket(this.ChallengeConfiguration.TarketMarket);
			GameLogic.Current.HomeValueMarketText.text = GameLogic.Current.HomeValueMarketText.text.Replace("%TM%", this.TargetMarket.ProperName.ToLower());
			if (!this.MyFirstHomeMode)
			{
				GameLogic.Current.SpendingMoney = this.ChallengeConfiguration.SpendingMoney;
				GoogleUniversalAnalytics.Instance.sendEventHit(GameLogic.AnalyticsActivity, GameLogic.AnalyticsActivityChallangeMode, this.ChallengeConfiguration.Title, 1);
				challengeSaved = DataManager.IsChallengeSaved(this.ChallengeConfiguration.Title);
			}
			else
			{
				// In first-home mode a save is looked up by the loaded level name instead of by
				// challenge title.
				challengeSaved = DataManager.IsHouseSaved(UnityEngine.Application.loadedLevelName);
			}
			// Preplaced challenge furniture is resolved by object name through FurnitureLibrary;
			// names that don't resolve are printed and skipped.
			foreach (FurnitureRoot furniture in this.ChallengeConfiguration.FurnitureItems)
			{
				if (furniture.Data.GameObject != null)
				{
					FurnitureItemData found = FurnitureLibrary.Find(furniture.Data.GameObject.name);
					if (found == null)
					{
						UnityEngine.MonoBehaviour.print("Cannot find " + furniture.Data.GameObject.name);
					}
					else
					{
						Furniture.AddFurnitureItem(found, furniture.GridX, furniture.GridY, furniture.Direction, false);
					}
				}
			}
			Furniture.Selected = null;
			// Wall and floor overrides are matched to rooms by index. A count mismatch is only
			// printed, and the shorter count is used.
			if (this.ChallengeConfiguration.Rooms.Count!=this.Rooms.Length)
			{
				UnityEngine.MonoBehaviour.print("Non matching number of rooms, house configuration changed?");
			}
			for (int i = 0; i < UnityEngine.Mathf.Min(this.ChallengeConfiguration.Rooms.Count, Rooms.Length); i++)
			{
				if (this.ChallengeConfiguration.Rooms[i].Wall != null)
				{
					Rooms[i].Wall = this.ChallengeConfiguration.Rooms[i].Wall;
				}
				if (this.ChallengeConfiguration.Rooms[i].Floor != null)
				{
					Rooms[i].Floor = this.ChallengeConfiguration.Rooms[i].Floor;
				}
			}
			this.TargetMarket = TargetMarketLibrary.Current.GetTargetMarket(this.ChallengeConfiguration.TarketMarket);
		}
		else
		{
			this.TargetMarket = TargetMarketLibrary.Current.TargetMarkets[0];
		}
		if (Auction.Current == null)
		{
			UnityEngine.Debug.LogWarning("There's no 'Auction' object, no Auction is possible. Drag the '_auction' object into the scene from the prefabs folder");
		}
		// InitialValue is taken after the preplaced furniture and finishes are counted. The saved
		// branch then destroys every item so Deserialise can restore the saved layout.
		this.RoomCount();
		this.InitialValue = this.CalculateHomeValue();
		if (challengeSaved)
		{
			UnityEngine.MonoBehaviour.print("destroying old furniture items");
			foreach (RoomData room in this.Rooms)
			{
				foreach (Furniture furniture in room.FurnitureList.ToArray())
				{
					furniture.DestroyThis(false);
				}
			}
		}
		else
		{
			GoogleUniversalAnalytics.Instance.sendEventHit(GameLogic.AnalyticsActivity, GameLogic.AnalyticsActivityStartedMyFirstHomeMode, UnityEngine.Application.loadedLevelName, 1);
		}
		this.Deserialise();
		this.RoomCount();
		// MarketingEffect does nothing until this is set, so the RoomCount calls during Start show
		// no effects. They can still set the one-shot flags, so conditions already met at load
		// show no effect later.
		this.IsReady = true;	
	}
	
	/// <summary>
	/// With neither mode active the record list is empty and nothing loads. For
	/// "~car|3|red~money|500|2~A~B" the split gives "", the car record, the money record, A and B.
	/// The empty record is skipped, A goes to Rooms[0] and B to Rooms[1]. Records beyond
	/// Rooms.Length are ignored.
	/// </summary>
	public void Deserialise() {
		string[] roomData = new string[0];
		int currentRoomData = 0;
		if (this.MyFirstHomeMode)
		{
			roomData = DataManager.LoadHouse().Split('~');
		}
		else if (this.ChallengeConfiguration != null)
		{
			roomData = DataManager.LoadChallenge(this.ChallengeConfiguration.Title).Split('~');
		}
		foreach (string roomString in roomData)
		{
			if (roomString.StartsWith("car|"))
			{
				string[] parts = roomString.Split('|');
				foreach (CarData car in FurnitureLibrary.Current.Cars)
				{
					// The car is matched by CarID text and its colour by icon name; the texture
					// goes on the shared material of the car marker.
					if (car.CarID.ToString()==parts[1])
					{
						foreach (CarColourData colour in car.Colours)
						{
							if (colour.Icon.name==parts[2])
							{
								this.CarObject.renderer.sharedMaterial.mainTexture = colour.Icon;
								GameLogic.Current.SelectedCar = car;
								GameLogic.Current.IsCarSelected = true;
								break;
							}
						}
						break;
					}
				}
			}
			else
			{
				// Money records are honoured only outside first-home mode; in that mode such a
				// record would fall through to room loading.
				if (!this.MyFirstHomeMode && roomString.StartsWith("money|"))
				{
					string[] parts = roomString.Split('|');
					GameLogic.Current.SpendingMoney = int.Parse(parts[1]);
					GameLogic.Current.BonusPoints = int.Parse(parts[2]);
				}
				else
				{
					if (!string.IsNullOrEmpty(roomString) && currentRoomData < this.Rooms.Length)
					{
						this.Rooms[currentRoomData].Deserialise(roomString);
						currentRoomData++;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Writes the same layout that Deserialise reads: a leading '~', the car record, a money record
	/// outside first-home mode, then one record per room. OutsideRoom is last because Start
	/// appended it. A car must be selected, since its CarID is read.
	/// </summary>
	public void Serialise() {
		string result = string.Empty;
		result += "~car|";
		result = result + GameLogic.Current.SelectedCar.CarID + "|";
		result += HouseConfiguration.Current.CarObject.renderer.sharedMaterial.mainTexture.name;
		if (!this.MyFirstHomeMode)
		{
			result += "~money|";
			result = result + GameLogic.Current.SpendingMoney + "|";
			result += GameLogic.Current.BonusPoints;
		}
		foreach (RoomData room in this.Rooms)
		{
			result = result + "~" + room.Serialise();
		}
		if (this.MyFirstHomeMode)
		{
			GoogleUniversalAnalytics.Instance.sendEventHit(GameLogic.AnalyticsActivity, GameLogic.AnalyticsActivityMyHomeFurnishings, UnityEngine.Application.loadedLevelName, HouseConfiguration.Current.FurnishingsValue);
			DataManager.SaveHouse(result);
			return;
		}
		// Outside first-home mode the save is keyed by challenge title, so ChallengeConfiguration
		// must be set.
		DataManager.SaveChallenge(this.ChallengeConfiguration.Title, result);
	}
	
	/// <summary>
	/// Scans every cell for an anchor whose room is the outside room when outdoor is set, or any
	/// other room when it is not. The width-by-depth footprint from that anchor must lie in the
	/// same room and be free for the placement type. The nearest anchor to pos by Distance2 wins,
	/// with ties keeping the first scanned. With no valid anchor, pos is returned unchanged.
	/// </summary>
	public UnityEngine.Vector2 IndoorOrOutdoorPosition(UnityEngine.Vector2 pos, bool outdoor, float width, float depth, FurnitureItemData.PlacementTypes placementtype) {
		int x = UnityEngine.Mathf.FloorToInt(pos.x);
		int y = UnityEngine.Mathf.FloorToInt(pos.y);
		float minDistance = -1f;
		UnityEngine.Vector2 bestmatch = pos;
		RoomData testRoom = null;
		for (int i = 0; i < this.AdjustedHouseSizeX; i++)
		{
			for (int j = 0; j < this.HouseSizeY; j++)
			{
				testRoom = this.GetRoomAtGrid(i, j);
				if (testRoom != null)
				{
					if (outdoor)
					{
						if (testRoom.SpecialType!=RoomData.SpecialTypes.Outside)
						{
							continue;
						}
					}
					else
					{
						if (testRoom.SpecialType==RoomData.SpecialTypes.Outside)
						{
							continue;
						}
					}
					bool works = true;
					// The float bounds round partial sizes up: width 1.5 from column 4 checks
					// columns 4 and 5. Footprints that leave the grid, cross a parking room or hit
					// a blocked rectangle fail, because GetRoomAtGrid returns null there.
					for (int k = i; k < i + width; k++)
					{
						if (!works)
						{
							break;
						}
						for (int l = j; l < j + depth; l++)
						{
							if (testRoom!=this.GetRoomAtGrid(k, l))
							{
								works = false;
								break;
							}
							if (HouseConfiguration.Current.GetFurnitureAtGrid(k, l, placementtype)!=null)
							{
								works = false;
								break;
							}
						}
					}
					if (!works)
					{
						continue;
					}
					float distance = Functions.Distance2(pos.x, pos.y, i, j);
					if (minDistance==-1f || distance < minDistance)
					{
						bestmatch.x = i;
						bestmatch.y = j;
						minDistance = distance;
					}
				}
			}
		}
		return bestmatch;
	}
	
	/// <summary>
	/// Commits each room's pending state, then recounts so tallies and appeal reflect the accepted
	/// house.
	/// </summary>
	public void AcceptChanges() {
		foreach (RoomData room in this.Rooms)
		{
			room.AcceptChanges();
		}
		if (this.IsDirty)
		{
			GameLogic.Current.PlaySound(GameLogic.Current.AudioCash);
		}
		this.IsDirty = false;
		this.RoomCount();
		if (GameLogic.Current.WallFloorExtensionActive)
		{
			// Re-runs the CurrentShopState setter with its current value.
			GameLogic.Current.CurrentShopState = GameLogic.Current.CurrentShopState;
		}
		this.PurchasedExtension = null;
	}
	
	/// <summary>
	/// Reverts floor and wall changes. Rooms not yet accepted are marked accepted and disabled,
	/// which removes unpurchased extensions. A new car room is picked only when none is set.
	/// </summary>
	public void RejectChanges() {
		foreach (RoomData room in this.Rooms)
		{
			room.RejectFloorChanges();
			room.RejectWallChanges();
			if (!room.Accepted)
			{
				room.Accepted = true;
				room.SetEnabled(false);
			}
		}
		this.IsDirty = false;
		this.RoomCount();
		if (GameLogic.Current.WallFloorExtensionActive)
		{
			GameLogic.Current.CurrentShopState = GameLogic.Current.CurrentShopState;
		}
		this.PurchasedExtension = null;
		if (this.CarRoom==null)
		{
			this.SetCarRoom(null);
		}
	}
	
	/// <summary>
	/// Rooms with any ConversionType other than None are skipped whether or not that conversion is
	/// active. Each counted room adds its Style plus wall cost times wall space and floor cost
	/// times floor space. Furniture in special rooms, including hallways and the outside room, is
	/// pooled, and the 10 most valuable items are added afterwards.
	/// </summary>
	public void RoomCount() {
		this.Loves.Clear();
		this.Likes.Clear();
		this.Hates.Clear();
		this.Mandatories.Clear();
		this.Bathrooms = 0;
		this.Bedrooms = 0;
		this.ParkingSpaces = 0;
		this.CompletedRooms = 0;
		this.TotalRooms = 0;
		this.FurnishingsValue = 0;
		int starcount = 0;
		System.Collections.Generic.List<Furniture> furnitureLibrary = new System.Collections.Generic.List<Furniture>();
		foreach (RoomData r in HouseConfiguration.Current.Rooms)
		{
			if (r.ConversionType!=ConversionInfo.Conversions.None)
			{
				continue;
			}
			r.recalculate();
			this.FurnishingsValue += r.Style;
			if (r.Wall != null)
			{
				this.FurnishingsValue += r.Wall.Cost * r.TotalWallSpace;
			}
			if (r.Floor != null)
			{
				this.FurnishingsValue += r.Floor.Cost * r.TotalFloorSpace;
			}
			foreach (Furniture furniture in r.FurnitureList)
			{
				string name = furniture.Root.Data.GameObject.name;
				if (this.TargetMarket.LovesSet.Contains(name))
				{
					this.Loves.Add(name);
				}
				if (this.TargetMarket.LikesSet.Contains(name))
				{
					this.Likes.Add(name);
				}
				if (this.TargetMarket.HatesSet.Contains(name))
				{
					this.Hates.Add(name);
				}
				if (r.SpecialType!=RoomData.SpecialTypes.None)
				{
					furnitureLibrary.Add(furniture);
				}
				this.Mandatories.Add(furniture.Root.Data.Mandatory);
			}
			if (r.RoomType==RoomData.RoomTypes.Bathroom || r.RoomType==RoomData.RoomTypes.Toilet)
			{
				this.Bathrooms++;
			}
			if (r.RoomType==RoomData.RoomTypes.Bedroom)
			{
				this.Bedrooms++;
			}
			// Parking comes only from enabled special rooms, while room, completion and star
			// counts come only from ordinary rooms.
			if (r.SpecialType!=RoomData.SpecialTypes.None)
			{
				if (r.GetEnabled())
				{
					this.ParkingSpaces+=r.ParkingSpaces;
				}
			}
			else
			{
				this.TotalRooms++;
				if (r.Completed)
				{
					this.CompletedRooms++;
				}
				starcount += r.Stars;
			}
		}
		// Sorts descending by Value so the loop below adds the 10 highest.
		furnitureLibrary.Sort((Furniture item1, Furniture item2) => {
			return item2.Root.Data.Value.CompareTo(item1.Root.Data.Value);
		});
		for (int i = 0; i < furnitureLibrary.Count && i < 10; i++)
		{
			this.FurnishingsValue += furnitureLibrary[i].Root.Data.Value;
		}
		GameLogic.Current.RoomCountText.text = this.CompletedRooms + " / " + this.TotalRooms;
		this.StarAverage = 0f;
		if (this.TotalRooms > 0)
		{
			this.StarAverage = (float)starcount / this.TotalRooms;
		}
		float targetNess = 0f;
		
		bool spawnRightCarEffect = false;
		if (GameLogic.Current.IsCarSelected && !this.MyFirstHomeMode)
		{
			foreach (TargetMarketTypes carTargetMarket in GameLogic.Current.SelectedCar.LikedBy)
			{
				if (carTargetMarket==this.TargetMarket.Type)
				{
					spawnRightCarEffect = true;
					if (!this._selectedRightCarBefore)
					{
						this._selectedRightCarBefore = true;
						GoogleUniversalAnalytics.Instance.sendEventHit(GameLogic.AnalyticsSponsor, GameLogic.AnalyticsSponsorChoseRightCar, string.Empty, 1);
						this.MarketingEffect(this.CarObject.transform.position);
					}
					break;
				}
			}
		}
		float addValue = 0f;
		// Three loves reach the 0.33 cap, two likes reach 0.17 and two hates reach the 0.5
		// penalty. Two loves, one like and one hate give 0.22 + 0.085 - 0.25 = 0.055.
		addValue += UnityEngine.Mathf.Clamp(this.Loves.Count / 3f * 0.33f, 0f, 0.33f);
		addValue += UnityEngine.Mathf.Clamp(this.Likes.Count / 2f * 0.17f, 0f, 0.17f);
		addValue -= UnityEngine.Mathf.Clamp(this.Hates.Count / 2f * 0.5f, 0f, 0.5f);
		// The like/love effect is skipped while the object panel is open, and the maximum is then
		// left unchanged, so it can fire once the panel closes.
		if (addValue > this.maxLikesLoves && !GameLogic.Current.ObjectPanelActive) {
			this.maxLikesLoves = addValue;
			this.MarketingEffect(GameLogic.Current.CurrentCameraTarget.transform.parent.position);
		}
		// Appeal parts: up to 0.5 from likes and loves, 0.25 for a liked car, 0.05 for parking and
		// 0.1 each for bedrooms and bathrooms, for 1.0 in total.
		targetNess += UnityEngine.Mathf.Clamp(addValue, 0f, 0.5f);
		if (spawnRightCarEffect)
		{
			targetNess += 0.25f;
		}
		bool hasRightParking = false;
		// Markets wanting multiple spaces need more than one; others need exactly one.
		if (this.TargetMarket.MultipleParkingSpaces)
		{
			if (this.ParkingSpaces > 1)
			{
				targetNess += 0.05f;
				hasRightParking = true;
			}
		}
		else
		{
			if (this.ParkingSpaces == 1)
			{
				targetNess += 0.05f;
				hasRightParking = true;
			}
		}
		if (hasRightParking && !this._selectedRightParkingSpacesBefore && !GameLogic.Current.ObjectPanelActive)
		{
			this.MarketingEffect(this.CarObject.transform.position);
			this._selectedRightParkingSpacesBefore = true;
		}
		bool hasRightBedrooms = false;
		if (this.Bedrooms >= this.TargetMarket.MinBedrooms && this.Bedrooms <= this.TargetMarket.MaxBedrooms)
		{
			if (!this._selectedRightBedroomsBefore && !GameLogic.Current.ObjectPanelActive)
			{
				this._selectedRightBedroomsBefore = true;
				this.MarketingEffect(GameLogic.Current.CurrentCameraTarget.transform.parent.position);
			}
			targetNess += 0.1f;
			hasRightBedrooms = true;
		}
		bool hasRightBathrooms = false;
		if (this.Bathrooms >= this.TargetMarket.MinBathrooms && this.Bathrooms <= this.TargetMarket.MaxBathrooms)
		{
			if (!this._selectedRightBathroomsBefore && !GameLogic.Current.ObjectPanelActive)
			{
				this._selectedRightBathroomsBefore = true;
				this.MarketingEffect(GameLogic.Current.CurrentCameraTarget.transform.parent.position);
			}
			targetNess += 0.1f;
			hasRightBathrooms = true;
		}
		GameLogic.Current.NumberCar.SetNumber(this.ParkingSpaces, hasRightParking);
		GameLogic.Current.NumberBathroom.SetNumber(this.Bathrooms, hasRightBathrooms);
		GameLogic.Current.NumberBedroom.SetNumber(this.Bedrooms, hasRightBedrooms);
		// The clamped appeal is scaled by distinct mandatory categories over 8; four categories
		// halve it. The bar width is that fraction of its background width.
		this.TargetAppeal = UnityEngine.Mathf.Clamp(targetNess, 0f, 1f);
		this.Mandatories.Remove(FurnitureItemData.Mandatories.NotMandatory);
		this.TargetAppeal *= Mandatories.Count / 8f;
		GameLogic.Current.HomeValueMarketAppealBar.sizeDelta = new UnityEngine.Vector2(GameLogic.Current.HomeValueMarketAppealBG.rect.width * this.TargetAppeal, GameLogic.Current.HomeValueMarketAppealBar.sizeDelta.y);
	}
	
	/// <summary>
	/// Suppressed until Start completes and always in first-home mode.
	/// </summary>
	void MarketingEffect(UnityEngine.Vector3 pos) {
		if (!this.IsReady || this.MyFirstHomeMode)
		{
			return;
		}
		UnityEngine.Object.Instantiate(GameLogic.Current.EffectMarketing, pos, UnityEngine.Quaternion.identity);
	}
	
	/// <summary>
	/// A fixed base of 400000 plus extensions and furnishings; with 25000 of furnishings and no
	/// extensions it gives 425000.
	/// </summary>
	public int CalculateHomeValue() {
		return 400000 + this.ExtensionsValue + this.FurnishingsValue;
	}
	
	void Update() {
	}
	
	/// <summary>
	/// Off-grid cells return null. Otherwise the first enabled rectangle in the cell decides: a
	/// parking room or a blocked rectangle gives null, and any other rectangle gives its room. A
	/// cell with no enabled rectangle returns OutsideRoom, including upstairs columns.
	/// </summary>
	public RoomData GetRoomAtGrid(int x, int y) {
		if (x < 0 || y < 0 || x >= this.AdjustedHouseSizeX || y >= this.HouseSizeY)
		{
			return null;
		}
		foreach (RoomRectangle rectangle in this.RoomGrid[x][y])
		{
			if (!rectangle.Room.GetEnabled())
			{
				continue;
			}
			if (rectangle.Room.ParkingSpaces>0)
			{
				return null;
			}
			if (rectangle.Blocked)
			{
				return null;
			}
			return rectangle.Room;
		}
		return this.OutsideRoom;
	}
	
	public Furniture GetFurnitureAtGrid(int x, int y, FurnitureItemData.PlacementTypes PlacementType) {
		if (x < 0 || y < 0 || x >= this.AdjustedHouseSizeX || y >= this.HouseSizeY)
		{
			return null;
		}
		switch (PlacementType)
		{
		case FurnitureItemData.PlacementTypes.Wall:
			return this.WallFurnitureGrid[x][y];
		case FurnitureItemData.PlacementTypes.Ground:
			return this.GroundFurnitureGrid[x][y];
		default:
			return this.FurnitureGrid[x][y];
		}
	}
	
	/// <summary>
	/// Slices whose names contain these fragments are never matched as walls.
	/// </summary>
	static bool InvalidWallSlice(UnityEngine.GameObject obj) {
		return obj.gameObject.name.Contains("frame") || obj.gameObject.name.Contains("endcap") || obj.gameObject.name.Contains("floor");
	}
	
	/// <summary>
	/// Only slices turned about 90 or 270 degrees in yaw can match. A 270 slice matches at its own
	/// grid line. A 90 slice has its origin one column on, so it matches at x+1 and comes back
	/// inverted. Positions are compared exactly, so slices must sit on integer grid lines.
	/// </summary>
	HouseConfiguration.SliceResult FindHorizontalSlice(System.Collections.Generic.List<UnityEngine.GameObject> wallslice, int x, int y) {
		int ox = x;
		int oy = y;
		foreach (UnityEngine.GameObject slice in wallslice)
		{
			// Restores the probe point for each slice so the per-name shifts below never build up.
			x = ox;
			y = oy;
			if (HouseConfiguration.InvalidWallSlice(slice))
			{
				continue;
			}
			if (slice.name.Contains("geo_edge_tile")) {
				continue;
			}
			if (slice.transform.eulerAngles.y <= 89f || slice.transform.eulerAngles.y >= 91f)
			{
				if (slice.transform.eulerAngles.y > 269f && slice.transform.eulerAngles.y < 271f)
				{
					// Marked 270 slices other than the named portal are expected one column
					// further on.
					if (slice.name.Contains("manualfix") && !slice.name.Contains("geo_wall_extUpperPortal_H2"))
					{
						x++;
					}
					if (slice.transform.position.x == x && slice.transform.position.z == y)
					{
						return new HouseConfiguration.SliceResult
						{
							slice = slice
						};
					}
				}
			}
			else
			{
				// Marked 90 slices are expected one column back, at x itself.
				if (slice.name.Contains("manualfix"))
				{
					x--;
				}
				if (slice.transform.position.x == x + 1 && slice.transform.position.z == y)
				{
					return new HouseConfiguration.SliceResult
					{
						slice = slice,
						invert = true
					};
				}
			}
		}
		return null;
	}
	
	/// <summary>
	/// Only yaws near 0, 90, 180 and 270 can match; the first matching slice in list order wins.
	/// Slices with "_end_G" match inverted at z=y+1 when near 270 and at z=y when near 90.
	/// </summary>
	HouseConfiguration.SliceResult FindVerticalSlice(System.Collections.Generic.List<UnityEngine.GameObject> wallslice, int x, int y) {
		int ox = x;
		int oy = y;
		foreach (UnityEngine.GameObject slice in wallslice)
		{
			x = ox;
			y = oy;
			if (HouseConfiguration.InvalidWallSlice(slice))
			{
				continue;
			}
			if (slice.name.Contains("geo_edge_tile")) {
				continue;
			}
			if (slice.name.Contains("_end_G"))
			{
				if (slice.transform.eulerAngles.y > 269f && slice.transform.eulerAngles.y < 271f)
				{
					if (slice.transform.position.x == x && slice.transform.position.z == y + 1)
					{
						return new HouseConfiguration.SliceResult
						{
							slice = slice,
							invert = true
						};
					}
				}
				if (slice.transform.eulerAngles.y > 89f && slice.transform.eulerAngles.y < 91f)
				{
					if (slice.transform.position.x == x && slice.transform.position.z == y)
					{
						return new HouseConfiguration.SliceResult
						{
							slice = slice,
							invert = true
						};
					}
				}
			}
			else
			{
				// These portal pieces must be near 0 degrees and sit one column left and one row
				// up. They return noflip with a -45 rotation for K1 and +45 for L1.
				if (slice.name.Contains("extPortal_K1") || slice.name.Contains("extPortal_L1")) {
					int rotation = slice.name.Contains("extPortal_K1") ? -45 : 45;
					if (slice.transform.eulerAngles.y < 1f || slice.transform.eulerAngles.y > 359f) {
						if (slice.transform.position.x == x - 1 && slice.transform.position.z == y + 1) {
							return new HouseConfiguration.SliceResult
							{
								slice = slice,
								noflip = true,
								rotation = rotation
							};
						}
					}
				} else {
					// Near 180 degrees a slice matches inverted at (x, y), or at y+1 when its name
					// carries the marker tested next. Near 0 degrees it matches uninverted at y+1,
					// or at y when marked.
					if (slice.transform.eulerAngles.y > 179f && slice.transform.eulerAngles.y < 181f)
					{
						if (slice.name.Contains("manualfix"))
						{
							y++;
						}
						if (slice.transform.position.x == x && slice.transform.position.z == y)
						{
							return new HouseConfiguration.SliceResult
							{
								slice = slice,
								invert = true
							};
						}
					}
					else
					{
						if (slice.transform.eulerAngles.y < 1f || slice.transform.eulerAngles.y > 359f)
						{
							if (slice.name.Contains("manualfix"))
							{
								y--;
							}
							if (slice.transform.position.x == x && slice.transform.position.z == y + 1)
							{
								return new HouseConfiguration.SliceResult
								{
									slice = slice
								};
							}
						}
					}
				}
			}
		}
		return null;
	}

	/// <summary>
	/// The label's y is flipped from screen space to GUI space, and the 100-pixel box is offset by
	/// half its size to centre it on the room's midpoint.
	/// </summary>
	public void OnGUI() {
		if (!this.DebugMode)
		{
			return;
		}
		foreach (RoomData testRoom in this.Rooms)
		{
			string newline = System.Environment.NewLine;
			RoomData.RoomTypes roomType = testRoom.RoomType;
			UnityEngine.Vector3 screenPosition = GameLogic.Current.Camera.WorldToScreenPoint(testRoom.MidPoint);
			UnityEngine.GUI.Label(new UnityEngine.Rect(screenPosition.x - 50f, UnityEngine.Screen.height - screenPosition.y - 50f, 100f, 100f), roomType.ToString() + newline + "Stars: " + testRoom.Stars + newline + "Style: $" + testRoom.Style);
		}
	}
	
	/// <summary>
	/// Result of a slice lookup. AttachWalls flips invert for top and right edges and passes
	/// rotation, which only the portal pieces set.
	/// </summary>
	class SliceResult {
		public UnityEngine.GameObject slice;
		
		public bool invert;
		
		public bool noflip;
		
		public float rotation;
	}
}
