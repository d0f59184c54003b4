/*
 * Makes a living NPC tagged Target speak the configured phrase the first time it enters this
 * trigger; later entries do nothing.
 */
using UnityEngine;

public class LocationTriggerPhrase : MonoBehaviour
{
    bool isTriggered;
    public string phrase;

    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Target"
            && !isTriggered
            && other.GetComponent<NpcController>().IsAlive)
        {
            isTriggered = true;
            other.GetComponent<NpcController>().Talk(phrase);
        }
    }
}
