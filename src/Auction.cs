/*
 * Plays the end-of-challenge auction as a timed state machine in Update once GameLogic enters
 * auction mode. It fixes a sale price, shows eight rising bids a quarter second apart, then Going
 * and Sold, and then calls Finish. Finish reports the result to analytics, stores the score and
 * earnings through DataManager and switches to the menu level. The Done state limits the sequence
 * to one run per instance.
 */
using UnityEngine;

public class Auction : MonoBehaviour
{
    private const int BidSteps = 8;
    private const float StepTime = 0.25f;
    private const int PauseSteps = 3;

    private enum States
    {
        Waiting,
        Bidding,
        Going,
        Sold,
        Done
    }

    public static Auction Current;

    private States _state;
    private float _timer;
    private int _step;
    private int _salePrice;

    void Awake()
    {
        Current = this;
    }

    void Update()
    {
        GameLogic logic = GameLogic.Current;
        if (logic == null || !logic.AuctionMode || _state == States.Done)
        {
            return;
        }
        HouseConfiguration house = HouseConfiguration.Current;
        if (_state == States.Waiting)
        {
            logic.AuctionPanel.SetActive(true);
            logic.AuctionGoing.SetActive(false);
            logic.AuctionSold.SetActive(false);
            // A positive debug amount overrides the price. Otherwise home value is raised by a
            // tenth of the target appeal, e.g. 200000 with appeal 0.5 becomes RoundToInt(200000 ×
            // 1.05) = 210000.
            _salePrice = logic.DebugAuctionAmount > 0
                ? logic.DebugAuctionAmount
                : Mathf.RoundToInt(house.CalculateHomeValue() * (1 + house.TargetAppeal * 0.1f));
            _state = States.Bidding;
            _step = 0;
            _timer = 0;
            ShowBid(logic, house.InitialValue, 0);
            logic.AuctionStateText.text = "Bidding opens";
            return;
        }
        // Subtracting StepTime instead of zeroing keeps the leftover time, but at most one step
        // still runs per frame.
        _timer += Time.deltaTime;
        if (_timer < StepTime)
        {
            return;
        }
        _timer -= StepTime;
        _step++;
        switch (_state)
        {
            case States.Bidding:
                // Integer interpolation from the starting value to the sale price: with 100000 and
                // 180000, step 3 shows 100000 + 80000 × 3 / 8 = 130000, and step 8 lands exactly
                // on the sale price with a full bar.
                ShowBid(logic, house.InitialValue + (_salePrice - house.InitialValue) * _step / BidSteps, (float)_step / BidSteps);
                logic.AuctionStateText.text = "Bid " + _step;
                logic.PlaySound(logic.AudioAuctionRotate);
                if (_step == BidSteps)
                {
                    _state = States.Going;
                }
                break;
            case States.Going:
                logic.AuctionGoing.SetActive(true);
                logic.AuctionStateText.text = "Going...";
                _state = States.Sold;
                _step = 0;
                break;
            case States.Sold:
                // Going reset the counter, so tick 1 shows Sold, ticks 2 and 3 hold it, and tick 4
                // (above PauseSteps) finishes, about 0.75 s later.
                if (_step == 1)
                {
                    logic.AuctionGoing.SetActive(false);
                    logic.AuctionSold.SetActive(true);
                    logic.AuctionStateText.text = "Sold!";
                    logic.PlaySound(logic.AudioAuctionSold);
                }
                else if (_step > PauseSteps)
                {
                    _state = States.Done;
                    Finish(logic, house);
                }
                break;
        }
    }

    private void ShowBid(GameLogic logic, int bid, float fraction)
    {
        logic.AuctionBidText.text = bid.ToString("C0");
        RectTransform bar = logic.AuctionBar.GetComponent<RectTransform>();
        float width = logic.AuctionGradient.GetComponent<RectTransform>().rect.width;
        bar.sizeDelta = new Vector2(width * fraction, bar.sizeDelta.y);
    }

    private void Finish(GameLogic logic, HouseConfiguration house)
    {
        string title = house.ChallengeConfiguration.Title;
        // Money used is the challenge's starting budget minus what is left, and profit also takes
        // off the initial value, e.g. sale 210000, initial 150000, spent 40000 gives 20000.
        int spent = house.ChallengeConfiguration.SpendingMoney - logic.SpendingMoney;
        int profit = _salePrice - house.InitialValue - spent;

        GoogleUniversalAnalytics analytics = GoogleUniversalAnalytics.Instance;
        analytics.sendEventHit(GameLogic.AnalyticsActivity, GameLogic.AnalyticsActivityProfit, title, profit);
        analytics.sendEventHit(GameLogic.AnalyticsActivity, GameLogic.AnalyticsActivitySalePrice, title, _salePrice);
        analytics.sendEventHit(GameLogic.AnalyticsActivity, GameLogic.AnalyticsActivityMarketing, title, Mathf.RoundToInt(house.TargetAppeal * 100));
        analytics.sendEventHit(GameLogic.AnalyticsActivity, GameLogic.AnalyticsActivityMarketingBar, title, Mathf.RoundToInt(logic.HomeValueMarketAppealBar.sizeDelta.x));
        analytics.sendEventHit(GameLogic.AnalyticsActivity, GameLogic.AnalyticsActivitySpendingMoney, title, spent);
        analytics.sendEventHit(GameLogic.AnalyticsActivity, GameLogic.AnalyticsActivityFurnishings, title, house.FurnishingsValue);
        analytics.sendEventHit(GameLogic.AnalyticsActivity, GameLogic.AnalyticsActivityStyleStars, title, Mathf.RoundToInt(house.StarAverage * 2));
        analytics.sendEventHit(GameLogic.AnalyticsActivity, GameLogic.AnalyticsActivityExtensions, title, house.ExtensionsValue);

        DataManager.SetScore(title, profit);
        // Only a positive profit is added to saved money and passed to Menu.Profit. A loss still
        // goes to SetScore, which keeps it only if it beats the stored best.
        if (profit > 0)
        {
            DataManager.SpendingMoney += profit;
            Menu.Profit = profit;
        }
        // An empty string makes IsChallengeSaved false for this title.
        DataManager.SaveChallenge(title, string.Empty);
        LoadingManager.Level = LoadingManager.LevelMenu;
    }
}
