/*
 * Scene-wide list of target markets, reachable through Current. GetTargetMarket returns the first
 * entry of a type, or null when none matches.
 */
using System.Collections.Generic;
using UnityEngine;

public class TargetMarketLibrary : MonoBehaviour
{
    public static TargetMarketLibrary Current;

    public List<TargetMarket> TargetMarkets;

    void Awake()
    {
        Current = this;
    }

    public TargetMarket GetTargetMarket(TargetMarketTypes type)
    {
        return TargetMarkets.Find(market => market.Type == type);
    }
}
