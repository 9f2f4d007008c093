/*
 * Scene-wide library of challenge assets and houses, reachable through the static Current, with a
 * name lookup and sorted list built in Awake.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChallengeConfigurationLibrary : MonoBehaviour
{
    public static ChallengeConfigurationLibrary Current;

    public ChallengeConfiguration[] ChallengeConfigurations;
    public List<HouseInformation> Houses;
    [HideInInspector]
    public Dictionary<string, HouseInformation> HousesDictionary = new Dictionary<string, HouseInformation>();
    [HideInInspector]
    public List<HouseInformation> SortedHouses = new List<HouseInformation>();

    void Awake()
    {
        Current = this;
        HousesDictionary.Clear();
        foreach (HouseInformation house in Houses)
        {
            // Indexer assignment means a repeated ProperName keeps the later house instead of
            // throwing.
            HousesDictionary[house.ProperName] = house;
        }
        SortedHouses = new List<HouseInformation>(Houses);
        // Ordinal comparison orders by character code, so uppercase names precede lowercase ones.
        SortedHouses.Sort((a, b) => string.Compare(a.ProperName, b.ProperName, System.StringComparison.Ordinal));
    }
}
