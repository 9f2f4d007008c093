/*
 * Drives the main menu. A vertical panel eases toward one of three heights chosen by Target, and a
 * parallax background and the camera follow it. The two mode buttons rebuild a horizontal row of
 * house cards from the challenge library. Each card's buttons store the chosen configuration in
 * static fields and set LoadingManager.Level. EnterDraw validates a competition form and only
 * raises a flag; Update then posts the form and a coroutine handles the reply. Update also counts
 * down the static Profit display and treats Escape as a step back.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Groups the object, image and sprite of one challenge button.
/// </summary>
public class ChallengeConfigurationButton
{
    public GameObject GameObject;
    public Image Image;
    public Sprite Sprite;
}

public class Menu : MonoBehaviour
{
    /// <summary>
    /// Horizontal spacing between house cards. It is also the x of the first card and one spare
    /// slot of panel width.
    /// </summary>
    private const int basePosition = 800;

    /// <summary>
    /// When set before the menu loads, Awake snaps the panel to the second height and skips the
    /// unlock pass.
    /// </summary>
    public static bool StartHalfway;
    /// <summary>
    /// Update counts this down toward zero. While it is positive it is shown as property-mode cash
    /// and subtracted from the first-home cash.
    /// </summary>
    public static int Profit;

    [HideInInspector]
    public List<ChallengeConfigurationButton> ChallengeConfigurationButtons = new List<ChallengeConfigurationButton>(); 

    //cam movement stuff
    public GameObject Background;
    private Vector3 panelRectPosition;
    public GameObject Parallax1, Parallax2, Parallax3;
    private float parallaxPos;
    private float parallaxHPos;
    
    [HideInInspector]
    public RectTransform PanelRect;
    /// <summary>
    /// Level1Position is the panel's starting y. The other two are recomputed every frame from the
    /// screen height and their multipliers.
    /// </summary>
    private float Level1Position, Level2Position, Level3Position;
    public float Level2PositionMultiplier, Level3PositionMultiplier, LerpFactor, CameraMovementScale;
    public ScrollRect HousesPanelScrollRect;

    //menu panels
    public GameObject Panel;
    public GameObject HousePanel;
    public GameObject HouseButtonTemplate;
    public GameObject Buttons;
    public GameObject AlertPanel, ThanksPanel;
    public GameObject DrawButton, DrawPanel, DrawPanel2, MessageText, ScreenshotText;
    public Toggle TickBox;
    public Text EmailAddress, FlyBuys1, FlyBuys2, FlyBuys3, PhoneNumber;
    public Text PropertyModeCash, MyFirstHomeCash;
    
    //heading graphics
    public GameObject PropertyModeHeading, MyFirstHomeHeading;

    public Text MyFirstHomeSubheading;

    private GameObject SelectedDescriptionBox;
    private RectTransform SelectedDescriptionButton;

    /// <summary>
    /// EnterDraw sets this after validation, and the next Update consumes it to send the entry.
    /// </summary>
    private bool enteringDraw;

    void Awake()
    {
        DrawPanel.SetActive(false);
        // The template stays inactive; every card is an activated clone of it.
        HouseButtonTemplate.SetActive(false);
        RefreshCompetitionState();
        PanelRect = Panel.GetComponent<RectTransform>();
        Level1Position = PanelRect.transform.position.y;
        // Dividing once here keeps the camera offset per pixel of panel movement a fixed fraction
        // of screen height. For example, 10 on a 1000 px screen gives 0.01, so a 500 px panel move
        // shifts the camera 5 units.
        CameraMovementScale /= Screen.height;
        // Set here because the halfway start below needs it before the first Update recomputes it.
        Level2Position = Screen.height * Level2PositionMultiplier;
        if (StartHalfway)
        {
            Target = 1;
            Vector3 newPos = PanelRect.position;
            newPos.y = Level2Position;
            PanelRect.position = newPos;
        }
        else
        {
            // init the unlocked
            foreach (var configuration in ChallengeConfigurationLibrary.Current.ChallengeConfigurations)
            {
                if (configuration == null) continue;
                // A challenge with any recorded score marks its house scene as unlocked.
                if (DataManager.GetScore(configuration.Title) > 0)
                {
                    DataManager.SetHouseUnlocked(ChallengeConfigurationLibrary.Current.HousesDictionary[configuration.House].SceneName, true);
                }
            }
        }
    }

    public void ClickedCompetition()
    {
        GoogleUniversalAnalytics.Instance.sendEventHit(GameLogic.AnalyticsSponsor, GameLogic.AnalyticsSponsorClickedCompetition, string.Empty, 1);
    }

    public void ClickedBackToTop()
    {
        Target = 0;
    }

    public void ClickedStart()
    {
        Target = 1;
    }

    /// <summary>
    /// Width leaves one spare slot: with 3 houses it is 800 × 4 = 3200, and the cards sit at 800,
    /// 1600 and 2400.
    /// </summary>
    public void SetHousePanelSize(int count)
    {
        HousePanel.GetComponent<RectTransform>().sizeDelta = new Vector2(basePosition * (count + 1), 512);
    }

    public void ClickedPropertyMarket()
    {
        MyFirstHomeHeading.SetActive(false);
        PropertyModeHeading.SetActive(true);
        // Sized from the full array length, nulls included, while cards are packed by a separate
        // index. Nulls therefore leave spare width at the end rather than gaps between cards.
        SetHousePanelSize(ChallengeConfigurationLibrary.Current.ChallengeConfigurations.Length);
        ClearHouses();
        Target = 2;
        int index = 0;
        for (int j = 0; j < ChallengeConfigurationLibrary.Current.ChallengeConfigurations.Length; j++)
        {
            // challenge and houseData are declared inside the loop body, so each button listener
            // below captures the values of its own card.
            ChallengeConfiguration challenge = ChallengeConfigurationLibrary.Current.ChallengeConfigurations[j];
            if (challenge == null) continue;
            HouseInformation houseData = ChallengeConfigurationLibrary.Current.HousesDictionary[challenge.House];

            GameObject house = Instantiate(HouseButtonTemplate) as GameObject;
            house.SetActive(true);
            house.transform.SetParent(HousePanel.transform, false);
            house.transform.localPosition = new Vector3(basePosition + index * basePosition, 100);
            index++;

            GameObject housePanel = house.transform.Find("Panel").gameObject;
            Button playButton = housePanel.transform.Find("Go Button").GetComponent<Button>();
            Button retryButton = housePanel.transform.Find("Retry Button").GetComponent<Button>();
            if (!string.IsNullOrEmpty(houseData.SceneName))
            {
                playButton.onClick.AddListener(
                    () =>
                        {
                            HouseConfiguration.SetStaticChallengeConfiguration = true;
                            HouseConfiguration.StaticChallengeConfiguration = challenge;
                            LoadingManager.Level = houseData.SceneName;
                        });

                retryButton.onClick.AddListener(
                    () =>
                    {
                        HouseConfiguration.SetStaticChallengeConfiguration = true;
                        HouseConfiguration.StaticChallengeConfiguration = challenge;
                        LoadingManager.Level = houseData.SceneName;
                    });

                var score = DataManager.GetScore(challenge.Title);
                // An unplayed challenge shows its starting money. A played one shows its best
                // profit and a completed mark, and the retry button replaces go.
                if (score == 0)
                {
                    housePanel.transform.Find("SpendingMoney").GetComponent<Text>().text = challenge.SpendingMoney.ToString("C0");
                }
                else
                {
                    housePanel.transform.Find("Label").GetComponent<Text>().text = "Best Profit";
                    housePanel.transform.Find("SpendingMoney").GetComponent<Text>().text = score.ToString("C0");
                    housePanel.transform.Find("Completed").gameObject.SetActive(true);
                    playButton.gameObject.SetActive(false);
                    retryButton.gameObject.SetActive(true);
                }
            }
            else
            {
                // Without a scene name the card is marked coming soon and has no play button.
                housePanel.transform.Find("Coming Soon").gameObject.SetActive(true);
                playButton.gameObject.SetActive(false);
                housePanel.transform.Find("SpendingMoney").GetComponent<Text>().text = string.Empty;
                housePanel.transform.Find("Label").GetComponent<Text>().text = string.Empty;
            }
            // Falls back to the asset name when the challenge has no title.
            string propName = string.IsNullOrEmpty(challenge.Title) ? challenge.name : challenge.Title;
            house.transform.Find("StreetSign/Title").GetComponent<Text>().text = propName;
            housePanel.transform.Find("Description").GetComponent<Text>().text = challenge.Description;
            housePanel.transform.Find("RawImage1").GetComponent<RawImage>().texture = houseData.Thumb1;
            housePanel.transform.Find("RawImage2").GetComponent<RawImage>().texture = houseData.Thumb2;
            // A saved game overrides the money text and label set above.
            if (DataManager.IsChallengeSaved(challenge.Title))
            {
                housePanel.transform.Find("SpendingMoney").GetComponent<Text>().text = string.Empty;
                housePanel.transform.Find("Label").GetComponent<Text>().text = "Progress saved. Continue decorating.";
                // Each card is a fresh clone of the template, so the 0.9 shrink applies once per
                // card; for example, size 30 becomes 27.
                housePanel.transform.Find("Label").GetComponent<Text>().fontSize = Mathf.FloorToInt(housePanel.transform.Find("Label").GetComponent<Text>().fontSize * 0.9f);
            }
        }
    }

    /// <summary>
    /// Builds one card per sorted house rather than per challenge. Its go button sets first-home
    /// mode and the scene but no challenge configuration.
    /// </summary>
    public void ClickedHomeMode()
    {
        MyFirstHomeSubheading.text = "You have " + DataManager.SpendingMoney.ToString("C0") + " to spend.";
        MyFirstHomeHeading.SetActive(true);
        PropertyModeHeading.SetActive(false);
        SetHousePanelSize(ChallengeConfigurationLibrary.Current.SortedHouses.Count);
        ClearHouses();
        Target = 2;
        int index = 0;
        for (int j = 0; j < ChallengeConfigurationLibrary.Current.SortedHouses.Count; j++)
        {
            HouseInformation houseData = ChallengeConfigurationLibrary.Current.SortedHouses[j];
            GameObject house = Instantiate(HouseButtonTemplate) as GameObject;
            house.SetActive(true);
            house.transform.SetParent(HousePanel.transform, false);
            house.transform.localPosition = new Vector3(basePosition + index * basePosition, 100);
            index++;

            GameObject housePanel = house.transform.Find("Panel").gameObject;
            Button playButton = housePanel.transform.Find("Go Button").GetComponent<Button>();
            string propName = houseData.ProperName;
            house.transform.Find("StreetSign/Title").GetComponent<Text>().text = propName;
            housePanel.transform.Find("RawImage1").GetComponent<RawImage>().texture = houseData.Thumb1;
            housePanel.transform.Find("RawImage2").GetComponent<RawImage>().texture = houseData.Thumb2;
            if (!string.IsNullOrEmpty(houseData.StreetSign))
            {
                // StreetSign names a child of the card, which is switched on.
                house.transform.Find(houseData.StreetSign).gameObject.SetActive(true);
            }
            if (!string.IsNullOrEmpty(houseData.SceneName))
            {
                playButton.onClick.AddListener(
                    () =>
                    {
                        HouseConfiguration.SetMyFirstHomeMode = true;
                        LoadingManager.Level = houseData.SceneName;
                    });
            }
            else
            {
                housePanel.transform.Find("Coming Soon").gameObject.SetActive(true);
                playButton.gameObject.SetActive(false);
            }
            housePanel.transform.Find("Description").GetComponent<Text>().text = houseData.MyFirstHomeDescription;
            housePanel.transform.Find("SpendingMoney").GetComponent<Text>().text = string.Empty;

            string label = string.Empty;
            if (DataManager.IsHouseSaved(houseData.SceneName))
            {
                label = "Progress saved. Continue decorating.";
            }
            housePanel.transform.Find("Label").GetComponent<Text>().text = label;
            // Shrinks the label the same way as in property mode, whether or not it has text.
            housePanel.transform.Find("Label").GetComponent<Text>().fontSize = Mathf.FloorToInt(housePanel.transform.Find("Label").GetComponent<Text>().fontSize * 0.9f);
        }
    }

    private void ClearHouses()
    {
        var childCount = HousePanel.transform.childCount;
        // Destroy only takes effect at the end of the frame, so the old cards are still children
        // while the new ones are added in the same click.
        for (var i = childCount - 1; i >= 0; i--)
            Destroy(HousePanel.transform.GetChild(i).gameObject);
    }

    /// <summary>
    /// Checks the terms toggle, then the email, then the optional number; the first failure shows
    /// an alert and returns. The analytics event is sent on every click, valid or not.
    /// </summary>
    public void EnterDraw()
    {
        GoogleUniversalAnalytics.Instance.sendEventHit(GameLogic.AnalyticsSponsor, GameLogic.AnalyticsSponsorClickedEnterDraw, string.Empty, 1);
        if (!TickBox.isOn)
        {
            Alert("You must accept these terms and conditions in order to enter the competition. \n\nPlease go back and tick the box to continue.");
            return;
        }
        if (!Functions.IsEmail(EmailAddress.text))
        {
            Alert("That doesn't seem to be a valid email address. \n\nPlease double check that you've entered your email address correctly and try again.");
            return;
        }
        // The number is optional. If any of the three boxes has text, all three must be exactly
        // four characters with no hyphen: 1234/5678/9012 passes, while 1234/56/9012 or an empty
        // middle box fails.
        if (!string.IsNullOrEmpty(FlyBuys1.text) || !string.IsNullOrEmpty(FlyBuys2.text) || !string.IsNullOrEmpty(FlyBuys3.text))
        {
            if (FlyBuys1.text.Contains("-") || FlyBuys2.text.Contains("-") || FlyBuys3.text.Contains("-")
                || FlyBuys1.text.Length != 4 || FlyBuys2.text.Length != 4 || FlyBuys3.text.Length != 4)
            {
                Alert("That doesn't appear to be a valid Fly Buys number. \n\nYou can clear all of the boxes if you don't want to provide a Fly Buys number.");
                return;
            }
        }
        // Only raises the flag; Update builds and sends the request.
        enteringDraw = true;
    }

    public void OurFirstHomeWebsite()
    {
        GoogleUniversalAnalytics.Instance.sendEventHit(GameLogic.AnalyticsSponsor, GameLogic.AnalyticsSponsorOpenedWatchShowLink, string.Empty, 1);
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.ondemand&hl=en");
    }

    public void TermsAndConditions()
    {
        Application.OpenURL("http://www.gamestudio.example/competition/terms.html");
    }

    /// <summary>
    /// Runs as a coroutine: yielding the WWW resumes once the request finishes, and a null error
    /// counts as success.
    /// </summary>
    private IEnumerator WaitForRequest(WWW www)
    {
        yield return www;
        if (www.error == null)
        { 
            // Recording the entry before the refresh is what hides the draw button from then on.
            DataManager.HasEnteredCompetition = true;
            RefreshCompetitionState();
            DrawPanel2.SetActive(false);
            ThanksPanel.SetActive(true);
            GoogleUniversalAnalytics.Instance.sendEventHit(GameLogic.AnalyticsSponsor, GameLogic.AnalyticsSponsorEnteredDraw, string.Empty, 1);
        }
        else
        {
            Alert("Sorry! Something went wrong and we couldn't record your entry. \n\nPlease try again later.");
            Debug.Log("WWW Error: " + www.error);
        }
    }

    public void ClickedClosedThanks()
    {
        ThanksPanel.SetActive(false);
        Buttons.SetActive(true);
        Buttons.SetActive(true);
    }

    public void Alert(string alertString)
    {
        // Hides the entry form so the alert takes its place.
        AlertPanel.SetActive(true);
        DrawPanel2.SetActive(false);
        AlertPanel.transform.Find("Mask/Alert Content").GetComponent<Text>().text = alertString;
    }

    public void RefreshCompetitionState()
    { 
        // The draw button and message show only while the player has not entered and the closing
        // time in UTC has not passed. Otherwise the screenshot text shows instead.
        bool competitionState = !DataManager.HasEnteredCompetition;
        System.DateTime competitionClosed = new System.DateTime(2015, 4, 21, 9, 0, 0, System.DateTimeKind.Utc);
        
        if (System.DateTime.UtcNow >= competitionClosed)
            competitionState = false;
        
        DrawButton.SetActive(competitionState);
        MessageText.SetActive(competitionState);
        ScreenshotText.SetActive(!competitionState);
    }

    public void ClickedCloseDraw()
    {
        Buttons.SetActive(true);
        DrawPanel2.SetActive(false);
        Buttons.SetActive(true);
    }

    /// <summary>
    /// Index of the panel height to ease toward: 0, 1 or 2. Buttons set it, and Escape steps it
    /// down by one or quits from 0.
    /// </summary>
    int Target = 0;

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (Target <= 0)
                Application.Quit();
            else
                Target--;
        }
        if (Profit > 0)
        {
            // Subtracts at least one each frame, so Profit always reaches zero: 250 loses 3 to
            // become 247, and 1 loses 1 to become 0.
            Profit -= Mathf.CeilToInt(Profit * 0.01f);
            PropertyModeCash.text = Profit.ToString("C0") + System.Environment.NewLine + "Spending Money";
        }
        else
            PropertyModeCash.text = string.Empty;
        // Rises toward the full spending money as Profit counts down.
        MyFirstHomeCash.text = (DataManager.SpendingMoney - Profit).ToString("C0") + System.Environment.NewLine + "Spending Money";

        //entering draw
        if (enteringDraw)
        {
            // At most one request is sent per valid EnterDraw, because the flag is cleared right
            // after the coroutine starts.
            var form = new WWWForm();
            form.AddField("email", EmailAddress.text);
            form.AddField("flybuys", "6014" + FlyBuys1.text + FlyBuys2.text + FlyBuys3.text);
            form.AddField("phonenumber", PhoneNumber.text);
            var www = new WWW("https://signup.gamestudio.example:8080/signup", form);
            StartCoroutine(WaitForRequest(www));
            enteringDraw = false;
        }

        // A click outside the button that opened the description box closes the box.
        if (Input.GetMouseButtonDown(0) && SelectedDescriptionBox != null)
        {
            var rect = Functions.GetScreenCoords(SelectedDescriptionButton);
            if (!rect.Contains(Input.mousePosition))
            {
                SelectedDescriptionBox.SetActive(false);
                SelectedDescriptionBox = null;
            }
        }

        #region cameraMovement
        // Recomputed every frame so the heights follow the current screen size.
        Level2Position = Screen.height * Level2PositionMultiplier;
        Level3Position = Screen.height * Level3PositionMultiplier;

        // Any Target outside 0 to 2 keeps the first height.
        float currentTarget = Level1Position;
        switch (Target)
        {
            case 0:
                currentTarget = Level1Position; 
                break;
            case 1:
                currentTarget = Level2Position; 
                break;
            case 2:
                currentTarget = Level3Position; 
                break;
        }
        // Scaled to a 60 fps reference: at 60 fps the step equals LerpFactor and at 30 fps it
        // doubles. Lerp clamps the step at 1, which snaps straight to the target.
        float deltaPos = LerpFactor * Time.deltaTime * 60;
        // Movement stops within 5 units of the target, and the background and camera are only
        // updated while the panel moves.
        if (Mathf.Abs(PanelRect.transform.position.y - currentTarget) > 5f)
        {
            Vector3 newPos = PanelRect.position;
            newPos.y = Mathf.Lerp(newPos.y, currentTarget, deltaPos);
            PanelRect.position = newPos;

            // Background y runs from −768 at the first height to −384 at the third.
            float backgroundShiftPos = Mathf.InverseLerp(Level1Position, Level3Position, PanelRect.position.y);
            Background.transform.localPosition = new Vector3(Background.transform.localPosition.x, (backgroundShiftPos * 384) - 768);

            // The camera moves opposite to the panel, sits at y 0 at the first height and stays at
            // z −250.
            transform.position = new Vector3(0, (PanelRect.position.y - Level1Position) * -CameraMovementScale, -250);
        }
        // pos is 1 at the left end of the house scroll and 0 at the right. hPos is 1 at the second
        // height and 0 at the third.
        float pos = 1 - HousesPanelScrollRect.horizontalNormalizedPosition;
        float hPos = Mathf.InverseLerp(Level3Position, Level2Position, PanelRect.position.y);
        parallaxPos = pos;
        parallaxHPos = hPos;
        // Each layer multiplies both offsets by a larger factor (100, 450, then 900), so later
        // layers shift farther.
        Parallax1.transform.localPosition = new Vector3(pos * 100, 350 - (hPos * 100), Parallax1.transform.localPosition.z);
        Parallax2.transform.localPosition = new Vector3(pos * 450, 387 - (hPos * 450), Parallax2.transform.position.z);
        Parallax3.transform.localPosition = new Vector3(pos * 900 - 400, 270 - (hPos * 900), Parallax3.transform.position.z);
        #endregion
    }
}
