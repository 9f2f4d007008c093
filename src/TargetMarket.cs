/*
 * Describes one buyer group: the objects it loves, likes and hates, parking, and bedroom and
 * bathroom ranges, plus name sets for quick lookup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class TargetMarket
{
    public TargetMarketTypes Type;
    public string ProperName;
    public List<GameObject> Loves;
    public List<GameObject> Likes;
    public List<GameObject> Hates;
    public bool MultipleParkingSpaces;
    public int MinBedrooms, MaxBedrooms;
    public int MinBathrooms, MaxBathrooms;

    /// <summary>
    /// These caches are excluded from serialization and built on first access to each property.
    /// Later edits to the lists are not reflected once a set is built.
    /// </summary>
    [NonSerialized]
    private HashSet<string> _lovesSet, _likesSet, _hatesSet;

    public HashSet<string> LovesSet
    {
        get { return _lovesSet ?? (_lovesSet = Names(Loves)); }
    }

    public HashSet<string> LikesSet
    {
        get { return _likesSet ?? (_likesSet = Names(Likes)); }
    }

    public HashSet<string> HatesSet
    {
        get { return _hatesSet ?? (_hatesSet = Names(Hates)); }
    }

    private static HashSet<string> Names(List<GameObject> objects)
    {
        HashSet<string> names = new HashSet<string>();
        if (objects != null)
        {
            foreach (GameObject obj in objects)
            {
                // Null lists and null entries are skipped, and objects sharing a name collapse
                // into one entry.
                if (obj != null)
                {
                    names.Add(obj.name);
                }
            }
        }
        return names;
    }
}
