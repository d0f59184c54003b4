/*
 * Sets up the sixth level. The player gets appearance 2, the male animator controller and a fresh
 * appearance with only hair and top color set. Three stations lose their markers and tags, the
 * cut-scene close switches to the nightmare theme, and no NPC-tagged character can be a witness.
 */
using UnityEngine;

public class InitLevel6 : MonoBehaviour
{
    PlayerController player;
    /// <summary>
    /// Assigned in the inspector; at Start it replaces the player's animator controller.
    /// </summary>
    public RuntimeAnimatorController malePlayerController;

    void Start()
    {
        RenderSettings.ambientIntensity = 0.4f;

        PlayerController player = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerController>();
        player.SetAppearance(2);
        player.anim.runtimeAnimatorController = malePlayerController;
        // Built from defaults rather than from Account.PlayerAppearance, unlike InitLevel4, so
        // only hair and top color differ from them.
        PlayerAppearanceMeta appearance = new PlayerAppearanceMeta();
        appearance.hair = 2;
        int topColor = 4;
        player.CurrentAppearance.ApplyAppearance(appearance, topColor);
        
        GameObject[] usableGos = { GameObject.FindWithTag("PlayersDesk"), GameObject.FindWithTag("TeaDesk"), GameObject.FindWithTag("ChangingCloth") };
        foreach (GameObject usableGo in usableGos)
        {
            usableGo.transform.Find("marker").gameObject.SetActive(false);
            usableGo.tag = "Untagged";
        } 
        InitLevel1.NurseRandomStockings();

        GameObject.FindWithTag("CutSceneScreen").GetComponent<CutSceneScreen>().OnCloseScreen += ()=> { SoundController.Instance.SetMood(SoundController.SoundMood.nightmareTheme, true); };


        // Make all npcs canBeWitness = false. 
        GameObject[] battleRoyaleNPCs = GameObject.FindGameObjectsWithTag("NPC");
        foreach (GameObject npcGO in battleRoyaleNPCs)
        {
            npcGO.GetComponent<NpcController>().canBeWitness = false;
        }
    }

    
}
