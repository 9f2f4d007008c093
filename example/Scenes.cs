// The game's scenes, built in code as the Unity editor would have saved them; art is blank placeholders.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using M = FurnitureItemData.Mandatories;
using P = FurnitureItemData.PlacementTypes;
using S = RoomData.SpecialTypes;

/// <summary>
/// Builds every scene of the game in code and registers the builders with Host by scene name.
/// Assets, the data lists and the challenges are made once by Assets and shared by all scenes.
/// Scene objects are built afresh on each load, so anything that links the two, such as challenge
/// furniture, is reconnected in BuildHouse.
/// </summary>
public static class Scenes
{
    public static void Register()
    {
        // The loading and menu scenes are keyed by LoadingManager's scene-name constants. The
        // house scene uses HouseScene, the same name the bungalow's HouseInformation carries.
        Host.RegisterScene(LoadingManager.LevelLoading, BuildLoading);
        Host.RegisterScene(LoadingManager.LevelMenu, BuildMenu);
        Host.RegisterScene(HouseScene, BuildHouse);
        Host.RegisterScene("_scn_modeltest", BuildModelTest);
    }

    /// <summary>
    /// Also the SceneName of the bungalow, so choosing that house leads to this builder; the
    /// terrace has an empty scene name.
    /// </summary>
    const string HouseScene = "_scn_house_01";

    // rooms of the house as x, y, width, length (grid cells); the upstairs floor starts at HouseConfiguration.UpstairsOffset
    static readonly int[][] MainRooms = { new[] { 1, 1, 4, 4 }, new[] { 5, 1, 4, 4 }, new[] { 1, 5, 4, 3 }, new[] { 5, 5, 4, 3 }, new[] { 101, 2, 6, 5 } };
    /// <summary>
    /// Position of the hallway in MainRooms, and so in the house's room list. ConversionRooms
    /// reuses the same array object, which lets HouseGeometry find the hallway there by reference.
    /// </summary>
    const int HallwayIndex = 3;
    // the converted house: the same rooms with the back room split into two bedrooms
    static readonly int[][] ConversionRooms = { MainRooms[0], MainRooms[1], new[] { 1, 5, 2, 3 }, new[] { 3, 5, 2, 3 }, MainRooms[HallwayIndex], MainRooms[4] };
    /// <summary>
    /// 5 main rooms, 3 outside rooms and 6 conversion rooms make 14, in the order in which
    /// HouseGeometry fills the house's room list.
    /// </summary>
    const int RoomCount = 14; // main rooms, carport, garage, deck, conversion rooms

    // ---- assets: shared by every scene, as Unity assets are ----
    static readonly Dictionary<string, Texture2D> textures = new Dictionary<string, Texture2D>();
    /// <summary>
    /// Keyed by material name. Mat gives each material the texture whose name has "_mtl_" replaced
    /// by "_tex_", so "_mtl_floor_oak" gets "_tex_floor_oak".
    /// </summary>
    static readonly Dictionary<string, Material> materials = new Dictionary<string, Material>();
    /// <summary>
    /// Filled once by Assets; floors being null means nothing has been built yet.
    /// </summary>
    static List<FloorData> floors;
    static List<WallData> walls;
    static List<CarData> cars;
    static List<HouseInformation> houses;
    static ChallengeConfiguration[] challenges;

    /// <summary>
    /// Every request for the same name returns the same blank 64 x 64 texture.
    /// </summary>
    static Texture2D Tex(string name)
    {
        Texture2D t;
        if (!textures.TryGetValue(name, out t)) textures[name] = t = new Texture2D(64, 64) { name = name };
        return t;
    }

    static Material Mat(string name)
    {
        Material m;
        if (!materials.TryGetValue(name, out m)) materials[name] = m = new Material(name) { mainTexture = Tex(name.Replace("_mtl_", "_tex_")) };
        return m;
    }

    /// <summary>
    /// Unlike textures and materials, clips and sprites are new objects on every call.
    /// </summary>
    static AudioClip Clip(string name) { return new AudioClip { name = name }; }
    static Sprite Spr(string name) { return new Sprite { name = name }; }

    /// <summary>
    /// Builds floors and walls before the challenges, because each challenge room starts with the
    /// first wall and floor. Later calls return at once, so every scene shares the same data
    /// objects, and changes made to a challenge last while the program runs.
    /// </summary>
    static void Assets()
    {
        if (floors != null) return;
        floors = new List<FloorData>();
        // Floor ids name the assets: "oak" gives the material "_mtl_floor_oak" and the icon
        // "_tex_icon_floor_oak".
        AddFloor("Chipboard", "chipboard", 0, FloorData.FloorType.NonShop);
        AddFloor("Oak Boards", "oak", 40, FloorData.FloorType.IndoorOnly);
        AddFloor("Slate Tiles", "tiles", 30, FloorData.FloorType.Both);
        AddFloor("Carpet", "carpet", 25, FloorData.FloorType.IndoorOnly);
        walls = new List<WallData>();
        AddWall("Old Paint", "old", 0, true);
        AddWall("White Paint", "white", 10, false);
        AddWall("Sky Blue", "blue", 15, false);
        AddWall("Wallpaper", "paper", 25, false);
        // Each car has two colours and lists the target markets that like it.
        cars = new List<CarData>
        {
            Car("Hatchback", CharacterEvent.CarEvents.Hatchback, new[] { "Red", "Yellow" }, TargetMarketTypes.Singles, TargetMarketTypes.Couple),
            Car("Wagon", CharacterEvent.CarEvents.Wagon, new[] { "Silver", "Blue" }, TargetMarketTypes.Family, TargetMarketTypes.Retirees)
        };
        // The terrace's empty SceneName leaves it with no scene registered here.
        houses = new List<HouseInformation>
        {
            new HouseInformation { SceneName = HouseScene, ProperName = "Bungalow", StreetSign = "Sign Beach", Sprite = Tex("_tex_house_bungalow"),
                Thumb1 = Tex("_tex_thumb_bungalow_1"), Thumb2 = Tex("_tex_thumb_bungalow_2"), MyFirstHomeDescription = "A cosy bungalow by the beach." },
            new HouseInformation { SceneName = "", ProperName = "Terrace", StreetSign = "Sign City", Sprite = Tex("_tex_house_terrace"),
                Thumb1 = Tex("_tex_thumb_terrace_1"), Thumb2 = Tex("_tex_thumb_terrace_2"), MyFirstHomeDescription = "A city terrace." }
        };
        // The bungalow has 20000 to spend and aims at couples. It has one couch at cell 2, 2 and
        // slate tiles, floors[2], in the hallway.
        ChallengeConfiguration bungalow = Challenge("Beachside Bungalow", "Bungalow", "Renovate this tired bungalow for a young couple.", 20000, TargetMarketTypes.Couple);
        // Only the name is set here. BuildHouse looks it up among the scene's models, so it must
        // equal a catalogue prefab name, here the lounge row with id couch.
        bungalow.FurnitureItems.Add(new FurnitureRoot { Data = new FurnitureItemData { Name = "_pfb_lounge_modern_couch_01" }, GridX = 2, GridY = 2 });
        // Challenge rooms are indexed in the same order as the house rooms built in HouseGeometry,
        // so HallwayIndex is used here too.
        bungalow.Rooms[HallwayIndex].Floor = floors[2];
        challenges = new[] { bungalow, Challenge("City Terrace", "Terrace", "A terrace in the city, for a family.", 30000, TargetMarketTypes.Family) };
    }

    static void AddFloor(string name, string id, int cost, FloorData.FloorType type)
    {
        floors.Add(new FloorData { Name = name, Material = Mat("_mtl_floor_" + id), Icon = Tex("_tex_icon_floor_" + id), Cost = cost, Type = type });
    }

    static void AddWall(string name, string id, int cost, bool noShop)
    {
        walls.Add(new WallData { Name = name, Material = Mat("_mtl_wall_" + id), Icon = Tex("_tex_icon_wall_" + id), Cost = cost, NoShop = noShop });
    }

    /// <summary>
    /// Colour icons are named from the car and the colour in lower case: a red Hatchback gives
    /// "_tex_car_hatchback_red".
    /// </summary>
    static CarData Car(string name, CharacterEvent.CarEvents id, string[] colours, params TargetMarketTypes[] likedBy)
    {
        CarData car = new CarData { Name = name, CarID = id, Icon = Tex("_tex_icon_car_" + name.ToLower()), Colours = new List<CarColourData>(), LikedBy = new List<TargetMarketTypes>(likedBy) };
        foreach (string c in colours) car.Colours.Add(new CarColourData { Name = c, Icon = Tex("_tex_car_" + name.ToLower() + "_" + c.ToLower()) });
        return car;
    }

    /// <summary>
    /// A ScriptableObject, handled like an asset. Its object name is the title, so Describe prints
    /// the title.
    /// </summary>
    static ChallengeConfiguration Challenge(string title, string house, string description, int money, TargetMarketTypes market)
    {
        ChallengeConfiguration c = ScriptableObject.CreateInstance<ChallengeConfiguration>();
        c.name = title;
        c.Title = title;
        c.House = house;
        c.Description = description;
        c.SpendingMoney = money;
        c.TarketMarket = market;
        c.FurnitureItems = new List<FurnitureRoot>();
        c.Rooms = new List<RoomData>();
        // The loop runs RoomCount + 1 times, giving entries 0 to 14. Each entry starts with
        // walls[0] and floors[0], old paint and chipboard.
        for (int i = 0; i <= RoomCount; i++) c.Rooms.Add(new RoomData { Wall = walls[0], Floor = floors[0] });
        return c;
    }

    // ---- scene helpers ----
    static Transform Root(string name, bool active)
    {
        // The Prefabs root is made inactive, which keeps templates off the screen and out of the
        // tree that the commands walk.
        GameObject g = new GameObject(name);
        g.SetActive(active);
        return g.transform;
    }

    static Transform Canvas(string name)
    {
        // 1280 x 720, centred on 640, 360, so child positions are pixel offsets from the screen
        // centre, where Program also starts the pointer.
        GameObject g = new GameObject(name, typeof(RectTransform));
        RectTransform r = (RectTransform)g.transform;
        r.sizeDelta = new Vector2(1280, 720);
        r.position = new Vector3(640, 360, 0);
        return r;
    }

    // a UI object at x, y from its parent's centre
    static GameObject UI(string name, Transform parent, float x, float y, float w, float h, bool image = true)
    {
        GameObject g = new GameObject(name, typeof(RectTransform));
        RectTransform r = (RectTransform)g.transform;
        // SetParent with false keeps the local size and position set next, instead of holding a
        // world position.
        r.SetParent(parent, false);
        r.sizeDelta = new Vector2(w, h);
        r.localPosition = new Vector3(x, y, 0);
        // With an Image the object is drawn, so the commands report it appearing and disappearing;
        // without one it is only a container.
        if (image) g.AddComponent<Image>();
        return g;
    }

    static Text Label(string name, Transform parent, float x, float y, float w, float h, string text)
    {
        // No Image is added, so a label alone is never reported as a panel.
        Text t = UI(name, parent, x, y, w, h, false).AddComponent<Text>();
        t.text = text;
        return t;
    }

    /// <summary>
    /// The child Text named "Text" holds the label, so "click" finds the button by that text. A
    /// null call leaves the button without a listener; those buttons are wired later in this file
    /// or by the game's own code.
    /// </summary>
    static GameObject Btn(string name, Transform parent, float x, float y, float w, float h, string label, UnityAction call)
    {
        GameObject g = UI(name, parent, x, y, w, h);
        Label("Text", g.transform, 0, 0, w, h, label);
        Button b = g.AddComponent<Button>();
        b.targetGraphic = g.GetComponent<Image>();
        if (call != null) b.onClick.AddListener(call);
        return g;
    }

    static Toggle Tgl(string name, Transform parent, float x, float y, float w, float h, string label)
    {
        GameObject g = UI(name, parent, x, y, w, h);
        // The label is inset 20 pixels and is 40 narrower. The toggle has no listener until a
        // caller adds one.
        Label("Label", g.transform, 20, 0, w - 40, h, label);
        return g.AddComponent<Toggle>();
    }

    static GameObject Hidden(GameObject g)
    {
        // Returns the object so that a builder call can be wrapped in place.
        g.SetActive(false);
        return g;
    }

    // a cube primitive reshaped to the box min..max of its own space; the collider fits it or is removed
    static GameObject Block(string name, Transform parent, Vector3 pos, float yaw, Vector3 min, Vector3 max, Material mat, bool collider)
    {
        GameObject g = GameObject.CreatePrimitive(PrimitiveType.Cube);
        g.name = name;
        Vector3[] v = new Vector3[8];
        // Bit 0 of i picks the x bound, bit 1 the y bound and bit 2 the z bound, so i = 5 gives
        // (max.x, min.y, max.z). These eight corners replace the cube's vertices.
        for (int i = 0; i < 8; i++) v[i] = new Vector3((i & 1) == 0 ? min.x : max.x, (i & 2) == 0 ? min.y : max.y, (i & 4) == 0 ? min.z : max.z);
        g.GetComponent<MeshFilter>().sharedMesh.vertices = v;
        BoxCollider box = g.GetComponent<BoxCollider>();
        // A kept collider matches the reshaped box, so rays such as the one in Where hit the new
        // shape. Furniture models pass false and lose theirs.
        if (collider)
        {
            box.center = (min + max) * 0.5f;
            box.size = max - min;
        }
        else Object.Destroy(box);
        g.renderer.sharedMaterial = mat;
        g.transform.parent = parent;
        g.transform.localPosition = pos;
        g.transform.localEulerAngles = new Vector3(0, yaw, 0);
        return g;
    }

    // ---- _scn_loading ----
    static void BuildLoading()
    {
        // The loading text is visible. The alert and downloading panels start hidden and are
        // handed to LoadingManager.
        Transform canvas = Canvas("Canvas");
        Label("Loading Text", canvas, 0, 0, 400, 60, "Loading...");
        GameObject alert = Hidden(UI("AlertPanel", canvas, 0, 0, 700, 300));
        Label("Text", alert.transform, 0, 0, 660, 260, "No storage is available for the game's data. Please insert an SD card and restart the game.");
        GameObject downloading = Hidden(UI("DownloadingPanel", canvas, 0, 0, 700, 300));
        Label("Text", downloading.transform, 0, 0, 660, 260, "Downloading the game's data...");
        LoadingManager manager = new GameObject("LoadingManager").AddComponent<LoadingManager>();
        manager.AlertPanel = alert;
        manager.DownloadingPanel = downloading;
    }

    // ---- _scn_menu_02 ----
    static void BuildMenu()
    {
        // Assets come first because the challenge library takes the shared challenges and houses.
        Assets();
        ChallengeConfigurationLibrary library = new GameObject("_challengeConfigurations").AddComponent<ChallengeConfigurationLibrary>();
        library.ChallengeConfigurations = challenges;
        library.Houses = houses;

        // The main camera carries Menu. A second camera gets MenuCamControl with the start and
        // destination objects below.
        GameObject cam = new GameObject("Main Camera");
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();
        cam.transform.position = new Vector3(0, 0, -250);
        Menu menu = cam.AddComponent<Menu>();

        GameObject cam3D = new GameObject("3D Camera");
        cam3D.AddComponent<Camera>();
        MenuCamControl control = cam3D.AddComponent<MenuCamControl>();
        // Camera Start is at (0, 6, -24), pitched 15 and turned 20 degrees; Camera Destination is
        // at (0, 3, -12), pitched 8.
        control.startPos = new GameObject("Camera Start");
        control.startPos.transform.position = new Vector3(0, 6, -24);
        control.startPos.transform.eulerAngles = new Vector3(15, 20, 0);
        control.destinationPos = new GameObject("Camera Destination");
        control.destinationPos.transform.position = new Vector3(0, 3, -12);
        control.destinationPos.transform.eulerAngles = new Vector3(8, 0, 0);

        Transform canvas = Canvas("Canvas");
        // A background and three parallax layers. The multipliers, lerp factor and movement scale
        // are settings read by Menu.
        menu.Background = UI("Background", canvas, 0, -384, 1280, 1536);
        menu.Parallax1 = UI("Parallax1", canvas, 0, 350, 1400, 200);
        menu.Parallax2 = UI("Parallax2", canvas, 0, 387, 1600, 200);
        menu.Parallax3 = UI("Parallax3", canvas, -400, 270, 2000, 200);
        menu.Level2PositionMultiplier = 1.5f;
        menu.Level3PositionMultiplier = 2.5f;
        menu.LerpFactor = 0.1f;
        menu.CameraMovementScale = 200;

        // A plain container that holds the title, mode and house levels at different heights.
        Transform panel = UI("Panel", canvas, 0, 0, 1280, 2160, false).transform;
        menu.Panel = panel.gameObject;
        // level 1: title
        Label("Title", panel, 0, 150, 800, 100, "House Game");
        // This button and the Change Mode button below both call ClickedStart.
        Btn("Start Button", panel, 0, -100, 240, 80, "Start", menu.ClickedStart);
        // level 2: modes
        Transform buttons = UI("Buttons", panel, 0, -720, 900, 500).transform;
        menu.Buttons = buttons.gameObject;
        Btn("Property Market Button", buttons, -200, 100, 360, 100, "Property Market", menu.ClickedPropertyMarket);
        Btn("My First Home Button", buttons, 200, 100, 360, 100, "My First Home", menu.ClickedHomeMode);
        // Built without a listener. The listener added at the end calls ClickedCompetition and
        // then shows DrawPanel.
        Btn("Competition Button", buttons, 0, -40, 360, 80, "Competition", null);
        Btn("Back Button", buttons, 0, -180, 200, 70, "Back", menu.ClickedBackToTop);
        menu.PropertyModeCash = Label("PropertyModeCash", panel, -450, -500, 300, 80, "");
        menu.MyFirstHomeCash = Label("MyFirstHomeCash", panel, 450, -500, 300, 80, "");
        // level 3: houses
        menu.PropertyModeHeading = UI("PropertyModeHeading", panel, 0, -1160, 700, 80);
        Label("Text", menu.PropertyModeHeading.transform, 0, 0, 700, 80, "Property Market");
        menu.MyFirstHomeHeading = UI("MyFirstHomeHeading", panel, 0, -1160, 700, 80);
        Label("Text", menu.MyFirstHomeHeading.transform, 0, 10, 700, 60, "My First Home");
        menu.MyFirstHomeSubheading = Label("MyFirstHomeSubheading", menu.MyFirstHomeHeading.transform, 0, -30, 700, 30, "");
        GameObject scroll = UI("Houses Scroll", panel, 0, -1470, 1280, 512);
        menu.HousesPanelScrollRect = scroll.AddComponent<ScrollRect>();
        // The parent for house cards inside the scroll area, wider than the area itself.
        menu.HousePanel = UI("HousePanel", scroll.transform, 0, 0, 1600, 512, false);
        Btn("Modes Button", panel, -540, -1180, 160, 60, "Change Mode", menu.ClickedStart);
        // The card template is placed on the panel itself.
        menu.HouseButtonTemplate = HouseCard(panel);

        // competition
        menu.DrawPanel = UI("DrawPanel", canvas, 0, 0, 900, 600);
        Transform draw = menu.DrawPanel.transform;
        menu.MessageText = Label("MessageText", draw, 0, 180, 800, 120, "Enter the draw to win a home makeover!").gameObject;
        menu.ScreenshotText = Label("ScreenshotText", draw, 0, 180, 800, 120, "The competition has closed. Share a screenshot of your renovation instead!").gameObject;
        // DrawButton gets its listener further down: it hides DrawPanel and the mode buttons and
        // opens the form.
        menu.DrawButton = Btn("DrawButton", draw, 0, 40, 300, 80, "Enter Draw", null);
        Btn("Watch Show Button", draw, -200, -100, 260, 70, "Watch Show", menu.OurFirstHomeWebsite);
        Btn("Terms Button", draw, 200, -100, 260, 70, "Terms", menu.TermsAndConditions);
        Btn("Close Button", draw, 0, -220, 200, 70, "Close", () => menu.DrawPanel.SetActive(false));

        // DrawPanel2 is the entry form and starts hidden. Submit calls EnterDraw and Cancel calls
        // ClickedCloseDraw.
        menu.DrawPanel2 = Hidden(UI("DrawPanel2", canvas, 0, 0, 900, 600));
        Transform form = menu.DrawPanel2.transform;
        menu.TickBox = Tgl("TickBox", form, 0, 220, 600, 50, "I accept the terms and conditions");
        // The form's fields are empty labels that the "type" command can fill by object name, as
        // in "type PhoneNumber" followed by the text.
        menu.EmailAddress = Label("EmailAddress", form, 0, 140, 600, 50, "");
        menu.FlyBuys1 = Label("FlyBuys1", form, -200, 60, 180, 50, "");
        menu.FlyBuys2 = Label("FlyBuys2", form, 0, 60, 180, 50, "");
        menu.FlyBuys3 = Label("FlyBuys3", form, 200, 60, 180, 50, "");
        menu.PhoneNumber = Label("PhoneNumber", form, 0, -20, 600, 50, "");
        Btn("Submit Button", form, -150, -200, 240, 70, "Submit", menu.EnterDraw);
        Btn("Cancel Button", form, 150, -200, 240, 70, "Cancel", menu.ClickedCloseDraw);
        menu.DrawButton.GetComponent<Button>().onClick.AddListener(() =>
        {
            menu.DrawPanel.SetActive(false);
            menu.Buttons.SetActive(false);
            menu.DrawPanel2.SetActive(true);
        });
        // Found by name under the mode buttons.
        buttons.Find("Competition Button").GetComponent<Button>().onClick.AddListener(() =>
        {
            menu.ClickedCompetition();
            menu.DrawPanel.SetActive(true);
        });

        menu.AlertPanel = Hidden(UI("AlertPanel", canvas, 0, 0, 800, 400));
        // The alert's text sits inside an object named Mask. OK hides the alert and reopens the
        // form.
        Label("Alert Content", UI("Mask", menu.AlertPanel.transform, 0, 40, 760, 280).transform, 0, 0, 740, 260, "");
        Btn("OK Button", menu.AlertPanel.transform, 0, -150, 200, 70, "OK", () =>
        {
            menu.AlertPanel.SetActive(false);
            menu.DrawPanel2.SetActive(true);
        });
        menu.ThanksPanel = Hidden(UI("ThanksPanel", canvas, 0, 0, 800, 400));
        Label("Text", menu.ThanksPanel.transform, 0, 40, 760, 200, "Thanks for entering the draw. Good luck!");
        Btn("Done Button", menu.ThanksPanel.transform, 0, -150, 200, 70, "Done", menu.ClickedClosedThanks);
    }

    // the house card that Menu copies for each challenge or house
    static GameObject HouseCard(Transform parent)
    {
        // Go and Retry share one spot, with Retry hidden. Completed, Coming Soon and both street
        // signs also start hidden. The sign object names equal the StreetSign values of the two
        // houses. No button here has a listener.
        GameObject card = UI("HouseCard", parent, 0, -1470, 600, 440);
        Transform panel = UI("Panel", card.transform, 0, -40, 560, 340).transform;
        Btn("Go Button", panel, 180, -130, 140, 60, "Go", null);
        Hidden(Btn("Retry Button", panel, 180, -130, 140, 60, "Retry", null));
        // The only label here given a font size.
        Label("Label", panel, -100, -90, 300, 40, "Spending Money").fontSize = 20;
        Label("SpendingMoney", panel, -100, -130, 300, 40, "");
        Label("Text", Hidden(UI("Completed", panel, 180, 120, 160, 50)).transform, 0, 0, 160, 50, "Completed");
        Label("Text", Hidden(UI("Coming Soon", panel, 0, 0, 300, 80)).transform, 0, 0, 300, 80, "Coming Soon");
        Label("Description", panel, 0, 40, 520, 100, "");
        // Two picture slots that use RawImage rather than Image.
        UI("RawImage1", panel, -140, 130, 120, 80, false).AddComponent<RawImage>();
        UI("RawImage2", panel, 0, 130, 120, 80, false).AddComponent<RawImage>();
        // The street sign's Title label starts empty.
        Label("Title", UI("StreetSign", card.transform, 0, 180, 400, 60).transform, 0, 0, 380, 50, "");
        Hidden(UI("Sign Beach", card.transform, 240, 190, 100, 60));
        Hidden(UI("Sign City", card.transform, 240, 190, 100, 60));
        return card;
    }

    // the catalogue: tab, style, id, name, cost, width, depth, mandatory, placement, bonus points
    static readonly string[] Catalogue =
    {
        "bathroom,all,toilet,Toilet,300,1,1,Toilet,Normal,0", "bathroom,modern,bath,Bath,900,2,1,Bath,Normal,0",
        "bathroom,classic,basin,Basin,250,1,1,NotMandatory,Normal,0", "bathroom,modern,mirror,Mirror,120,1,1,NotMandatory,Wall,0",
        "bedroom,modern,bed,Modern Bed,800,2,2,Bed,Normal,0", "bedroom,classic,bed,Classic Bed,850,2,2,Bed,Normal,0",
        "bedroom,modern,lamp,Lamp,90,1,1,NotMandatory,Normal,0", "bedroom,classic,wardrobe,Wardrobe,600,1,1,NotMandatory,Normal,0",
        "kitchen,modern,fridge,Fridge,1200,1,1,Fridge,Normal,0", "kitchen,modern,oven,Oven,1000,1,1,Oven,Normal,0",
        "kitchen,classic,table,Dining Table,500,2,1,Table,Normal,0", "laundry,all,washer,Washer,700,1,1,Washer,Normal,0",
        "laundry,modern,dryer,Dryer,600,1,1,NotMandatory,Normal,0", "lounge,modern,couch,Couch,1500,2,1,Couch,Normal,0",
        "lounge,modern,tv,Television,900,1,1,NotMandatory,Normal,0", "lounge,pop,armchair,Pop Armchair,0,1,1,NotMandatory,Normal,50",
        "lounge,classic,rug,Rug,200,2,2,NotMandatory,Ground,0", "lounge,modern,painting,Painting,150,1,1,NotMandatory,Wall,0",
        "garden,all,tree,Tree,150,1,1,NotMandatory,Normal,0", "garden,all,plant,Pot Plant,60,1,1,NotMandatory,Normal,0",
        "outdoor,modern,bbq,Barbecue,450,1,1,NotMandatory,Normal,0", "outdoor,classic,setting,Outdoor Setting,300,2,1,NotMandatory,Normal,0"
    };

    // FurnitureLibrary with its prefabs (cube models) under the inactive Prefabs root
    static FurnitureLibrary Library(Transform prefabs, Dictionary<string, GameObject> models)
    {
        // For each catalogue row, this builds a cube model under the prefabs root and adds a
        // FurnitureItemData to that row's tab. The row
        // "bathroom,modern,bath,Bath,900,2,1,Bath,Normal,0" gives the model
        // "_pfb_bathroom_modern_bath_01", 2 x 0.8 x 1, with the material "_mtl_bathroom_bath",
        // cost 900, mandatory Bath and the modern style. The floor, wall and car lists are the
        // shared ones from Assets.
        FurnitureLibrary library = new GameObject("_furnitureLibrary").AddComponent<FurnitureLibrary>();
        // The underlay shader is looked up by name with Shader.Find.
        library.Underlay = Tex("_tex_underlay");
        library.UnderlayShader = Shader.Find("Transparent/Diffuse");
        library.Floors = floors;
        library.Walls = walls;
        library.Cars = cars;
        library.DefaultExtensionIcon = Tex("_tex_icon_extension");
        // Extension icons are given for the garage and deck types, next to a default icon.
        library.ExtensionIcons = new List<ExtensionIcon>
        {
            new ExtensionIcon { Type = S.Large_Garage, Icon = Tex("_tex_icon_garage") },
            new ExtensionIcon { Type = S.Large_Deck, Icon = Tex("_tex_icon_deck") }
        };
        library.FurnitureTabs = new List<FurnitureTab>();
        foreach (string row in Catalogue)
        {
            string[] f = row.Split(',');
            // Tabs are matched by lower-case name, so rows of one tab need not be adjacent. A new
            // tab's name gets a capital first letter, and the tab gets a single type named
            // "Items". Tabs come in order of first appearance: Bathroom, Bedroom, Kitchen,
            // Laundry, Lounge, Garden, Outdoor.
            FurnitureTab tab = library.FurnitureTabs.Find(t => t.Name.ToLower() == f[0]);
            if (tab == null)
            {
                tab = new FurnitureTab { Name = char.ToUpper(f[0][0]) + f[0].Substring(1), Type = new List<FurnitureType> { new FurnitureType { Name = "Items", Items = new List<FurnitureItemData>() } } };
                library.FurnitureTabs.Add(tab);
            }
            string name = "_pfb_" + f[0] + "_" + f[1] + "_" + f[2] + "_01";
            P placement = (P)System.Enum.Parse(typeof(P), f[8]);
            // Ground items are 0.05 high, wall items 1.2 and all others 0.8.
            float height = placement == P.Ground ? 0.05f : placement == P.Wall ? 1.2f : 0.8f;
            // Models are keyed by prefab name and lose their colliders.
            models[name] = Block(name, prefabs, Vector3.zero, 0, Vector3.zero, new Vector3(int.Parse(f[5]), height, int.Parse(f[6])), Mat("_mtl_" + f[0] + "_" + f[2]), false);
            // Style "all" becomes Styles.Any. Other style words must match a Styles name ignoring
            // case, while the mandatory and placement words must match their enum names exactly or
            // parsing throws.
            tab.Type[0].Items.Add(new FurnitureItemData
            {
                Name = f[3], GameObject = models[name], Cost = int.Parse(f[4]), Mandatory = (M)System.Enum.Parse(typeof(M), f[7]), PlacementType = placement,
                BonusPoints = int.Parse(f[9]), Style = f[1] == "all" ? FurnitureItemData.Styles.Any : (FurnitureItemData.Styles)System.Enum.Parse(typeof(FurnitureItemData.Styles), f[1], true)
            });
        }
        // variations: the modern bed comes as a classic bed too
        library.FurnitureTabs[1].Type[0].Items[0].Upgrade1 = models["_pfb_bedroom_classic_bed_01"];
        return library;
    }

    // ---- _scn_modeltest: the icon tool ----
    static void BuildModelTest()
    {
        // The models go under an inactive root, and their dictionary is not kept. The main camera
        // is pitched 20 degrees and carries ModelTest.
        Assets();
        Library(Root("Prefabs", false), new Dictionary<string, GameObject>());
        GameObject cam = new GameObject("Main Camera");
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();
        cam.transform.eulerAngles = new Vector3(20, 0, 0);
        cam.AddComponent<ModelTest>();
    }

    // ---- _scn_house_01 ----
    static void BuildHouse()
    {
        // Each load builds fresh models under an inactive Prefabs root. It then points the
        // furniture of every challenge, which outlives the scene, at this load's models by prefab
        // name.
        Assets();
        Transform prefabs = Root("Prefabs", false);
        Dictionary<string, GameObject> models = new Dictionary<string, GameObject>();
        Library(prefabs, models);
        // challenges are assets; their furniture points at this scene's copy of the prefabs
        foreach (ChallengeConfiguration c in challenges)
            foreach (FurnitureRoot f in c.FurnitureItems) f.Data.GameObject = models[f.Data.Name];

        // Two markets: couples, with 1 to 2 bedrooms and no multiple parking, and families, with 2
        // to 4 bedrooms and multiple parking; both take 1 to 2 bathrooms.
        TargetMarketLibrary markets = new GameObject("_targetMarkets").AddComponent<TargetMarketLibrary>();
        markets.TargetMarkets = new List<TargetMarket>
        {
            Market(models, TargetMarketTypes.Couple, "Young Couple", false, 1, 2, 1, 2, "bedroom_modern_bed bathroom_modern_bath kitchen_modern_fridge", "lounge_modern_tv bedroom_modern_lamp", "lounge_pop_armchair"),
            Market(models, TargetMarketTypes.Family, "Family", true, 2, 4, 1, 2, "kitchen_classic_table laundry_all_washer bedroom_classic_bed", "garden_all_tree outdoor_modern_bbq", "lounge_modern_painting")
        };

        CharacterLibrary characters = new GameObject("_characters").AddComponent<CharacterLibrary>();
        // %TEXT% in a message is a placeholder that is filled in elsewhere.
        characters.Events = new List<CharacterEvent>
        {
            new CharacterEvent { Event = CharacterEvent.OtherEvents.OutOfMoney, Message = "You can't afford the %TEXT%. Try something cheaper!", Portrait = Spr("_spr_presenter_worried") },
            new CharacterEvent { Event = CharacterEvent.OtherEvents.OutOfPoints, Message = "You need more bonus points for the %TEXT%. New purchases earn them!", Portrait = Spr("_spr_presenter_worried") },
            new CharacterEvent { Event = CharacterEvent.OtherEvents.AuctionNotReady, Message = "Buyers won't bid yet. The house still needs: %TEXT%.", Portrait = Spr("_spr_presenter_thinking") },
            new CharacterEvent { Event = CharacterEvent.OtherEvents.AuctionReady, Message = "The house is ready for auction. Good luck!", Portrait = Spr("_spr_presenter_happy") }
        };
        new GameObject("_auction").AddComponent<Auction>();
        new GameObject("sound ambiance").AddComponent<AudioSource>().clip = Clip("ambiance");

        // camera rig: the main camera looks down at the house; GameLogic moves it under PerspectiveCameraPos
        GameObject perspective = new GameObject("PerspectiveCameraPos");
        perspective.transform.parent = new GameObject("CameraPivot").transform;
        // The orthographic position sits 10 above its pivot, pitched 90 degrees to look straight
        // down.
        GameObject orthographic = new GameObject("OrthographicCameraPos");
        orthographic.transform.parent = new GameObject("CameraPivot2").transform;
        orthographic.transform.localPosition = new Vector3(0, 10, 0);
        orthographic.transform.localEulerAngles = new Vector3(90, 0, 0);
        GameObject cam = new GameObject("Main Camera");
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();
        // x 6 is the middle of the 12-cell-wide plot.
        cam.transform.position = new Vector3(6, 8.6f, -2.9f);
        cam.transform.eulerAngles = new Vector3(54, 0, 0);

        // The _gameLogic object carries GameLogic and, further down, the click AudioSource.
        GameObject logicObject = new GameObject("_gameLogic");
        GameLogic logic = logicObject.AddComponent<GameLogic>();
        logic.PerspectiveCameraPos = perspective;
        logic.OrthographicCameraPos = orthographic;
        // HousePrefabs puts its templates under the inactive Prefabs root.
        HouseUI(logic, prefabs);
        HousePrefabs(logic, prefabs);
        logic.ClickSource = logicObject.AddComponent<AudioSource>();
        logic.ClickSource.clip = Clip("click");
        string[] sounds = { "auction_music", "auction_rotate", "auction_sold", "bonus", "building", "cash", "complete", "error", "flooring", "painting", "rotate", "trash" };
        // clips[i] is made from sounds[i], so the assignments below depend on the order of this
        // list.
        AudioClip[] clips = System.Array.ConvertAll(sounds, Clip);
        logic.AudioAuctionMusic = clips[0]; logic.AudioAuctionRotate = clips[1]; logic.AudioAuctionSold = clips[2]; logic.AudioBonus = clips[3];
        logic.AudioBuilding = clips[4]; logic.AudioCash = clips[5]; logic.AudioComplete = clips[6]; logic.AudioError = clips[7];
        logic.AudioFlooring = clips[8]; logic.AudioPainting = clips[9]; logic.AudioRotate = clips[10]; logic.AudioTrash = clips[11];
        // Shaders are looked up by name; the number images are blank named sprites.
        logic.FloorShader = Shader.Find("Diffuse");
        logic.ForegroundShader = Shader.Find("Foreground");
        logic.NumberGreenImage = Spr("_spr_number_green");
        logic.NumberNotGreenImage = Spr("_spr_number_grey");
        // Eleven tabs, each with the icon "_tex_icon_tab_" plus its lower-case name, for example
        // "_tex_icon_tab_floor".
        logic.ShopButtons = System.Array.ConvertAll(new[] { "Bathroom", "Bedroom", "Kitchen", "Laundry", "Lounge", "Garden", "Outdoor", "Floor", "Walls", "Extensions", "Car" },
            tab => new ButtonInfo { Name = tab, Texture = Tex("_tex_icon_tab_" + tab.ToLower()) });

        HouseGeometry();
    }

    static TargetMarket Market(Dictionary<string, GameObject> models, TargetMarketTypes type, string name, bool parking, int minBed, int maxBed, int minBath, int maxBath, string loves, string likes, string hates)
    {
        // Ids are prefab names without the "_pfb_" prefix and the "_01" suffix, so
        // "bedroom_modern_bed" is "_pfb_bedroom_modern_bed_01". An id missing from the catalogue
        // throws KeyNotFoundException.
        System.Func<string, List<GameObject>> list = ids => new List<GameObject>(System.Array.ConvertAll(ids.Split(' '), id => models["_pfb_" + id + "_01"]));
        return new TargetMarket { Type = type, ProperName = name, MultipleParkingSpaces = parking, MinBedrooms = minBed, MaxBedrooms = maxBed,
            MinBathrooms = minBath, MaxBathrooms = maxBath, Loves = list(loves), Likes = list(likes), Hates = list(hates) };
    }

    static void HousePrefabs(GameLogic logic, Transform prefabs)
    {
        // Templates kept under the inactive Prefabs root.
        logic.GridBase = GameObject.CreatePrimitive(PrimitiveType.Quad);
        logic.GridBase.name = "GridBase";
        logic.GridBase.renderer.sharedMaterial = Mat("_mtl_grid");
        logic.GridBase.transform.parent = prefabs;
        // A car shape 1 wide, 0.6 high and 1.6 long, centred on its origin in x and z. It keeps
        // its collider.
        logic.CarIcon = Block("CarIcon", prefabs, Vector3.zero, 0, new Vector3(-0.5f, 0, -0.8f), new Vector3(0.5f, 0.6f, 0.8f), new Material("_mtl_car") { mainTexture = Tex("_tex_car_plain") }, true);
        logic.CarIcon.AddComponent<CarIcon>();
        // The effects are empty named objects; only ImpactEffect gets an AudioSource.
        logic.EffectBonus = new GameObject("EffectBonus");
        logic.EffectBonus.transform.parent = prefabs;
        logic.EffectMarketing = new GameObject("EffectMarketing");
        logic.EffectMarketing.transform.parent = prefabs;
        logic.ImpactEffect = new GameObject("ImpactEffect");
        logic.ImpactEffect.transform.parent = prefabs;
        logic.ImpactEffect.AddComponent<AudioSource>().clip = Clip("impact");
        logic.BonusAnimationClip = new AnimationClip { name = "bonus_bounce" };
        // The bonus image is built as a UI object even though the Prefabs root is not one.
        logic.BonusImage = UI("BonusIcon", prefabs, 0, 0, 64, 64, false).AddComponent<RawImage>();
        logic.BonusSprites = new Texture[] { Tex("_tex_bonus_star"), Tex("_tex_bonus_coin") };
        GameObject popup = logic.RoomCompletePopupPrefab = UI("RoomCompletePopup", prefabs, 0, 230, 460, 150);
        // Three stars at x -40, 20 and 80.
        for (int i = 1; i <= 3; i++) UI("Star" + i, popup.transform, -100 + 60 * i, 30, 50, 50);
        Label("RoomName", popup.transform, 0, -20, 440, 40, "");
        Label("StyleText", popup.transform, 0, -55, 440, 30, "");
        // BaseButton carries a Button and BaseToggle a Toggle; otherwise they are alike.
        logic.BaseButton = ShopButton("BaseButton", prefabs, false);
        logic.BaseToggle = ShopButton("BaseToggle", prefabs, true);
    }

    // shop button template: the label is the first Text, the icon the first RawImage
    static GameObject ShopButton(string name, Transform parent, bool toggle)
    {
        // The label is made before Money and the Icon before Oversize, which keeps each first
        // among the Texts and RawImages. Oversize starts disabled and BonusPts hidden. Pricetag,
        // BonusPts and Money share one spot under Children.
        GameObject b = UI(name, parent, 0, 0, 120, 120);
        Label("Label", b.transform, 0, -45, 120, 30, "");
        UI("Icon", b.transform, 0, 10, 100, 80, false).AddComponent<RawImage>();
        UI("Oversize", b.transform, 0, 10, 200, 100, false).AddComponent<RawImage>().enabled = false;
        UI("Selected", b.transform, 0, 0, 124, 124);
        Transform children = UI("Children", b.transform, 0, 0, 120, 120, false).transform;
        UI("Pricetag", children, 30, 45, 70, 30);
        Hidden(UI("BonusPts", children, 30, 45, 70, 30));
        Label("Money", children, 30, 45, 70, 30, "");
        // The Toggle or Button uses the button's own Image as its target graphic.
        if (toggle) b.AddComponent<Toggle>().targetGraphic = b.GetComponent<Image>();
        else b.AddComponent<Button>().targetGraphic = b.GetComponent<Image>();
        return b;
    }

    static GameObject Number(string name, Transform parent, float x)
    {
        // A badge 200 below its parent's centre, showing "0".
        GameObject n = UI(name, parent, x, -200, 60, 60);
        Label("Text", n.transform, 0, 0, 60, 60, "0");
        return n;
    }

    static void HouseUI(GameLogic g, Transform prefabs)
    {
        // Everything hangs under the GameGUI canvas. Most panels start hidden; only the money
        // panel and the toolbar are visible at start.
        Transform gui = Canvas("GameGUI");
        g.GameGUI = gui.gameObject;

        // money and stars, top left
        Transform money = UI("MoneyPanel", gui, -500, 300, 260, 100).transform;
        // The money, points and room count labels start empty.
        g.MoneyPanel = money.gameObject;
        g.SpendingMoneyText = Label("SpendingMoneyText", money, 0, 25, 240, 40, "");
        g.BonusPointsText = Label("BonusPointsText", money, -60, -20, 100, 30, "");
        g.RoomCountText = Label("RoomCountText", money, 60, -20, 100, 30, "");
        // The five stars are named from these strings, HouseStar1 through HouseStar3, and are
        // assigned to the fields in the same order below.
        string[] steps = { "1", "15", "2", "25", "3" };
        GameObject[] houseStars = new GameObject[5];
        // Hidden and 45 pixels apart, from x -100: -100, -55, -10, 35 and 80.
        for (int i = 0; i < 5; i++) houseStars[i] = Hidden(UI("HouseStar" + steps[i], money, -100 + 45 * i, -45, 40, 20));
        g.HouseStar1 = houseStars[0]; g.HouseStar15 = houseStars[1]; g.HouseStar2 = houseStars[2]; g.HouseStar25 = houseStars[3]; g.HouseStar3 = houseStars[4];

        // toolbar, bottom centre
        Transform toolbar = UI("Toolbar", gui, 0, -315, 640, 90).transform;
        g.Toolbar = toolbar.gameObject;
        // Toolbar buttons call GameLogic's handlers directly.
        Btn("Shop Button", toolbar, -240, 0, 110, 80, "Shop", g.OnShopClick);
        Btn("Home Value Button", toolbar, -120, 0, 110, 80, "Home Value", g.OnHomeValueClick);
        Btn("Options Button", toolbar, 0, 0, 110, 80, "Options", g.ButtonOptionsPressed);
        // The camera and stairs buttons share one spot, and both start hidden.
        g.ToolbarCameraButton = Hidden(Btn("Camera Button", toolbar, 120, 0, 110, 80, "Camera", g.ButtonScreenshotPressed));
        g.ToolbarStairsButton = Hidden(Btn("Stairs Button", toolbar, 120, 0, 110, 80, "Upstairs", g.ButtonUpstairsPressed));

        // shop tray, bottom
        GameObject shop = g.ShopPanel = Hidden(UI("ShopPanel", gui, 0, -260, 1280, 200));
        g.ShopPanelText = Label("ShopPanelText", shop.transform, -520, 80, 220, 30, "");
        // The mask holds the scroll area. BackgroundScrollArea is a sibling of the mask with the
        // same size and place.
        g.ShopPanelMask = (RectTransform)UI("ShopPanelMask", shop.transform, 0, -10, 1200, 160, false).transform;
        g.ShopPanelScrollArea = (RectTransform)UI("ShopPanelScrollArea", g.ShopPanelMask, 0, 0, 1200, 160, false).transform;
        g.BackgroundScrollArea = (RectTransform)UI("BackgroundScrollArea", shop.transform, 0, -10, 1200, 160, false).transform;
        g.ShopPanelForeground = Hidden(UI("ShopPanelForeground", gui, 0, -160, 1280, 10));
        // The shop's Back button hangs on the canvas itself, outside the shop panel.
        g.ShopPanelButton = Hidden(Btn("ShopPanelButton", gui, -580, -130, 110, 50, "Back", g.OnShopClosedClick));

        // object panel, right
        Transform obj = Hidden(UI("ObjectPanel", gui, 520, 0, 240, 420)).transform;
        g.ObjectPanel = obj.gameObject;
        g.TrayOutline = Hidden(UI("TrayOutline", gui, 520, 0, 250, 430));
        // Moved to be first among GameGUI's children. Unity's UI draws earlier siblings first, so
        // the outline is drawn behind the other panels.
        g.TrayOutline.transform.SetAsFirstSibling();
        g.RoomNameText = Label("RoomNameText", obj, 0, 180, 220, 40, "");
        g.RoomStyleText = Label("RoomStyleText", obj, 0, 140, 220, 30, "");
        Image[] stars = new Image[6];
        // Values of i from 0 to 2 give Star1 to Star3, and 3 to 5 give StarBG1 to StarBG3. Both
        // rows use x -60, 0 and 60.
        for (int i = 0; i < 6; i++) stars[i] = UI((i < 3 ? "Star" : "StarBG") + (i % 3 + 1), obj, -60 + 60 * (i % 3), 95, 50, 50).GetComponent<Image>();
        g.Star1 = stars[0]; g.Star2 = stars[1]; g.Star3 = stars[2]; g.Star1BG = stars[3]; g.Star2BG = stars[4]; g.Star3BG = stars[5];
        g.WallFloorText = Label("WallFloorText", obj, 0, 40, 220, 40, "");
        // Only Rotate and Variations are also kept as fields.
        Btn("Accept Button", obj, -55, -30, 100, 60, "Accept", g.AcceptFurniture);
        Btn("Trash Button", obj, 55, -30, 100, 60, "Trash", g.DestroyFurniture);
        g.RotateFurnitureButton = Btn("Rotate Button", obj, -55, -110, 100, 60, "Rotate", g.RotateFurniture);
        g.UpgradeFurnitureButton = Btn("Upgrade Button", obj, 55, -110, 100, 60, "Variations", g.UpgradeFurniture);

        // home value, centre
        Transform value = Hidden(UI("HomeValuePanel", gui, 0, 20, 800, 560)).transform;
        g.HomeValuePanel = value.gameObject;
        g.HomeValueLabel = Label("HomeValueLabel", value, 0, 240, 600, 40, "Home Value");
        g.HomeValueText = Label("HomeValueText", value, 0, 195, 600, 50, "");
        g.HomeValueBreakdown = Label("HomeValueBreakdown", value, -200, 60, 300, 180, "");
        GameObject[] vs = new GameObject[5];
        for (int i = 0; i < 5; i++) vs[i] = Hidden(UI("HomeValueStar" + steps[i], value, -100 + 50 * i, 150, 40, 40));
        g.HomeValueStar1 = vs[0]; g.HomeValueStar15 = vs[1]; g.HomeValueStar2 = vs[2]; g.HomeValueStar25 = vs[3]; g.HomeValueStar3 = vs[4];
        // MarketingPanel and MyHomePanel take the same place in the home value panel, and both
        // start active.
        Transform marketing = UI("MarketingPanel", value, 180, 40, 380, 300).transform;
        g.MarketingPanel = marketing.gameObject;
        g.HomeValueSpending = Label("HomeValueSpending", marketing, 0, 110, 340, 60, "");
        // %TM% is a placeholder in the text.
        g.HomeValueMarketText = Label("HomeValueMarketText", marketing, 0, 50, 340, 40, "Appeal to %TM%");
        g.HomeValueMarketAppealBG = (RectTransform)UI("HomeValueMarketAppealBG", marketing, 0, 0, 300, 30).transform;
        // The bar starts with zero width inside its background; so does the auction bar below.
        g.HomeValueMarketAppealBar = (RectTransform)UI("HomeValueMarketAppealBar", g.HomeValueMarketAppealBG, 0, 0, 0, 30).transform;
        g.NumberBedroomGameObject = Number("NumberBedroom", marketing, -100);
        g.NumberBathroomGameObject = Number("NumberBathroom", marketing, 0);
        g.NumberCarGameObject = Number("NumberCar", marketing, 100);
        g.MyHomePanel = UI("MyHomePanel", value, 180, 40, 380, 300);
        Label("Text", g.MyHomePanel.transform, 0, 0, 340, 200, "Your own home: decorate it as you like.");
        g.HomeValueAuctionButton = Btn("Auction Button", marketing, 20, -260, 200, 70, "Auction", g.OnHomeValueAuctionClicked);
        g.HomeValueNotYetButton = Btn("Not Yet Button", marketing, -180, -260, 200, 70, "Not Yet", g.OnHomeValueNotYetClicked);
        // The Auction and Start Auction buttons share one spot.
        g.HomeValueGoButton = Btn("Go Button", marketing, 20, -260, 200, 70, "Start Auction", g.OnHomeValueGoClicked);
        Btn("Close Button", value, -300, -220, 150, 70, "Close", g.OnHomeValueClosedClick);

        // presenter, bottom left
        g.Character = Hidden(UI("Character", gui, -420, -180, 400, 160));
        Label("Text", g.Character.transform, 50, 0, 280, 140, "");
        // The portrait is the Image of the Portrait object.
        g.CharacterPortrait = UI("Portrait", g.Character.transform, -150, 0, 90, 140).GetComponent<Image>();

        // options, centre
        Transform options = Hidden(UI("OptionsPanel", gui, 0, 0, 400, 420)).transform;
        g.OptionsPanel = options.gameObject;
        g.AudioSFXToggle = Tgl("AudioSFXToggle", options, 0, 150, 300, 50, "Sound Effects Off");
        // The listener ignores the new value and calls ButtonSFXPressed on every change.
        g.AudioSFXToggle.onValueChanged.AddListener(on => g.ButtonSFXPressed());
        Btn("Reset Tips Button", options, 0, 70, 300, 60, "Reset Tips", g.ButtonResetTipsPressed);
        Btn("Save Button", options, 0, -10, 300, 60, "Save", g.ButtonSavePressed);
        Btn("Menu Button", options, 0, -90, 300, 60, "Main Menu", g.ButtonMenuPressed);
        // Resume calls ButtonOptionsBackPressed.
        Btn("Resume Button", options, 0, -170, 300, 60, "Resume", g.ButtonOptionsBackPressed);

        // auction, centre
        Transform auction = Hidden(UI("AuctionPanel", gui, 0, 0, 800, 400)).transform;
        g.AuctionPanel = auction.gameObject;
        g.AuctionStateText = Label("AuctionStateText", auction, 0, 150, 600, 40, "");
        g.AuctionBidText = Label("AuctionBidText", auction, 0, 90, 600, 60, "");
        g.AuctionValuationText = Label("AuctionValuationText", auction, -200, 20, 300, 40, "");
        g.AuctionSpendText = Label("AuctionSpendText", auction, 200, 20, 300, 40, "");
        g.AuctionGradient = UI("AuctionGradient", auction, 0, -50, 600, 30);
        g.AuctionBar = UI("AuctionBar", g.AuctionGradient.transform, 0, 0, 0, 30);
        // Going and Sold are both active inside the hidden auction panel, in the same place.
        g.AuctionGoing = UI("AuctionGoing", auction, 0, -130, 300, 60);
        Label("Text", g.AuctionGoing.transform, 0, 0, 300, 60, "Going...");
        g.AuctionSold = UI("AuctionSold", auction, 0, -130, 300, 60);
        Label("Text", g.AuctionSold.transform, 0, 0, 300, 60, "SOLD!");

        // camera mode and sharing
        Transform camera = Hidden(UI("CameraPanel", gui, 0, -300, 700, 100)).transform;
        g.CameraPanel = camera.gameObject;
        // CameraButtons has no Image, so it is only a container.
        g.CameraButtons = UI("CameraButtons", camera, 0, 0, 680, 90, false);
        Btn("Share Button", g.CameraButtons.transform, -120, 0, 200, 70, "Share", g.ButtonSocialPressed);
        Btn("Close Camera Button", g.CameraButtons.transform, 120, 0, 200, 70, "Close Camera", g.ButtonCloseScreenshotPressed);
        g.CameraPopup = Hidden(UI("CameraPopup", gui, 0, 0, 600, 300));
        Btn("Facebook Button", g.CameraPopup.transform, -200, 40, 170, 70, "Facebook", g.ButtonFacebookScreenshotPressed);
        Btn("Twitter Button", g.CameraPopup.transform, 0, 40, 170, 70, "Twitter", g.ButtonTwitterScreenshotPressed);
        Btn("Gallery Button", g.CameraPopup.transform, 200, 40, 170, 70, "Gallery", g.ButtonGalleryScreenshotPressed);
        // Cancel here and OK in the alert below both call ButtonCameraFinished.
        Btn("Cancel Button", g.CameraPopup.transform, 0, -90, 170, 60, "Cancel", g.ButtonCameraFinished);
        g.CameraUploading = Hidden(UI("CameraUploading", gui, 0, 0, 400, 120));
        Label("Text", g.CameraUploading.transform, 0, 0, 380, 100, "Uploading...");
        g.CameraAlert = Hidden(UI("CameraAlert", gui, 0, 0, 600, 240));
        Label("Text", g.CameraAlert.transform, 0, 30, 560, 140, "");
        Btn("OK Button", g.CameraAlert.transform, 0, -80, 170, 60, "OK", g.ButtonCameraFinished);
        g.CameraWatermark = Hidden(UI("CameraWatermark", gui, 480, -300, 300, 80));
        Label("Text", g.CameraWatermark.transform, 0, 0, 280, 60, "Renovated in House Game");
    }

    // the house: a 12 x 12 plot with four rooms and a hallway, a room upstairs, a carport, a garage and a deck for sale,
    // and a conversion that splits the back room into two bedrooms
    static void HouseGeometry()
    {
        // Builds the house for challenges[0], the bungalow, on a 12 x 12 plot with an upstairs
        // floor. The main layout stays active. The conversion layout is built in its own roots and
        // switched off, and it is offered as a Bedroom conversion costing 8000. Rooms follow
        // RoomCount's order: five main rooms, then the carport, garage and deck, then the six
        // conversion rooms.
        HouseConfiguration house = new GameObject("_house").AddComponent<HouseConfiguration>();
        house.HouseSizeX = 12;
        house.HouseSizeY = 12;
        house.HasUpstairs = true;
        house.ChallengeConfiguration = challenges[0];
        house.DebugTexture = Tex("_tex_debug");
        house.OutsideMaterial = Mat("_mtl_outside");

        // Each FloorObjects and WallObjects entry is one root that holds the tiles or wall slices.
        Transform floorObjects = Root("FloorObjects", true), wallObjects = Root("WallObjects", true);
        Layout(MainRooms, floorObjects, wallObjects);
        Transform conversionFloors = Root("ConversionFloors", true), conversionWalls = Root("ConversionWalls", true);
        Layout(ConversionRooms, conversionFloors, conversionWalls);
        // Switched off only after Layout has built under these roots, so the conversion tiles and
        // walls exist but are hidden.
        conversionFloors.gameObject.SetActive(false);
        conversionWalls.gameObject.SetActive(false);
        house.FloorObjects = new[] { floorObjects.gameObject };
        house.WallObjects = new[] { wallObjects.gameObject };
        // the same tiles carry the secondary floor layer
        house.SecondaryFloorObjects = new[] { floorObjects.gameObject };
        house.Conversions = new[] { new ConversionInfo { Conversion = ConversionInfo.Conversions.Bedroom, Walls = new[] { conversionWalls.gameObject }, Floors = new[] { conversionFloors.gameObject }, Cost = 8000 } };

        Transform outside = Root("Outside", true);
        Material slab = Mat("_mtl_concrete");
        // The carport and garage both start at cell 9, 1, and the garage is one cell longer. Each
        // block spans its room's rectangle: the carport covers x 9 to 12 and z 1 to 4.
        GameObject carport = Block("Carport", outside, new Vector3(9, 0, 1), 0, Vector3.zero, new Vector3(3, 0.05f, 3), slab, true);
        GameObject garage = Block("Garage", outside, new Vector3(9, 0, 1), 0, Vector3.zero, new Vector3(3, 0.05f, 4), slab, true);
        // Spans x 1 to 5 and z 9 to 11, the cells of its room {1, 9, 4, 2}.
        GameObject deck = Block("Deck", outside, new Vector3(1, 0, 9), 0, Vector3.zero, new Vector3(4, 0.05f, 2), Mat("_mtl_deck"), true);

        List<RoomData> rooms = new List<RoomData>();
        foreach (int[] r in MainRooms) rooms.Add(Room(r, S.None));
        rooms[HallwayIndex].SpecialType = S.Hallway;
        // The carport is owned from the start; buying the garage removes rooms of the carport
        // type.
        RoomData carportRoom = Room(new[] { 9, 1, 3, 3 }, S.Small_Carport);
        carportRoom.PurchasedAtStart = true;
        carportRoom.LinkedGameObjects = new[] { carport };
        RoomData garageRoom = Room(new[] { 9, 1, 3, 4 }, S.Large_Garage);
        garageRoom.ExtensionCost = 15000;
        // Only the garage sets an extension value.
        garageRoom.ExtensionValue = 22000;
        garageRoom.LinkedGameObjects = new[] { garage };
        garageRoom.RemoveRoomsOfType = new[] { S.Small_Carport };
        RoomData deckRoom = Room(new[] { 1, 9, 4, 2 }, S.Large_Deck);
        deckRoom.ExtensionCost = 6000;
        deckRoom.LinkedGameObjects = new[] { deck };
        rooms.Add(carportRoom);
        rooms.Add(garageRoom);
        rooms.Add(deckRoom);
        foreach (int[] r in ConversionRooms)
        {
            // A reference comparison: only the hallway entry reused from MainRooms becomes a
            // hallway.
            RoomData c = Room(r, r == MainRooms[HallwayIndex] ? S.Hallway : S.None);
            c.ConversionType = ConversionInfo.Conversions.Bedroom;
            rooms.Add(c);
        }
        house.Rooms = rooms.ToArray();
    }

    static RoomData Room(int[] r, S type)
    {
        // One rectangle per room, taking x, y, width and length in that order.
        return new RoomData { SpecialType = type, Rectangles = new[] { new RoomRectangle { GridX = r[0], GridY = r[1], Width = r[2], Length = r[3] } } };
    }

    // floor tiles and wall slices as HouseConfiguration looks for them: a tile for cell (x, y) sits at (x, 0, y + 1) and
    // covers the cell; a slice along x at (x, 0, y) turned 270, one along z at (x, 0, y + 1) turned 0
    static void Layout(int[][] rects, Transform floorRoot, Transform wallRoot)
    {
        // Every cell along a rectangle's bottom and top edges gets an "h" slice, and every cell
        // along its left and right edges a "v" slice. The made set keeps one slice per edge cell
        // within a call, so rooms {1, 1, 4, 4} and {5, 1, 4, 4} share the wall along x 5. The set
        // is local to the call, so the conversion layout gets its own copies.
        HashSet<string> made = new HashSet<string>();
        Material floor = Mat("_mtl_floor_chipboard"), wall = Mat("_mtl_wall_old");
        // A slice is 0.1 thick and 0.4 high, and runs one cell along its local z from -1 to 0.
        Vector3 min = new Vector3(-0.05f, 0, -1), max = new Vector3(0.05f, 0.4f, 0);
        foreach (int[] r in rects)
        {
            for (int x = r[0]; x < r[0] + r[2]; x++)
                for (int y = r[1]; y < r[1] + r[3]; y++)
                {
                    GameObject tile = GameObject.CreatePrimitive(PrimitiveType.Quad);
                    tile.name = "tile_" + x + "_" + y;
                    // The quad's corners span x 0 to 1 and z -1 to 0. Placed at (x, 0, y + 1), the
                    // tile covers x to x + 1 and z from y to y + 1, so cell (2, 3) sits at (2, 0,
                    // 4).
                    tile.GetComponent<MeshFilter>().sharedMesh.vertices = new[] { new Vector3(0, 0, -1), new Vector3(1, 0, 0), new Vector3(1, 0, -1), new Vector3(0, 0, 0) };
                    tile.renderer.sharedMaterial = floor;
                    tile.transform.parent = floorRoot;
                    tile.transform.localPosition = new Vector3(x, 0, y + 1);
                }
            for (int x = r[0]; x < r[0] + r[2]; x++)
                foreach (int y in new[] { r[1], r[1] + r[3] })
                    if (made.Add("h" + x + "_" + y)) Block("wall_h_" + x + "_" + y, wallRoot, new Vector3(x, 0, y), 270, min, max, wall, true);
            for (int y = r[1]; y < r[1] + r[3]; y++)
                foreach (int x in new[] { r[0], r[0] + r[2] })
                    if (made.Add("v" + x + "_" + y)) Block("wall_v_" + x + "_" + y, wallRoot, new Vector3(x, 0, y + 1), 0, min, max, wall, true);
        }
    }
}
