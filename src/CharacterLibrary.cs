/*
 * Shows the guide character's tip messages. TriggerEvent finds the message for an event and shows
 * it at most once per player unless forced. It fills in the text and portrait on GameLogic's
 * character panel, while Update clears CurrentEvent on a later click. CheckAuctionList picks the
 * auction tip from the house's mandatory items, and ResetTips makes every tip showable again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CharacterLibrary : MonoBehaviour
{
    private const string SeenKey = "Tip seen ";

    public static CharacterLibrary Current;
    public static CharacterEvent CurrentEvent;

    public List<CharacterEvent> Events;

    private bool _ignoreClick;

    void Awake()
    {
        Current = this;
        CurrentEvent = null;
    }

    void Update()
    {
        // a click dismisses the message, but not the click that brought it up
        if (CurrentEvent != null && Input.GetMouseButtonDown(0) && !_ignoreClick)
        {
            CurrentEvent = null;
        }
        _ignoreClick = false;
    }

    public void TriggerEvent(CharacterEvent.OtherEvents e, bool force, string text)
    {
        CharacterEvent found = Events.Find(ev => ev.Event == e);
        if (found == null)
        {
            Debug.LogWarning("No message for " + e);
            return;
        }
        // Seen flags live in PlayerPrefs under keys such as "Tip seen AuctionReady", so they
        // persist across sessions. A forced call still shows the tip and sets the flag.
        string key = SeenKey + e;
        if (!force && PlayerPrefs.GetInt(key, 0) == 1)
        {
            return;
        }
        PlayerPrefs.SetInt(key, 1);
        PlayerPrefs.Save();

        CurrentEvent = found;
        _ignoreClick = Input.GetMouseButtonDown(0);
        // %TEXT% in the message is replaced by the caller's text, and a null message shows as
        // empty.
        GameLogic.Current.Character.transform.Find("Text").GetComponent<Text>().text = (found.Message ?? string.Empty).Replace("%TEXT%", text);
        GameLogic.Current.CharacterPortrait.sprite = found.Portrait;
        GoogleUniversalAnalytics.Instance.sendEventHit(GameLogic.AnalyticsSponsor, GameLogic.AnalyticsSponsorMessageFromNatasha, e.ToString(), 1);
    }

    public void CheckAuctionList()
    {
        // RoomCount runs before Mandatories is read.
        HouseConfiguration.Current.RoomCount();
        List<string> missing = new List<string>();
        // Every Mandatories value except NotMandatory and DELETED must be present. Missing names
        // are spaced by UncamelCase and joined with commas for the forced not-ready tip, while the
        // ready tip shows only once.
        foreach (FurnitureItemData.Mandatories mandatory in Enum.GetValues(typeof(FurnitureItemData.Mandatories)))
        {
            if (mandatory != FurnitureItemData.Mandatories.NotMandatory && mandatory != FurnitureItemData.Mandatories.DELETED
                && !HouseConfiguration.Current.Mandatories.Contains(mandatory))
            {
                missing.Add(Functions.UncamelCase(mandatory.ToString()));
            }
        }
        if (missing.Count > 0)
        {
            TriggerEvent(CharacterEvent.OtherEvents.AuctionNotReady, true, string.Join(", ", missing.ToArray()));
        }
        else
        {
            TriggerEvent(CharacterEvent.OtherEvents.AuctionReady, false, string.Empty);
        }
    }

    public void ResetTips(bool save)
    {
        foreach (CharacterEvent.OtherEvents e in Enum.GetValues(typeof(CharacterEvent.OtherEvents)))
        {
            PlayerPrefs.DeleteKey(SeenKey + e);
        }
        // Without save, the deletions reach disk only at the next PlayerPrefs save.
        if (save)
        {
            PlayerPrefs.Save();
        }
    }
}
