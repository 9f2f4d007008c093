/*
 * Holds the serializable catalogue of furniture, floors, walls, cars and room-extension icons, and
 * the FurnitureLibrary component that serves it through the static Current. Awake publishes
 * Current and fills the extension icon dictionary. It also prepares each furniture item: it tags
 * the item's tab, drops entries without a prefab, loads shop icons and fills in missing names,
 * prices, values and grid sizes. The static Find methods then walk the lists linearly and return
 * the first match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Resources = UnityEngine.Resources;
using SObject = System.Object;

/* Furniture Database

Loaded once on game load, contains a tree of all furniture sellable in the game and is queyable.

The hierarchy is made of FurnitureTab, FurnitureType, FurnitureItemData.

Each item is initialized on load, and the 2d images for the shop are loaded from Resources.

*/

[Serializable]
public class FurnitureTab
{
    public string Name;
    public List<FurnitureType> Type;
}

[Serializable]
public class FurnitureType
{
    public string Name;
    public List<FurnitureItemData> Items;
}

[Serializable]
public class FurnitureItemData
{
    public enum Styles
    {
        Any,
        Classic,
        Modern,
        Pop
    }

    /// <summary>
    /// Decides which HouseConfiguration furniture grid a piece occupies in Furniture; Normal uses
    /// FurnitureGrid.
    /// </summary>
    public enum PlacementTypes
    {
        Normal,
        Wall,
        Ground
    }

    public enum Mandatories
    {
        NotMandatory,
        Bath,
        Bed,
        Couch,
        DELETED, //Is no longer really a thing, but keeping here to keep the order intact
        Fridge,
        Oven,
        Table,
        Toilet,
        Washer
    }

    public Styles Style;
    public PlacementTypes PlacementType;
    public Mandatories Mandatory;

    public string Name;

    /// <summary>
    /// Filled in by FurnitureLibrary.Awake with the trimmed, lower-case tab name.
    /// </summary>
    [HideInInspector]
    public string Tab;

    /// <summary>
    /// Awake sets it to tab/type/prefab name, all in lower case; before that, a non-empty value
    /// only names the item in the missing-prefab warning.
    /// </summary>
    [HideInInspector]
    public string FullName;

    public GameObject GameObject;
    public bool NoShop;

    //NEW CITY UPGRADES
    public GameObject Upgrade1;
    public GameObject Upgrade2;
    public GameObject Upgrade3;
    public GameObject Upgrade4;

    /// <summary>
    /// Footprint in grid cells, x wide and y deep before rotation; a zero value means Awake
    /// computes it from the prefab.
    /// </summary>
    public Vector2 Dimensions;
    /// <summary>
    /// Coin price; when both Cost and BonusPoints are zero, Awake sets it to 250.
    /// </summary>
    public int Cost;
    public int BonusPoints;
    /// <summary>
    /// When zero, Awake sets it equal to Cost.
    /// </summary>
    public int Value;
    public Texture Icon;

    /// <summary>
    /// Relies on Tab being lower case, as Awake leaves it, because Contains is case-sensitive; any
    /// tab name containing garden or outdoor counts.
    /// </summary>
    public bool IsOutdoor
    {
        get
        {
            return this.Tab.Contains("garden") || this.Tab.Contains("outdoor");
        }
    }

    /// <summary>
    /// Builds a new list on each read, in slot order, leaving out empty slots; e.g. with only slots
    /// 1 and 3 set, it has two entries.
    /// </summary>
    public List<GameObject> Upgrades
    {
        get
        {
            List<GameObject> result = new List<GameObject>();

            if (this.Upgrade1 != null)
                result.Add(this.Upgrade1);

            if (this.Upgrade2 != null)
                result.Add(this.Upgrade2);

            if (this.Upgrade3 != null)
                result.Add(this.Upgrade3);

            if (this.Upgrade4 != null)
                result.Add(this.Upgrade4);

            return result;
        }
    }

    /// <summary>
    /// Capitalises only the first letter of the lower-case tab name; an empty Tab throws.
    /// </summary>
    public string ProperTabName
    {
        get
        {
            return Char.ToUpper(this.Tab[0]) + this.Tab.Substring(1);
        }
    }

    /// <summary>
    /// Bonus points take precedence over coins, e.g. Cost 250 with BonusPoints 10 shows 10 Pts.
    /// Coins use the C0 currency format of the current culture, with no decimals.
    /// </summary>
    public string FormattedCost
    {
        get
        {
            if (BonusPoints > 0)
            {
                return BonusPoints + " Pts";
            }
            else if (Cost > 0)
            {
                return Cost.ToString("C0");
            }
            else
            {
                return String.Empty;
            }
        }
    }
}

[Serializable]
public class FloorData
{
    public enum FloorType
    {
        IndoorOnly,
        OutdoorOnly,
        Both,
        NonShop
    }

    public string Name;
    public Material Material;
    public Texture Icon;
    public int Cost;
    public FloorType Type;
    public bool NoRotate;

    public string FormattedCost
    {
        get
        {
            return Cost.ToString("C0");
        }
    }
}

[Serializable]
public class WallData
{
    public string Name;
    public Material Material;
    public Texture Icon;
    public int Cost;
    public bool NoShop;

    public string FormattedCost
    {
        get
        {
            return Cost.ToString("C0");
        }
    }
}

[Serializable]
public class CarData
{
    public string Name;
    public CharacterEvent.CarEvents CarID;
    public Texture Icon;
    public List<CarColourData> Colours;
    public List<TargetMarketTypes> LikedBy;
}

[Serializable]
public class CarColourData
{
    public string Name;
    public Texture Icon;
}

[Serializable]
public class ExtensionIcon
{
    public RoomData.SpecialTypes Type;
    public Texture Icon;
}

public class FurnitureLibrary : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; every static lookup below reads it, so they need Awake to have run.
    /// </summary>
    public static FurnitureLibrary Current;

    //Used when "underlaying" the furniture
    public Texture2D Underlay;
    public Shader UnderlayShader;

    public List<FloorData> Floors;
    public List<WallData> Walls;
    public List<CarData> Cars;

    public List<FurnitureTab> FurnitureTabs;

    public List<ExtensionIcon> ExtensionIcons;
    public Texture DefaultExtensionIcon;
    /// <summary>
    /// Filled by Awake from ExtensionIcons; when a type is listed twice, the first icon is kept.
    /// </summary>
    public Dictionary<RoomData.SpecialTypes, Texture> ExtensionIconsDictionary = new Dictionary<RoomData.SpecialTypes, Texture>(); 

    /// <summary>
    /// Matches by texture reference, not by name. With no match it returns a new FloorData that
    /// carries only the material, with zero Cost and a null Name.
    /// </summary>
    public static FloorData FindFloorFromMaterial(Material material)
    {
        foreach(FloorData data in Current.Floors)
        {
            if(data.Material.mainTexture == material.mainTexture)
            {
                return data;
            }
        }

        return new FloorData()
        {
            Material = material
        };
    }

    /// <summary>
    /// Compares the material name exactly, so case matters, and returns null when nothing matches.
    /// </summary>
    public static FloorData FindFloorFromName(string Name)
    {
        foreach (FloorData data in Current.Floors)
        {
            if (data.Material.name == Name)
            {
                return data;
            }
        }

        return null;
    }

    /// <summary>
    /// Uses the same matching rules as FindFloorFromMaterial, applied to Walls.
    /// </summary>
    public static WallData FindWallFromMaterial(Material material)
    {
        foreach (WallData data in Current.Walls)
        {
            if(data.Material.mainTexture == material.mainTexture)
            {
                return data;
            }
        }
        
        return new WallData()
        {
            Material = material
        };
    }

    /// <summary>
    /// Exact, case-sensitive name match; returns null when nothing matches.
    /// </summary>
    public static WallData FindWallFromName(string Name)
    {
        foreach (WallData data in Current.Walls)
        {
            if (data.Material.name == Name)
            {
                return data;
            }
        }

        return null;
    }
    
    /// <summary>
    /// Ignores case and surrounding spaces. Each item is checked by prefab name first, then by
    /// display name, and the first match in tab, type and item order wins.
    /// </summary>
    public static FurnitureItemData Find(string searchFor)
    {
        searchFor = searchFor.Trim().ToLower();

        foreach (FurnitureTab tab in Current.FurnitureTabs)
        {
            foreach(FurnitureType type in tab.Type)
            {
                foreach(FurnitureItemData item in type.Items)
                {
                    if (item.GameObject != null && item.GameObject.name.Trim().ToLower() == searchFor)
                    {
                        return item;
                    }

                    if(item.Name.Trim().ToLower() == searchFor)
                    {
                        return item;
                    }
                }
            }
        }

        return null;
    }

    public static GameObject GetFurniture(string name, Vector3 position)
    {
        name = name.Trim().ToLower();
        return null;
    }

    void Awake()
    {
        Current = this;

        foreach (var item in this.ExtensionIcons)
        {
            if(ExtensionIconsDictionary.ContainsKey(item.Type))
            {
                continue;
            }
            ExtensionIconsDictionary.Add(item.Type, item.Icon);
        }

        foreach (FurnitureTab tab in FurnitureTabs)
        {
            foreach (FurnitureType type in tab.Type)
            {
                // Items are collected and removed after the inner loop because a List cannot be
                // changed while foreach walks it.
                List<FurnitureItemData> toRemove = new List<FurnitureItemData>();

                foreach (FurnitureItemData item in type.Items)
                {
                    //Because the furnitureitemdata doesn't have a tab
                    item.Tab = tab.Name.Trim().ToLower();

                    if(item.GameObject == null)
                    {
                        if (!string.IsNullOrEmpty(item.FullName))
                        {
                            Debug.LogWarning("No gameobject attached to: " + item.FullName);
                        }

                        toRemove.Add(item);
                        continue;
                    }

                    // The shop icon is loaded from the _icons resource folder under the prefab
                    // name with _pfb_ replaced by _iconShop_; if nothing loads, the icon set in
                    // the inspector stays.
                    Texture texture = Resources.Load("_icons/" + item.GameObject.name.Replace("_pfb_", "_iconShop_")) as Texture;
                    if(texture != null)
                    {
                        item.Icon = texture;
                    }

                    item.FullName = tab.Name.Trim().ToLower() + "/" + type.Name.Trim().ToLower() + "/" + item.GameObject.name.Trim().ToLower();

                    // An item with neither price gets 250 coins, which then becomes its Value
                    // below when Value is zero.
                    if(item.Cost == 0 && item.BonusPoints == 0)
                    {
                        item.Cost = 250;
                    }

                    //If the item doesn't have a specific value - have the value equal the cost
                    if(item.Value == 0)
                    {
                        item.Value = item.Cost;
                    }
                    
                    //Work out the grid dimensions of the object if they aren't already set
                    if(item.Dimensions == Vector2.zero)
                    {
                        item.Dimensions = item.GameObject.TileBounds();
                    }
                }

                foreach (FurnitureItemData item in toRemove)
                {
                    type.Items.Remove(item);
                }
            }
        }
    }

    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
