/*
 * Base class for quest scripts. Its static lookup collects objects tagged NPC, Teacher, Target and
 * Senpai, then returns the NpcController whose npcMeta.id matches.
 */
using System.Collections.Generic;
using UnityEngine;

public class Quest : MonoBehaviour
{
    public static NpcController FindNpcById(int id)
    {
        List<GameObject> npcList = new List<GameObject>();
        npcList.AddRange(GameObject.FindGameObjectsWithTag("NPC"));
        npcList.AddRange(GameObject.FindGameObjectsWithTag("Teacher"));
        npcList.AddRange(GameObject.FindGameObjectsWithTag("Target"));
        npcList.AddRange(GameObject.FindGameObjectsWithTag("Senpai"));
        foreach (GameObject npcGo in npcList)
        {
            // Returns the first match in that tag order, or null when no object has the id.
            if (npcGo.GetComponent<NpcController>().npcMeta.id == id)
                return npcGo.GetComponent<NpcController>();
        }
        return null;
    }
}
