/// <summary>
/// Holds three static pools of dotted text keys for NPC chat replies: terrified, terrified toward a
/// senpai, and strange. The entries are keys, not finished sentences, so they need a lookup before
/// display, and the pools hold 4, 3 and 4 keys.
/// </summary>
public class NpcChatResponseList : UnityEngine.MonoBehaviour 
{
    public static string[] terrifiedResponses =
        {   "ui.default_replies.terrifiedResponse1",
            "ui.default_replies.terrifiedResponse2",
            "ui.default_replies.terrifiedResponse3",
            "ui.default_replies.terrifiedResponse4", 
        };

    public static string[] terrifiedResponsesSenpai =
    {
        "ui.default_replies.terrifiedResponsesSenpai1",
        "ui.default_replies.terrifiedResponsesSenpai2",
        "ui.default_replies.terrifiedResponsesSenpai3"
    };

    public static string[] strangeResponses =
        {
            "ui.default_replies.strangeResponses1",
            "ui.default_replies.strangeResponses2",
            "ui.default_replies.strangeResponses3",
            "ui.default_replies.strangeResponses4",
        };
}
