/*
 * Static helpers that turn game events into analytics calls on AndroidInfo.instance and log each
 * one under LogTags.Analytics; they need that instance to have been set by AndroidInfo.Awake.
 * LevelEvent sends a level-state event under a key built from the mode, while the EventSend
 * methods send a numbered custom event with a fixed parameter name.
 */
using System;

public class GameEventCollection
{
    bool showEventFlag = false;

    // Event indices of the purchases made from a level (sent with EventSend_level).
    public static class GECLevels
    {
        public const int purchase_progressreset_1_eagles = 26;
        public const int purchase_progressreset_10_eagles = 27;
        public const int purchase_progressreset_50_eagles = 28;
        public const int PurchaseEnergy_1_eagles = 29;
        public const int PurchaseEnergy_10_eagles = 30;
        public const int PurchaseEnergy_50_eagles = 31;
    }

    public GameEventCollection()
    {
    }

    /// <summary>
    /// eventGroup = level
    /// </summary>
    /// <param name="mode">
    /// level  = 0
    /// challenge = 1
    /// survival = 2
    /// </param>
    /// <param name="levelIndex">
    /// level = level Index
    /// survival = none
    /// </param>
    public static void LevelEvent(int mode, string levelIndex, int state)
    {
        // For example, mode 0 with "5" gives "level5" and mode 1 gives "challenge5", while any
        // other mode gives "survival1" whatever levelIndex is.
        string eventKey = string.Empty;

        if (mode == 0)
        { eventKey = "level" + levelIndex; }
        else if (mode == 1)
        { eventKey = "challenge" + levelIndex; }
        else
        { eventKey = "survival1"; }

        AndroidInfo.instance.EventCollection_Level(eventKey, state);
        DDebug.Log("eventKey=" + eventKey + ", levelId = " + levelIndex + ", state=" + state, LogTags.Analytics);
    }

    public static void EventSend_level(int index, string eventParam = "")
    {
        // The parameter name is fixed to levelId, and eventParam carries its value.
        AndroidInfo.instance.EventCollection_Custom(index, "levelId", eventParam);
        DDebug.Log("EventSend_level=" + index + ", levelId = " + eventParam, LogTags.Analytics);
    }

    public static void EventSend_weapon(int index, string eventParam = "")
    {
        AndroidInfo.instance.EventCollection_Custom(index, "weaponName", eventParam);
        DDebug.Log("EventSend_weapon=" + index + ", weaponName = " + eventParam, LogTags.Analytics);
    }

    public static void EventSend_Count(int index)
    {
        // Count events send empty strings for both the name and the parameter.
        AndroidInfo.instance.EventCollection_Custom(index, string.Empty, string.Empty);
        DDebug.Log("EventSend_Count=" + index, LogTags.Analytics);
    }
}
