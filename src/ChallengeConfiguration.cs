/*
 * ScriptableObject asset for one challenge: title and text, house name, starting money, target
 * market, and starting furniture and rooms.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChallengeConfiguration : ScriptableObject
{
    public string Title;
    public string Description;
    public string House;
    public int SpendingMoney;
    public TargetMarketTypes TarketMarket;
    public List<FurnitureRoot> FurnitureItems;
    public List<RoomData> Rooms;
}
