/*
 * Trigger zone that registers itself on NPCs entering it and performs the push-off-the-roof kill.
 * PushFromRoof picks the start point nearest the target, kills it, makes both bodies kinematic,
 * puts the player on that point and the target 1.8 ahead of it, and plays both push animations.
 * After 4 the target becomes a ragdoll and StopBodyAfterFall drops it at groundPoint.
 */
using UnityEngine;
using System.Collections;

public class PushFromRoofZone : MonoBehaviour
{
    public Transform[] startPoints; 
    public Transform[] endPoints;
    public Transform groundPoint;

    public Transform cameraPoint1;
    public Transform cameraPoint2;

    void OnTriggerEnter(Collider other)
    {
        // Only NPC, Target and Teacher tags count; an NPC keeps a reference to the last zone it
        // entered.
        if(other.tag == "NPC" || other.tag == "Target" || other.tag == "Teacher")    
            if (other.GetComponent<NpcController>().RoofZone != this) 
                other.GetComponent<NpcController>().RoofZone = this;
    }

    void OnTriggerExit(Collider other)
    {
        // Leaving clears the reference only if it still points to this zone, so overlapping zones
        // do not clear each other.
        if(other.tag == "NPC" || other.tag == "Target" || other.tag == "Teacher")
            if (other.GetComponent<NpcController>().RoofZone == this)
                other.GetComponent<NpcController>().RoofZone = null;
    }

    public void PushFromRoof(PlayerController player, NpcController target)
    {
        // Linear search for the start point closest to the target; on equal distances the earlier
        // index is kept.
        float minDist = float.MaxValue;
        int pointIndexMin = 0;
        for (int i = 0; i < startPoints.Length; i++)
        {
            float dist = Vector3.Distance(startPoints[i].position, target.cachedTransform.position);
            if (dist < minDist)
            {
                minDist = dist;
                pointIndexMin = i;
            }
        }
            
        // Disable physics
        player.GetComponent<Rigidbody>().isKinematic = true;
        target.GetComponent<Rigidbody>().isKinematic = true;
        // Only the player's Rigidbody is made non-kinematic again here, 4 after the push.
        StartCoroutine(Actions.DelayCall(
            () => { player.GetComponent<Rigidbody>().isKinematic = false; }, 4f));        

        // Kill target
        target.Die(0f, false);

        // Force push
        target.cachedTransform.rotation = startPoints[pointIndexMin].rotation;
        // The offset uses the target's forward after its rotation was set from the start point, so
        // it lands 1.8 ahead along that point's facing.
        target.cachedTransform.position = startPoints[pointIndexMin].position + target.cachedTransform.forward*1.8f;
        target.GetComponent<Rigidbody>().collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;

        player.cachedTransform.rotation = startPoints[pointIndexMin].rotation;
        player.cachedTransform.position = startPoints[pointIndexMin].position;

        player.characterSound.PlayPushRoof();

        player.anim.Play(HashIDs.Instance().PushOffRoof);
        target.anim.Play(HashIDs.Instance().PushOffRoof);

        StartCoroutine(Actions.DelayCall(
            () => { 
                StartCoroutine(StopBodyAfterFall(target));
                target.CurrentAppearance.RagdollSetActive(true);
            }, 4f));
    }

    /// <summary>
    /// Unlocks the achievement, then moves the body to groundPoint and zeroes the velocity of every
    /// child Rigidbody once, followed by two waits of 1 second.
    /// </summary>
    IEnumerator StopBodyAfterFall(NpcController target)
    {
        Achievements.UnlockPushOffTheRoof();

        int count = 1;
        while (count > 0)
        {
            count--;
            target.cachedTransform.position = groundPoint.position;
            foreach (Rigidbody r in target.GetComponentsInChildren<Rigidbody>())
            {
                r.velocity = Vector3.zero;
                r.angularVelocity = Vector3.zero;
            }
            yield return new WaitForSeconds(1f);
        }
        yield return new WaitForSeconds(1f);
    }
}
