/*
 * Shared names for Unity tags and layer indices. The tag strings are compared against collider
 * tags, so each must match a tag defined in the project. The layer numbers are bit positions used
 * to build masks, as in the footstep raycast, which excludes player and NPC layers.
 */
using UnityEngine;

public class Tags : MonoBehaviour {
    public const string Untagged = "Untagged";
    public const string GameController = "GameController";
    public const string Player = "Player";
    public const string NPC = "NPC";
    public const string Weapon = "Weapon";
    public const string Teacher = "Teacher";
    public const string Senpai = "Senpai";
    public const string Grave = "Grave";
    public const string PlayerSpawnPosition = "PlayerSpawnPosition";
    public const string Stairs = "Stairs";
    public const string ChangingCloth = "ChangingCloth";
    public const string Target = "Target";
    public const string PlayersDesk = "PlayersDesk";
    public const string TeaDesk = "TeaDesk";
    public const string Quests = "Quests";
    public const string CutSceneScreen = "CutSceneScreen";
    public const string StartGameDoor = "StartGameDoor";
    public const string StartGameBed = "StartGameBed";
    public const string Shop = "Shop";
    public const string Grass = "Grass";
    public const string Floor = "Floor";

    /// <summary>
    /// Used as shift counts, e.g. 1 &lt;&lt; 12 = 4096 and 1 &lt;&lt; 10 = 1024.
    /// </summary>
    public const int AiVisualObstacles = 8;
    public const int PlayerLayer = 12;
    public const int NpcLayer = 10;
}
