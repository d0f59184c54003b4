/*
 * Stops the rain particles while this trigger overlaps any Roof-layer collider, and plays them
 * again once no roof overlaps remain.
 */
using UnityEngine;

public class RainAutoEnable : MonoBehaviour
{
    ParticleSystem part;
    /// <summary>
    /// Counts the current roof overlaps. After entering two roofs and leaving one, it is still 1,
    /// so the rain stays stopped.
    /// </summary>
    int colliders;
    void Awake()
    {
        part = GetComponent<ParticleSystem>();
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer == (int)Layers.Roof)
        {
            colliders++;
            part.Stop(true);
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.gameObject.layer == (int)Layers.Roof)
        {
            colliders--;
            if(part.isPlaying == false && colliders == 0)
                part.Play(true);
        }
    }
}
