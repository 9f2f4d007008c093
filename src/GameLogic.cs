/*
 * Runs the house-decorating scene as a single Unity component. It keeps the player's money and
 * bonus points with a ledger of pending costs, which Spend pays off. It rebuilds the shop's
 * buttons whenever the shop state changes, and turns mouse, touch and keyboard input into clicks,
 * furniture drags, painting, camera pans, turns and zoom. Each frame, Update refreshes the pointer
 * positions and the UI panels, then runs the input steps. LateUpdate eases the camera onto its
 * current target, lays out newly made shop buttons and keeps the camera pivot inside the house
 * bounds. Awake sets the static Current instance that NumberInfo reads.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Awake assigns the static Current, so an instance that wakes later replaces an earlier one for
/// every GameLogic.Current lookup.
/// </summary>
public class GameLogic : MonoBehaviour
{
	/// <summary>
	/// Sponsor-category event names: the category constant is the first argument to sendEventHit
	/// and the others are passed as the action.
	/// </summary>
	public const string AnalyticsSponsor = "Sponsor";
	public const string AnalyticsSponsorEnteredDraw = "Successfully entered draw";
	public const string AnalyticsSponsorCollectedBonusPoints = "Collected Bonus Points";
	public const string AnalyticsSponsorSpentBonusPoints = "Spent Bonus Points";
	public const string AnalyticsSponsorOpenedCarTab = "Opened car tab";
	public const string AnalyticsSponsorMessageFromNatasha = "Message from Rosalind";
	public const string AnalyticsSponsorChoseRightCar = "Chose correct car";
	public const string AnalyticsSponsorAuction = "Went to auction";
	public const string AnalyticsSponsorOpenedWatchShowLink = "Opened 'Watch Show' link";
	public const string AnalyticsSponsorClickedEnterDraw = "Clicked enter draw";
	public const string AnalyticsSponsorClickedCompetition = "Clicked competition";

	/// <summary>
	/// Event names grouped under the Activity category, in the same category-then-action shape as
	/// the sponsor group.
	/// </summary>
	public const string AnalyticsActivity = "Activity";
	public const string AnalyticsActivityChallangeMode = "Challenge Mode";
	public const string AnalyticsActivityStartedMyFirstHomeMode = "Started My First Home Mode";
	public const string AnalyticsActivityMyHomeFurnishings = "My First Home Mode Furnishings";
	public const string AnalyticsActivityProfit = "Sale Profit earned";
	public const string AnalyticsActivitySalePrice = "Sale Price";
	public const string AnalyticsActivityMarketing = "Sale Marketing";
	public const string AnalyticsActivityMarketingBar = "Sale Marketing Bar";
	public const string AnalyticsActivitySpendingMoney = "Sale Spending money";
	public const string AnalyticsActivityFurnishings = "Sale Furnishings";
	public const string AnalyticsActivityStyleStars = "Sale Style Stars";
	public const string AnalyticsActivityExtensions = "Sale Extensions";

	/// <summary>
	/// Shop-category event names, sent from the shop tab setter, the purchase delegates and
	/// OnHomeValueClick.
	/// </summary>
	public const string AnalyticsShop = "Shop";
	public const string AnalyticsShopTabs = "Selected Tab";
	public const string AnalyticsShopPurchasedFurniture = "Purchased furniture";
	public const string AnalyticsShopPurchasedWall = "Purchased wall";
	public const string AnalyticsShopPurchasedFloor = "Purchased floor";
	public const string AnalyticsShopPurchasedExtension = "Purchased extension";
	public const string AnalyticsShopPurchasedUpgrades = "Purchased upgrade";
	public const string AnalyticsShopHomeValue = "Home Value screen opened";


	/// <summary>
	/// Number of AudioSources that PlaySound rotates through, so up to four clips can overlap; a
	/// fifth call reuses the oldest channel and cuts it off.
	/// </summary>
	private const int Channels = 4;
	/// <summary>
	/// Seconds after the last registered click within which a second release counts as
	/// DoubleClicked in updateMouseState.
	/// </summary>
	private const float DoubleClickTime = 0.5f;
	[HideInInspector]
	public float MouseDragThreshold = 10f;
	/// <summary>
	/// Length in seconds of the camera ease in LateUpdate, where the camera's local pose goes from
	/// its captured start to the target's origin.
	/// </summary>
	private const float maxEaseTime = 0.3f;

	private const int WorldSizeX = 30;
	private const int WorldSizeY = 30;
	public int DebugAuctionAmount = 0;

	private SocialManager _socialManager;

	/// <summary>
	/// Adds the SocialManager component on first access. Update reads ShowWatermark and State every
	/// frame outside auction mode, so in practice it exists from the first such frame.
	/// </summary>
	private SocialManager SocialManager
	{
		get
		{
            if (_socialManager == null)
            {
                _socialManager = gameObject.AddComponent<SocialManager>();
            }
			return _socialManager;
		}
	}


	/// <summary>
	/// Index of the next AudioSource that PlaySound uses; it wraps modulo Channels.
	/// </summary>
	private int _currentChannel;
	/// <summary>
	/// Entries stay null until Awake adds the AudioSource components.
	/// </summary>
	private AudioSource[] AudioSources = new AudioSource[Channels];

	/// <summary>
	/// Kept apart from the rotating effect channels, so auction music is not cut off by PlaySound.
	/// </summary>
	[HideInInspector]
	public AudioSource AuctionAudioSource;

	public AudioClip AudioAuctionMusic;
	public AudioClip AudioAuctionRotate;
	public AudioClip AudioAuctionSold;
	public AudioClip AudioBonus;
	public AudioClip AudioBuilding;
	public AudioClip AudioCash;
	public AudioClip AudioComplete;
	public AudioClip AudioError;
	public AudioClip AudioFlooring;
	public AudioClip AudioPainting;
	public AudioClip AudioRotate;
	public AudioClip AudioTrash;
	public GameObject GameGUI;
	/// <summary>
	/// Backing store used only outside My First Home mode; in that mode the balance lives in
	/// DataManager.
	/// </summary>
	private int _spendingMoney;
    private int _bonusPoints;

    private FloorData _selectedFloor;
	private WallData _selectedWall;
	public GameObject EffectBonus;
	public GameObject EffectMarketing;
	public GameObject CarIcon;
	public Shader FloorShader;
	public Shader ForegroundShader;
	public RawImage BonusImage;
	public Texture[] BonusSprites;
	public AnimationClip BonusAnimationClip;
	public GameObject ImpactEffect;
	public Sprite NumberGreenImage;
	public Sprite NumberNotGreenImage;
	public GameObject NumberBathroomGameObject;
	public GameObject NumberBedroomGameObject;
	public GameObject NumberCarGameObject;
	public NumberInfo NumberBathroom;
	public NumberInfo NumberBedroom;
	public NumberInfo NumberCar;

	public ButtonInfo[] ShopButtons;
	[HideInInspector]
	public CarData CurrentShopCar;
	[HideInInspector]
	public CarData SelectedCar;
	public bool IsCarSelected;

    /// <summary>
    /// Wraps a number badge: a child named "Text" shows the value, and the badge's own Image swaps
    /// between the green and non-green sprites held on GameLogic.Current, so SetNumber needs
    /// Current to be set.
    /// </summary>
    public class NumberInfo
    {
        private Text Text;
        private Image Image;

		public NumberInfo(GameObject source)
        {
            // Looks up the child by the exact name "Text"; the badge object must have that child
            // and an Image component.
            Text = source.transform.Find("Text").GetComponent<Text>();
            Image = source.GetComponent<Image>();
        }

        public void SetNumber(int number, bool green)
        {
            Text.text = number.ToString();
            if (green)
            {
                Image.sprite = GameLogic.Current.NumberGreenImage;
            }
            else
            {
                Image.sprite = GameLogic.Current.NumberNotGreenImage;
            }
        }
    }
    [HideInInspector]
    public float LastClickTime;
    /// <summary>
    /// Countdown for the room recount. LateUpdate calls RoomCount when it goes below zero and then
    /// adds one second, so the recount runs about once a second.
    /// </summary>
    private float CalculateTimer;
    [HideInInspector]
    public MouseStates MouseState = MouseStates.None;
    [HideInInspector]
    public Vector3 MouseClickOrigin;
    /// <summary>
    /// Set in Awake; other code and NumberInfo reach this component through it.
    /// </summary>
    public static GameLogic Current;

    /// <summary>
    /// Routes the money balance to DataManager in My First Home mode and to the private field
    /// otherwise, so both modes share the same get and set calls.
    /// </summary>
    public int SpendingMoney
    {
        get
        {
            return HouseConfiguration.Current.MyFirstHomeMode ? DataManager.SpendingMoney : _spendingMoney;
        }
        set
        {
            if (HouseConfiguration.Current.MyFirstHomeMode)
            {
                DataManager.SpendingMoney = value;
            }
            else
            {
                _spendingMoney = value;
            }


        }


    }

    /// <summary>
    /// The change is measured against the current balance before the new value is stored, and
    /// analytics gets the size of the change. For example, 10 to 25 sends Collected with 15; 25 to
    /// 20 sends Spent with 5; an unchanged value sends nothing.
    /// </summary>
    public int BonusPoints
    {
        get
        {
            return HouseConfiguration.Current.MyFirstHomeMode ? DataManager.BonusPoints : _bonusPoints;
        }
        set
        {
            int diff = value - BonusPoints;
            if (diff > 0)
            {
                GoogleUniversalAnalytics.Instance.sendEventHit(AnalyticsSponsor, AnalyticsSponsorCollectedBonusPoints, string.Empty, diff);

            }
            else if (diff < 0)
            {
                GoogleUniversalAnalytics.Instance.sendEventHit(AnalyticsSponsor, AnalyticsSponsorSpentBonusPoints, string.Empty, -diff);
            }

            if (HouseConfiguration.Current.MyFirstHomeMode)
            {
                DataManager.BonusPoints = value;
            }
            else
            {
                _bonusPoints = value;
            }
        }
    }

    /// <summary>
    /// Checks that money already pending plus the new amount stays within the balance. With
    /// SpendingMoney 1,000 and OwedAmount 700, an amount of 300 passes and 400 fails. A negative
    /// amount, a refund difference, passes whenever the pending total already fits.
    /// </summary>
    public bool CanAddOwedAmount(int amount)
    {
        return OwedAmount + amount <= SpendingMoney;
    }

    /// <summary>
    /// Money for purchases placed but not yet paid. The balance is reduced only when Spend runs.
    /// </summary>
    public int OwedAmount { get; set; }

    public bool CanAddOwedBPAmount(int bpamount)
    {
        return OwedBPAmount + bpamount <= BonusPoints;
    }

    /// <summary>
    /// Bonus points pending in the same way as OwedAmount, paid off by Spend.
    /// </summary>
    public int OwedBPAmount { get; set; }

    /// <summary>
    /// Pays off the ledger: both balances go down by the pending totals, the totals go to zero and
    /// the house is saved. The deductions go through the properties, so a point deduction sends the
    /// Spent analytics event.
    /// </summary>
    public void Spend()
    {
        SpendingMoney -= OwedAmount;
        BonusPoints -= OwedBPAmount;
        OwedAmount = 0;
        OwedBPAmount = 0;
        HouseConfiguration.Current.Serialise();
    }

    /// <summary>
    /// Choosing a floor to paint clears the furniture selection, so painting and furniture
    /// selection never both hold. Setting null leaves the furniture selection as it is.
    /// </summary>
    public FloorData SelectedFloor
    {
        get { return _selectedFloor; }
        set
        {
            if (value != null)
            {
                Furniture.Selected = null;
            }
            _selectedFloor = value;
        }
    }

    /// <summary>
    /// Same rule as SelectedFloor: a non-null wall clears Furniture.Selected.
    /// </summary>
    public WallData SelectedWall
    {
        get { return _selectedWall; }
        set
        {
            if (value != null)
            {
                Furniture.Selected = null;
            }
            _selectedWall = value;
        }
    }



	/// <summary>
	/// Takes Camera.main on first use and caches it; if the cached camera is destroyed, Unity's
	/// null check makes the next access look it up again.
	/// </summary>
	public Camera Camera
	{
		get
		{
			if (_camera == null)
			{
				_camera = Camera.main;
			}
			return _camera;
		}
	}

	/// <summary>
	/// The object the camera is parented to in LateUpdate. Pans and turns act on its parent, which
	/// is the pivot the camera orbits.
	/// </summary>
	public GameObject CurrentCameraTarget
	{
		get { return OrthographicMode ? OrthographicCameraPos : PerspectiveCameraPos; }
	}

	/// <summary>
	/// When the value changes, moves the current pivot to the middle of the house, shifted along x
	/// by UpstairsOffset when going upstairs. For HouseSizeX 10 and HouseSizeY 8, the pivot goes to
	/// x 5 (or 5 plus the offset) and z 4. Only the pivot of the current camera mode moves.
	/// </summary>
	public bool UpstairsMode
	{
		get { return _upstairsMode; }
		set
		{
			if (_upstairsMode == value) return;
			Vector3 pos = CurrentCameraTarget.transform.parent.position;
			int offs = value ? HouseConfiguration.UpstairsOffset : 0;
			pos.x = HouseConfiguration.Current.HouseSizeX / 2 + offs;
            pos.z = HouseConfiguration.Current.HouseSizeY / 2;
            CurrentCameraTarget.transform.parent.position = pos;
            _upstairsMode = value;
		}
	}

	/// <summary>
	/// Resetting easeTime makes LateUpdate capture the camera's present pose and ease over 0.3 s
	/// onto the newly selected target, so switching modes does not jump.
	/// </summary>
	public bool OrthographicMode
	{
		get { return _orthographicMode; }
		set
		{
			easeTime = 0;
			_orthographicMode = value;
		}
	}

	public bool IsDragging
	{
		get;
		set;
	}

	public bool TakingScreenshot
	{
		get;
		set;
	}

	private bool OptionsPressed
	{
		get;
		set;
	}

	/// <summary>
	/// Clamps to 0..1 and places both camera targets from that value. The perspective target sits
	/// back 7.5 + 10 × value units along its view line: 7.5 at 0, 10 at the starting 0.25 and 17.5
	/// at 1. The orthographic target's height is 8 + 8 × value, from 8 to 16. Update reassigns the
	/// value every frame, so these poses are restored each frame.
	/// </summary>
	private float ZoomLevel
	{
		get { return _zoomLevel; }
		set
		{
			value = Mathf.Clamp(value, 0f, 1f);
			// The world rotation is set first so that rotation × offset is a vector pitched 54°
			// with no yaw. Applied as a local position, it is turned by the pivot's yaw, and the
			// local angles are then set to the same pitch relative to the pivot.
			PerspectiveCameraPos.transform.eulerAngles = new Vector3(54f, 0f, 0f);
			PerspectiveCameraPos.transform.localPosition = PerspectiveCameraPos.transform.rotation *
			                                               new Vector3(0f, 0f, -7.5f + -(5.0f + 5.0f) * value);
			PerspectiveCameraPos.transform.localEulerAngles = new Vector3(54f, 0f, 0f);


			Vector3 newPos = OrthographicCameraPos.transform.position;
			newPos.y = 8f + 8f * value;
			OrthographicCameraPos.transform.position = newPos;
			_zoomLevel = value;
		}
	}

	/// <summary>
	/// Member names must match the ShopButtons names and the furniture data's ProperTabName
	/// exactly, because both are turned into states with the case-sensitive Enum.Parse. The default
	/// setter branch compares names with furniture tab names ignoring case and surrounding spaces.
	/// </summary>
	public enum ShopState
	{
		None,
		Shop,
		Bathroom,
		Bedroom,
		Car,
		Extensions,
		Floor,
		Garden,
		Kitchen,
		Laundry,
		Lounge,
		Outdoor,
		Walls,
		Upgrade,
		CarColour,
        TEST
	}

    /// <summary>
    /// Every assignment rebuilds the shop, even one that repeats the current value. Setting the
    /// same value is how callers refresh the button list. The old state is still in _ShopState
    /// until the last line, so the checks below compare it with the incoming value.
    /// </summary>
    public ShopState CurrentShopState
    {
        get { return _ShopState; }
        set
        {
            // Analytics counts only real moves into a content tab; refreshes, the top-level Shop
            // and closing are not sent.
            if (value != _ShopState && value != ShopState.Shop && value != ShopState.None)
            {
                GoogleUniversalAnalytics.Instance.sendEventHit(AnalyticsShop, AnalyticsShopTabs, value.ToString(), 1);
            }
            // Any tab change or refresh drops the floor or wall chosen for painting, so a click
            // after leaving a paint tab does not paint.
            SelectedFloor = null;
            SelectedWall = null;
            ButtonInfo[] buttons = null;

            // ImmediateBackOut turns a single return to the top-level shop into closing the shop,
            // then clears itself.
            if (ImmediateBackOut && value == ShopState.Shop)
            {
                value = ShopState.None;
                ImmediateBackOut = false;
            }

            // Backing out of the colour list goes back to the car list rather than to the
            // top-level shop.
            if (_ShopState == ShopState.CarColour && value == ShopState.Shop)
            {
                value = ShopState.Car;
            }

            // Moving to another tab first pays for and deselects the current furniture through
            // AcceptFurniture. Entering Upgrade is left out because the upgrade list is built from
            // the piece still selected.
            if (value != _ShopState && value != ShopState.Upgrade)
            {
                AcceptFurniture();
            }
            // The car whose colours are shown survives only into CarColour; any other state
            // forgets it.
            if (value != ShopState.CarColour)
            {
                CurrentShopCar = null;
            }
            switch (value)
            {
                case ShopState.Shop:
                    ShopPanelText.text = "Decorate your home";
                    // The vanishing point is shifted only when the shop opens from the closed
                    // state. The None branch undoes it by resetting the projection matrix.
                    if (_ShopState == ShopState.None)
                    {
                        VanishingPoint.SetVanishingPoint(Camera,
                            new Vector2(Screen.width / (float)Screen.height * -0.02f, 0.0f));
                    }
                    SetShopPanelState(true);
                    List<ButtonInfo> shopList = new List<ButtonInfo>();
                    // Buttons named "TEST" are left out of the top-level list.
                    foreach (ButtonInfo info in ShopButtons)
                    {
                        if (info.Name == "TEST")
                        {
                            continue;
                        }
                        shopList.Add(info);
                    }

                    GenerateShopButtons(shopList.ToArray());
                    break;

                case ShopState.None:
                    Camera.ResetProjectionMatrix();
                    break;
                case ShopState.Extensions:
                    UpstairsMode = false;
					List<ButtonInfo> extensionsList = new List<ButtonInfo>();
					// Lists only rooms that have a special type and are not outside areas,
					// hallways or balconies, and skips rooms already owned at the start.
					foreach (RoomData current in HouseConfiguration.Current.Rooms)
                    {
                        if (current.SpecialType == RoomData.SpecialTypes.None || current.SpecialType == RoomData.SpecialTypes.Outside || current.SpecialType == RoomData.SpecialTypes.Hallway || current.SpecialType == RoomData.SpecialTypes.Balcony || current.PurchasedAtStart)
                        {
                            continue;
                        }
                        // A local copy for each loop pass, so each button's delegate works on its
                        // own room.
                        RoomData thisroom = current;
                        Texture icon = FurnitureLibrary.Current.DefaultExtensionIcon;
                        if (FurnitureLibrary.Current.ExtensionIconsDictionary.ContainsKey(current.SpecialType))
                        {
                            icon = FurnitureLibrary.Current.ExtensionIconsDictionary[current.SpecialType];
                        }

                        // The "C0" format uses the current culture's currency symbol with no
                        // decimal places.
                        ButtonInfo buttonInfo = new ButtonInfo
                            {
                                Cost = thisroom.ExtensionCost.ToString("C0"),
                                Texture = icon,
                                Call = delegate
                                    {
									    GoogleUniversalAnalytics.Instance.sendEventHit(AnalyticsShop,AnalyticsShopPurchasedExtension, thisroom.SpecialType.ToString(), 1);
                                        // Centres the pivot on the room: its midpoint at ground
                                        // height when it has no linked objects, otherwise the
                                        // midpoint of the first linked object.
                                        if (thisroom.LinkedGameObjects.Length == 0)
                                        {
                                            Vector3 midPoint = thisroom.MidPoint;
                                            PerspectiveCameraPos.transform.parent.position = new Vector3(midPoint.x, 0, midPoint.z);
                                        }
                                        else
                                        {
                                            PerspectiveCameraPos.transform.parent.position = Functions.GetMidPoint(thisroom.LinkedGameObjects[0]);
                                        }

                                        // The check needs headroom only for the difference over
                                        // the extension already recorded in PurchasedExtension.
                                        // With 50,000 recorded and this room at 80,000, it asks
                                        // CanAddOwedAmount(30,000). Rooms that are already enabled
                                        // skip the check.
                                        int costDelta = 0;

                                        if (HouseConfiguration.Current.PurchasedExtension != null)
                                        {
                                            costDelta += HouseConfiguration.Current.PurchasedExtension.ExtensionCost;
                                        }
                                        if (!thisroom.GetEnabled() && !CanAddOwedAmount(thisroom.ExtensionCost - costDelta))
                                        {
                                            CharacterLibrary.Current.TriggerEvent(CharacterEvent.OtherEvents.OutOfMoney, true, thisroom.ProperName);
                                            return;
                                        }

                                        PlaySound(AudioBuilding);
                                        HouseConfiguration.Current.RejectChanges();
                                        if (!thisroom.GetEnabled())
                                        {
                                            thisroom.SetEnabled(true);
                                        }
                                        thisroom.Accepted = false;
                                        // The refresh rebuilds the extension list; the state is
                                        // unchanged, so no AcceptFurniture runs and no tab event
                                        // is sent.
                                        CurrentShopState = CurrentShopState;
                                        HouseConfiguration.Current.IsDirty = true;
                                        RefreshObjectPanel(thisroom);
                                        // Recorded last, so the next extension click subtracts
                                        // this room's cost in its check.
                                        HouseConfiguration.Current.PurchasedExtension = thisroom;
                                    }
                            };
                        buttonInfo.Name = current.ProperName;
                        extensionsList.Add(buttonInfo);
                    }
                    extensionsList.Sort(new System.Comparison<ButtonInfo>((b1, b2) => { return b1.Name.CompareTo(b2.Name); }));
                    GenerateShopButtons(extensionsList.ToArray());
                    break;
                case ShopState.Car:
                    UpstairsMode = false;
                    GoogleUniversalAnalytics.Instance.sendEventHit(AnalyticsSponsor, AnalyticsSponsorOpenedCarTab, string.Empty, 1);
                    // Moves the pivot to the car before listing the models.
                    PerspectiveCameraPos.transform.parent.position = HouseConfiguration.Current.CarObject.transform.position;
                    buttons = new ButtonInfo[FurnitureLibrary.Current.Cars.Count];
                    for (int i = 0; i < FurnitureLibrary.Current.Cars.Count; i++)
                    {
                        CarData car = FurnitureLibrary.Current.Cars[i];
                        // Each model button keeps its own car from the loop pass and opens that
                        // car's colour list.
                        buttons[i] = new ButtonInfo
                            {
                                Name = car.Name,
                                Oversized = true,
                                Texture = car.Icon,
                                Call = delegate
                                    {
										CurrentShopCar = car;
										CurrentShopState = ShopState.CarColour;
                                    }
                            };
                    }
                    GenerateShopButtons(buttons);
                    break;
                case ShopState.CarColour:
                    // With no car chosen, the setter returns before _ShopState is updated, so the
                    // previous state stays. The clearing and accepting steps above have already
                    // run.
                    if (CurrentShopCar == null) return;
                    buttons = new ButtonInfo[CurrentShopCar.Colours.Count];
                    for (int i = 0; i < CurrentShopCar.Colours.Count; i++)
                    {
                        CarColourData car = CurrentShopCar.Colours[i];
                        // A local copy for each loop pass, so each colour button applies its own
                        // texture.
                        Texture texture = car.Icon;
                        buttons[i] = new ButtonInfo
                            {
                                Name = car.Name,
                                Texture = car.Icon,
                                Oversized = true,
                                Call = delegate
                                    {
                                        // Changes the texture on the shared material, so every
                                        // renderer using that material shows the new colour.
                                        HouseConfiguration.Current.CarObject.renderer.sharedMaterial.mainTexture = texture;
                                        SelectedCar = CurrentShopCar;
                                        IsCarSelected = true;
                                    }
                            };
                    }
                    GenerateShopButtons(buttons);

                    break;
                // Floor buttons are toggles: the handler acts only when a toggle turns on, and
                // SelectedFloor then waits for a click in paint().
                case ShopState.Floor:
					List<ButtonInfo> floorList = new List<ButtonInfo>();
					for (int i = 0; i < FurnitureLibrary.Current.Floors.Count; i++)
                    {
                        FloorData floor = FurnitureLibrary.Current.Floors[i];
                        // Floors of the NonShop type are kept out of the shop.
                        if (floor.Type == FloorData.FloorType.NonShop) continue;
                        floorList.Add(new ButtonInfo
                            {
                                Name = floor.Name,
                                Texture = floor.Icon,
                                Cost = floor.FormattedCost,
                                ToggleCall = (selected) =>
                                {
                                    if (selected)
                                    {
                                        GoogleUniversalAnalytics.Instance.sendEventHit(AnalyticsShop, AnalyticsShopPurchasedFloor, floor.Material.name, 1);
                                        SelectedFloor = floor;
                                    }
                                }
                            });
                    }
                    GenerateShopButtons(floorList.ToArray());
                    break;
				case ShopState.Walls:
					List<ButtonInfo> wallList = new List<ButtonInfo>();
					for (int i = 0; i < FurnitureLibrary.Current.Walls.Count; i++)
					{
						WallData wall = FurnitureLibrary.Current.Walls[i];
						// Walls flagged NoShop are kept out of the shop, in the same way as
						// NonShop floors.
						if (wall.NoShop) continue;
						wallList.Add(new ButtonInfo
							{
								Name = wall.Name,
								Texture = wall.Icon,
								Cost = wall.FormattedCost,
								ToggleCall = (selected) =>
								{
									if (selected)
									{
										GoogleUniversalAnalytics.Instance.sendEventHit(AnalyticsShop,AnalyticsShopPurchasedWall, wall.Material.name, 1);
										Debug.Log("SELECTED WALL:" + wall.Name);
										SelectedWall = wall;
									}
								}
							});
					}
					GenerateShopButtons(wallList.ToArray());
					break;
                // Lists variations of the selected piece. Each purchase replaces the piece through
                // AddOrReplaceFurnitureItem and then reopens this state.
                case ShopState.Upgrade:
                    ShopPanelText.text = "Variations";

                    if (Furniture.Selected == null)
                    {
                        Debug.LogWarning("Furniture has been unselected?");
                        break;
                    }
                    // A piece with no variations sends the shop back to the top level. The inner
                    // assignment has already stored Shop, so the return keeps this call from
                    // overwriting it with Upgrade.
                    if (Furniture.Selected.Root.Data.Upgrades.Count == 0)
                    {
                        CurrentShopState = ShopState.Shop;
                        return;
                    }

                    List<ButtonInfo> upgradeList = new List<ButtonInfo>();

                    foreach (GameObject upgrade in Furniture.Selected.Root.Data.Upgrades)
                    {
                        // Variations are matched to shop data by object name; names with no match
                        // get no button.
                        FurnitureItemData item = FurnitureLibrary.Find(upgrade.name);

                        if (item == null)
                        {
                            continue;
                        }

                        upgradeList.Add(new ButtonInfo
                            {
                                Name = item.Name,
                                Cost = item.FormattedCost,
                                Texture = item.Icon,
                                Call = delegate
                                    {
                                        if (!TryBuyFurniture(item))
                                        {
                                            return;
                                        }
                                        GoogleUniversalAnalytics.Instance.sendEventHit(AnalyticsShop, AnalyticsShopPurchasedUpgrades, item.GameObject.name, 1);
                                        Furniture newFurn = Furniture.AddOrReplaceFurnitureItem(item, true);
                                        newFurn.IsNew = true;
                                        // Setting Upgrade again rebuilds the list from whatever
                                        // Furniture.Selected is after the add or replace.
                                        CurrentShopState = ShopState.Upgrade;
                                    }
                            });
                    }

                    GenerateShopButtons(upgradeList.ToArray());

                    break;
                // Any other state is a furniture category: the tab whose name matches the state,
                // ignoring case and surrounding spaces, supplies the items.
                default:
                    ShopPanelText.text = value.ToString();
                    List<ButtonInfo> newList = new List<ButtonInfo>();
                    string currValString = value.ToString().Trim().ToLower();
                    foreach (FurnitureTab tab in FurnitureLibrary.Current.FurnitureTabs)
                    {
                        if (tab.Name.Trim().ToLower() != currValString) continue;

                        // Finds the room of this type nearest the pivot and moves the pivot to its
                        // midpoint, but not when upstairs. Zero serves as "none found", so a room
                        // whose midpoint is exactly at the pivot is not chosen.
                        Vector3 vec = Vector3.zero;
                        float dist = 0f;
                        foreach (RoomData room in HouseConfiguration.Current.Rooms)
                        {
                            if (room.RoomType.ToString().ToLower().Trim() == currValString)
                            {
                                float distToRoom = (PerspectiveCameraPos.transform.parent.position - room.MidPoint).magnitude;
                                if (dist == 0f || distToRoom < dist)
                                {
                                    dist = distToRoom;
                                    vec = room.MidPoint;
                                }
                            }
                        }

                        if (dist > 0 && !UpstairsMode)
                        {
                            PerspectiveCameraPos.transform.parent.position = vec;
                        }

                        foreach (FurnitureType ftype in tab.Type)
                        {
                            foreach (FurnitureItemData item in ftype.Items)
                            {
                                // Items flagged NoShop are left out.
                                if (item.NoShop) continue;

                                FurnitureItemData thisItem = item;
                                newList.Add(new ButtonInfo
                                                {
                                                    Name = thisItem.Name,
                                                    Cost = thisItem.FormattedCost,
                                                    Texture = thisItem.Icon,
                                                    Call = delegate
                                                        {
                                                            // A failed purchase stops here; TryBuyFurniture has
                                                            // already raised the out-of-money or out-of-points
                                                            // event.
                                                            if (!TryBuyFurniture(thisItem))
                                                            {
                                                                return;
                                                            }

                                                            GoogleUniversalAnalytics.Instance.sendEventHit(AnalyticsShop, AnalyticsShopPurchasedFurniture, thisItem.GameObject.name, 1);
                                                            Furniture newFurn = Furniture.AddOrReplaceFurnitureItem(thisItem, true);
                                                            newFurn.IsNew = true;
                                                            // After placing the new piece, opens its variations
                                                            // if it has any; otherwise UpgradeFurniture returns
                                                            // and the tab stays.
                                                            UpgradeFurniture();
                                                        }
                                                });
                            }
                        }
                    }

                    GenerateShopButtons(newList.ToArray());
                    break;
            }
            // Stored only now, so every branch above could compare the old state with the incoming
            // one.
            _ShopState = value;
        }
    }

    /// <summary>
    /// Records the price of a purchase in the pending ledger when it fits. Items with bonus points
    /// are priced in points, the rest in money. The check needs headroom only for the difference
    /// from the currently selected piece: with the selection at 300 and the item at 500, 200 of
    /// headroom is needed. On success, the ledger adds the item's full price.
    /// </summary>
    private bool TryBuyFurniture(FurnitureItemData item)
    {
        int omoney = 0;
        int opoint = 0;
        if (Furniture.Selected != null)
        {
            omoney = Furniture.Selected.Root.Data.Cost;
            opoint = Furniture.Selected.Root.Data.BonusPoints;
        }
        if (item.BonusPoints > 0)
        {
            if (!CanAddOwedBPAmount(item.BonusPoints - opoint))
            {
                CharacterLibrary.Current.TriggerEvent(CharacterEvent.OtherEvents.OutOfPoints, true, item.Name);
                return false;
            }
            OwedBPAmount += item.BonusPoints;

        }
        else
        {
            if (!CanAddOwedAmount(item.Cost - omoney))
            {
                CharacterLibrary.Current.TriggerEvent(CharacterEvent.OtherEvents.OutOfMoney, true, item.Name);
                return false;
            }
            OwedAmount += item.Cost;

        }
        return true;
    }

    /// <summary>
    /// The shop starts closed; Awake does not assign this through the setter.
    /// </summary>
    private ShopState _ShopState = ShopState.None;
    public ColorBlock NormalColor;
    public ColorBlock SelectedColor;
    public GameObject GridBase;
    /// <summary>
    /// Set while BackFromUpgradeMenu changes the state. The setter's AcceptFurniture calls
    /// BackFromUpgradeMenu again, and this flag makes that inner call return at once.
    /// </summary>
    private bool backingup;

    /// <summary>
    /// Widens the toolbar by 130 to fit the camera button and moves the stairs button 120 to the
    /// right. The toolbar gets another 130 only when the house has an upstairs, and the stairs
    /// button is then shown.
    /// </summary>
    private void Start()
    {
        RectTransform baseRect = Toolbar.GetComponent<RectTransform>();
        Vector2 sizeDelta = baseRect.sizeDelta;
        sizeDelta.x += 130;
        baseRect.sizeDelta = sizeDelta;
        ToolbarCameraButton.SetActive(true);

        ToolbarStairsButton.transform.localPosition += new Vector3(120, 0, 0);
        if (HouseConfiguration.Current.HasUpstairs)
        {
            sizeDelta.x += 130;
            baseRect.sizeDelta = sizeDelta;
            ToolbarStairsButton.SetActive(true);
        }



    }

    /// <summary>
    /// Sets up the badge wrappers, audio, the static instance, the shop button callbacks, the UI
    /// areas that block world input and the camera rig. Current is assigned after the NumberInfo
    /// wrappers are made; SetNumber needs it.
    /// </summary>
    private void Awake()
    {
        NumberBathroom = new NumberInfo(NumberBathroomGameObject);
        NumberBedroom = new NumberInfo(NumberBedroomGameObject);
        NumberCar = new NumberInfo(NumberCarGameObject);


        RefreshAudioState();

        Current = this;
        OrthographicMode = false;
        BaseToggle.SetActive(false);
        BaseButton.SetActive(false);

        // Each channel is its own AudioSource on this object, so PlaySound can overlap clips.
        for (int i = 0; i < Channels; i++)
        {
            AudioSources[i] = gameObject.AddComponent<AudioSource>();
        }
        AuctionAudioSource = gameObject.AddComponent<AudioSource>();

        GameGUI.SetActive(true);

        // Each top-level shop button opens the state named like the button. Enum.Parse throws if a
        // name is not a ShopState member.
        foreach (ButtonInfo info in ShopButtons)
        {
            string linkedState = info.Name;
            info.Call = delegate
                            {
                                CurrentShopState = (ShopState)Enum.Parse(typeof(ShopState), linkedState);
                            };
        }

        // Screen areas where the pointer must not act on the world. Update cancels input on frames
        // when the pointer is over any of them that is active.
        UIRectTransforms.Add(ObjectPanel.GetComponent<RectTransform>());
        UIRectTransforms.Add(ShopPanel.GetComponent<RectTransform>());
        UIRectTransforms.Add(HomeValuePanel.GetComponent<RectTransform>());
        UIRectTransforms.Add(Character.GetComponent<RectTransform>());
        UIRectTransforms.Add(OptionsPanel.GetComponent<RectTransform>());

        // Each toolbar child is added as a blocking area too.
        foreach (RectTransform rect in Toolbar.transform)
        {
            UIRectTransforms.Add(rect);
        }

        // Builds the camera rig from the scene camera. The pivot goes where the camera's forward
        // ray meets the ground plane and takes the camera's yaw. The camera is then parented to
        // the perspective target with a zero local offset, and ZoomLevel and LateUpdate take over
        // its pose from there.
        Ray r = new Ray(UnityEngine.Camera.main.transform.position, UnityEngine.Camera.main.transform.forward);
        float dist = 0;
        Ground.Raycast(r, out dist);
        PerspectiveCameraPos.transform.parent.position = r.GetPoint(dist);
        PerspectiveCameraPos.transform.parent.eulerAngles = new Vector3(PerspectiveCameraPos.transform.parent.eulerAngles.x, UnityEngine.Camera.main.transform.eulerAngles.y, PerspectiveCameraPos.transform.parent.eulerAngles.z);
        PerspectiveCameraPos.transform.localPosition = Vector3.zero;
        PerspectiveCameraPos.transform.localEulerAngles = Vector3.zero;
        UnityEngine.Camera.main.transform.parent = PerspectiveCameraPos.transform;
        UnityEngine.Camera.main.transform.localPosition = Vector3.zero;
        UnityEngine.Camera.main.transform.localRotation = Quaternion.identity;


    }

    [HideInInspector]
    public GameObject RoomCompletePopup;
    public GameObject RoomCompletePopupPrefab;

    /// <summary>
    /// Recounts rooms, then shows a fresh popup, removing any earlier one so only one is shown. It
    /// shows one star per whole star of the room: with Stars at 2, Star1 and Star2 show and Star3
    /// stays hidden.
    /// </summary>
    public void CompletePopup(RoomData room)
    {
        HouseConfiguration.Current.RoomCount();
        if (RoomCompletePopup != null)
        {
            Destroy(RoomCompletePopup);
        }
        PlaySound(AudioComplete);
        RoomCompletePopup = Instantiate(RoomCompletePopupPrefab) as GameObject;
        RoomCompletePopup.transform.SetParent(GameGUI.transform, false);
        RoomCompletePopup.transform.Find("Star1").gameObject.SetActive(room.Stars >= 1);
        RoomCompletePopup.transform.Find("Star2").gameObject.SetActive(room.Stars >= 2);
        RoomCompletePopup.transform.Find("Star3").gameObject.SetActive(room.Stars >= 3);
        RoomCompletePopup.transform.Find("RoomName").GetComponent<Text>().text = room.ProperName + " Renovated!";
        RoomCompletePopup.transform.Find("StyleText").GetComponent<Text>().text = room.StarText;
    }

    public Image CharacterPortrait;
    public GameObject AuctionPanel;
    public GameObject AuctionBar;
    public GameObject AuctionGradient;
    public Text AuctionStateText;
    public Text AuctionBidText;
    public Text AuctionValuationText;
    public Text AuctionSpendText;
    public GameObject AuctionGoing;
    public GameObject AuctionSold;
    public Text RoomNameText;
    public Text RoomStyleText;
    public Text RoomCountText;
    public Image Star1;
    public Image Star2;
    public Image Star3;
    public Image Star1BG;
    public Image Star2BG;
    public Image Star3BG;
    public GameObject RotateFurnitureButton;
    public GameObject UpgradeFurnitureButton;
    public Text WallFloorText;
    public RectTransform ShopPanelMask;
    public RectTransform ShopPanelScrollArea;
    public RectTransform BackgroundScrollArea;
    public GameObject BaseButton;
    public GameObject BaseToggle;

    public bool SFXOff { get; set; }

    /// <summary>
    /// Plays on the next channel in turn. When sound effects are off, the channel does not advance.
    /// </summary>
    public void PlaySound(AudioClip clip)
    {
        if (SFXOff) return;
        AudioSources[_currentChannel].clip = clip;
        AudioSources[_currentChannel].Play();
        _currentChannel = (_currentChannel + 1) % Channels;
    }

    private GameObject CreateQuad(float x, float y)
    {
        GameObject quad = GameObject.CreatePrimitive(PrimitiveType.Quad);
        quad.transform.position = Functions.GridToWorld(new Vector2(x, y));
        quad.transform.parent = _houseMesh.transform;
        return quad;
    }


    private Camera _camera;
    public GameObject PerspectiveCameraPos;
    public GameObject OrthographicCameraPos;
    private float _zoomLevel = 0.25f;
    private bool _upstairsMode;
    private bool _orthographicMode;
    private Vector3 startPos;
    private Quaternion startRot;
    private float easeTime;
    private GameObject _houseMesh;
    private Vector3 _newPos = Vector3.zero;



    /// <summary>
    /// Recalculates the room before reading its name, star text and star count. Rooms with a
    /// special type show no stars and no style text.
    /// </summary>
    public void RefreshObjectPanel(RoomData room)
    {
        if (room == null) return;
        room.recalculate();
        RoomNameText.text = room.ProperName;
        RoomStyleText.text = room.StarText;
        if (room.SpecialType != RoomData.SpecialTypes.None)
        {
            Star1.gameObject.SetActive(false);
            Star2.gameObject.SetActive(false);
            Star3.gameObject.SetActive(false);
            Star1BG.gameObject.SetActive(false);
            Star2BG.gameObject.SetActive(false);
            Star3BG.gameObject.SetActive(false);
            RoomStyleText.text = string.Empty;
            return;
        }
        // Each star position shows either the filled star or its background. With Stars at 2,
        // Star1 and Star2 are filled and Star3BG is shown.
        Star1.gameObject.SetActive(room.Stars >= 1);
        Star2.gameObject.SetActive(room.Stars >= 2);
        Star3.gameObject.SetActive(room.Stars >= 3);
        Star1BG.gameObject.SetActive(room.Stars < 1);
        Star2BG.gameObject.SetActive(room.Stars < 2);
        Star3BG.gameObject.SetActive(room.Stars < 3);
    }

    private Ray _ray;
    private float _rayDistance;

    /// <summary>
    /// The tabs where edits change the house itself rather than a single piece of furniture, so
    /// they are accepted or rejected as a whole.
    /// </summary>
    public bool WallFloorExtensionActive
    {
        get { return CurrentShopState == ShopState.Walls || CurrentShopState == ShopState.Floor || CurrentShopState == ShopState.Extensions; }
    }

    /// <summary>
    /// Commits the pending change. On wall, floor or extension tabs with unsaved house edits, it
    /// accepts the edits and pays, and that ends it. Otherwise it pays for the selected piece, runs
    /// first-purchase effects, leaves the upgrade menu and clears the selection. Without a
    /// selection it does nothing past hiding the button highlights.
    /// </summary>
    public void AcceptFurniture()
    {
        ResetSelectState();

        if (WallFloorExtensionActive && HouseConfiguration.Current.IsDirty)
        {
            HouseConfiguration.Current.AcceptChanges();
            Spend();
            return;
        }

        if (Furniture.Selected == null)
        {
            return;
        }

        // Pays before the selection is cleared below; the ledger already holds this piece's price
        // from TryBuyFurniture.
        Spend();

        if (Furniture.Selected.IsNew)
        {
            PlaySound(AudioCash);
            Furniture.Selected.IsNew = false;
            // A new piece bought with money has an even chance of spawning a bonus-points icon at
            // its underlay; pieces priced in points never do.
            if (Furniture.Selected.Root.Data.BonusPoints == 0 && UnityEngine.Random.value > 0.5f)
            {
                InteractiveIcon.Create<BonusPointsIcon>(Furniture.Selected.Underlay.transform.position);
            }
        }

        // Must run before the selection is cleared, because it reads the selected piece's tab name
        // to know where to go back to.
        BackFromUpgradeMenu();
        Furniture.Selected = null;
        // Any placement can complete a room, so every room is checked.
        foreach (RoomData room in HouseConfiguration.Current.Rooms)
        {
            room.CheckCompleted(true);
        }
    }

    /// <summary>
    /// Leaves the variations list for the category tab the selected piece belongs to. It does
    /// nothing without a selection, outside Upgrade or while already backing out.
    /// </summary>
    private void BackFromUpgradeMenu()
    {
        if (Furniture.Selected == null || CurrentShopState != ShopState.Upgrade || backingup)
        {
            return;
        }

        // The tab name must be a ShopState member name, or Enum.Parse throws.
        ShopState previousState = (ShopState) Enum.Parse(typeof (ShopState), Furniture.Selected.Root.Data.ProperTabName);
        backingup = true;
        CurrentShopState = previousState;
        backingup = false;
    }

    /// <summary>
    /// Only turns the click AudioSource on or off; PlaySound checks SFXOff itself on every call.
    /// </summary>
    private void RefreshAudioState()
    {
        if (SFXOff)
        {
            ClickSource.enabled = false;
        }
        else
        {
            ClickSource.enabled = true;
        }
    }


    public AudioSource ClickSource;


    public Toggle AudioSFXToggle;

    public void ButtonSFXPressed()
    {
        SFXOff = !SFXOff;
        RefreshAudioState();
    }

    public void ButtonResetTipsPressed() { CharacterLibrary.Current.ResetTips(true); }

    public void ButtonOptionsPressed()
    {
        OptionsPressed = true;
    }

    public void ButtonOptionsBackPressed()
    {
        OptionsPressed = false;
    }

    public void ButtonScreenshotPressed()
    {
        SocialManager.ClosePopups();
        TakingScreenshot = true;
    }

    public void ButtonCloseScreenshotPressed()
    {
        TakingScreenshot = false;
    }

    public void ButtonSocialPressed()
    {
        SocialManager.ButtonSocialPressed();
    }

    public void ButtonFacebookScreenshotPressed()
    {
        SocialManager.State = SocialManager.States.FacebookScreenshotReq;
    }
    public void ButtonTwitterScreenshotPressed()
    {
        SocialManager.State = SocialManager.States.TwitterScreenshotReq;
    }

    public void ButtonGalleryScreenshotPressed()
    {

        SocialManager.State = SocialManager.States.GalleryScreenshotReq;
    }

    public void ButtonCameraFinished()
    {
        SocialManager.State = SocialManager.States.None;
        SocialManager.ClosePopups();
    }

    public void ButtonUpstairsPressed()
    {
        UpstairsMode = !UpstairsMode;
    }

    public void ButtonMenuPressed()
    {
        // Saves the house before asking the loader to switch to the menu level.
        HouseConfiguration.Current.Serialise();
        LoadingManager.Level = LoadingManager.LevelMenu;
    }

    public void ButtonSavePressed()
    {
        HouseConfiguration.Current.Serialise();
        OptionsPressed = false;
    }

    /// <summary>
    /// Opens the variations of the selected piece when it has any. From a closed shop it goes
    /// through Shop first. That step changes state, so AcceptFurniture runs and clears
    /// Furniture.Selected; the selection is saved and put back so Upgrade can list it. Entering
    /// Upgrade skips AcceptFurniture.
    /// </summary>
    public void UpgradeFurniture()
    {
        if (Furniture.Selected == null || Furniture.Selected.Root.Data.Upgrades.Count == 0)
        {
            return;
        }

        if (CurrentShopState == ShopState.None)
        {
            Furniture selected = Furniture.Selected;
            CurrentShopState = ShopState.Shop;
            Furniture.Selected = selected;
        }
        CurrentShopState = ShopState.Upgrade;
    }

    public GameObject ObjectPanel;
    public GameObject TrayOutline;
    public GameObject Toolbar;
    public GameObject MoneyPanel;
    public GameObject ToolbarStairsButton;
    public GameObject ToolbarCameraButton;
    public GameObject CameraPanel;
    public GameObject CameraButtons;
    public GameObject CameraAlert;
    public GameObject CameraPopup;
    public GameObject CameraUploading;
    public GameObject CameraWatermark;

    [HideInInspector]
    public bool ObjectPanelActive;
    public GameObject ShopPanel;
    public Text ShopPanelText;
    public GameObject ShopPanelForeground;
    public GameObject ShopPanelButton;
    public GameObject HomeValuePanel;
    public GameObject OptionsPanel;
    public GameObject MarketingPanel;
    public GameObject MyHomePanel;
    [HideInInspector]
    public bool HomeValueClicked;
    [HideInInspector]
    public bool HomeValueAuctionClicked;
    [HideInInspector]
    public bool ImmediateBackOut;
    public GameObject HomeValueAuctionButton;
    public GameObject HomeValueNotYetButton;
    public GameObject HomeValueGoButton;
    [HideInInspector]
    public bool AuctionMode;
    public RectTransform HomeValueMarketAppealBar;
    public RectTransform HomeValueMarketAppealBG;

    public GameObject HomeValueStar1;
    public GameObject HomeValueStar15;
    public GameObject HomeValueStar2;
    public GameObject HomeValueStar25;
    public GameObject HomeValueStar3;
    public GameObject HouseStar1;
    public GameObject HouseStar15;
    public GameObject HouseStar2;
    public GameObject HouseStar25;
    public GameObject HouseStar3;
    public Text HomeValueText;
    public Text HomeValueMarketText;
    public Text HomeValueBreakdown;
    public Text HomeValueLabel;
    public Text HomeValueSpending;
    public Text SpendingMoneyText;
    public Text BonusPointsText;
  
    public GameObject Character;

    /// <summary>
    /// Arrow keys turn the current pivot and change zoom every frame while held, scaled by
    /// Functions.KeyAxis. Delete acts like the discard button.
    /// </summary>
    private void keyboardNavigation()
    {
        GameObject targetPos = PerspectiveCameraPos;
        if (OrthographicMode)
        {
            targetPos = OrthographicCameraPos;
        }

        targetPos.transform.parent.Rotate(0, Functions.KeyAxis(KeyCode.LeftArrow, KeyCode.RightArrow) * 1, 0);
        ZoomLevel += Functions.KeyAxis(KeyCode.UpArrow, KeyCode.DownArrow) * 0.01f;


        if (Input.GetKeyDown(KeyCode.Delete))
        {
            DestroyFurniture();
        }
    }

    /// <summary>
    /// Works only while the object panel is shown. With house edits pending on a wall, floor or
    /// extension tab, it rejects them and rebuilds the tab. Otherwise it removes the selected piece
    /// and rechecks room completion.
    /// </summary>
    public void DestroyFurniture()
    {
        if (!ObjectPanel.activeSelf) return;
        print("DESTROY");
        ResetSelectState();

        if (WallFloorExtensionActive && HouseConfiguration.Current.IsDirty)
        {
            PlaySound(AudioTrash);
            HouseConfiguration.Current.RejectChanges();
            // Setting the same state rebuilds the tab's buttons after the house edits are
            // reverted.
            CurrentShopState = CurrentShopState;
            Spend();
            return;
        }
        if (Furniture.Selected == null)
        {
            return;
        }

        // Kept in a local because BackFromUpgradeMenu changes the shop state. The setter then
        // calls AcceptFurniture, which clears Furniture.Selected before the piece is destroyed.
        Furniture furn = Furniture.Selected;

        BackFromUpgradeMenu();

        PlaySound(AudioTrash);
        furn.DestroyThis(true);
        Spend();
        foreach (RoomData room in HouseConfiguration.Current.Rooms)
        {
            room.CheckCompleted(true);
        }
    }

    public void RotateFurniture()
    {
        if (Furniture.Selected == null)
        {
            return;
        }
        PlaySound(AudioRotate);
        Furniture.Selected.Turn();
    }

    /// <summary>
    /// Applies the chosen floor or wall to the room under the pointer. A hit on furniture or a
    /// floor uses that object's room. A wall uses the room on its facing side. Misses and walls
    /// with no room on that side do nothing.
    /// </summary>
    private void paint()
    {
        if (SelectedFloor == null && SelectedWall == null)
        {
            return;
        }
        _ray = Camera.ScreenPointToRay(Input.mousePosition);
        if (!Physics.Raycast(_ray, out HitInfo))
        {
            return;
        }

        Furniture furniture = HitInfo.collider.GetComponent<Furniture>();
        if (furniture != null && furniture.Room != null)
        {
            if (SelectedFloor != null)
            {
                furniture.Room.PurchaseFloor(SelectedFloor);
            }
            if (SelectedWall != null)
            {
                furniture.Room.PurchaseWall(SelectedWall);
            }

            return;
        }

        Floor floor = HitInfo.collider.GetComponent<Floor>();
        if (floor != null)
        {
            if (SelectedFloor != null)
            {
                floor.Room.PurchaseFloor(SelectedFloor);
            }
            if (SelectedWall != null)
            {
                floor.Room.PurchaseWall(SelectedWall);
            }
            return;
        }

        Wall wall = HitInfo.collider.GetComponent<Wall>();
        if (wall != null)
        {
            RoomData room = wall.BackRoom;
            // FacingFront picks the front room, otherwise the back room is used; a null room there
            // (for example the house's outside) is ignored.
            if (wall.FacingFront)
            {
                room = wall.FrontRoom;
            }
            if (room == null)
            {
                return;
            }

            if (SelectedFloor != null)
            {
                room.PurchaseFloor(SelectedFloor);
            }
            if (SelectedWall != null)
            {
                room.PurchaseWall(SelectedWall);
            }
            return;
        }
    }

    /// <summary>
    /// Clicked and DoubleClicked last a single Update: updateMouseState turns both back to None on
    /// its next call.
    /// </summary>
    [HideInInspector]
    public enum MouseStates
    {
        None,
        Down,
        Clicked,
        Held,
        DoubleClicked,
    }

    /// <summary>
    /// Pointer state machine. A press in None records the origin and goes to Down. Moving more than
    /// MouseDragThreshold while pressed goes to Held, which lasts until release. Releasing from
    /// Down gives Clicked and stamps the time if more than 0.5 s has passed since the last stamp,
    /// otherwise DoubleClicked. The stamp is not renewed on a double click, so several quick
    /// releases within 0.5 s of one click all count as double clicks.
    /// </summary>
    private void updateMouseState()
    {
        switch (MouseState)
        {
            case MouseStates.Clicked:
                MouseState = MouseStates.None;
                break;
            case MouseStates.DoubleClicked:
                MouseState = MouseStates.None;
                break;
            case MouseStates.Held:
                if (!Input.GetMouseButton(0))
                {
                    MouseState = MouseStates.None;
                }
                break;
            case MouseStates.None:
                if (Input.GetMouseButton(0))
                {
                    MouseClickOrigin = Input.mousePosition;
                    MouseState = MouseStates.Down;
                }
                break;
            case MouseStates.Down:
                if (Input.GetMouseButton(0))
                {
                    if ((Input.mousePosition - MouseClickOrigin).magnitude > MouseDragThreshold)
                    {
                        MouseState = MouseStates.Held;
                    }
                }
                else
                {
                    if (Time.time > LastClickTime + DoubleClickTime)
                    {
                        MouseState = MouseStates.Clicked;
                        LastClickTime = Time.time;
                    }
                    else
                    {
                        MouseState = MouseStates.DoubleClicked;
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Static and shared by paint and moveFurniture; each overwrites it with its own raycast.
    /// </summary>
    private static RaycastHit HitInfo;

    /// <summary>
    /// Handles furniture with the pointer. A click first goes to a visible on-screen icon under the
    /// pointer; if there is none, it selects or turns the piece hit. Held on the selected piece
    /// starts a drag that moves its parent by the ground-plane delta. Releasing snaps it to the
    /// grid by the total rounded offset.
    /// </summary>
    private void moveFurniture()
    {
        if (TakingScreenshot)
        {
            return;
        }

        if (MouseState == MouseStates.Clicked)
        {
            InteractiveIcon[] icons = FindObjectsOfType<InteractiveIcon>();
            foreach (InteractiveIcon icon in icons)
            {
                if (icon.IconImage == null)
                {
                    continue;
                }
                if (icon.IconImage.enabled)
                {
                    if (Functions.GetScreenCoords(icon.IconImage.rectTransform).Contains(MousePos2))
                    {
                        icon.OnClick();
                        return;
                    }
                }
            }

            Furniture oldSelected = Furniture.Selected;

            _ray = Camera.ScreenPointToRay(Input.mousePosition);

            if (Physics.Raycast(_ray, out HitInfo))
            {
                Furniture clickedFurniture = HitInfo.collider.GetComponent<Furniture>();
                if (clickedFurniture != null)
                {
                    // A click on a different piece while one is selected does nothing; the current
                    // one must be accepted or discarded first.
                    if (Furniture.Selected == null)
                    {
                        Furniture.Selected = clickedFurniture;
                    }
                    else if (Furniture.Selected == clickedFurniture)
                    {
                        Furniture.Selected.Turn();
                    }
                }

				CarIcon clickedCarIcon = HitInfo.collider.GetComponent<CarIcon>();
				if (clickedCarIcon != null && IsCarSelected)
				{
					// Going through Shop and then Car opens the car list even when Car or
					// CarColour is already open, because coming from CarColour the Shop step is
					// itself redirected to Car.
					CurrentShopState = ShopState.Shop;
					CurrentShopState = ShopState.Car;
				}

            }
        }

        if (MouseState == MouseStates.Held)
        {
            if (!IsDragging && Furniture.Selected != null)
            {
                _ray = Camera.ScreenPointToRay(Input.mousePosition);
                if (Physics.Raycast(_ray, out HitInfo))
                {
                    Furniture clickedFurniture = HitInfo.collider.GetComponent<Furniture>();
                    if (clickedFurniture != null && clickedFurniture == Furniture.Selected)
                    {
                        // The drag starts where the ray meets the ground plane, and the same point
                        // is kept as the origin for the snap on release.
                        if (!IsDragging && Ground.Raycast(_ray, out _rayDistance))
                        {
                            DragPoint = _ray.GetPoint(_rayDistance);
                            OriginalDragPoint = DragPoint;
                            IsDragging = true;
                        }
                    }
                }
            }
            // Moves the piece by how far the ground point moved since the last frame, so it
            // follows the pointer. If the selection is lost or the ground is missed, the drag
            // stops without a snap.
            if (IsDragging && Furniture.Selected != null && Ground.Raycast(_ray, out _rayDistance))
            {

                Vector3 vec = _ray.GetPoint(_rayDistance) - DragPoint;
                Furniture.Selected.Parent.position += vec;
                DragPoint = _ray.GetPoint(_rayDistance);
            }
            else
            {
                IsDragging = false;
            }
        }

        if (MouseState == MouseStates.None && IsDragging)
        {
            // Rounds the total ground offset to whole grid cells. A drag from x 2.2, z 3.1 to x
            // 4.9, z 2.4 gives relX = round(2.7) = 3 and relY = round(-0.7) = -1.
            int relX = Mathf.RoundToInt(DragPoint.x - OriginalDragPoint.x);
            int relY = Mathf.RoundToInt(DragPoint.z - OriginalDragPoint.z);
            if (Furniture.Selected != null)
            {
                Furniture.Selected.Snap(Furniture.Selected.Root.GridX + relX, Furniture.Selected.Root.GridY + relY);
            }

            IsDragging = false;
        }
    }

    /// <summary>
    /// A horizontal plane at height 0.5; every pointer-to-world conversion intersects rays with it.
    /// </summary>
    public Plane Ground = new Plane(Vector3.up, new Vector3(0f, 0.5f, 0f));
    private Vector3 MousePos3 = Vector3.zero;
    private Vector2 MousePos2 = Vector2.zero;
    private Vector2 OldMousePos2 = Vector2.zero;
    private Vector3 OldMousePos3 = Vector3.zero;
    [HideInInspector]
    public Vector3 DragPoint = Vector3.zero;
    [HideInInspector]
    public Vector3 OriginalDragPoint = Vector3.zero;

    /// <summary>
    /// With no furniture drag active: a double click on empty space centres the perspective pivot
    /// on the ground point, Held pans, the right button turns the pivot by 0.1° per pixel moved,
    /// and the scroll wheel changes zoom.
    /// </summary>
    private void mouseNavigation()
    {
        if (IsDragging)
        {
            return;
        }

        if (MouseState == MouseStates.DoubleClicked && Furniture.Selected == null)
        {
            PerspectiveCameraPos.transform.parent.position = MousePos3;
            RefreshMousePosState();
        }
        if (MouseState == MouseStates.Held)
        {
            // Shifting the pivot by minus the ground delta keeps the ground point under the
            // cursor. The position is refreshed right after, so the delta stored for next frame is
            // measured from the moved camera and the pan does not feed back on itself.
            CurrentCameraTarget.transform.parent.position -= MousePos3 - OldMousePos3;
            RefreshMousePosState();
        }

        if (Input.GetMouseButton(1))
        {
            GameObject targetPos = PerspectiveCameraPos;
            if (OrthographicMode)
            {
                targetPos = OrthographicCameraPos;
            }

            targetPos.transform.parent.Rotate(0, (MousePos2.x - OldMousePos2.x) * 0.1f, 0);
        }
        ZoomLevel += Input.GetAxis("Mouse ScrollWheel");
    }

    private int lastTouchCount;
    /// <summary>
    /// Touch version of mouseNavigation. A frame where the touch count changes is skipped, so
    /// lifting or adding a finger does not produce a jump from mismatched points.
    /// </summary>
    private void touchNavigation()
    {
        if (IsDragging)
        {
            return;
        }

        if (lastTouchCount != Input.touchCount)
        {
            lastTouchCount = Input.touchCount;
            return;
        }
        lastTouchCount = Input.touchCount;

        if (MouseState == MouseStates.DoubleClicked && Input.touchCount == 1 && Furniture.Selected == null)
        {
            PerspectiveCameraPos.transform.parent.position = MousePos3;
            RefreshMousePosState();
        }
        if (MouseState == MouseStates.Held && Input.touchCount == 1 && lastTouchCount == 1)
        {
            CurrentCameraTarget.transform.parent.position -= MousePos3 - OldMousePos3;
            RefreshMousePosState();
        }

        // UpdateTouch runs before the deltas are read, and SetNewPoints stores the baseline for
        // the next frame. A positive zoom delta lowers ZoomLevel and brings the camera closer.
        ETouch.UpdateTouch(Camera, Ground);
        if (ETouch.ZoomDelta != 0f)
        {
            ZoomLevel += ETouch.ZoomDelta * -0.1f;
        }
        if (ETouch.AngleDelta != 0f)
        {
            CurrentCameraTarget.transform.parent.Rotate(0, (ETouch.AngleDelta), 0);
        }
        ETouch.SetNewPoints(Camera, Ground);
    }

    private List<RectTransform> UIRectTransforms = new List<RectTransform>();


    /// <summary>
    /// Walks a button's whole hierarchy and sets each RectTransform's width. Children named
    /// Background and Checkmark get width 0, children named Oversize, Pricetag and BonusPts keep
    /// their width, and every other object gets the button's width.
    /// </summary>
    private static void FixButtonChildenTransforms(float width, Transform parent)
    {
        RectTransform rect = parent.GetComponent<RectTransform>();
        if (rect.gameObject.name == "Background" || rect.gameObject.name == "Checkmark")
        {
            rect.sizeDelta = new Vector2(0, rect.sizeDelta.y);
        }
        else if (rect.gameObject.name != "Oversize" && rect.gameObject.name != "Pricetag" && rect.gameObject.name != "BonusPts")
        {
            rect.sizeDelta = new Vector2(width, rect.sizeDelta.y);
        }
        foreach (Transform child in parent)
        {
            FixButtonChildenTransforms(width, child);
        }
    }

    /// <summary>
    /// Set by GenerateShopButtons so that the next LateUpdate lays out and shows the new buttons
    /// once.
    /// </summary>
    private bool _shopButtonsDirty;

    private void LateUpdate()
    {
        if (IsCarSelected)
        {
            //Hiding car if it is in view for no apparent reason, so setting it back to visible at start of update every time
			HouseConfiguration.Current.CarObject.renderer.enabled = true;
 
        }

        // Calculate runs here every frame, before the camera and layout work.
        DetectTouchMovement.Calculate();

        if (CalculateTimer < 0f)
        {
            HouseConfiguration.Current.RoomCount();
            CalculateTimer += 1f;
        }
        CalculateTimer -= Time.deltaTime;

        // The camera is parented to the current target every frame, so a change of
        // OrthographicMode takes effect on the next LateUpdate.
        Camera.transform.parent = CurrentCameraTarget.transform;

        // When the ease is restarted, the current local pose is captured as the start. The lerp
        // factor is easeTime / 0.3, so after 0.15 s the camera is halfway, and from 0.3 s on it
        // sits exactly on the target.
        if (easeTime == 0f)
        {
            startPos = Camera.transform.localPosition;
            startRot = Camera.transform.localRotation;
        }
        Camera.transform.localPosition = Vector3.Lerp(startPos, Vector3.zero, easeTime / maxEaseTime);
        Camera.transform.localRotation = Quaternion.Lerp(startRot, Quaternion.identity, easeTime / maxEaseTime);
        easeTime = Mathf.Min(easeTime + Time.deltaTime, maxEaseTime);

        if (CurrentShopButtons != null && _shopButtonsDirty)
        {
            _shopButtonsDirty = false;
            for (int i = 0; i < 1; i++)
            {
                // Lays buttons out in up to three rows filled left to right; rows holds the number
                // of columns, ceil(n / 3). With 7 buttons it is 3: buttons 0–2 form row 0, 3–5 row
                // 1 and 6 row 2. With 4 buttons it is 2, and the third row stays empty.
                int rows = Mathf.CeilToInt(CurrentShopButtons.Length / 3f);
                float width = 0;

                for (int ctr = 0; ctr < CurrentShopButtons.Length; ctr++)
                {
                    GameObject go = CurrentShopButtons[ctr];
 
                    int col = ctr % rows;
                    int row = ctr / rows;

                    RectTransform rect = go.GetComponent<RectTransform>();
                    // Each button is made square from its current height. The three rows are
                    // anchored in vertical bands 0.75–0.95, 0.45–0.65 and 0.15–0.35 of the panel.
                    width = rect.rect.height;
                    rect.sizeDelta = new Vector2(width, 1);

                    Vector2 pos = rect.anchoredPosition;
                    pos.y = 0;
                    rect.anchoredPosition = pos;

                    switch (row)
                    {
                        case 0:
                            rect.anchorMax = new Vector2(0, 0.95f);
                            break;
                        case 1:
                            rect.anchorMax = new Vector2(0, 0.65f);
                            break;
                        case 2:
                            rect.anchorMax = new Vector2(0, 0.35f);
                            break;
                    }

                    rect.anchorMin = new Vector2(0, rect.anchorMax.y - 0.2f);

                    FixButtonChildenTransforms(width, go.transform);

                    // Columns are spaced 1.25 button widths apart, after a left margin of a
                    // quarter of the button's rect width.
                    go.transform.localPosition = new Vector3(rect.rect.width * 0.25f + width * 1.25f * col, go.transform.localPosition.y, go.transform.localPosition.z);

                    go.SetActive(true);
                }
                // The scroll area is made wide enough for every column plus a quarter-width
                // margin, so the panel scrolls over all buttons.
                ShopPanelScrollArea.sizeDelta = new Vector2(width * 0.25f + rows * width * 1.25f, ShopPanelScrollArea.sizeDelta.y);
            }


        }


        if (Input.GetKeyDown(KeyCode.Space))
        {
            UpstairsMode = !UpstairsMode;
        }

        // Keeps the pivot inside the house's world bounds: x and z are clamped between the grid
        // corners (0, 0) and (HouseSizeX, HouseSizeY), shifted along x by UpstairsOffset when
        // upstairs.
        Vector3 camTargetPos = CurrentCameraTarget.transform.parent.position;


        int offset = UpstairsMode ? HouseConfiguration.UpstairsOffset : 0;

        Vector3 minWorldCoords = Functions.GridToWorld(offset, 0);
        Vector3 maxWorldCoords = Functions.GridToWorld(HouseConfiguration.Current.HouseSizeX + offset,
                                                       HouseConfiguration.Current.HouseSizeY);

        camTargetPos.x = Mathf.Clamp(camTargetPos.x, minWorldCoords.x, maxWorldCoords.x);
        camTargetPos.z = Mathf.Clamp(camTargetPos.z, minWorldCoords.z, maxWorldCoords.z);

        CurrentCameraTarget.transform.parent.position = camTargetPos;
    }

    /// <summary>
    /// Updates the pointer's screen position and its point on the ground plane. On desktop the
    /// ground point keeps its last value if the ray misses. On mobile the screen position is zero
    /// with no touch, and the ground point is zero unless exactly one finger is down, which also
    /// keeps multi-touch gestures out of the input steps.
    /// </summary>
    private void RefreshMousePosState()
    {
        if (!Application.isMobilePlatform)
        {
            _ray = Camera.ScreenPointToRay(Input.mousePosition);
            if (Ground.Raycast(_ray, out _rayDistance))
            {
                MousePos3 = _ray.GetPoint(_rayDistance);
                MousePos3.y = 0;
            }
            MousePos2 = Input.mousePosition;
        }
        else
        {
            if (Input.touchCount > 0)
            {
                MousePos2 = Input.touches[0].position;
            }
            else
            {
                MousePos2 = Vector2.zero;
            }

            if (Input.touchCount == 1)
            {
                _ray = Camera.ScreenPointToRay(Input.touches[0].position);
                if (Ground.Raycast(_ray, out _rayDistance))
                {
                    MousePos3 = _ray.GetPoint(_rayDistance);
                    MousePos3.y = 0;
                }

            }
            else
            {
                MousePos3 = Vector3.zero;
            }

        }


    }

    /// <summary>
    /// Order each frame: refresh the pointer, stop here in auction mode, refresh texts and panel
    /// visibility, decide whether the pointer may act on the world, handle Escape, run the input
    /// steps, and finally store this frame's pointer positions as the previous ones.
    /// </summary>
    private void Update()
    {
        RefreshMousePosState();

        if (AuctionMode)
        {
            return;
        }

        AuctionPanel.SetActive(false);

        String newline = Environment.NewLine;
        BonusPointsText.text = BonusPoints.ToString();
        SpendingMoneyText.text = SpendingMoney.ToString("C0");
        HomeValueText.text = HouseConfiguration.Current.CalculateHomeValue().ToString("C0");
        // Breakdown lines: base value of 400,000 plus extensions, then furnishings, then three
        // line breaks and the total. With extensions at 50,000 and furnishings at 20,000, it shows
        // 450,000, then 20,000, then 470,000.
        HomeValueBreakdown.text = (400000 + HouseConfiguration.Current.ExtensionsValue).ToString("C0") + newline + HouseConfiguration.Current.FurnishingsValue.ToString("C0") + newline + newline + newline + (400000 + HouseConfiguration.Current.ExtensionsValue + HouseConfiguration.Current.FurnishingsValue).ToString("C0");
        // The spent and remaining amounts appear only in challenge mode with a challenge
        // configuration; spent is the starting allowance minus the balance.
        if (!HouseConfiguration.Current.MyFirstHomeMode && HouseConfiguration.Current.ChallengeConfiguration != null)
            HomeValueSpending.text = (HouseConfiguration.Current.ChallengeConfiguration.SpendingMoney - SpendingMoney).ToString("C0") + newline + SpendingMoney.ToString("C0");
        // Each star object turns on past its own threshold in half-star steps. An average of 1.7
        // passes 0.5, 1 and 1.5 but not 2, so the first three objects of each row are shown.
        HouseStar1.SetActive(HouseConfiguration.Current.StarAverage > 0.5f);
        HouseStar15.SetActive(HouseConfiguration.Current.StarAverage > 1f);
        HouseStar2.SetActive(HouseConfiguration.Current.StarAverage > 1.5f);
        HouseStar25.SetActive(HouseConfiguration.Current.StarAverage > 2f);
        HouseStar3.SetActive(HouseConfiguration.Current.StarAverage > 2.5f);
        HomeValueStar1.SetActive(HouseConfiguration.Current.StarAverage > 0.5f);
        HomeValueStar15.SetActive(HouseConfiguration.Current.StarAverage > 1f);
        HomeValueStar2.SetActive(HouseConfiguration.Current.StarAverage > 1.5f);
        HomeValueStar25.SetActive(HouseConfiguration.Current.StarAverage > 2f);
        HomeValueStar3.SetActive(HouseConfiguration.Current.StarAverage > 2.5f);

        // Reassigning zoom reapplies both camera target poses every frame.
        ZoomLevel = ZoomLevel;
        SetShopPanelState(CurrentShopState != ShopState.None);

        // The accept/discard panel shows while a piece is selected or the house has unsaved edits,
        // unless a character event is running.
        ObjectPanelActive = (Furniture.Selected != null || HouseConfiguration.Current.IsDirty) && CharacterLibrary.CurrentEvent == null;
        Toolbar.SetActive(false);
        OptionsPanel.SetActive(false);
        // The toolbar, or the options panel instead when options are open, shows only when nothing
        // else is open or running.
        if (Furniture.Selected == null && CurrentShopState == ShopState.None && !HomeValueClicked && !ObjectPanelActive && CharacterLibrary.CurrentEvent == null
        && !TakingScreenshot)
        {
            Toolbar.SetActive(!OptionsPressed);
            OptionsPanel.SetActive(OptionsPressed);
        }
        MoneyPanel.SetActive(!TakingScreenshot);
        HomeValuePanel.SetActive(HomeValueClicked);
        HomeValueAuctionButton.SetActive(HomeValueClicked && !HomeValueAuctionClicked);
        HomeValueGoButton.SetActive(HomeValueClicked && HomeValueAuctionClicked);
        HomeValueNotYetButton.SetActive(HomeValueClicked && HomeValueAuctionClicked);
        MarketingPanel.SetActive(!HouseConfiguration.Current.MyFirstHomeMode && HomeValueClicked);
        MyHomePanel.SetActive(HouseConfiguration.Current.MyFirstHomeMode && HomeValueClicked);
        Character.SetActive(CharacterLibrary.CurrentEvent != null);
        CameraPanel.SetActive(TakingScreenshot && !SocialManager.ShowWatermark);
        CameraButtons.SetActive(SocialManager.State == global::SocialManager.States.None);
        CameraWatermark.SetActive(SocialManager.ShowWatermark);

        ObjectPanel.SetActive(ObjectPanelActive);
        TrayOutline.SetActive(ObjectPanelActive);
        WallFloorText.text = OwedAmount.ToString("C0");

        WallFloorText.gameObject.SetActive(Furniture.Selected == null);
        RotateFurnitureButton.SetActive(Furniture.Selected != null);
        UpgradeFurnitureButton.SetActive(Furniture.Selected != null && Furniture.Selected.Root.Data.Upgrades.Count > 0);

        // The pointer may act on the world only when this frame and the previous one both have a
        // position and no character event is running. On mobile, a zero position means no touch.
        bool moved = MousePos2 != Vector2.zero && OldMousePos2 != Vector2.zero && CharacterLibrary.CurrentEvent == null;

        if (moved)
        {
            // The pointer is blocked if it is over an active UI area now or was last frame, so a
            // press that starts or ends on the UI does not pan or select.
            foreach (RectTransform rect in UIRectTransforms)
            {
                if (rect.gameObject.activeInHierarchy)
                {
                    if (Functions.GetScreenCoords(rect).Contains(MousePos2) ||
                        Functions.GetScreenCoords(rect).Contains(OldMousePos2))
                    {
                        moved = false;
                        break;
                    }
                }
            }
        }

        if (SocialManager.State != SocialManager.States.None)
        {
            moved = false;
        }

        // Escape steps back one level: it discards while the object panel shows, closes the
        // top-level shop, backs out of a tab to the top-level shop, and with nothing open toggles
        // the options.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (ObjectPanelActive)
            {
                DestroyFurniture();
            }
            else if (CurrentShopState == ShopState.Shop)
            {
                CurrentShopState = ShopState.None;
            }
            else if (CurrentShopState != ShopState.None)
            {
                CurrentShopState = ShopState.Shop;
            }
            else
            {
                OptionsPressed = !OptionsPressed;
            }
        }

        // The pointer state advances only on frames when input is allowed, so presses over the UI
        // never become clicks. paint runs only on a Clicked frame, before moveFurniture sees the
        // same click.
        if (moved)
        {
            updateMouseState();
            if (MouseState == MouseStates.Clicked)
            {
                paint();
            }
            moveFurniture();

            if (Application.isMobilePlatform)
            {
                touchNavigation();
            }
            else
            {
                keyboardNavigation();
                mouseNavigation();
            }
        }
      


        // Stored after all input steps, so the deltas they use compare against the previous frame.
        OldMousePos2 = MousePos2;
        OldMousePos3 = MousePos3;
    }

    public void SetShopPanelState(bool state)
    {
        ShopPanel.SetActive(state);
        ShopPanelButton.SetActive(state);
        ShopPanelForeground.SetActive(state);
    }

    /// <summary>
    /// Hides the "Selected" highlight on every current shop button; buttons without that child are
    /// skipped.
    /// </summary>
    public void ResetSelectState()
    {
        if (CurrentShopButtons == null)
        {
            return;
        }

        foreach (GameObject button in CurrentShopButtons)
        {
            Transform t = button.transform.Find("Selected");
            if (t == null) continue;
            t.gameObject.SetActive(false);
        }
    }

    private GameObject[] CurrentShopButtons;

    /// <summary>
    /// Replaces the shop's buttons. It destroys the old set, makes a toggle for each entry with a
    /// ToggleCall and a plain button otherwise, and fills in name, image and cost. Every button
    /// ends hidden; the next LateUpdate lays them out and shows them.
    /// </summary>
    public void GenerateShopButtons(ButtonInfo[] buttons)
    {
        if (CurrentShopButtons != null)
        {
            foreach (GameObject go in CurrentShopButtons)
            {
                Destroy(go);
            }
        }
        CurrentShopButtons = new GameObject[buttons.Length];
        _shopButtonsDirty = true;
        for (int ctr = 0; ctr < buttons.Length; ctr++)
        {
            GameObject button = null;
            ButtonInfo info = buttons[ctr];
            // Toggle entries get only the value-changed listener; the highlight and price-tag
            // setup below is done for plain buttons only.
            if (buttons[ctr].ToggleCall != null)
            {
                button = Instantiate(BaseToggle) as GameObject;
                Toggle toggle = button.GetComponent<Toggle>();
                if (toggle != null)
                {
                    toggle.onValueChanged.AddListener(info.ToggleCall);
                }
            }
            else
            {
                button = Instantiate(BaseButton) as GameObject;
                UnityEngine.UI.Button b = button.GetComponent<UnityEngine.UI.Button>();
                if (b != null)
                {
                    b.onClick.AddListener(info.Call);
                }
                // A second listener highlights the pressed button after clearing the highlights on
                // every button.
                b.onClick.AddListener(delegate
                                          {
                                              ResetSelectState();
                                              button.transform.Find("Selected").gameObject.SetActive(true);
                                          });
                // A cost ending in "Pts", such as "150 Pts", hides the money price tag and shows
                // the bonus-points tag instead. An empty cost hides the price tag altogether.
                bool bonusPoints = !string.IsNullOrEmpty(info.Cost) && info.Cost.EndsWith("Pts");
                if (string.IsNullOrEmpty(info.Cost) || bonusPoints)
                {
                    button.transform.Find("Children/Pricetag").gameObject.SetActive(false);
                    if (bonusPoints)
                    {
                        button.transform.Find("Children/BonusPts").gameObject.SetActive(true);
                    }
                }
                button.transform.Find("Selected").gameObject.SetActive(false);
            }
            button.SetActive(true);
            button.transform.SetParent(ShopPanelScrollArea, false);
            Text t = button.GetComponentInChildren<Text>();
            if (t != null)
            {
                t.text = info.Name;
            }
            RawImage i = button.GetComponentInChildren<RawImage>();
            if (i != null)
            {
                // Oversized entries put the texture on the regular image and on the "Oversize"
                // image, which is enabled and made the button's click target.
                if (info.Oversized)
                {
                    i.texture = info.Texture;
                    i = button.transform.Find("Oversize").GetComponent<RawImage>();
                    if (i != null)
                    {
                        i.enabled = true;
                        i.texture = info.Texture;
                        button.GetComponent<UnityEngine.UI.Button>().targetGraphic = i;
                    }
                }
                else
                {
                    i.texture = info.Texture;
                }
            }
            foreach (Text moneyText in button.transform.Find("Children/Money").gameObject.GetComponentsInChildren<Text>())
            {
                moneyText.text = info.Cost;
            }

            CurrentShopButtons[ctr] = button;
            // Hidden until LateUpdate has positioned it, so it never shows unplaced.
            button.SetActive(false);
        }
    }

    /// <summary>
    /// These flags are read by Update, which shows the home value panel and picks which of its
    /// buttons appear.
    /// </summary>
    public void OnHomeValueClick()
    {
        HomeValueClicked = true;
        GoogleUniversalAnalytics.Instance.sendEventHit(AnalyticsShop, AnalyticsShopHomeValue, string.Empty, 1);
    }

    public void OnHomeValueClosedClick()
    {
        HomeValueClicked = false;
        HomeValueAuctionClicked = false;
    }

    /// <summary>
    /// Asking to go to auction switches the panel to its Go and Not Yet buttons and has the
    /// character library check the auction list.
    /// </summary>
    public void OnHomeValueAuctionClicked()
    {
        HomeValueAuctionClicked = true;
        CharacterLibrary.Current.CheckAuctionList();
    }

    public void OnHomeValueNotYetClicked()
    {
        HomeValueAuctionClicked = false;
    }

    /// <summary>
    /// Entering auction mode makes Update return early every frame, so the normal panels and input
    /// stop updating. Ambient sound, when an object named "sound ambiance" exists, is stopped and
    /// the auction music starts on its own AudioSource. The valuation text shows the fixed base
    /// value of 400,000, and the spend text shows the starting allowance minus the balance.
    /// </summary>
    public void OnHomeValueGoClicked()
    {
        AuctionMode = true;
        GoogleUniversalAnalytics.Instance.sendEventHit(AnalyticsSponsor, AnalyticsSponsorAuction, string.Empty, 1);
        GameObject ambience = GameObject.Find("sound ambiance");
        if (ambience != null)
        {
            ambience.GetComponent<AudioSource>().Stop();
        }
        AuctionAudioSource.clip = AudioAuctionMusic;
        AuctionAudioSource.Play();
        AuctionValuationText.text = (400000).ToString("C0");
        AuctionSpendText.text = (HouseConfiguration.Current.ChallengeConfiguration.SpendingMoney - SpendingMoney).ToString("C0");
    }

    public void OnShopClick()
    {
        CurrentShopState = ShopState.Shop;
    }

    /// <summary>
    /// The close button steps back one level: it closes the top-level shop, leaves variations for
    /// the piece's own tab, and from any other tab returns to the top-level shop.
    /// </summary>
    public void OnShopClosedClick()
    {
        switch (CurrentShopState)
        {

            case ShopState.Shop:
                CurrentShopState = ShopState.None;
                break;
            case ShopState.Upgrade:
                BackFromUpgradeMenu();
                break;
            default:
                CurrentShopState = ShopState.Shop;
                break;
        }
    }
}
