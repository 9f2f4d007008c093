/*
 * Plays the game end to end: each test opens a scene, drives it with the typed commands a player
 * would use, then checks objects found by name, the current GameLogic and HouseConfiguration, and
 * what DataManager saved. Every check reads the game's live static state, so steps must come in
 * order: load a scene, run frames so animations settle, and only then read panels and values.
 * Money figures trace from the 20000 the Beachside Bungalow challenge starts with, formatted under
 * the en-US culture the base class sets.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// One test per job of JOBS.md, each played through typed commands as a player would.
public class JobTests : GameTest
{
    /// <summary>
    /// The house scene every in-house test opens or waits for.
    /// </summary>
    const string House = "_scn_house_01";

    /// <summary>
    /// True when GameObject.Find locates an object of that name; tests use it to see which panels
    /// are up.
    /// </summary>
    static bool Shown(string name)
    {
        return GameObject.Find(name) != null;
    }

    /// <summary>
    /// Throws NullReferenceException when no such object exists or it has no Text, so a missing
    /// label fails the test here.
    /// </summary>
    static string TextOf(string name)
    {
        return GameObject.Find(name).GetComponent<Text>().text;
    }

    /// <summary>
    /// Read on each use rather than cached, so after a scene reload it gives whatever
    /// GameLogic.Current then holds.
    /// </summary>
    static GameLogic Logic
    {
        get { return GameLogic.Current; }
    }

    /// <summary>
    /// Read on each use, like Logic, from HouseConfiguration.Current.
    /// </summary>
    static HouseConfiguration Home
    {
        get { return HouseConfiguration.Current; }
    }

    /// <summary>
    /// With storage, the blank expansion file arrives after ten checks and the menu follows a few
    /// frames later; without it, the alert stays and the loading scene never moves on.
    /// </summary>
    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void Loading_DownloadsThenOpensMenu_OrAlertsWithoutStorage(bool storage)
    {
        // A plain file named "file" sits where the expansion folder's parent would be, so creating
        // the folder under it throws and GetExpansionFilePath returns null.
        if (!storage)
        {
            // Data is a fresh temp path that may not exist yet; the file can only be written once
            // its folder does.
            Directory.CreateDirectory(Data);
            File.WriteAllText(Path.Combine(Data, "file"), "");
            GooglePlayDownloader.ExpansionFolder = Path.Combine(Data, "file", "sub");
        }
        Host.LoadScene(LoadingManager.LevelLoading);
        Run("frames 1");
        Assert.Equal(!storage, Shown("AlertPanel"));
        Assert.Equal(storage, Shown("DownloadingPanel"));
        if (storage)
        {
            WaitForLevel(LoadingManager.LevelMenu);
        }
        else
        {
            // Twenty frames with no expansion storage must leave the game on the loading scene.
            Run("frames 20");
            Assert.Equal(LoadingManager.LevelLoading, Application.loadedLevelName);
        }
    }

    /// <summary>
    /// Panel y near 360 is the start screen and near 1080 the mode choice.
    /// </summary>
    [Fact]
    public void MenuMoves_StartBackEscapeAndQuit()
    {
        Open(LoadingManager.LevelMenu);
        Transform panel = GameObject.Find("Panel").transform, camera = GameObject.Find("Main Camera").transform;
        Transform camera3D = GameObject.Find("3D Camera").transform, destination = GameObject.Find("Camera Destination").transform;
        // Distance before Start; after 30 frames it must fall below a fifth of this, e.g. 50 units
        // to under 10.
        float far = (camera3D.position - destination.position).magnitude;
        Run("click Start", "frames 30");
        Assert.True((camera3D.position - destination.position).magnitude < far / 5);
        Assert.InRange(panel.position.y, 1075f, 1085f);
        Assert.True(camera.position.y < -150f);
        // Escape from Property Market goes back one step, to the modes, not to the start screen.
        Run("click Property Market", "frames 30", "key Escape", "frames 30");
        Assert.InRange(panel.position.y, 1075f, 1085f);
        Run("click Back", "frames 30");
        Assert.InRange(panel.position.y, 355f, 365f);
        Assert.False(Host.QuitRequested);
        // Escape at the start screen prints Quit and asks the host to quit.
        Assert.Contains("Quit", Run("key Escape"));
        Assert.True(Host.QuitRequested);
        // back from a house it opens at the modes
        Menu.StartHalfway = true;
        // No frames run here, so the panel must already start at the modes rather than slide
        // there.
        Host.LoadScene(LoadingManager.LevelMenu);
        Assert.InRange(GameObject.Find("Panel").transform.position.y, 1075f, 1085f);
    }

    [Fact]
    public void PropertyMarket_CardsShowMoneyOrComingSoon_GoOpensChallenge()
    {
        Open(LoadingManager.LevelMenu);
        Run("click Start", "frames 20", "click Property Market");
        // The cards are the children of the menu's HousePanel, in order.
        Transform[] cards = Object.FindObjectsOfType<Menu>()[0].HousePanel.transform.Cast<Transform>().ToArray();
        Assert.Equal(2, cards.Length);
        // The first card's 20000 budget, formatted under en-US.
        Assert.Equal("$20,000", cards[0].Find("Panel/SpendingMoney").GetComponent<Text>().text);
        Assert.Equal("City Terrace", cards[1].Find("StreetSign/Title").GetComponent<Text>().text);
        Assert.True(cards[1].Find("Panel/Coming Soon").gameObject.activeSelf);
        Assert.False(cards[1].Find("Panel/Go Button").gameObject.activeSelf);
        // The second card's Go is hidden, and the challenge opened is the first card's Beachside
        // Bungalow.
        Run("click Go");
        WaitForLevel(House);
        // One more frame after the level change before the house's settings are read.
        Run("frames 1");
        Assert.False(Home.MyFirstHomeMode);
        Assert.Equal("Beachside Bungalow", Home.ChallengeConfiguration.Title);
        Assert.Equal(20000, Logic.SpendingMoney);
    }

    [Fact]
    public void MyFirstHome_ListsHousesWithMoney_GoOpensHomeMode()
    {
        // Saved money set before the menu loads, so both the subheading and the house's budget
        // show 5000 instead of the challenge's 20000.
        DataManager.SpendingMoney = 5000;
        Open(LoadingManager.LevelMenu);
        Run("click Start", "frames 20", "click My First Home");
        Assert.Equal("You have $5,000 to spend.", TextOf("MyFirstHomeSubheading"));
        Transform[] cards = Object.FindObjectsOfType<Menu>()[0].HousePanel.transform.Cast<Transform>().ToArray();
        Assert.Equal(new[] { "Bungalow", "Terrace" }, cards.Select(c => c.Find("StreetSign/Title").GetComponent<Text>().text));
        Assert.True(cards[0].Find("Sign Beach").gameObject.activeSelf);
        Run("click Go");
        WaitForLevel(House);
        Run("frames 1");
        Assert.True(Home.MyFirstHomeMode);
        Assert.Equal(5000, Logic.SpendingMoney);
        // the auction is Property Market's
        Run("click Home Value");
        Assert.True(Shown("MyHomePanel"));
        Assert.False(Shown("Auction Button"));
    }

    [Fact]
    public void Competition_ClosedDrawHidden_EntryChecked_LinksOpen()
    {
        Open(LoadingManager.LevelMenu);
        Run("click Start", "frames 20", "click Competition");
        // The draw is closed, so only the screenshot instructions show.
        Assert.False(Shown("DrawButton"));
        Assert.True(Shown("ScreenshotText"));
        Assert.Contains("Open URL: https://play.google.com", Run("click Watch Show"));
        Assert.Contains("Open URL: http://www.gamestudio.example/competition/terms.html", Run("click Terms"));
        // Checks come in order: tick box, then email format, then the Fly Buys number; each alert
        // is closed with OK before the next try.
        Run("call Menu.EnterDraw");
        Assert.Contains("tick the box", TextOf("Alert Content"));
        Run("click OK", "click TickBox", "type EmailAddress not-an-email", "click Submit");
        Assert.Contains("valid email", TextOf("Alert Content"));
        Run("click OK", "type EmailAddress me@example.com", "type FlyBuys1 12", "click Submit");
        // A two-digit Fly Buys part is rejected; four digits in each of the three boxes pass at
        // the next submit.
        Assert.Contains("Fly Buys", TextOf("Alert Content"));
        // a good entry is sent; with no server on the proxy's port the alert says so
        System.Environment.SetEnvironmentVariable("HTTPS_PROXY", "http://127.0.0.1:9");
        Run("click OK", "type FlyBuys1 1234", "type FlyBuys2 5678", "type FlyBuys3 9012", "click Submit");
        // Up to 100 polls of 50 ms, five seconds of wall-clock time, for the request to fail;
        // Commands.Run is called directly because Run would fail the test on any "Error:" output.
        for (int i = 0; i < 100 && !Shown("AlertPanel"); i++)
        {
            System.Threading.Thread.Sleep(50);
            Commands.Run("frames 1");
        }
        Assert.Contains("couldn't record", TextOf("Alert Content"));
    }

    [Fact]
    public void HouseStart_JoinsRoomsAndSetsTheChallenge()
    {
        Open(House);
        // Room 0 has 16 floor tiles and 16 wall slices, the latter counted by Wall.AttachRoomData
        // for each slice that isn't secondary.
        Assert.Equal(16, Home.Rooms[0].TotalFloorSpace);
        Assert.Equal(16, Home.Rooms[0].TotalWallSpace);
        Assert.Equal("Slate Tiles", Home.Rooms[3].Floor.Name);
        // Open's 20 frames let Floor.Update put the room's floor material on its tiles.
        Assert.Equal("_mtl_floor_tiles", GameObject.Find("tile_5_5").renderer.sharedMaterial.name);
        Assert.Equal("Couch", Home.Rooms[0].FurnitureList.Single().Root.Data.Name);
        Assert.Equal(TargetMarketTypes.Couple, Home.TargetMarket.Type);
        Assert.Equal(RoomData.SpecialTypes.Small_Carport, Home.CarRoom.SpecialType);
        // Nothing has been bought yet, so the value worked out now equals the one taken at the
        // start.
        Assert.Equal(Home.CalculateHomeValue(), Home.InitialValue);
        Assert.Equal(20000, Logic.SpendingMoney);
    }

    [Fact]
    public void Shop_BuyAcceptSpends_TrashRefunds_ShortMoneyBringsPresenter()
    {
        Open(House);
        // The picked item is selected in a room with no special type; accepting the Modern Bed
        // then spends 800, 20000 to 19200.
        Run("click Shop", "click Bedroom", "click Modern Bed");
        Assert.Equal(RoomData.SpecialTypes.None, Furniture.Selected.Room.SpecialType);
        Run("click Accept");
        Assert.Equal(19200, Logic.SpendingMoney);
        Assert.Null(Furniture.Selected);
        Run("click Back", "click Garden", "click Tree");
        Furniture tree = Furniture.Selected;
        Assert.Same(Home.OutsideRoom, tree.Room);
        // The tree was never accepted, so trashing it removes it with no refund and money stays at
        // 19200.
        Run("click Trash");
        Assert.True(tree.Parent == null);
        Assert.Equal(19200, Logic.SpendingMoney);
        Assert.DoesNotContain(Object.FindObjectsOfType<Furniture>(), f => f.Root.Data.Name == "Tree");
        // With only 100 left the Tree can't be bought: the Pot Plant stays selected and the
        // presenter says why.
        Run("set GameLogic.SpendingMoney 100", "click Pot Plant", "click Tree");
        Assert.Equal("Pot Plant", Furniture.Selected.Root.Data.Name);
        Assert.Contains("can't afford the Tree", GameObject.Find("Character").GetComponentInChildren<Text>().text);
    }

    [Fact]
    public void Select_VariationRotateAndDragSnaps()
    {
        Open(House);
        // One Rotate turns the selected bed to direction 1.
        Run("click Shop", "click Bedroom", "click Modern Bed", "click Rotate");
        Assert.Equal(1, Furniture.Selected.Root.Direction);
        // Choosing Classic Bed swaps the variation; the bed is then picked again by tapping its
        // object.
        Run("click Classic Bed", "click Back", "frames 10", "tap BonusIcon", "frames 10", "tap _pfb_bedroom_classic_bed_01", "frames 10");
        Furniture bed = Furniture.Selected;
        Assert.Equal("Classic Bed", bed.Root.Data.Name);
        int x = bed.Root.GridX;
        // The bed's middle in screen pixels; dragging 150 pixels left from it must move it to a
        // lower grid column.
        Vector3 at = Camera.main.WorldToScreenPoint(Functions.GetMidPoint(bed.gameObject));
        Run("drag " + at.x + " " + at.y + " " + (at.x - 150) + " " + at.y);
        Assert.True(bed.Root.GridX < x);
        // 20000 − 19150 = 850 has been charged by this point.
        Assert.Equal(19150, Logic.SpendingMoney);
    }

    [Fact]
    public void FloorsAndWalls_PaintedFloorAccepted_WallRejected()
    {
        Open(House);
        // Tapping tile_6_3 paints room 1 and owes 640 before anything is paid.
        Run("click Shop", "click Floor", "click Oak Boards", "tap tile_6_3");
        Assert.Equal(640, Logic.OwedAmount);
        Run("click Accept");
        Assert.Equal("Oak Boards", Home.Rooms[1].Floor.Name);
        // After Accept, room 1's floor and tile material change and the 640 is taken: 20000 − 640
        // = 19360.
        Assert.Equal("_mtl_floor_oak", GameObject.Find("tile_6_3").renderer.sharedMaterial.name);
        Assert.Equal(19360, Logic.SpendingMoney);
        Run("click Back", "click Walls", "click Wallpaper", "frames 10", "tap wall_h_6_5");
        // The wall shows Wallpaper at once as the unaccepted choice; Trash puts back Old Paint
        // with money unchanged.
        Assert.Equal("Wallpaper", Home.Rooms[1].WallData.Name);
        Run("click Trash");
        Assert.Equal("Old Paint", Home.Rooms[1].WallData.Name);
        Assert.Equal(19360, Logic.SpendingMoney);
    }

    [Fact]
    public void Extensions_GarageBoughtReplacesCarport_ConversionSplitsRoom()
    {
        Open(House);
        // Held before buying, to check the purchase keeps this same room as the car room.
        RoomData garage = Home.Rooms[6];
        Run("click Shop", "click Extensions", "click Large Garage", "click Accept");
        // The Large Garage costs 15000 of the 20000, leaving 5000; the extensions value becomes
        // 22000.
        Assert.Equal(5000, Logic.SpendingMoney);
        Assert.True(Shown("Garage"));
        Assert.False(Shown("Carport"));
        Assert.Same(garage, Home.CarRoom);
        Assert.Equal(22000, Home.ExtensionsValue);
        // The presenter answers the Large Deck with a line that names it.
        Run("click Large Deck");
        Assert.Contains("the Large Deck.", GameObject.Find("Character").GetComponentInChildren<Text>().text);
        // The Bedroom conversion enables rooms 10 and 11, disables room 2 and shows the extra
        // walls; the couch that started in room 0 is then listed in room 8.
        Run("call HouseConfiguration.SetConversion Bedroom");
        Assert.True(Home.Rooms[10].GetEnabled() && Home.Rooms[11].GetEnabled());
        Assert.False(Home.Rooms[2].GetEnabled());
        Assert.True(Shown("ConversionWalls"));
        Assert.Equal("Couch", Home.Rooms[8].FurnitureList.Single().Root.Data.Name);
    }

    [Fact]
    public void Car_ColourChosen_RightCarRaisesAppeal()
    {
        Open(House);
        float before = Home.TargetAppeal;
        // 25 frames let the colour change reach the car's material.
        Run("click Shop", "click Car", "click Hatchback", "click Red", "frames 25");
        Assert.Equal("_tex_car_hatchback_red", Home.CarObject.renderer.sharedMaterial.mainTexture.name);
        Assert.Equal("Hatchback", Logic.SelectedCar.Name);
        // The right car adds 0.25 / 8 = 0.03125 to target appeal, checked to three decimals.
        Assert.Equal(before + 0.25f / 8, Home.TargetAppeal, 3);
    }

    [Fact]
    public void Scoring_BedroomCountedAndValued_HomeValuePanel()
    {
        Open(House);
        int value = Home.CalculateHomeValue();
        Run("click Shop", "click Bedroom", "click Modern Bed");
        // The room panel names the bed's room and calls it Unstyled.
        Assert.Equal("Bedroom", TextOf("RoomNameText"));
        Assert.Equal("Unstyled", TextOf("RoomStyleText"));
        Run("click Accept", "click Back", "click Back", "click Home Value", "frames 25");
        Assert.True(Shown("HomeValuePanel"));
        Assert.Equal(1, Home.Bedrooms);
        Assert.Equal("1", GameObject.Find("NumberBedroom").GetComponentInChildren<Text>().text);
        Assert.True(Home.CalculateHomeValue() > value);
        // Currency without cents under en-US, e.g. 123456 as "$123,456".
        Assert.Equal(Home.CalculateHomeValue().ToString("C0"), TextOf("HomeValueText"));
        // The appeal bar is 300 wide at full appeal: an appeal of 0.5 gives 150.
        Assert.Equal(300 * Home.TargetAppeal, Logic.HomeValueMarketAppealBar.sizeDelta.x, 2);
    }

    [Fact]
    public void Auction_SellsAndReturnsToMenuWithProfit()
    {
        Open(House);
        Run("click Shop", "click Bedroom", "click Modern Bed", "click Accept", "click Back", "click Back");
        // The tap at 640, 600 dismisses the presenter's tip before the auction starts; 100 frames
        // run the sale.
        Run("click Home Value", "click Auction", "tap 640 600", "click Start Auction", "frames 100");
        WaitForLevel(LoadingManager.LevelMenu);
        // the menu opens at the modes, counting the profit into the spending money
        Run("frames 30");
        Assert.InRange(GameObject.Find("Panel").transform.position.y, 1075f, 1085f);
        Assert.True(Menu.Profit > 0);
        // The data folder is new for each test, so saved money holds only this profit.
        int profit = DataManager.GetScore("Beachside Bungalow");
        Assert.True(profit > 0);
        Assert.Equal(profit, DataManager.SpendingMoney);
        // A sold house leaves no saved challenge, and its card now shows Best Profit.
        Assert.False(DataManager.IsChallengeSaved("Beachside Bungalow"));
        Run("click Property Market");
        Assert.Equal("Best Profit", GameObject.Find("HouseCard(Clone)").transform.Find("Panel/Label").GetComponent<Text>().text);
    }

    [Fact]
    public void Save_SaveButtonKeepsTheCar_ReopeningRestoresIt()
    {
        Open(House);
        Run("click Shop", "click Car", "click Hatchback", "click Red", "click Back", "click Back", "click Back");
        // Buying a car doesn't save; only Options then Save does.
        Assert.False(DataManager.IsChallengeSaved("Beachside Bungalow"));
        Run("click Options", "click Save");
        Assert.True(DataManager.IsChallengeSaved("Beachside Bungalow"));
        // Reopening must rebuild the car, its red texture and the untouched couch from the save.
        Open(House);
        Assert.True(Logic.IsCarSelected);
        Assert.Equal("Hatchback", Logic.SelectedCar.Name);
        Assert.Equal("_tex_car_hatchback_red", Home.CarObject.renderer.sharedMaterial.mainTexture.name);
        Assert.Equal("Couch", Home.Rooms[0].FurnitureList.Single().Root.Data.Name);
    }

    [Fact]
    public void Bonus_IconCollectsPoints_PointsBuyBonusItem()
    {
        Open(House);
        // Accepting a purchase brings a bonus icon within 10 frames.
        Run("click Shop", "click Bedroom", "click Modern Bed", "click Accept", "frames 10");
        Assert.True(Shown("BonusIcon(Clone)"));
        Run("tap BonusIcon");
        Assert.False(Shown("BonusIcon(Clone)"));
        // One icon gives 50 points and plays the bonus sound.
        Assert.Equal(50, Logic.BonusPoints);
        Assert.Equal("bonus", Host.LastSound);
        Run("click Back", "click Lounge", "click Pop Armchair", "click Accept");
        // The Pop Armchair is paid from the 50 points, so they drop to 0 and money stays at the
        // 19200 left after the bed.
        Assert.Equal(0, Logic.BonusPoints);
        Assert.Equal(19200, Logic.SpendingMoney);
    }

    [Fact]
    public void Camera_KeysMouseScrollTouchAndUpstairs()
    {
        Open(House);
        // The pivot's yaw is the heading, and the zoom child's distance from it is the zoom.
        Transform pivot = Logic.PerspectiveCameraPos.transform.parent, zoom = Logic.PerspectiveCameraPos.transform;
        Run("mouse 640 360", "key LeftArrow");
        Assert.NotEqual(0, pivot.eulerAngles.y);
        float heading = pivot.eulerAngles.y, distance = zoom.localPosition.magnitude;
        Run("right 100");
        Assert.NotEqual(heading, pivot.eulerAngles.y);
        Run("scroll 0.5");
        // Scrolling by 0.5 moves the camera out by more than one unit.
        Assert.True(zoom.localPosition.magnitude > distance + 1);
        Vector3 at = pivot.position;
        Run("drag 640 360 500 300");
        Assert.NotEqual(at, pivot.position);
        Run("click Upstairs");
        // Upstairs moves the pivot to x 106.
        Assert.Equal(106f, pivot.position.x);
        distance = zoom.localPosition.magnitude;
        heading = pivot.eulerAngles.y;
        // Fingers 80 pixels apart, then 280 apart: the pinch widens and the camera zooms in by
        // more than one unit.
        Run("mobile on", "touch 600 360 680 360", "touch 600 360 680 360", "touch 500 360 780 360");
        Assert.True(zoom.localPosition.magnitude < distance - 1);
        // Tilting the same two fingers turns the view; "touch none" lifts them.
        Run("touch 500 300 780 420", "touch none");
        Assert.NotEqual(heading, pivot.eulerAngles.y);
        heading = pivot.eulerAngles.y;
        // A new pair after lifting has no earlier pair to compare with, so the heading must not
        // change.
        Run("touch 300 200 900 500");
        Assert.Equal(heading, pivot.eulerAngles.y);
    }

    [Fact]
    public void Options_PanelSoundOffResetTipsAndEscape()
    {
        Open(House);
        // a tip given once (AuctionReady) is given again after Reset Tips
        CharacterLibrary.Current.TriggerEvent(CharacterEvent.OtherEvents.AuctionReady, false, "");
        // Cleared so that only the later trigger can set it again.
        CharacterLibrary.CurrentEvent = null;
        Run("click Options");
        Assert.True(Shown("OptionsPanel"));
        // Escape closes the options and brings back the toolbar.
        Run("click Sound Effects Off", "click Reset Tips", "key Escape");
        Assert.False(Shown("OptionsPanel"));
        Assert.True(Shown("Toolbar"));
        // With sound off, buying prints no Sound: lines.
        Assert.DoesNotContain("Sound:", Run("click Shop", "click Bedroom", "click Lamp", "click Accept"));
        CharacterLibrary.Current.TriggerEvent(CharacterEvent.OtherEvents.AuctionReady, false, "");
        Assert.NotNull(CharacterLibrary.CurrentEvent);
    }

    [Fact]
    public void Sharing_CameraModeSharesToFacebook()
    {
        Open(House);
        Run("click Camera");
        Assert.True(Shown("CameraPanel"));
        Assert.False(Shown("Toolbar"));
        Run("click Share", "click Facebook");
        // The first frame after choosing Facebook draws the watermark into the picture; three more
        // frames bring the posted alert.
        Assert.Contains("+ CameraWatermark", Run("frames 1"));
        Run("frames 3");
        Assert.Equal("Your picture has been posted to Facebook.", GameObject.Find("CameraAlert").GetComponentInChildren<Text>().text);
        Run("click OK", "click Close Camera");
        Assert.True(Shown("Toolbar"));
    }

    [Fact]
    public void Presenter_AuctionReadyTipShownDismissedAndGivenOnce()
    {
        Open(House);
        // After these seven purchases across five rooms, the Auction click raises the AuctionReady
        // tip.
        string[] items = { "Bathroom:Bath", "Bathroom:Toilet", "Bedroom:Modern Bed", "Kitchen:Fridge", "Kitchen:Oven", "Kitchen:Dining Table", "Laundry:Washer" };
        foreach (string[] item in items.Select(i => i.Split(':')))
        {
            Run("click Shop", "click " + item[0], "click " + item[1], "click Accept", "click Back", "click Back");
        }
        Run("click Home Value", "click Auction");
        Assert.Equal(CharacterEvent.OtherEvents.AuctionReady, CharacterLibrary.CurrentEvent.Event);
        Assert.Equal("The house is ready for auction. Good luck!", GameObject.Find("Character").GetComponentInChildren<Text>().text);
        // After 10 frames a tap at 640, 600 dismisses the tip.
        Run("frames 10", "tap 640 600");
        Assert.Null(CharacterLibrary.CurrentEvent);
        // Going back and opening the auction again gives no tip: it is given once.
        Run("click Not Yet", "click Auction");
        Assert.Null(CharacterLibrary.CurrentEvent);
    }

    [Fact]
    public void IconTool_CapturesIconsThatTheShopLoads()
    {
        Host.LoadScene("_scn_modeltest");
        // Space starts the capture and 300 frames let it write all 22 icons into the data folder's
        // Assets/Resources/_icons.
        Run("frames 2", "key Space", "frames 300");
        string icons = Path.Combine(Data, "Assets", "Resources", "_icons");
        Assert.Equal(22, Directory.GetFiles(icons, "*.png").Length);
        Assert.True(File.Exists(Path.Combine(icons, "_iconShop_bedroom_modern_bed_01.png")));
        Open(House);
        Run("click Shop", "click Bedroom");
        // The shop then loads the captured icon, and "show" lists it by name in angle brackets.
        Assert.Equal("_iconShop_bedroom_modern_bed_01", FurnitureLibrary.Find("_pfb_bedroom_modern_bed_01").Icon.name);
        Assert.Contains("<_iconShop_bedroom_modern_bed_01>", Run("show"));
    }

    [Fact]
    public void DebugView_RoomQuadsAndLabels()
    {
        // No Open here: two frames after turning on debug mode build one quad for room 0 and a
        // label starting with Lounge.
        Host.LoadScene(House);
        Run("set HouseConfiguration.DebugMode true", "frames 2");
        Assert.Single(Home.Rooms[0].DebugMeshes);
        Assert.Contains(Host.GuiLabels, l => l.StartsWith("Lounge"));
    }

    [Fact]
    public void Database_FindsItemsFloorsAndWalls()
    {
        Open(House);
        // The lookup ignores surrounding spaces and letter case.
        FurnitureItemData bed = FurnitureLibrary.Find(" _PFB_bedroom_modern_bed_01 ");
        Assert.Equal("Modern Bed", bed.Name);
        Assert.Equal("bedroom/items/_pfb_bedroom_modern_bed_01", bed.FullName);
        Assert.Equal(new Vector2(2, 2), bed.Dimensions);
        // Floors and walls are found by material name or by the material on a tile or wall slice;
        // an unknown name gives null.
        Assert.Equal("Oak Boards", FurnitureLibrary.FindFloorFromName("_mtl_floor_oak").Name);
        Assert.Equal("Wallpaper", FurnitureLibrary.FindWallFromName("_mtl_wall_paper").Name);
        Assert.Equal("Chipboard", FurnitureLibrary.FindFloorFromMaterial(GameObject.Find("tile_1_1").renderer.sharedMaterial).Name);
        Assert.Equal("Old Paint", FurnitureLibrary.FindWallFromMaterial(GameObject.Find("wall_h_1_1").renderer.sharedMaterial).Name);
        Assert.Null(FurnitureLibrary.FindFloorFromName("_mtl_floor_marble"));
    }
}
