/*
 * Minimal level rules that only store the title and game controller and show the translated title
 * with the info text in the HUD target panel; this variant subscribes to no game events.
 */
using UnityEngine;

public class ConditionsControllerHome : ConditionsController 
{
    public int targetsCount = 1;
    
    string title;
    bool isHidingBody;
    int deadTargetsCount = 0;
    GameObject senpaiPointer;
    GameObject[] gravesPointers;
    GameObject[] targetsPointers;

    public override void Init(GameController gameController, string title, string info)
    {
        this.title = title;
        this.gameController = gameController;
        HUD.Instance().SetupTargetNpc(I18n.GetString(title), info);
    }

}
