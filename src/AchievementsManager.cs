/*
 * Keeps the player's gold in PlayerPrefs under one key: adding writes the stored amount plus the
 * change, and removing adds the negative.
 */
using UnityEngine;

public static class AchievementsManager
{
    private const string GoldKey = "Gold";

    public static int CurrentGold
    {
        get
        {
            return PlayerPrefs.GetInt(GoldKey);
        }
    }

    public static void AddGold(int amount)
    {
        PlayerPrefs.SetInt(GoldKey, CurrentGold + amount);
    }

    public static void RemoveGold(int amount)
    {
        AddGold(-amount);
    }
}
