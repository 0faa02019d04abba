using UnityEngine;

/// <summary>
/// The player's saved choices.
/// </summary>
public static class PlayerPrefsData
{
    /// <summary>
    /// The saved skin index, 0 when nothing is saved.
    /// </summary>
    public static int GetBalloon()
    {
        return PlayerPrefs.GetInt("balloon", 0);
    }
}
