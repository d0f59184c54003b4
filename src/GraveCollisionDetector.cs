/*
 * Counts dead NPC, Target or Teacher colliders inside this trigger, adding on entry and
 * subtracting on exit, and asks the GameController to refresh its not-hidden body count after each
 * change.
 */
using UnityEngine;

public class GraveCollisionDetector : MonoBehaviour {

    public int BodyCount
    {
        get;
        set;
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "NPC" || other.tag == "Target" || other.tag == "Teacher")
        {
            if (!other.GetComponent<NpcController>().IsAlive)
            {
                BodyCount++;
                GameController.Instance().UpdateNotHiddenBodyCount();
            }
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.tag == "NPC" || other.tag == "Target" || other.tag == "Teacher")
        {
            if (!other.GetComponent<NpcController>().IsAlive)
            {
                // Exit mirrors entry, so the count drops when a dead body leaves the trigger.
                BodyCount--;
                GameController.Instance().UpdateNotHiddenBodyCount();
            }
        }
    }
}
