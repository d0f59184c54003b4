/*
 * Keeps a rain object over the player and adds its sound to the portal sound sets once the
 * cut-scene closes. Follow moves it to the player once a second and finds the player later if none
 * existed at enable. While the rain particles play, CommentRain has the player think a random rain
 * remark every minute. Both coroutines stop on disable and restart on enable.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RainFollowPlayer : MonoBehaviour
{
    Transform player;

    public GameObject rainOverPlayer;
    // Use this for initialization
	void Start ()
    {
        // Runs once, since the cut-scene clears its subscribers after raising the event; the named
        // portal objects must exist or the lookup fails.
        GameObject.FindWithTag("CutSceneScreen").GetComponent<CutSceneScreen>().OnCloseScreen += () =>
        {
            for (int i = 0; i < 5; i++)
            {
                GameObject doorPortal = GameObject.Find("DoorPortal Floor-1 (" + i + ")");
                AudioSource[] sounds = doorPortal.GetComponent<SoundTweenPortal>().sounds1;
                // Arrays have a fixed size, so each one is copied into an array one slot longer
                // with this object's child AudioSource at the end.
                AudioSource[] newSounds = new AudioSource[sounds.Length + 1];
                for (int j = 0; j < sounds.Length; j++)
                {
                    newSounds[j] = sounds[j];
                }
                newSounds[newSounds.Length - 1] = GetComponentInChildren<AudioSource>();

                doorPortal.GetComponent<SoundTweenPortal>().sounds1 = newSounds;
            }

            GameObject doorPortalRoof = GameObject.Find("DoorPortal Roof (3)");
            AudioSource[] sounds2 = doorPortalRoof.GetComponent<SoundTweenPortal>().sounds2;
            AudioSource[] newSounds2 = new AudioSource[sounds2.Length + 1];
            for (int j = 0; j < sounds2.Length; j++)
            {
                newSounds2[j] = sounds2[j];
            }
            newSounds2[newSounds2.Length - 1] = GetComponentInChildren<AudioSource>();

            doorPortalRoof.GetComponent<SoundTweenPortal>().sounds2 = newSounds2;
        };
    }

    void OnEnable()
    {
        if (GameObject.FindWithTag("Player") != null)
        {
            player = GameObject.FindWithTag("Player").transform;
        }

        StartCoroutine(Follow());
        StartCoroutine(CommentRain());
    }

    void OnDisable()
    {
        StopAllCoroutines();
    }

    IEnumerator Follow()
    {
        while (true)
        {


            yield return new WaitForSeconds(1f);
            if (player == null && GameObject.FindWithTag("Player") != null)
            {
                player = GameObject.FindWithTag("Player").transform;
            }
            if (player != null)
            {
                transform.position = player.position;
            }
        }
    }

    IEnumerator CommentRain()
    {
        while (true)
        {
            yield return new WaitForSeconds(60);
            if (rainOverPlayer.GetComponent<ParticleSystem>().isPlaying)
            {
                PlayerController pc = player.GetComponent<PlayerController>();
                // Integer Random.Range(1, 5) picks rain1 to rain4.
                pc.HearedTalk(string.Format("ui.tutorial.hint.rain{0}", Random.Range(1, 5)), player.gameObject, SpeechBubble.white, SpeechBubble.BubbleType.thought, false);
            }
            
        }
    }
}
