using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using P = FurnitureItemData.PlacementTypes;
using T = RoomData.RoomTypes;

// The rules the jobs rest on, run on the example's house and menu scenes.
// Rooms of _scn_house_01: 0 (1,1 4x4, the challenge's couch at 2,2), 1 (5,1 4x4), 2 (1,5 4x3), 3 hallway (5,5 4x3),
// 4 upstairs (101,2 6x5), 5 carport, 6 garage, 7 deck, 8 to 13 the converted house (10 and 11 the split bedrooms), 14 outside.
public class RuleTests : GameTest
{
    const string House = "_scn_house_01";
    const string Challenge = "Beachside Bungalow";

    static HouseConfiguration H { get { return HouseConfiguration.Current; } }
    static GameLogic G { get { return GameLogic.Current; } }
    static RoomData Room(int index) { return H.Rooms[index]; }
    static FurnitureItemData Item(string id) { return FurnitureLibrary.Find("_pfb_" + id + "_01"); }
    static FloorData FloorNamed(string name) { return FurnitureLibrary.Current.Floors.Find(f => f.Name == name); }
    static WallData WallNamed(string name) { return FurnitureLibrary.Current.Walls.Find(w => w.Name == name); }
    static RoomData.RoomCalculationData Score(RoomData room) { return RoomData.CalculateRoomScore(room); }
    static int FurnitureCount() { return H.Rooms.Sum(r => r.FurnitureList.Count); }

    static Furniture Place(string id, int x, int y, int direction = 0)
    {
        return Furniture.AddFurnitureItem(Item(id), x, y, direction, false);
    }

    // places the items near x, y and checks they all landed in that room
    static void Fill(RoomData room, int x, int y, params string[] ids)
    {
        foreach (Furniture f in room.FurnitureList.ToArray())
        {
            f.DestroyThis(false);
        }
        foreach (string id in ids)
        {
            Assert.Same(room, Place(id, x, y).Room);
        }
    }

    static void Renovate(RoomData room, bool floor, bool wall)
    {
        if (floor)
        {
            room.PurchaseFloor(FloorNamed("Oak Boards"));
        }
        if (wall)
        {
            room.PurchaseWall(WallNamed("White Paint"));
        }
        room.AcceptChanges();
    }

    static void OpenShopTab(string tab)
    {
        Run("click Shop", "frames 2", "click " + tab, "frames 2");
    }

    [Fact]
    public void RoomTypeComesFromTheItemsInTheRoom()
    {
        Open(House);
        RoomData room = Room(1);
        Assert.Equal(T.Empty, Score(room).RoomType);
        Fill(room, 6, 2, "bathroom_all_toilet");
        Assert.Equal(T.Toilet, Score(room).RoomType);
        Assert.True(Score(room).IsWet);
        Fill(room, 6, 2, "bathroom_all_toilet", "bathroom_classic_basin");
        Assert.Equal(T.Bathroom, Score(room).RoomType);
        Fill(room, 6, 2, "laundry_all_washer", "bathroom_all_toilet");
        Assert.Equal(T.Laundry, Score(room).RoomType);
        Fill(room, 6, 2, "bedroom_modern_lamp", "kitchen_modern_fridge", "lounge_modern_tv");
        Assert.Equal(T.Kitchen, Score(room).RoomType);
        Assert.False(Score(room).IsWet);
        Fill(room, 6, 2, "lounge_modern_tv", "bedroom_modern_lamp");
        Assert.Equal(T.Bedroom, Score(room).RoomType);
        Fill(room, 6, 2, "lounge_modern_tv");
        Assert.Equal(T.Lounge, Score(room).RoomType);
    }

    [Fact]
    public void ClashesOutdoorItemsAndStyleRatiosSetTheStars()
    {
        Open(House);
        RoomData room = Room(4);
        Renovate(room, true, true);
        Fill(room, 103, 4, "bathroom_modern_bath", "lounge_modern_tv");
        Assert.Equal(0, Score(room).Stars);
        Fill(room, 103, 4, "lounge_modern_couch", "lounge_modern_tv", "lounge_modern_painting", "garden_all_plant");
        Assert.Equal(0, Score(room).Stars);
        // 4 of 5 styled items modern: 0.8 is not over 0.8
        Fill(room, 103, 4, "lounge_modern_couch", "lounge_modern_tv", "lounge_modern_painting", "bedroom_modern_lamp", "bedroom_classic_wardrobe");
        Assert.Equal(2, Score(room).Stars);
        Assert.Same(room, Place("kitchen_modern_oven", 103, 4).Room);
        Assert.Equal(3, Score(room).Stars);
        // 0.5 is not over 0.5
        Fill(room, 103, 4, "lounge_modern_couch", "lounge_modern_tv", "bedroom_classic_wardrobe", "kitchen_classic_table");
        Assert.Equal(1, Score(room).Stars);
        // unstyled items stay out of the ratio; a wet room is not capped by its count of unique items
        Fill(room, 103, 4, "bathroom_all_toilet", "bathroom_modern_bath", "bathroom_modern_mirror");
        Assert.Equal(3, Score(room).Stars);
        Fill(room, 103, 4, "bathroom_all_toilet");
        Assert.Equal(3, Score(room).Stars);
        // a dry room: no more stars than unique items
        Fill(room, 103, 4, "lounge_modern_tv", "lounge_modern_tv", "lounge_modern_tv");
        Assert.Equal(1, Score(room).Stars);
        Fill(room, 103, 4, "lounge_modern_tv", "lounge_modern_couch");
        Assert.Equal(2, Score(room).Stars);
    }

    [Fact]
    public void RefloorAndRewallCapTheStarsAndStyleFollowsThem()
    {
        Open(House);
        string[] stylish = { "lounge_modern_couch", "lounge_modern_tv", "lounge_modern_painting" };
        int value = 1500 + 900 + 150;
        Fill(Room(2), 2, 6, stylish);
        Fill(Room(0), 2, 2, stylish);
        Renovate(Room(0), true, false);
        Fill(Room(4), 103, 4, stylish);
        Renovate(Room(4), false, true);
        Fill(Room(1), 6, 2, stylish);
        Renovate(Room(1), true, true);

        Assert.Equal(1, Score(Room(2)).Stars);
        Assert.Equal((int)(0.75f * value), Score(Room(2)).Style);
        Assert.Equal(2, Score(Room(0)).Stars);
        Assert.Equal(2, Score(Room(4)).Stars);
        Assert.Equal(value, Score(Room(4)).Style);
        Assert.Equal(3, Score(Room(1)).Stars);
        Assert.Equal((int)(1.25f * value), Score(Room(1)).Style);
        Fill(Room(1), 6, 2, "bathroom_modern_bath", "lounge_modern_tv");
        Assert.Equal(0, Score(Room(1)).Style);
    }

    [Fact]
    public void SnapSkipsOccupiedCellsKeepsToOneRoomAndTurnsWallItemsToAWall()
    {
        Open(House);
        Furniture first = Place("lounge_modern_tv", 6, 2);
        Assert.Equal(new[] { 6, 2 }, new[] { first.Root.GridX, first.Root.GridY });
        Furniture second = Place("lounge_modern_tv", 6, 2);
        Assert.Equal(new[] { 5, 2 }, new[] { second.Root.GridX, second.Root.GridY });
        Assert.Same(second, H.GetFurnitureAtGrid(5, 2, P.Normal));

        // the couch would reach into the carport, the bed into the hallway
        Furniture couch = Place("lounge_modern_couch", 8, 3);
        Assert.Equal(new[] { 7, 3 }, new[] { couch.Root.GridX, couch.Root.GridY });
        Furniture bed = Place("bedroom_modern_bed", 7, 4);
        Assert.Equal(new[] { 7, 5 }, new[] { bed.Root.GridX, bed.Root.GridY });
        Assert.Same(Room(3), bed.Room);

        // a mirror by the right-hand wall turns to face it; one aimed at the middle goes to the nearest wall
        Furniture right = Place("bathroom_modern_mirror", 8, 2);
        Assert.Equal(new[] { 8, 2, 3 }, new[] { right.Root.GridX, right.Root.GridY, right.Root.Direction });
        Furniture middle = Place("bathroom_modern_mirror", 6, 3);
        Assert.Equal(new[] { 5, 3, 1 }, new[] { middle.Root.GridX, middle.Root.GridY, middle.Root.Direction });
    }

    [Fact]
    public void SnapKeepsRaisedAndDisconnectedRectanglesApart()
    {
        Open(House);
        // the upstairs room as two rectangles side by side, the right one raised and alone on its cells
        RoomData room = Room(4);
        RoomRectangle left = room.Rectangles[0];
        RoomRectangle right = new RoomRectangle { GridX = 104, GridY = 2, Width = 3, Length = 5, HeightOffset = 0.5f, Room = room };
        left.Width = 3;
        room.Rectangles = new[] { left, right };
        for (int x = 104; x < 107; x++)
        {
            for (int y = 2; y < 7; y++)
            {
                H.RoomGrid[x][y].Clear();
                H.RoomGrid[x][y].Add(right);
            }
        }

        Furniture couch = Place("lounge_modern_couch", 103, 3);
        Assert.Equal(new[] { 102, 3 }, new[] { couch.Root.GridX, couch.Root.GridY });
        Furniture tv = Place("lounge_modern_tv", 105, 4);
        Assert.Equal(0.5f, tv.Parent.position.y);
        Assert.Equal(0f, couch.Parent.position.y);

        right.HeightOffset = 0;
        right.Disconnected = true;
        Furniture other = Place("lounge_modern_couch", 103, 5);
        Assert.Equal(new[] { 102, 5 }, new[] { other.Root.GridX, other.Root.GridY });
    }

    [Fact]
    public void SnapTurnsUntilItFitsAndGivesUpAfterThreeTurns()
    {
        Open(House);
        // every cell taken but a 1 x 2 strip in room 1
        Furniture blocker = Room(0).FurnitureList[0];
        for (int x = 0; x < H.AdjustedHouseSizeX; x++)
        {
            for (int y = 0; y < H.HouseSizeY; y++)
            {
                H.FurnitureGrid[x][y] = x == 6 && (y == 2 || y == 3) ? null : blocker;
            }
        }

        Furniture couch = Place("lounge_modern_couch", 2, 8);
        Assert.Equal(new[] { 6, 2, 1 }, new[] { couch.Root.GridX, couch.Root.GridY, couch.Root.Direction });
        Assert.Same(couch, H.FurnitureGrid[6][3]);

        int count = FurnitureCount();
        Furniture lamp = Place("bedroom_modern_lamp", 6, 2);
        Assert.True(lamp == null);
        Assert.Equal(3, lamp.Root.Direction);
        Assert.Equal(count, FurnitureCount());
        // its own cells taken too: the couch can't move, turns three times and stays
        H.FurnitureGrid[6][2] = H.FurnitureGrid[6][3] = blocker;
        Assert.False(couch.Snap(6, 2));
        Assert.Equal(0, couch.Root.Direction);
    }

    [Fact]
    public void ShopPurchasesOweMoneyOrPointsAndRefuseWhenShort()
    {
        Open(House);
        OpenShopTab("Lounge");
        Run("click Television");
        Assert.Equal(900, G.OwedAmount);
        Assert.Equal("Television", Furniture.Selected.Root.Data.Name);
        // buying with an item selected replaces it, and the replaced one is refunded
        Run("click Couch");
        Assert.Equal(1500, G.OwedAmount);
        Assert.Equal(2, FurnitureCount());
        Run("click Accept");
        Assert.Equal(18500, G.SpendingMoney);
        Assert.Equal(0, G.OwedAmount);

        G.BonusPoints = 60;
        Run("click Pop Armchair");
        Assert.Equal(50, G.OwedBPAmount);
        Assert.Equal(0, G.OwedAmount);
        Run("click Trash");
        Assert.Equal(0, G.OwedBPAmount);
        Assert.Equal(60, G.BonusPoints);
        Assert.Equal(2, FurnitureCount());

        G.BonusPoints = 40;
        Run("click Pop Armchair");
        Assert.Equal(CharacterEvent.OtherEvents.OutOfPoints, CharacterLibrary.CurrentEvent.Event);
        Assert.Null(Furniture.Selected);

        // exactly enough money buys; then nothing is left
        CharacterLibrary.CurrentEvent = null;
        G.SpendingMoney = 900;
        Run("click Television", "click Accept");
        Assert.Equal(0, G.SpendingMoney);
        Run("click Painting");
        Assert.Equal(CharacterEvent.OtherEvents.OutOfMoney, CharacterLibrary.CurrentEvent.Event);
        Assert.Equal(0, G.OwedAmount);
        Assert.Equal(3, FurnitureCount());
    }

    [Fact]
    public void FloorAndWallPurchasesOweAreaCostAndRejectChangesRefunds()
    {
        Open(House);
        RoomData room = Room(1);
        RoomData hallway = Room(3);
        FloorData chipboard = room.Floor;
        room.PurchaseFloor(FloorNamed("Oak Boards"));
        Assert.Equal(16 * 40, G.OwedAmount);
        // a second choice replaces the first
        room.PurchaseFloor(FloorNamed("Slate Tiles"));
        Assert.Equal(16 * 30, G.OwedAmount);
        room.PurchaseWall(WallNamed("Wallpaper"));
        Assert.Equal(16 * 30 + 16 * 25, G.OwedAmount);
        // the hallway has slate already: only the difference is owed
        hallway.PurchaseFloor(FloorNamed("Oak Boards"));
        Assert.Equal(16 * 30 + 16 * 25 + 12 * (40 - 30), G.OwedAmount);

        H.RejectChanges();
        Assert.Equal(0, G.OwedAmount);
        Assert.Same(chipboard, room.FloorData);
        Assert.Equal("Old Paint", room.WallData.Name);
        Assert.Equal("Slate Tiles", hallway.FloorData.Name);

        G.SpendingMoney = 16 * 40 - 1;
        room.PurchaseFloor(FloorNamed("Oak Boards"));
        Assert.Equal(0, G.OwedAmount);
        Assert.Same(chipboard, room.FloorData);
        Assert.Equal(CharacterEvent.OtherEvents.OutOfMoney, CharacterLibrary.CurrentEvent.Event);
    }

    [Fact]
    public void GarageReplacesCarportAndTakesTheCarRoom()
    {
        Open(House);
        RoomData carport = Room(5);
        RoomData garage = Room(6);
        RoomData deck = Room(7);
        OpenShopTab("Extensions");
        Run("click Large Garage");
        Assert.Equal(15000, G.OwedAmount);
        Assert.True(garage.GetEnabled());
        Assert.False(carport.GetEnabled());
        Assert.False(carport.LinkedGameObjects[0].activeSelf);
        Assert.Same(garage, H.CarRoom);
        Assert.Equal(22000, H.ExtensionsValue);

        H.RejectChanges();
        Assert.Equal(0, G.OwedAmount);
        Assert.False(garage.GetEnabled());
        Assert.True(carport.GetEnabled());
        Assert.Same(carport, H.CarRoom);
        Assert.Equal(0, H.ExtensionsValue);

        deck.SetEnabled(true);
        Assert.Equal(6000, G.OwedAmount);
        Assert.Same(carport, H.CarRoom);

        G.SpendingMoney = 6000 + 15000 - 1;
        Run("frames 1", "click Large Garage");
        Assert.Equal(CharacterEvent.OtherEvents.OutOfMoney, CharacterLibrary.CurrentEvent.Event);
        Assert.False(garage.GetEnabled());
        // no parking space left: no car room
        carport.SetEnabled(false);
        Assert.Null(H.CarRoom);
    }

    [Fact]
    public void RoomCountAppealFollowsTheTargetMarket()
    {
        // Young Couple: loves modern bed, bath, fridge; likes TV, lamp; hates pop armchair; one parking space,
        // 1-2 bedrooms, 1-2 bathrooms, hatchback. The challenge's couch is the only mandatory at the start.
        Open(House);
        H.RoomCount();
        Assert.Equal(0.05 * 1 / 8, H.TargetAppeal, 1e-4);

        Place("bedroom_modern_bed", 6, 2);
        Place("bathroom_modern_bath", 2, 6);
        Place("kitchen_modern_fridge", 3, 6);
        H.RoomCount();
        Assert.Equal(1, H.Bedrooms);
        Assert.Equal(1, H.Bathrooms);
        Assert.Equal((0.33 + 0.05 + 0.1 + 0.1) * 4 / 8, H.TargetAppeal, 1e-4);

        Place("lounge_modern_tv", 6, 2);
        Place("bedroom_modern_lamp", 6, 2);
        H.RoomCount();
        Assert.Equal((0.5 + 0.05 + 0.1 + 0.1) * 4 / 8, H.TargetAppeal, 1e-4);

        OpenShopTab("Car");
        Run("click Wagon", "frames 2", "click Blue");
        H.RoomCount();
        Assert.Equal((0.5 + 0.05 + 0.1 + 0.1) * 4 / 8, H.TargetAppeal, 1e-4);
        Run("click Back", "frames 2", "click Hatchback", "frames 2", "click Red");
        H.RoomCount();
        Assert.Equal(1.0 * 4 / 8, H.TargetAppeal, 1e-4);

        Place("lounge_pop_armchair", 2, 2);
        H.RoomCount();
        Assert.Equal((0.25 + 0.25 + 0.05 + 0.1 + 0.1) * 4 / 8, H.TargetAppeal, 1e-4);

        Room(6).SetEnabled(true);
        Place("bedroom_classic_bed", 2, 3);
        Place("bedroom_classic_bed", 103, 4);
        H.RoomCount();
        Assert.Equal(2, H.ParkingSpaces);
        Assert.Equal(3, H.Bedrooms);
        Assert.Equal((0.25 + 0.25 + 0.1) * 4 / 8, H.TargetAppeal, 1e-4);
    }

    [Fact]
    public void SavedHouseIsRestoredOnReopening()
    {
        Open(House);
        Place("lounge_modern_couch", 6, 2, 1);
        Place("bathroom_modern_mirror", 2, 4);
        Place("kitchen_modern_fridge", 103, 4);
        Room(1).PurchaseFloor(FloorNamed("Carpet"));
        Room(1).PurchaseWall(WallNamed("Sky Blue"));
        Room(6).SetEnabled(true);
        H.AcceptChanges();
        OpenShopTab("Car");
        Run("click Wagon", "frames 2", "click Blue");
        G.BonusPoints = 35;
        int owed = G.OwedAmount;
        Assert.Equal(16 * 25 + 16 * 15 + 15000, owed);
        G.Spend();
        Func<IEnumerable<string>> layout = () => H.Rooms.SelectMany(r => r.FurnitureList)
            .Select(f => f.Root.Data.Name + " " + f.Root.GridX + "," + f.Root.GridY + " " + f.Root.Direction + " " + Array.IndexOf(H.Rooms, f.Room)).OrderBy(s => s).ToList();
        IEnumerable<string> before = layout();
        Assert.Equal(4, before.Count());

        Open(House);
        Assert.Equal(before, layout());
        Assert.Equal("Carpet", Room(1).Floor.Name);
        Assert.Equal("Sky Blue", Room(1).Wall.Name);
        Assert.Equal("Chipboard", Room(0).Floor.Name);
        Assert.True(Room(6).GetEnabled());
        Assert.False(Room(5).GetEnabled());
        Assert.Same(Room(6), H.CarRoom);
        Assert.Equal(20000 - owed, G.SpendingMoney);
        Assert.Equal(35, G.BonusPoints);
        Assert.True(G.IsCarSelected);
        Assert.Equal("Wagon", G.SelectedCar.Name);
        Assert.Equal("_tex_car_wagon_blue", H.CarObject.renderer.sharedMaterial.mainTexture.name);
    }

    [Fact]
    public void IndoorOrOutdoorPositionFindsAFreeSpotOfTheRightKind()
    {
        Open(House);
        Vector2 yard = new Vector2(6, 9);
        Assert.Equal(new Vector2(6, 7), H.IndoorOrOutdoorPosition(yard, false, 1, 1, P.Normal));
        Place("lounge_modern_tv", 6, 7);
        Assert.Equal(new Vector2(5, 7), H.IndoorOrOutdoorPosition(yard, false, 1, 1, P.Normal));
        // a wall item uses its own grid
        Assert.Equal(new Vector2(6, 7), H.IndoorOrOutdoorPosition(yard, false, 1, 1, P.Wall));
        // two cells wide: not into the carport
        Assert.Equal(new Vector2(7, 2), H.IndoorOrOutdoorPosition(new Vector2(8, 2), false, 2, 1, P.Normal));

        Vector2 hall = new Vector2(6, 6);
        Vector2 outside = H.IndoorOrOutdoorPosition(hall, true, 1, 1, P.Normal);
        Assert.Equal(new Vector2(6, 8), outside);
        Assert.Equal(RoomData.SpecialTypes.Outside, H.GetRoomAtGrid(6, 8).SpecialType);
        Place("garden_all_tree", 6, 8);
        Assert.Equal(new Vector2(5, 8), H.IndoorOrOutdoorPosition(hall, true, 1, 1, P.Normal));
    }

    [Fact]
    public void EnterDrawRefusesBadEntriesAndAcceptsGoodOnes()
    {
        Open(LoadingManager.LevelMenu);
        Menu menu = UnityEngine.Object.FindObjectOfType<Menu>();
        FieldInfo entering = typeof(Menu).GetField("enteringDraw", BindingFlags.Instance | BindingFlags.NonPublic);
        Func<bool, string, string, string, string, string> enter = (ticked, email, f1, f2, f3) =>
        {
            menu.AlertPanel.SetActive(false);
            menu.TickBox.isOn = ticked;
            menu.EmailAddress.text = email;
            menu.FlyBuys1.text = f1;
            menu.FlyBuys2.text = f2;
            menu.FlyBuys3.text = f3;
            menu.EnterDraw();
            return menu.AlertPanel.activeSelf ? menu.AlertPanel.transform.Find("Mask/Alert Content").GetComponent<UnityEngine.UI.Text>().text : null;
        };

        Assert.Contains("tick the box", enter(false, "sam@example.com", "", "", ""));
        Assert.Contains("valid email", enter(true, "sam.example.com", "", "", ""));
        Assert.Contains("Fly Buys", enter(true, "sam@example.com", "1234", "56-7", "8901"));
        Assert.Contains("Fly Buys", enter(true, "sam@example.com", "1234", "567", "8901"));
        Assert.Contains("Fly Buys", enter(true, "sam@example.com", "", "", "8901"));
        Assert.False((bool)entering.GetValue(menu));

        // accepted: the request is set going (not waited on, so nothing is sent)
        Assert.Null(enter(true, "sam@example.com", "", "", ""));
        Assert.True((bool)entering.GetValue(menu));
        entering.SetValue(menu, false);
        Assert.Null(enter(true, "sam@example.com", "1234", "5678", "9012"));
        Assert.True((bool)entering.GetValue(menu));
        entering.SetValue(menu, false);
    }

    // runs the auction from the home value panel to its end
    static void RunAuction(int salePrice)
    {
        G.DebugAuctionAmount = salePrice;
        Run("click Home Value", "frames 1", "click Auction", "frames 1", "click Start Auction");
        Assert.True(G.AuctionMode);
        for (int i = 0; i < 300 && Application.loadedLevelName == House; i++)
        {
            Run("frames 1");
        }
        Assert.Equal(LoadingManager.LevelLoading, Application.loadedLevelName);
    }

    [Fact]
    public void AuctionProfitIsKeptAndAddedToSpendingMoney()
    {
        Open(House);
        int initial = H.InitialValue;
        OpenShopTab("Lounge");
        Run("click Television", "click Accept", "click Back", "click Back", "frames 1");
        Assert.True(DataManager.IsChallengeSaved(Challenge));
        RunAuction(450000);
        int profit = 450000 - initial - 900;
        Assert.Equal(profit, DataManager.GetScore(Challenge));
        Assert.Equal(profit, DataManager.SpendingMoney);
        Assert.Equal(profit, Menu.Profit);
        Assert.False(DataManager.IsChallengeSaved(Challenge));
        Assert.True(Menu.StartHalfway);
        WaitForLevel(LoadingManager.LevelMenu);

        // a loss: the best profit stays, nothing is added
        Open(House);
        int shown = Menu.Profit;
        RunAuction(H.InitialValue - 1000);
        Assert.Equal(profit, DataManager.GetScore(Challenge));
        Assert.Equal(profit, DataManager.SpendingMoney);
        Assert.Equal(shown, Menu.Profit);
    }
}
