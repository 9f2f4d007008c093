/*
 * Serializable description of one UI button: label, cost text, texture, size flag, and a plain or
 * toggle callback.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

[Serializable]
public class ButtonInfo
{
    public string Name;
    public string Cost;
    public Texture Texture;
    public bool Oversized;
    public UnityAction Call;
    public UnityAction<bool> ToggleCall;
}
