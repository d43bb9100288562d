/*
 * GOG feature component that GalaxyManager adds after a successful sign-in. It reads and writes
 * achievements and integer stats through GalaxyInstance.Stats() for SteamIntegration; every change
 * is stored at once. The getters catch SDK errors, log them and return false.
 */
using Galaxy.Api;
using UnityEngine;

public class StatsAndAchievements
    : MonoBehaviour
{
    #region Achievements
    /// <summary>
    /// Returns false when the SDK throws; unlocked is false then.
    /// </summary>
    public bool GetAchievement(string achievementName, out bool unlocked)
    {
        unlocked = false;
        uint unlockTime = 0;

        try
        {
            GalaxyInstance.Stats().GetAchievement(achievementName, ref unlocked, ref unlockTime);
            return true;
        }
        catch (GalaxyInstance.Error e)
        {
            Debug.LogWarning("Could not get status of achievement " + achievementName + " for reason " + e);
            return false;
        }
    }

    public void SetAchievement(string achievementName)
    {
        Debug.Log("Setting achievement " + achievementName);

        try
        {
            GalaxyInstance.Stats().SetAchievement(achievementName);
            GalaxyInstance.Stats().StoreStatsAndAchievements();
        }
        catch (GalaxyInstance.Error e)
        {
            Debug.LogWarning("Could not set achievement " + achievementName + " for reason " + e);
        }
    }
    #endregion

    #region Stats
    /// <summary>
    /// Returns false when the SDK throws; value is 0 then.
    /// </summary>
    public bool GetStatInt(string statName, out int value)
    {
        value = 0;

        try
        {
            value = GalaxyInstance.Stats().GetStatInt(statName);
            return true;
        }
        catch (GalaxyInstance.Error e)
        {
            Debug.LogWarning("Could not get stat " + statName + " for reason " + e);
            return false;
        }
    }

    public void SetStatInt(string statName, int value)
    {
        try
        {
            GalaxyInstance.Stats().SetStatInt(statName, value);
            GalaxyInstance.Stats().StoreStatsAndAchievements();
        }
        catch (GalaxyInstance.Error e)
        {
            Debug.LogWarning("Could not set stat " + statName + " for reason " + e);
        }
    }
    #endregion
}
