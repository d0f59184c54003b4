/*
 * Shared base for per-level rule components: Init hands over the game controller, and the class
 * exposes flags recording a target death and an innocent kill.
 */
using UnityEngine;

public abstract class ConditionsController : MonoBehaviour 
{
    public bool HasKilledInnocent {get; set;}
    public bool IsTargetDead {get; set;}
    protected GameController gameController;

    public abstract void Init(GameController gameController, string title, string info);
}
