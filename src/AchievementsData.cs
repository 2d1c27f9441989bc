/*
 * A ScriptableObject asset holding an array of serializable entries, each with a name, a localized
 * description and a sprite.
 */
using System;
using UnityEngine;

[Serializable]
public class AchievementData
{
    public string name;
    public LocalizedString description;
    public Sprite sprite;
}

public class AchievementsData : ScriptableObject
{
    public AchievementData[] data;
}
