/*
 * Plays a child AudioSource whose volume fades with the vertical distance between the player and
 * this object, and mutes it while the game is paused. The first time the player enters the
 * trigger, a call scheduled 3 s later stops the chair's rotation tween, sets its local z to 1.08
 * and stops the sound.
 */
using UnityEngine;

public class Level2EastereggChair : MonoBehaviour
{
    private bool isDone;
    private AudioSource audioSource;
    private Transform player;
    private bool isPause;
    public GameObject chair;
    public float volume = 0.2f;

    void Start()
    {
        player = GameObject.FindWithTag("Player").GetComponent<Transform>();
        audioSource = transform.GetComponentInChildren<AudioSource>();
        GameController.Instance().OnPause += OnPause;
    }

    private void OnPause(bool value)
    {
        isPause = value;
    }

    void OnTriggerEnter(Collider other)
    {
        if (!isDone && other.tag == "Player")
        {
            // The flag is set before the delay, so entering again during those 3 s schedules
            // nothing more.
            isDone = true;
            StartCoroutine(Actions.DelayCall(() =>
            {
                chair.GetComponent<TweenRotation>().enabled = false;
                var p = chair.transform.localPosition;
                p.z = 1.08f;
                chair.transform.localPosition = p;
                audioSource.Stop();
            }, 3f));
        }
    }

    void Update()
    {
        // The volume falls linearly to zero over 8 units of height difference. With volume 0.2 and
        // a 4-unit gap it is 0.2 × 0.5 = 0.1, and any gap of 8 or more gives 0.
        audioSource.volume = isPause ? 0 : volume * Mathf.Clamp(1f - Mathf.Abs(player.position.y - transform.position.y) / 8f, 0f, 1f);
    }
}
