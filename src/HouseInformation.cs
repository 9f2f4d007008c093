/*
 * Serializable entry for one house: scene name, images, display name, street sign and description
 * text.
 */
using System;
using UnityEngine;

[Serializable]
public class HouseInformation
{
    public string SceneName;
    public Texture Sprite;
    public Texture Thumb1;
    public Texture Thumb2;
    public string ProperName;
    public string StreetSign;
    public string MyFirstHomeDescription;
}
