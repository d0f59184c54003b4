/*
 * Sends each game event to two analytics services at once: Unity Analytics, under the event name
 * with the static prefix in front, and Firebase Analytics, under the bare name. Every method is
 * static, and the prefix is the only state, so code such as GameController calls them at the
 * moment the event happens. Parameter values go to Unity as their own types and to Firebase as
 * strings, so one value can be a number in one service and text in the other. The game-over
 * methods read the current level and the elapsed day time from the live GameController when they
 * are called.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Analytics;
using Firebase.Analytics;

public class GameAnalytics  {
    /// <summary>
    /// Added only to Unity Analytics event names; the Firebase calls below use the event name
    /// without it.
    /// </summary>
    private static string prefix = "Android_";

    /// <summary>
    /// Events send the enum name as text, not its number, so this arrives as "MainMenu" rather than
    /// 0.
    /// </summary>
    public enum Location
    {
        MainMenu = 0,
        PauseScreen = 1
    }

    /// <summary>
    /// Example: LogOnAds(Location.PauseScreen) sends the Unity event "Android_OnAds" with location
    /// "PauseScreen", and the Firebase event "OnAds" with the same parameter. The next three
    /// methods have the same shape and change only the event name.
    /// </summary>
    public static void LogOnAds(Location l) {
        string e = prefix + "OnAds";
        Dictionary<string, object> p = new Dictionary<string, object>();
        p.Add("location", l.ToString());
        UnityEngine.Analytics.Analytics.CustomEvent(e, p);
        FirebaseAnalytics.LogEvent("OnAds", "location", l.ToString());
    }

    public static void LogOnYoutube(Location l) {
        string e = prefix + "OnYoutube";
        Dictionary<string, object> p = new Dictionary<string, object>();
        p.Add("location", l.ToString());
        UnityEngine.Analytics.Analytics.CustomEvent(e, p);
        FirebaseAnalytics.LogEvent("OnYoutube", "location", l.ToString());
    }

    public static void LogOnTwitter(Location l) {
        string e = prefix + "OnTwitter";
        Dictionary<string, object> p = new Dictionary<string, object>();
        p.Add("location", l.ToString());
        UnityEngine.Analytics.Analytics.CustomEvent(e, p);
        FirebaseAnalytics.LogEvent("OnTwitter", "location", l.ToString());
    }

    public static void LogOnFacebook(Location l) {
        string e = prefix + "OnFacebook";
        Dictionary<string, object> p = new Dictionary<string, object>();
        p.Add("location", l.ToString());
        UnityEngine.Analytics.Analytics.CustomEvent(e, p);
        FirebaseAnalytics.LogEvent("OnFacebook", "location", l.ToString());
    }

    public static void LogOnGameStart() {
        string e = prefix + "GameStart";
        Dictionary<string, object> p = new Dictionary<string, object>();
        p.Add("LevelIndex", GameController.LevelIndex);
        UnityEngine.Analytics.Analytics.CustomEvent(e, p);
        // Firebase gets the level as a string, while the Unity dictionary above keeps it as an
        // int.
        FirebaseAnalytics.LogEvent("GameStart", "LevelIndex", GameController.LevelIndex.ToString());
    }

    /// <summary>
    /// All five game-over loggers share this shape: LevelIndex plus the seconds that
    /// GameController.Update has counted since the day began. Instance() searches by tag on every
    /// call, so this method searches three times and needs a GameController in the scene.
    /// </summary>
    public static void LogOnGameOverSuccess() {
        string e = prefix + "GameOverSuccess";
        Dictionary<string, object> p = new Dictionary<string, object>();
        p.Add("LevelIndex", GameController.LevelIndex);
        // Unity gets the value boxed as a float. The Firebase copy below uses float.ToString(), so
        // its format follows the current culture.
        p.Add("Time", GameController.Instance().timeSinceDayStart);
        UnityEngine.Analytics.Analytics.CustomEvent(e, p);
        FirebaseAnalytics.LogEvent("GameOverSuccess",
                                   new Parameter("LevelIndex", GameController.LevelIndex.ToString()),
                                   new Parameter("Time", GameController.Instance().timeSinceDayStart.ToString()));
    }

    public static void LogOnGameOverTimeOver() {
        string e = prefix + "GameOverTimeOver";
        Dictionary<string, object> p = new Dictionary<string, object>();
        p.Add("LevelIndex", GameController.LevelIndex);
        p.Add("Time", GameController.Instance().timeSinceDayStart);
        UnityEngine.Analytics.Analytics.CustomEvent(e, p);
        FirebaseAnalytics.LogEvent("GameOverTimeOver",
                                   new Parameter("LevelIndex", GameController.LevelIndex.ToString()),
                                   new Parameter("Time", GameController.Instance().timeSinceDayStart.ToString()));
    }

    public static void LogOnGameOverScaredLove() {
        string e = prefix + "GameOverScaredLove";
        Dictionary<string, object> p = new Dictionary<string, object>();
        p.Add("LevelIndex", GameController.LevelIndex);
        p.Add("Time", GameController.Instance().timeSinceDayStart);
        UnityEngine.Analytics.Analytics.CustomEvent(e, p);
        FirebaseAnalytics.LogEvent("GameOverScaredLove",
                                   new Parameter("LevelIndex", GameController.LevelIndex.ToString()),
                                   new Parameter("Time", GameController.Instance().timeSinceDayStart.ToString()));
    }

    public static void LogOnGameOverTeacherCaught() {
        string e = prefix + "GameOverTeacherCaught";
        Dictionary<string, object> p = new Dictionary<string, object>();
        p.Add("LevelIndex", GameController.LevelIndex);
        p.Add("Time", GameController.Instance().timeSinceDayStart);
        UnityEngine.Analytics.Analytics.CustomEvent(e, p);
        FirebaseAnalytics.LogEvent("GameOverTeacherCaught",
                                   new Parameter("LevelIndex", GameController.LevelIndex.ToString()),
                                   new Parameter("Time", GameController.Instance().timeSinceDayStart.ToString()));
    }

    public static void LogOnGameOverExit() {
        string e = prefix + "GameOverExit";
        Dictionary<string, object> p = new Dictionary<string, object>();
        p.Add("LevelIndex", GameController.LevelIndex);
        p.Add("Time", GameController.Instance().timeSinceDayStart);
        UnityEngine.Analytics.Analytics.CustomEvent(e, p);
        FirebaseAnalytics.LogEvent("GameOverExit",
                                   new Parameter("LevelIndex", GameController.LevelIndex.ToString()),
                                   new Parameter("Time", GameController.Instance().timeSinceDayStart.ToString()));
    }

    /// <summary>
    /// Unity gets an empty parameter dictionary, and Firebase gets the overload that takes only a
    /// name.
    /// </summary>
    public static void LogShopOpened() {
        UnityEngine.Analytics.Analytics.CustomEvent(prefix + "ShopOpened", new Dictionary<string, object>());
        FirebaseAnalytics.LogEvent("ShopOpened");
    }

    /// <summary>
    /// index is passed on as given; no range check is made here.
    /// </summary>
    public static void LogItemBought(int index) {
        string e = prefix + "ItemBought";
        Dictionary<string, object> p = new Dictionary<string, object>();
        p.Add("ItemIndex", index);
        UnityEngine.Analytics.Analytics.CustomEvent(e, p);
        FirebaseAnalytics.LogEvent("ItemBought", "ItemIndex", index.ToString());
    }

    /// <summary>
    /// Only Unity Analytics gets this event, with null parameters, under the prefixed name
    /// "Android_LogOnGreenlight".
    /// </summary>
    public static void LogOnGreenlight() {
        UnityEngine.Analytics.Analytics.CustomEvent(prefix + "LogOnGreenlight", null);
    }
}
