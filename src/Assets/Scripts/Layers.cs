// Physics layers of the scenes (Unity's built-in ones and the game's own, see Tags for the numbers the scripts use).
public enum Layers
{
    Default = 0,
    TransparentFX = 1,
    IgnoreRaycast = 2,
    Water = 4,
    UI = 5,
    AiVisualObstacles = Tags.AiVisualObstacles,
    Npc = Tags.NpcLayer,
    Player = Tags.PlayerLayer,
    Roof = 13
}
