/*
 * Models one room of a house layout: its grid rectangles, wall and floor finishes, placed
 * furniture and whether it is an enabled extension. Wall and floor purchases are staged in pending
 * fields and charged to GameLogic.Current.OwedAmount straight away. AcceptChanges commits them,
 * while RejectWallChanges and RejectFloorChanges refund the difference. recalculate turns the
 * furniture into a room type, star rating and style value through CalculateRoomScore, and
 * CheckCompleted marks the room complete once it is refloored, rewalled and furnished. Serialise
 * and Deserialise round-trip the enabled state, finishes and furniture as a pipe-delimited string,
 * and SetEnabled cascades to rooms whose types are listed in RemoveRoomsOfType.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

/// <summary>
/// Groups a conversion kind with the wall and floor objects it uses and its cost.
/// </summary>
[Serializable]
public class ConversionInfo
{
	public enum Conversions
	{
		None, Bedroom
	}

	public Conversions Conversion;

	public GameObject[] Walls;
	public GameObject[] Floors;

	public int Cost;
}

/// <summary>
/// Axis-aligned block of grid cells covering x from GridX to GridX+Width-1 and y from GridY to
/// GridY+Length-1, at a vertical HeightOffset; one room may span several of these.
/// </summary>
[Serializable]
public class RoomRectangle
{
	public int GridX;
	public int GridY;
	public int Width;
	public int Length;
	public float HeightOffset;

	public bool Disconnected;
	public bool Blocked;
	public bool Outside;

	[HideInInspector]
	public RoomData Room;

	[HideInInspector]
	public GameObject Grid;

	/// <summary>
	/// Builds the overlay grid object on the first call only and reuses it afterwards, so later
	/// calls just show or hide it.
	/// </summary>
	public void SetGridEnabled(bool enabled)
	{
		if (Grid == null) {
			Vector3 V = Functions.GridToWorld (GridX, GridY);
			// Lifts the overlay slightly above the rectangle's floor height.
			V.y += HeightOffset + 0.01f;
			Grid = GameObject.Instantiate (GameLogic.Current.GridBase, V, Quaternion.identity) as GameObject;
			
			Mesh mesh = Grid.GetComponent<MeshFilter> ().mesh;
		
			// Expects the GridBase mesh to have at least four vertices and rewrites them as a
			// local Width by Length quad; for example Width 3 and Length 2 give corners (0,0,0),
			// (3,0,2), (3,0,0) and (0,0,2).
			Vector3[] vertices = mesh.vertices;
			vertices[0] = Vector3.zero;
			vertices[1] = new Vector3 (Width, 0, Length);
			vertices[2] = new Vector3 (Width, 0, 0);
			vertices[3] = new Vector3 (0, 0, Length);

			mesh.vertices = vertices;

			// UVs span Width by Length units, so a repeating texture tiles once per grid cell
			// instead of stretching over the whole rectangle.
			Vector2[] UVs = mesh.uv;
			UVs[0] = new Vector2 (0, 0);
			UVs[1] = new Vector2 (Width, Length);
			UVs[2] = new Vector2 (Width, 0);
			UVs[3] = new Vector2 (0, Length);
			mesh.uv = UVs;

			// Bounds must be recomputed after the vertices change, or the mesh keeps the GridBase
			// size for culling.
			mesh.RecalculateBounds ();

			// Gives the collider the reshaped mesh so hits register over the whole rectangle.
			MeshCollider collider = Grid.GetComponent<MeshCollider> ();
			collider.sharedMesh = (mesh);
		}

		Grid.SetActive (enabled);
	}
}


[Serializable]
public class RoomData
{
	
	/// <summary>
	/// Set when a new floor is committed by AcceptChanges or a different floor is loaded;
	/// completion needs it, and CalculateRoomScore caps the stars without it.
	/// </summary>
	private bool _refloored;
	private bool _rewalled;
	
	public bool Completed;
	public bool ForceAttachWalls;
	
	/// <summary>
	/// Cached from the last recalculate; a wet room can complete with fewer than three furniture
	/// items.
	/// </summary>
	private bool isWet;
	
	public GameObject GrungeMap;
	public Vector2 CarPosition;
	
	[HideInInspector]
	public FloorData Floor;
	
	/// <summary>
	/// Pending floor, meaningful only while _floorDirty is true; the FloorData property returns it
	/// instead of Floor.
	/// </summary>
	private FloorData _newFloor;
	private bool _floorDirty;
	
	[HideInInspector]
	public WallData Wall;
	
	private WallData _newWall;
	private bool _wallDirty;
	
	public ConversionInfo.Conversions ConversionType;
	
	public enum SpecialTypes
	{
		None, Blocked, Outside, Large_Deck, Small_Deck, Driveway, Turning_Bay, Small_Carport, Large_Garage, Small_Garage, Patio,  Swimming_Pool, Tree, Water_Tank, 
		Front_Car_park, Car_park, ClothesLine, Shed, LawnLeft, LawnRight, Water_Feature, Garden, Large_Carport, Hallway, Balcony, Exterior_Wall, Large_Shed, Large_Driveway,
		Lounge_Conversion, Bathroom_Conversion, Bedroom_Conversion

	}


	
	public SpecialTypes SpecialType;

	public SpecialTypes[] RemoveRoomsOfType; //rooms to delete when this room is installed.
	
	public int ExtensionCost;
	
	public int ExtensionValue;

	public GameObject[] LinkedGameObjects;
	public GameObject[] UnlinkGameObjects;
	
	public GameObject[] ManualWallLinks;
	
	public bool PurchasedAtStart;


	public enum RoomTypes
	{
		Empty, Bathroom, Laundry, Kitchen, Bedroom, Lounge, Garage, Toilet,  Outside
	}

	/// <summary>
	/// Result of CalculateRoomScore; special-type rooms get the defaults of Empty, zero stars, zero
	/// style and not wet.
	/// </summary>
	public class RoomCalculationData
	{
		public RoomTypes RoomType;
		public int Stars;
		public int Style;
		public bool IsWet;
	}
		
	[HideInInspector]
	public RoomTypes RoomType;
	private int _style;
	private int _stars;

	[HideInInspector]
	public int TotalWallSpace;
	[HideInInspector]
	public int TotalFloorSpace;

	[HideInInspector] 
	public List<GameObject> DebugMeshes = new List<GameObject>();

	[HideInInspector]
	public bool Accepted = true;

	public RoomRectangle[] Rectangles;


	/// <summary>
	/// Writing this directly skips the cost, cascade and linking work that SetEnabled does.
	/// </summary>
	public bool _enabled = true;



	[HideInInspector]
	
	public List<global::Furniture> FurnitureList = new List<Furniture>();

	/// <summary>
	/// Produces "|e:True" followed by "|w:" and "|f:" material names and one
	/// "|i:name:x:y:direction" entry per furniture item, using the committed Wall and Floor rather
	/// than pending ones.
	/// </summary>
	public string Serialise()
	{
		string SavedString = "|e:" + GetEnabled();  //|e is for enabled, obviously.
		
		if (Wall != null && Wall.Material != null) {
			SavedString += "|w:" + Wall.Material.name;
		}
		
		if (Floor != null && Floor.Material != null) {
			SavedString += "|f:" + Floor.Material.name;
		}

		foreach (Furniture F in FurnitureList) {
			SavedString += "|i:" + F.Root.Data.GameObject.name + ":" + F.Root.GridX + ":" + F.Root.GridY + ":" + F.Root.Direction;
		}
		
		return SavedString;
	}
	
	public void Deserialise(string source)
	{
		// The leading '|' yields an empty first part, whose fields[0] of "" matches no case.
		string[] parts = source.Split('|');
		
		foreach (string s in parts) {
			string[] fields = s.Split(':');
			
			if (fields.Length == 0)
				continue;
			switch (fields[0]) {
				case "e":
					// A saved true re-enables the room through SetEnabled, so extension costs and
					// links are applied; a saved false leaves the current state as it is.
					bool wasEnabled = bool.Parse(fields[1]);

					if (wasEnabled == true && _enabled == false) {
						SetEnabled(true);
					}

					break;
				
				case "w":
					WallData NewWall = FurnitureLibrary.FindWallFromName(fields[1]);
					
					// Replaces the wall only when both the current and the loaded wall have
					// materials with different names, and marks it rewalled without charging any
					// cost.
					if (Wall != null && Wall.Material != null && NewWall != null && NewWall.Material != null ) {
						if (NewWall.Material.name != Wall.Material.name) {
							Wall = NewWall;
							_rewalled = true;
						}
					}
					break;
				
				case "f":
					FloorData tmpFloor = FurnitureLibrary.FindFloorFromName(fields[1]);
					
					if (Floor != null && Floor.Material != null && tmpFloor != null && tmpFloor.Material != null ) {
						if (tmpFloor.Material.name != Floor.Material.name) {
							Floor = tmpFloor;
							_refloored = true;
						}
					}
					break;
				case "i":
					// Furniture.Selected is cleared because CheckCompleted returns early while
					// anything is selected.
					Furniture.AddFurnitureItem (FurnitureLibrary.Find (fields[1]), int.Parse (fields[2]), int.Parse (fields[3]), int.Parse (fields[4]), false);
					
					Furniture.Selected = null; 
					break;
			}
		}
	
		// Passes false so loading never shows the completion popup.
		CheckCompleted (false);
	}
	

	/// <summary>
	/// Leaves Completed unchanged while changes are pending, furniture is selected or being
	/// configured, or the room has a special type. Otherwise the room needs a new floor, a new wall
	/// and furniture, with dry rooms needing at least three items. For example, a wet bathroom with
	/// one item completes, but a lounge with two does not. The popup shows only on a false to true
	/// transition.
	/// </summary>
	public void CheckCompleted(bool PopUp)
	{
		if (_floorDirty || _wallDirty || Furniture.Selected != null || SpecialType !=SpecialTypes.None || Furniture.configuringFurniture) //got to accept any changes made first....
			return; //Completed stays the value it already is...

		if (!_refloored || !_rewalled || FurnitureList.Count == 0 || ( FurnitureList.Count < 3 && !isWet)) {
			Completed = false;

			return;
		}

		if (Completed == false) {
			Completed = true;

			if (PopUp == true)
				GameLogic.Current.CompletePopup(this);
		}
	}
	
	/// <summary>
	/// Large_Garage gives 2, the other listed vehicle types give 1 and everything else gives 0;
	/// SetEnabled uses this to choose the car room.
	/// </summary>
	public int ParkingSpaces
	{
		get {
			switch (SpecialType) {
			case RoomData.SpecialTypes.Small_Carport:
				return 1;
			case RoomData.SpecialTypes.Large_Carport:
				return 1;
			case RoomData.SpecialTypes.Large_Garage:
				return 2;
			case RoomData.SpecialTypes.Small_Garage:
				return 1;
			case RoomData.SpecialTypes.Turning_Bay:
				return 1;
			case RoomData.SpecialTypes.Front_Car_park:
				return 1;
			case RoomData.SpecialTypes.Car_park:
				return 1;
			}
			return 0;
		}
	}
	
	public WallData WallData
	{
		get {
			if (_wallDirty)
				return _newWall;
			else
				return Wall;
		}
	}
	
	/// <summary>
	/// Rolls back any pending floor first, so the cost is compared against the committed floor. For
	/// example, 10 cells at cost 5 now and cost 8 new gives 50 and 80, the affordability check is
	/// for 30, and OwedAmount rises by a net 30.
	/// </summary>
	public void PurchaseFloor(FloorData newFloorData)
	{
		RejectFloorChanges();

		int newCost =  TotalFloorSpace * newFloorData.Cost;

		int curCost = TotalFloorSpace * FloorData.Cost;
		if (!GameLogic.Current.CanAddOwedAmount(newCost - curCost))   //If we can't afford this new floor...
		{
			CharacterLibrary.Current.TriggerEvent(CharacterEvent.OtherEvents.OutOfMoney, true, newFloorData.Name + " floor");
			return;
		}
		
		GameLogic.Current.PlaySound(GameLogic.Current.AudioFlooring);

		
		// Floor grunge is hidden even when the same floor is chosen again, because this runs
		// before the equality return.
		if (GrungeMap != null) {
			foreach (Transform child in GrungeMap.transform) {
				if (child.gameObject.name.ToLower().Contains("floor")) {
					child.gameObject.SetActive(false);
				}
			}
		}
		
		// Choosing the committed floor returns here after the rollback, leaving nothing pending
		// and nothing charged.
		if (newFloorData == FloorData)
			return;
		
		GameLogic.Current.OwedAmount -= curCost;
		RejectFloorChanges();
		GameLogic.Current.OwedAmount += newCost;
		
		_floorDirty = true;

		_newFloor = newFloorData;
		
		HouseConfiguration.Current.IsDirty = true;
		
		GameLogic.Current.RefreshObjectPanel(this);
	}
	
	/// <summary>
	/// Same staging as PurchaseFloor, except the painting sound plays only when the wall actually
	/// changes.
	/// </summary>
	public void PurchaseWall(WallData newWallData)
	{
		RejectWallChanges();

		int curCost = TotalWallSpace * WallData.Cost;
		int newCost =  TotalWallSpace * newWallData.Cost;
		if (!GameLogic.Current.CanAddOwedAmount (newCost - curCost))   //If we can't afford this new wall...
		{
			CharacterLibrary.Current.TriggerEvent(CharacterEvent.OtherEvents.OutOfMoney, true, newWallData.Name + " wall");
			return;
		}

		if (GrungeMap != null) {
			foreach (Transform child in GrungeMap.transform) {
				if (child.gameObject.name.ToLower().Contains("wall")) {
					child.gameObject.SetActive(false);
				}
			}
		}
		
		if (newWallData == WallData)
			return;
		
		GameLogic.Current.PlaySound(GameLogic.Current.AudioPainting);

		
		GameLogic.Current.OwedAmount -= curCost;
		RejectWallChanges();
		GameLogic.Current.OwedAmount += newCost;
		
		_wallDirty = true;
		_newWall = newWallData;

		HouseConfiguration.Current.IsDirty = true;
		
		GameLogic.Current.RefreshObjectPanel(this);
	}
	
	/// <summary>
	/// Commits pending finishes and marks them as replaced, then clears the dirty flags before
	/// CheckCompleted, which returns early while either flag is set.
	/// </summary>
	public void AcceptChanges()
	{
		if (_floorDirty) {
			Floor = _newFloor;
			_refloored = true;
		}
		
		if (_wallDirty) {
			Wall = _newWall;
			_rewalled = true;
		}
		
		Accepted = true;
		_floorDirty = false;
		_wallDirty = false;
		
		CheckCompleted(true);
	}
	
	/// <summary>
	/// Undoes the net charge PurchaseWall made by adding back the committed cost and removing the
	/// pending one; 50 and 80 give a net change of minus 30.
	/// </summary>
	public void RejectWallChanges()
	{
		if (!_wallDirty)
			return;
		
		GameLogic.Current.OwedAmount += TotalWallSpace * Wall.Cost;
		GameLogic.Current.OwedAmount -= TotalWallSpace * _newWall.Cost;
		
		_wallDirty = false;
	}
	
	public void RejectFloorChanges()
	{
		if (!_floorDirty)
			return;
		
		GameLogic.Current.OwedAmount += TotalFloorSpace * Floor.Cost;
		GameLogic.Current.OwedAmount -= TotalFloorSpace * _newFloor.Cost;
		
		_floorDirty = false;
	}
	
	/// <summary>
	/// Underscores become spaces, so Large_Deck shows as "Large Deck".
	/// </summary>
	public string ProperName
	{
		get { 
			if (SpecialType != SpecialTypes.None)
				return SpecialType.ToString().Replace("_", " ");
			else
				return RoomType.ToString();
		}
	}
	
	public FloorData FloorData
	{
		get
		{
			if (_floorDirty)
				return _newFloor;
			else
				return Floor;
		}
	}

	public bool GetEnabled()
	{
		return _enabled;
	}

	/// <summary>
	/// Money and extension value change only when HouseConfiguration is ready, so states set during
	/// setup cost nothing. This applies only on a real transition, so repeated calls are not
	/// charged twice.
	/// </summary>
	public void SetEnabled(bool value)
	{
		if (value && !_enabled && HouseConfiguration.Current.IsReady) {
			GameLogic.Current.OwedAmount += ExtensionCost;
			HouseConfiguration.Current.ExtensionsValue += ExtensionValue;
			MonoBehaviour.print ("Adding purchase cost of " + ExtensionCost + " for " + SpecialType.ToString());
		}

		if (!value && _enabled && HouseConfiguration.Current.IsReady) {
			GameLogic.Current.OwedAmount -= ExtensionCost;
			HouseConfiguration.Current.ExtensionsValue -= ExtensionValue;
			MonoBehaviour.print ("Removing purchase cost of " + ExtensionCost + " for " + SpecialType.ToString());
		}

		bool changed = _enabled != value;
		// _enabled is set before the cascade so that, when disabling, this room no longer counts
		// as a remover in the canRestore scan.
		_enabled = value;

		// Enabling disables every other room of a listed type. Disabling restores a room that was
		// PurchasedAtStart only if no enabled room still lists that room's type.
		if (RemoveRoomsOfType != null && changed) {
			foreach (SpecialTypes removeType in RemoveRoomsOfType) {
				foreach (RoomData other in HouseConfiguration.Current.Rooms) {
					if (other == this || other.SpecialType != removeType)
						continue;

					if (value) {
						MonoBehaviour.print (SpecialType + " disabling " + other.SpecialType.ToString());
						other.SetEnabled(false);
					} else if (other.PurchasedAtStart) {
						bool canRestore = true;
						foreach (RoomData remover in HouseConfiguration.Current.Rooms) {
							if (!remover.GetEnabled() || remover.RemoveRoomsOfType == null)
								continue;

							foreach (SpecialTypes removedType in remover.RemoveRoomsOfType) {
								if (other.SpecialType == removedType) {
									canRestore = false;
									break;
								}
							}
						}

						if (canRestore)
							other.SetEnabled(true);
					}
				}
			}
		}

		// An enabled room with parking and linked objects becomes the car room; disabling the
		// current car room clears it.
		if (ParkingSpaces > 0 && value && LinkedGameObjects.Length > 0)
			HouseConfiguration.Current.SetCarRoom(this);
		else if (!value && HouseConfiguration.Current.CarRoom == this)
			HouseConfiguration.Current.SetCarRoom(null);

		LinkGameObjects();
	}

	/// <summary>
	/// Linked objects are shown and Unlink objects hidden when the room is enabled, and the reverse
	/// when it is disabled; null entries are skipped. Manual wall links are reattached per
	/// rectangle only when the room is enabled.
	/// </summary>
	public void LinkGameObjects()
	{
		foreach (GameObject debugMesh in DebugMeshes) {
			debugMesh.SetActive(_enabled);
		}

		foreach (GameObject linked in LinkedGameObjects) {
			if (linked == null)
				continue;
			linked.SetActive(_enabled);
		}

		foreach (GameObject unlinked in UnlinkGameObjects) {
			if (unlinked == null)
				continue;
			unlinked.SetActive(!_enabled);
		}

		if (_enabled && ManualWallLinks.Length > 0) {
			foreach (RoomRectangle rect in Rectangles) {
				HouseConfiguration.Current.AttachWalls(this, rect, HouseConfiguration.ExtractChildren(ManualWallLinks), true);
			}
		}
	}

	public int Style
	{
		get { return _style; }
	}

	public int Stars
	{
		get { return _stars; }
	}

	/// <summary>
	/// Zero stars with furniture means a wet or dry mismatch or an outdoor item; star values
	/// outside 0 to 3 give an empty string.
	/// </summary>
	public string StarText
	{
		get {
			string text = string.Empty;
			switch (_stars) {
			case 0:
				text = FurnitureList.Count > 0 ? "Style Clash!" : "Empty";
				break;
			case 1:
				text = "Unstyled";
				break;
			case 2:
				text = "Practical";
				break;
			case 3:
				text = "Stylish";
				break;
			}
			return text;
		}
	}

	public void SetGridEnabled(bool enabled)
	{
		foreach (RoomRectangle rect in Rectangles) {
			rect.SetGridEnabled(enabled);
		}
	}

	/// <summary>
	/// Ranges are half-open and the first matching rectangle wins; GridX 2 with Width 3 covers x
	/// values 2, 3 and 4, and null means no rectangle contains the cell.
	/// </summary>
	public RoomRectangle GetRectangle(int x, int y)
	{
		foreach (RoomRectangle rect in Rectangles) {
			if (x >= rect.GridX && y >= rect.GridY && x < rect.GridX + rect.Width && y < rect.GridY + rect.Length)
				return rect;
		}
		return null;
	}

	/// <summary>
	/// Centre of the bounding box of all rectangles; rectangles (0,0,2,2) and (2,0,2,4) give bounds
	/// 0 to 4 on both axes and a centre of (2,2).
	/// </summary>
	public Vector3 MidPoint
	{
		get {
			if (Rectangles.Length == 0)
				return Vector3.zero;

			int minX = Rectangles[0].GridX;
			int maxX = Rectangles[0].GridX + Rectangles[0].Width;
			int minY = Rectangles[0].GridY;
			int maxY = Rectangles[0].GridY + Rectangles[0].Length;

			for (int i = 1; i < Rectangles.Length; i++) {
				minX = Mathf.Min(Rectangles[i].GridX, minX);
				maxX = Mathf.Max(Rectangles[i].GridX + Rectangles[i].Width, maxX);
				minY = Mathf.Min(Rectangles[i].GridY, minY);
				maxY = Mathf.Max(Rectangles[i].GridY + Rectangles[i].Length, maxY);
			}

			return Functions.GridToWorld((minX + maxX) / 2f, (minY + maxY) / 2f);
		}
	}

	/// <summary>
	/// Copies the score into the room, which is where isWet is refreshed for CheckCompleted.
	/// </summary>
	public void recalculate()
	{
		RoomCalculationData data = CalculateRoomScore(this);
		RoomType = data.RoomType;
		_stars = data.Stars;
		_style = data.Style;
		isWet = data.IsWet;
	}

	/// <summary>
	/// The first pass picks the highest-priority type present, in the order bathroom, laundry,
	/// toilet, kitchen, bedroom, then lounge for anything else. The continue checks stop lower
	/// types from overwriting a higher one, while a higher type can still replace a lower one.
	/// Empty remains only when there is no furniture, and IsWet is never reset once set.
	/// </summary>
	public static RoomCalculationData CalculateRoomScore(RoomData room)
	{
		RoomCalculationData result = new RoomCalculationData();

		if (room.SpecialType != SpecialTypes.None)
			return result;

		result.RoomType = RoomTypes.Empty;
		bool hasOutdoor = false;
		int totalValue = 0;

		foreach (Furniture item in room.FurnitureList) {
			totalValue += item.Root.Data.Value;
			// Toilets are recognised by name prefix and kept out of the bathroom rule.
			bool isToilet = item.gameObject.name.StartsWith("_pfb_bathroom_all_toilet_");

			if (item.Root.Data.IsOutdoor)
				hasOutdoor = true;

			if (item.Root.Data.Tab == "bathroom" && !isToilet) {
				result.RoomType = RoomTypes.Bathroom;
				result.IsWet = true;
			}
			if (result.RoomType == RoomTypes.Bathroom)
				continue;

			if (item.Root.Data.Tab == "laundry") {
				result.RoomType = RoomTypes.Laundry;
				result.IsWet = true;
			}
			if (result.RoomType == RoomTypes.Laundry)
				continue;

			if (isToilet) {
				result.RoomType = RoomTypes.Toilet;
				result.IsWet = true;
			}
			if (result.RoomType == RoomTypes.Toilet)
				continue;

			if (item.Root.Data.Tab == "kitchen")
				result.RoomType = RoomTypes.Kitchen;
			if (result.RoomType == RoomTypes.Kitchen)
				continue;

			if (item.Root.Data.Tab == "bedroom")
				result.RoomType = RoomTypes.Bedroom;
			if (result.RoomType == RoomTypes.Bedroom)
				continue;

			result.RoomType = RoomTypes.Lounge;
		}

		Dictionary<FurnitureItemData.Styles, int> styleCounts = new Dictionary<FurnitureItemData.Styles, int>();
		HashSet<string> uniqueItems = new HashSet<string>();
		int styledCount = 0;
		bool wetClash = false;

		// A clash is any item whose wetness (a bathroom or laundry tab) differs from the room's.
		// Duplicate names count once, and items with the Any style are left out of the style
		// ratios.
		foreach (Furniture item in room.FurnitureList) {
			bool itemIsWet = item.Root.Data.Tab == "bathroom" || item.Root.Data.Tab == "laundry";
			if (itemIsWet != result.IsWet) {
				wetClash = true;
				break;
			}

			string itemName = item.Root.Data.GameObject.name;
			if (uniqueItems.Contains(itemName))
				continue;

			uniqueItems.Add(itemName);

			if (item.Root.Data.Style == FurnitureItemData.Styles.Any)
				continue;

			styledCount++;
			if (!styleCounts.ContainsKey(item.Root.Data.Style))
				styleCounts.Add(item.Root.Data.Style, 1);
			else
				styleCounts[item.Root.Data.Style]++;
		}

		result.Stars = 0;

		// A style holding more than 80 percent of the styled items gives 3 stars, and more than 50
		// percent gives 2. With 5 styled items, 4 of one style is exactly 0.8, so that gives 2.
		// Dry rooms are capped at their count of unique items, a missing floor or wall caps at 2,
		// and missing both caps at 1.
		if (!wetClash && !hasOutdoor && room.FurnitureList.Count > 0) {
			result.Stars = 1;

			if (styledCount > 0) {
				foreach (FurnitureItemData.Styles style in styleCounts.Keys) {
					float ratio = (float)styleCounts[style] / styledCount;
					if (ratio > 0.8f)
						result.Stars = 3;
					else if (ratio > 0.5f && result.Stars < 3)
						result.Stars = 2;
				}
			} else {
				result.Stars = 3;
			}

			if (!result.IsWet)
				result.Stars = Mathf.Min(result.Stars, uniqueItems.Count);

			if (!room._refloored || !room._rewalled) {
				result.Stars = Mathf.Min(result.Stars, 2);
				if (!room._refloored && !room._rewalled)
					result.Stars = Mathf.Min(result.Stars, 1);
			}

			// With a totalValue of 100, which counts duplicates, 1, 2 and 3 stars give 75, 100 and
			// 125.
			switch (result.Stars) {
			case 0:
				result.Style = 0;
				break;
			case 1:
				result.Style = Mathf.FloorToInt(0.75f * totalValue);
				break;
			case 2:
				result.Style = totalValue;
				break;
			case 3:
				result.Style = Mathf.FloorToInt(1.25f * totalValue);
				break;
			}
		}

		return result;
	}

	/// <summary>
	/// Rechecks completion with the popup enabled but does not rescore the room; recalculate must
	/// be called separately.
	/// </summary>
	public void AddFurniture(Furniture f)
	{
		FurnitureList.Add(f);
		CheckCompleted(true);
	}

	public void RemoveFurniture(Furniture f)
	{
		FurnitureList.Remove(f);
		CheckCompleted(true);
	}
}
