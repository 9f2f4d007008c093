/*
 * Tests the game's rules with xUnit by loading the example house scene, or the menu scene, and
 * checking room typing, star and style scores, furniture snapping, shop and renovation charges,
 * extensions, target appeal, saving, free-spot search, draw entry, the challenge menu and
 * auctions. The static helpers read HouseConfiguration.Current and GameLogic.Current, so every
 * test calls Open before using them. Fill clears one room and places items near a cell, while
 * Renovate buys a floor, a wall or both and then accepts. Run drives the interface by clicking
 * named controls and waiting a number of frames.
 */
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
    /// <summary>
    /// The house scene's name, also used in the PlayerPrefs key "Unlocked " + House that the menu
    /// test reads.
    /// </summary>
    const string House = "_scn_house_01";
    /// <summary>
    /// Name under which DataManager keeps the challenge's score, read by the menu and auction
    /// tests.
    /// </summary>
    const string Challenge = "Beachside Bungalow";

    /// <summary>
    /// Reads Current on every access, so after a later Open the helpers see the reloaded scene's
    /// house rather than an earlier one.
    /// </summary>
    static HouseConfiguration H { get { return HouseConfiguration.Current; } }
    static GameLogic G { get { return GameLogic.Current; } }
    static RoomData Room(int index) { return H.Rooms[index]; }
    /// <summary>
    /// Builds the prefab id from the short name, e.g. "lounge_modern_tv" becomes
    /// "_pfb_lounge_modern_tv_01".
    /// </summary>
    static FurnitureItemData Item(string id) { return FurnitureLibrary.Find("_pfb_" + id + "_01"); }
    static FloorData FloorNamed(string name) { return FurnitureLibrary.Current.Floors.Find(f => f.Name == name); }
    static WallData WallNamed(string name) { return FurnitureLibrary.Current.Walls.Find(w => w.Name == name); }
    /// <summary>
    /// Recomputes the score on each call, so a test can change a room with Fill and then score it
    /// again.
    /// </summary>
    static RoomData.RoomCalculationData Score(RoomData room) { return RoomData.CalculateRoomScore(room); }
    /// <summary>
    /// Counts only furniture held in some room's list, which lets tests check that a failed
    /// placement or a replaced item left nothing behind.
    /// </summary>
    static int FurnitureCount() { return H.Rooms.Sum(r => r.FurnitureList.Count); }

    static Furniture Place(string id, int x, int y, int direction = 0)
    {
        return Furniture.AddFurnitureItem(Item(id), x, y, direction, false);
    }

    // places the items near x, y and checks they all landed in that room
    static void Fill(RoomData room, int x, int y, params string[] ids)
    {
        // Iterates over a copy, so destroying items cannot disturb the enumeration of the room's
        // own list.
        foreach (Furniture f in room.FurnitureList.ToArray())
        {
            f.DestroyThis(false);
        }
        foreach (string id in ids)
        {
            // Placement may snap to another cell; asserting the room catches items that slid out
            // of the room being filled.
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
        // Accepts straight away, so the renovation counts toward stars and style without a pending
        // purchase.
        room.AcceptChanges();
    }

    static void OpenShopTab(string tab)
    {
        // The two-frame waits give the shop and the tab time to open before the next click.
        Run("click Shop", "frames 2", "click " + tab, "frames 2");
    }

    [Fact]
    public void RoomTypeComesFromTheItemsInTheRoom()
    {
        Open(House);
        RoomData room = Room(1);
        Assert.Equal(T.Empty, Score(room).RoomType);
        // One toilet alone types the room as Toilet and makes it wet.
        Fill(room, 6, 2, "bathroom_all_toilet");
        Assert.Equal(T.Toilet, Score(room).RoomType);
        Assert.True(Score(room).IsWet);
        Fill(room, 6, 2, "bathroom_all_toilet", "bathroom_classic_basin");
        Assert.Equal(T.Bathroom, Score(room).RoomType);
        // A washer outranks the toilet beside it and makes the room a Laundry.
        Fill(room, 6, 2, "laundry_all_washer", "bathroom_all_toilet");
        Assert.Equal(T.Laundry, Score(room).RoomType);
        // A fridge decides Kitchen even beside a lamp and a TV, and with no wet item the room is
        // dry.
        Fill(room, 6, 2, "bedroom_modern_lamp", "kitchen_modern_fridge", "lounge_modern_tv");
        Assert.Equal(T.Kitchen, Score(room).RoomType);
        Assert.False(Score(room).IsWet);
        // Without the fridge, the lamp outranks the TV, giving Bedroom; the TV alone then gives
        // Lounge.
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
        // Both floor and wall are renovated first so that neither caps the stars in the cases
        // below.
        Renovate(room, true, true);
        // A bath beside a TV is a clash, and a clash gives no stars.
        Fill(room, 103, 4, "bathroom_modern_bath", "lounge_modern_tv");
        Assert.Equal(0, Score(room).Stars);
        // A garden plant indoors also drops the stars to zero despite three modern items.
        Fill(room, 103, 4, "lounge_modern_couch", "lounge_modern_tv", "lounge_modern_painting", "garden_all_plant");
        Assert.Equal(0, Score(room).Stars);
        // 4 of 5 styled items modern: 0.8 is not over 0.8
        Fill(room, 103, 4, "lounge_modern_couch", "lounge_modern_tv", "lounge_modern_painting", "bedroom_modern_lamp", "bedroom_classic_wardrobe");
        Assert.Equal(2, Score(room).Stars);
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
    }

    [Fact]
    public void RefloorAndRewallCapTheStarsAndStyleFollowsThem()
    {
        Open(House);
        string[] stylish = { "lounge_modern_couch", "lounge_modern_tv", "lounge_modern_painting" };
        // The couch, TV and painting prices together: 1500 + 900 + 150 = 2550.
        int value = 1500 + 900 + 150;
        Fill(Room(2), 2, 6, stylish);
        Fill(Room(0), 2, 2, stylish);
        Renovate(Room(0), true, false);
        Fill(Room(4), 103, 4, stylish);
        Renovate(Room(4), false, true);
        Fill(Room(1), 6, 2, stylish);
        Renovate(Room(1), true, true);

        // Room 2 has no renovation: one star and style 0.75 × 2550, cast to int as 1912.
        Assert.Equal(1, Score(Room(2)).Stars);
        Assert.Equal((int)(0.75f * value), Score(Room(2)).Style);
        // Room 0 with a new floor only and room 4 with a new wall only both reach two stars, so
        // either renovation lifts the cap by one.
        Assert.Equal(2, Score(Room(0)).Stars);
        Assert.Equal(2, Score(Room(4)).Stars);
        Assert.Equal(value, Score(Room(4)).Style);
        Assert.Equal(3, Score(Room(1)).Stars);
        // With floor and wall both renovated: three stars and style 1.25 × 2550, cast to int as
        // 3187.
        Assert.Equal((int)(1.25f * value), Score(Room(1)).Style);
    }

    [Fact]
    public void SnapSkipsOccupiedCellsKeepsToOneRoomAndTurnsWallItemsToAWall()
    {
        Open(House);
        Furniture first = Place("lounge_modern_tv", 6, 2);
        Assert.Equal(new[] { 6, 2 }, new[] { first.Root.GridX, first.Root.GridY });
        Furniture second = Place("lounge_modern_tv", 6, 2);
        // The cell at 6,2 is taken by the first TV, so the second snaps one cell left to 5,2,
        // still inside room 1.
        Assert.Equal(new[] { 5, 2 }, new[] { second.Root.GridX, second.Root.GridY });

        // at 7,4 the bed would reach into the hallway
        Furniture bed = Place("bedroom_modern_bed", 7, 4);
        Assert.Equal(new[] { 7, 3 }, new[] { bed.Root.GridX, bed.Root.GridY });

        // a mirror by the right-hand wall turns to face it; one aimed at the middle goes to the nearest wall
        Furniture right = Place("bathroom_modern_mirror", 8, 2);
        // Column 8 is the right-hand edge of room 1, which spans x 5 to 8, so the mirror stays
        // there and takes direction 3.
        Assert.Equal(new[] { 8, 2, 3 }, new[] { right.Root.GridX, right.Root.GridY, right.Root.Direction });
        Furniture middle = Place("bathroom_modern_mirror", 6, 3);
        // From 6,3 the mirror moves to column 5, room 1's left edge, and takes direction 1.
        Assert.Equal(new[] { 5, 3, 1 }, new[] { middle.Root.GridX, middle.Root.GridY, middle.Root.Direction });
        // a wide painting takes the cells of the way it was turned
        Item("lounge_modern_painting").Dimensions = new Vector2(2, 1);
        Furniture wide = Place("lounge_modern_painting", 1, 3);
        int turned = wide.Root.Direction % 2;
        Assert.Same(wide, H.WallFurnitureGrid[wide.Root.GridX + 1 - turned][wide.Root.GridY + turned]);
    }

    [Fact]
    public void SnapKeepsRaisedAndDisconnectedRectanglesApart()
    {
        Open(House);
        // the upstairs room as two rectangles side by side, the right one raised and alone on its cells
        RoomData room = Room(4);
        // Room 4 spans x 101 to 106, so a width of 3 leaves the left rectangle on 101 to 103 and
        // the new right one on 104 to 106.
        RoomRectangle left = room.Rectangles[0];
        RoomRectangle right = new RoomRectangle { GridX = 104, GridY = 2, Width = 3, Length = 5, HeightOffset = 0.5f, Room = room };
        left.Width = 3;
        room.Rectangles = new[] { left, right };
        for (int x = 104; x < 107; x++)
        {
            for (int y = 2; y < 7; y++)
            {
                // Each grid cell holds a list of rectangles; clearing before adding leaves the
                // right rectangle as the only owner of those cells.
                H.RoomGrid[x][y].Clear();
                H.RoomGrid[x][y].Add(right);
            }
        }

        Furniture couch = Place("lounge_modern_couch", 103, 3);
        // At 103,3 the couch would reach the raised rectangle, so it is kept on the lower one at
        // 102,3.
        Assert.Equal(new[] { 102, 3 }, new[] { couch.Root.GridX, couch.Root.GridY });
        Furniture tv = Place("lounge_modern_tv", 105, 4);
        // An item wholly on the raised rectangle is lifted by its 0.5 height offset.
        Assert.Equal(0.5f, tv.Parent.position.y);

        // With the height offset back at zero, the Disconnected flag alone still keeps the couch
        // on the left rectangle.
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
        // Every cell is filled with the challenge's couch except 6,2 and 6,3, a vertical strip two
        // cells long.
        for (int x = 0; x < H.AdjustedHouseSizeX; x++)
        {
            for (int y = 0; y < H.HouseSizeY; y++)
            {
                H.FurnitureGrid[x][y] = x == 6 && (y == 2 || y == 3) ? null : blocker;
            }
        }

        Furniture couch = Place("lounge_modern_couch", 2, 8);
        // The two-cell couch comes from 2,8 to the strip and is turned to direction 1 to fit it,
        // covering 6,3 as well as 6,2.
        Assert.Equal(new[] { 6, 2, 1 }, new[] { couch.Root.GridX, couch.Root.GridY, couch.Root.Direction });
        Assert.Same(couch, H.FurnitureGrid[6][3]);

        int count = FurnitureCount();
        Furniture lamp = Place("bedroom_modern_lamp", 6, 2);
        // The lamp compares equal to null yet its members can still be read: it was torn down, not
        // returned as a null reference.
        Assert.True(lamp == null);
        Assert.True(lamp.Parent == null);
        // Starting at direction 0, three quarter turns leave it at 3; the furniture count shows it
        // was not kept.
        Assert.Equal(3, lamp.Root.Direction);
        Assert.Equal(count, FurnitureCount());
        // its own cells taken too: the couch can't move, turns three times and stays
        H.FurnitureGrid[6][2] = H.FurnitureGrid[6][3] = blocker;
        // The couch starts at direction 1, so three turns end at (1 + 3) mod 4 = 0.
        Assert.False(couch.Snap(6, 2));
        Assert.Equal(0, couch.Root.Direction);
        // bought with no cell free, it is not kept and not charged
        Run("click Shop", "click Bedroom", "click Lamp");
        Assert.Equal(0, G.OwedAmount);
    }

    [Fact]
    public void ShopReplacesTheSelectedItemRefundsPointsAndBuysWithExactMoney()
    {
        Open(House);
        OpenShopTab("Lounge");
        // buying with an item selected replaces it, and the replaced one is refunded
        Run("click Television", "click Couch");
        // The couch's 1500 is owed, and the television it replaced is refunded rather than
        // charged.
        Assert.Equal(1500, G.OwedAmount);
        // Two items: the challenge's couch and the new couch, with the replaced television gone.
        Assert.Equal(2, FurnitureCount());
        Run("click Accept");

        G.BonusPoints = 60;
        Run("click Pop Armchair", "click Trash");
        // Trashing the armchair straight after buying it returns the points it cost.
        Assert.Equal(60, G.BonusPoints);
        G.BonusPoints = 40;
        Run("click Pop Armchair");
        // With 40 points the armchair cannot be bought: an out-of-points event is raised and
        // nothing stays selected.
        Assert.Equal(CharacterEvent.OtherEvents.OutOfPoints, CharacterLibrary.CurrentEvent.Event);
        Assert.Null(Furniture.Selected);

        CharacterLibrary.CurrentEvent = null;
        G.SpendingMoney = 900;
        Run("click Television", "click Accept");
        // 900 exactly pays for the television, so exact money is enough and leaves 0.
        Assert.Equal(0, G.SpendingMoney);
    }

    [Fact]
    public void FloorChoiceReplacesTheLastOwesTheDifferenceAndRejectRefunds()
    {
        Open(House);
        RoomData room = Room(1);
        RoomData hallway = Room(3);
        FloorData chipboard = room.Floor;
        room.PurchaseFloor(FloorNamed("Oak Boards"));
        room.PurchaseFloor(FloorNamed("Slate Tiles"));
        // Room 1 is 4 × 4 = 16 cells; choosing slate after oak replaces the oak, so only 16 × 30 =
        // 480 is owed.
        Assert.Equal(16 * 30, G.OwedAmount);
        // the hallway has slate already: only the difference is owed
        hallway.PurchaseFloor(FloorNamed("Oak Boards"));
        // The 4 × 3 hallway owes only oak's price less slate's: 12 × (40 − 30) = 120, for 600 in
        // all.
        Assert.Equal(16 * 30 + 12 * (40 - 30), G.OwedAmount);

        H.RejectChanges();
        Assert.Equal(0, G.OwedAmount);
        Assert.Same(chipboard, room.FloorData);
        Assert.Equal("Slate Tiles", hallway.FloorData.Name);

        // 639 is one short of 16 × 40 = 640, so the oak is refused, nothing is owed and the floor
        // stays chipboard.
        G.SpendingMoney = 16 * 40 - 1;
        room.PurchaseFloor(FloorNamed("Oak Boards"));
        Assert.Equal(0, G.OwedAmount);
        Assert.Same(chipboard, room.FloorData);
        Assert.Equal(CharacterEvent.OtherEvents.OutOfMoney, CharacterLibrary.CurrentEvent.Event);
    }

    [Fact]
    public void ExtensionRejectBringsTheCarportBackAndShortMoneyRefuses()
    {
        Open(House);
        RoomData carport = Room(5);
        RoomData garage = Room(6);
        OpenShopTab("Extensions");
        Run("click Large Garage");
        H.RejectChanges();
        Assert.Equal(0, G.OwedAmount);
        // Rejecting undoes the garage and restores the carport as the car room, with nothing owed
        // or counted as extension value.
        Assert.False(garage.GetEnabled());
        Assert.True(carport.GetEnabled());
        Assert.Same(carport, H.CarRoom);
        Assert.Equal(0, H.ExtensionsValue);

        // the deck has no parking
        Room(7).SetEnabled(true);
        // The deck's 6000 is owed, but it does not take over as the car room.
        Assert.Equal(6000, G.OwedAmount);
        Assert.Same(carport, H.CarRoom);

        // With the deck's 6000 already owed, the garage's 15000 needs 21000; one short gives an
        // out-of-money event.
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
        // Appeal is only recomputed when RoomCount is called, so the test calls it after each
        // change; values are compared within 1e-4.
        H.RoomCount();
        // Only the challenge's couch counts at the start: 0.05 × 1 / 8 = 0.00625.
        Assert.Equal(0.05 * 1 / 8, H.TargetAppeal, 1e-4);

        Place("bedroom_modern_bed", 6, 2);
        Place("bathroom_modern_bath", 2, 6);
        Place("kitchen_modern_fridge", 3, 6);
        H.RoomCount();
        Assert.Equal(1, H.Bathrooms);
        // With the loved bed, bath and fridge: (0.33 + 0.05 + 0.1 + 0.1) × 4 / 8 = 0.29.
        Assert.Equal((0.33 + 0.05 + 0.1 + 0.1) * 4 / 8, H.TargetAppeal, 1e-4);

        Place("lounge_modern_tv", 6, 2);
        Place("bedroom_modern_lamp", 6, 2);
        H.RoomCount();
        // Adding the liked TV and lamp raises the first term to 0.5, giving 0.375.
        Assert.Equal((0.5 + 0.05 + 0.1 + 0.1) * 4 / 8, H.TargetAppeal, 1e-4);

        // the wrong car adds nothing
        OpenShopTab("Car");
        Run("click Wagon", "frames 2", "click Blue");
        H.RoomCount();
        Assert.Equal((0.5 + 0.05 + 0.1 + 0.1) * 4 / 8, H.TargetAppeal, 1e-4);

        Place("lounge_pop_armchair", 2, 2);
        H.RoomCount();
        // The hated armchair lowers the first term to 0.25, giving 0.25.
        Assert.Equal((0.25 + 0.05 + 0.1 + 0.1) * 4 / 8, H.TargetAppeal, 1e-4);

        Room(6).SetEnabled(true);
        Place("bedroom_classic_bed", 2, 3);
        Place("bedroom_classic_bed", 103, 4);
        H.RoomCount();
        Assert.Equal(2, H.ParkingSpaces);
        Assert.Equal(3, H.Bedrooms);
        // The garage gives two parking spaces and the classic beds make three bedrooms; two small
        // terms are lost, leaving (0.25 + 0.1) × 4 / 8 = 0.175.
        Assert.Equal((0.25 + 0.1) * 4 / 8, H.TargetAppeal, 1e-4);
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
        G.BonusPoints = 35;
        int owed = G.OwedAmount;
        // Spend is called after reading OwedAmount, so owed holds the amount expected to come off
        // the money.
        G.Spend();
        Func<IEnumerable<string>> layout = () => H.Rooms.SelectMany(r => r.FurnitureList)
            .Select(f => f.Root.Data.Name + " " + f.Root.GridX + "," + f.Root.GridY + " " + f.Root.Direction + " " + Array.IndexOf(H.Rooms, f.Room)).OrderBy(s => s).ToList();
        IEnumerable<string> before = layout();
        // Four items: the three placed plus the challenge's couch.
        Assert.Equal(4, before.Count());

        Open(House);
        Assert.Equal(before, layout());
        Assert.Equal("Carpet", Room(1).Floor.Name);
        Assert.Equal("Sky Blue", Room(1).Wall.Name);
        Assert.Equal("Chipboard", Room(0).Floor.Name);
        Assert.True(Room(6).GetEnabled());
        Assert.False(Room(5).GetEnabled());
        Assert.Same(Room(6), H.CarRoom);
        // The reopened house starts from 20000 spending money less what was spent.
        Assert.Equal(20000 - owed, G.SpendingMoney);
        Assert.Equal(35, G.BonusPoints);
    }

    [Fact]
    public void IndoorOrOutdoorPositionFindsAFreeSpotOfTheRightKind()
    {
        Open(House);
        Vector2 yard = new Vector2(6, 9);
        // false asks for an indoor spot: from the yard at 6,9 the nearest free indoor cell is 6,7
        // in the hallway's bottom row.
        Assert.Equal(new Vector2(6, 7), H.IndoorOrOutdoorPosition(yard, false, 1, 1, P.Normal));
        Place("lounge_modern_tv", 6, 7);
        Assert.Equal(new Vector2(5, 7), H.IndoorOrOutdoorPosition(yard, false, 1, 1, P.Normal));
        // a wall item uses its own grid
        Assert.Equal(new Vector2(6, 7), H.IndoorOrOutdoorPosition(yard, false, 1, 1, P.Wall));
        // two cells wide: not into the carport
        Assert.Equal(new Vector2(7, 2), H.IndoorOrOutdoorPosition(new Vector2(8, 2), false, 2, 1, P.Normal));

        Vector2 hall = new Vector2(6, 6);
        Vector2 outside = H.IndoorOrOutdoorPosition(hall, true, 1, 1, P.Normal);
        // true asks for an outdoor spot: from 6,6 the nearest is 6,8, just below the hallway's
        // last row.
        Assert.Equal(new Vector2(6, 8), outside);
    }

    [Fact]
    public void EnterDrawRefusesADashedFlyBuysNumberAndTakesGoodEntries()
    {
        Open(LoadingManager.LevelMenu);
        Menu menu = UnityEngine.Object.FindObjectsOfType<Menu>()[0];
        // Resets the alert, ticks the box and fills the email before each try, then reports
        // whether EnterDraw showed an alert.
        Func<string, string, string, bool> refused = (f1, f2, f3) =>
        {
            menu.AlertPanel.SetActive(false);
            menu.TickBox.isOn = true;
            menu.EmailAddress.text = "sam@example.com";
            menu.FlyBuys1.text = f1;
            menu.FlyBuys2.text = f2;
            menu.FlyBuys3.text = f3;
            menu.EnterDraw();
            return menu.AlertPanel.activeSelf;
        };
        // A dash in one field is refused, while three empty fields or three all-digit fields are
        // taken.
        Assert.True(refused("1234", "56-7", "8901"));
        // taken: no alert (the request goes at the next frame, so nothing is sent)
        Assert.False(refused("", "", ""));
        Assert.False(refused("1234", "5678", "9012"));
    }

    [Fact]
    public void MenuPassesOverAnEmptyChallengeSlotAndAHouseStartsWithoutAChallenge()
    {
        // The private BuildMenu is reached by reflection so the test can build the menu and then
        // prepend a null challenge slot.
        MethodInfo buildMenu = typeof(Scenes).GetMethod("BuildMenu", BindingFlags.NonPublic | BindingFlags.Static);
        Host.RegisterScene(LoadingManager.LevelMenu, () =>
        {
            buildMenu.Invoke(null, null);
            ChallengeConfigurationLibrary library = UnityEngine.Object.FindObjectsOfType<ChallengeConfigurationLibrary>()[0];
            library.ChallengeConfigurations = new ChallengeConfiguration[] { null }.Concat(library.ChallengeConfigurations).ToArray();
        });
        DataManager.SetScore(Challenge, 100);
        Open(LoadingManager.LevelMenu);
        // Even with the null slot first, the 100 score for the challenge still unlocks the house.
        Assert.Equal(1, PlayerPrefs.GetInt("Unlocked " + House));

        Host.LoadScene(House);
        // Clearing the challenge before the scene settles checks that the house can start without
        // one and falls back to the first target market.
        H.ChallengeConfiguration = null;
        Run("frames 20");
        Assert.True(H.IsReady);
        Assert.Same(TargetMarketLibrary.Current.TargetMarkets[0], H.TargetMarket);
    }

    [Fact]
    public void AuctionAtALossKeepsTheScoreAndAddsNothing()
    {
        Open(House);
        OpenShopTab("Lounge");
        Run("click Television", "click Accept", "click Back", "click Back", "frames 1");
        // a loss of one once the spending counts
        G.DebugAuctionAmount = H.InitialValue + 900 - 1;
        Run("click Home Value", "frames 1", "click Auction", "frames 1", "click Start Auction", "frames 100");
        WaitForLevel(LoadingManager.LevelMenu);
        // After the loss, the score, spending money and profit all stay at 0.
        Assert.Equal(0, DataManager.GetScore(Challenge));
        Assert.Equal(0, DataManager.SpendingMoney);
        Assert.Equal(0, Menu.Profit);
    }
}
