/*
 * Serializable pairing of an event kind with the message text and portrait that CharacterLibrary
 * shows for it.
 */
using System;
using UnityEngine;

[Serializable]
public class CharacterEvent
{
    public enum OtherEvents
    {
        OutOfMoney,
        OutOfPoints,
        AuctionNotReady,
        AuctionReady
    }

    public enum CarEvents
    {
        Hatchback,
        Wagon
    }

    public OtherEvents Event;
    public string Message;
    public Sprite Portrait;
}
