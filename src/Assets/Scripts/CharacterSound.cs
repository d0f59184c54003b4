/*
 * Plays a character's footsteps, weapon hits, action sounds and voice lines. Start subscribes to
 * the parent BaseUnitController's footstep event. OnFootStep throttles steps with a countdown that
 * Update lowers, and picks a clip set by raycasting down for the ground's tag. For NPCs, a
 * coroutine runs every half second: it scales volume by the vertical distance to the player and
 * halves the audible range when the player is blocked from view. Voice clips loaded from Resources
 * replace whatever is playing, fading the old sound out first.
 */
using UnityEngine;

public class CharacterSound : MonoBehaviour {
    public enum FootStepType { defaultStep, insideSchool, grass }
    public const float MASTER_VOLUME = 0.5f;
    public const int Y_DISTANCE_SOUND = 8;
    public AudioSource audioSource;
    public float masterVolume = MASTER_VOLUME;
    public AudioClip[] footStepsInSchool;
    public AudioClip[] footStepsOutside;
    public AudioClip[] footStepsGrass;
    public AudioClip digGrave;
    public AudioClip hitKnife;
    public AudioClip hitKatana;
    public AudioClip hitCrowbar;
    public AudioClip hitScrewdrive;
    public AudioClip hitBat;
    public AudioClip hitShovel;
    public AudioClip hitAxe;
    public AudioClip hitHammer;
    public AudioClip pushRoof;
    public AudioClip teacherKills;
    public AudioClip changeCloth;
    public AudioClip pickWeapon;
    public AudioClip pickBody;
    public AudioClip dropBody;
    public AudioClip smoke;
    public AudioClip[] drink;
    public AudioClip type;
    public AudioClip bodyHiddenTheme;
    public AudioClip buttonClick1;
    public AudioClip levelFailed;
    public float lastPhraseTime;

    private float STEP_DELAY = 0.25f;
    private float stepDelay;
    private bool canClick = true;

    public FootStepType footStepType;

    private NpcController npc;
    private Transform player;
    private float audioSourceMinDist;
    private float audioSourceMaxDist;

    private void Start() {
        // Start expects a parent carrying a BaseUnitController and an object tagged as Player in
        // the scene.
        transform.parent.GetComponent<BaseUnitController>().OnFootStep += OnFootStep;
        player = GameObject.FindWithTag(Tags.Player).transform;
        npc = transform.parent.GetComponent<NpcController>();
        // Only NPCs get the distance-based updates, so the player's own character keeps the
        // inspector masterVolume.
        if (npc != null)
            StartCoroutine(UpdatePlayerYPos());
    }

    private System.Collections.IEnumerator UpdatePlayerYPos() {
        // The original distances are captured once, so the halving below always starts from them
        // rather than compounding each tick.
        audioSourceMinDist = audioSource.minDistance;
        audioSourceMaxDist = audioSource.maxDistance;
        while (true) {
            yield return new WaitForSeconds(0.5f);
            // Volume falls linearly with the vertical gap: a gap of 2 gives 1 - 2/8 = 0.75, and 8
            // or more gives 0. masterVolume is overwritten too, so PlayVoice and TweenVolume
            // restore to this level.
            audioSource.volume = masterVolume = 1 * (1 - Mathf.Clamp01(Mathf.Abs(player.position.y - transform.position.y) / Y_DISTANCE_SOUND));
            if (npc.GetAiEventsDetector().isNoObstacleToPlayer) {
                audioSource.minDistance = audioSourceMinDist;
                audioSource.maxDistance = audioSourceMaxDist;
            }
            else {
                // With an obstacle, the range is half the original, e.g. 1/500 becomes 0.5/250.
                audioSource.minDistance = audioSourceMinDist / 2;
                audioSource.maxDistance = audioSourceMaxDist / 2;
            }
        }
    }

    void OnFootStep() {
        // At most one step sound per 0.25 s, however often the footstep event fires.
        if (stepDelay <= 0) {
            stepDelay = STEP_DELAY;
            footStepType = FootStepType.defaultStep;
            RaycastHit hit;
            // The ray starts 0.5 above the pivot and is 1 long, so it reaches 0.5 below the pivot.
            // Player and NPC layers are masked out so the characters' own colliders are never the
            // hit.
            Physics.Raycast(new Ray(transform.position + Vector3.up * 0.5f, -Vector3.up), out hit, 1, ~((1 << Tags.PlayerLayer) | (1 << Tags.NpcLayer)));
            // No hit, or any tag other than Floor or Grass, leaves the outdoor default.
            if (hit.collider != null)
                footStepType = hit.collider.tag == Tags.Floor ? FootStepType.insideSchool :
                               hit.collider.tag == Tags.Grass ? FootStepType.grass : FootStepType.defaultStep;
            switch (footStepType) {
                case FootStepType.defaultStep:
                    // Each step array needs at least one clip, because the integer Random.Range
                    // excludes its upper bound.
                    audioSource.PlayOneShot(footStepsOutside[Random.Range(0, footStepsOutside.Length)], 0.4f);
                    break;
                case FootStepType.insideSchool:
                    // Indoor steps play at half the volume of the other two kinds.
                    audioSource.PlayOneShot(footStepsInSchool[Random.Range(0, footStepsInSchool.Length)], 0.2f);
                    break;
                case FootStepType.grass:
                    audioSource.PlayOneShot(footStepsGrass[Random.Range(0, footStepsGrass.Length)], 0.4f);
                    break;
            }
        }
    }

    void Update() {
        if (stepDelay > 0)
            stepDelay -= Time.deltaTime;
    }

    public void PlayDigGrave() {
        AudioSource.PlayClipAtPoint(digGrave, transform.position, 0.4f);
    }

    public void PlayHitBat() {
        PlayOneShot(hitBat);
    }

    /// <summary>
    /// The sound comes from a fresh object at the world origin rather than from the character's
    /// source, so the NPC volume and range updates don't affect it. The object is destroyed once
    /// the clip's length has passed.
    /// </summary>
    private void PlayOneShot(AudioClip c) {
        GameObject go = new GameObject("oneshot");
        AudioSource source = go.AddComponent<AudioSource>();
        source.minDistance = 10;
        source.PlayOneShot(c, 2);
        Destroy(go, c.length);
    }

    public void PlayHitShovel() {
        PlayOneShot(hitShovel);
    }

    public void PlayHitKnife() {
        PlayOneShot(hitKnife);
    }

    public void PlayHitScrewdrive() {
        PlayOneShot(hitScrewdrive);
    }

    public void PlayHitKatana() {
        PlayOneShot(hitKatana);
    }

    public void PlayHitCrowbar() {
        PlayOneShot(hitCrowbar);
    }

    public void PlayHitAxe() {
        PlayOneShot(hitAxe);
    }

    public void PlayHitHammer() {
        PlayOneShot(hitHammer);
    }

    public void PlayChangeCloth() {
        PlayOneShot(changeCloth);
    }

    public void PlayPushRoof() {
        // These calls go through the character's own source, so they follow any NPC volume and
        // range changes.
        audioSource.PlayOneShot(pushRoof, 2);
    }

    public void PlayPickBody() {
        audioSource.PlayOneShot(pickBody, 2);
    }

    public void PlayDropBody() {
        audioSource.PlayOneShot(dropBody, 2);
    }

    public void PlayTeacherKills() {
        audioSource.PlayOneShot(teacherKills, 2);
    }

    public void PlayPickWeapon() {
        audioSource.PlayOneShot(pickWeapon, 2);
    }

    public void PlaySmoking() {
        audioSource.PlayOneShot(smoke, 2);
    }

    public void PlayDrinking() {
        audioSource.PlayOneShot(drink[Random.Range(0, drink.Length)], 0.15f);
    }

    public void PlayTyping() {
        audioSource.PlayOneShot(type, 0.3f);
    }

    public void PlayBodyHiddenTheme() {
        audioSource.PlayOneShot(bodyHiddenTheme, 2);
    }

    public void PlayButtonClick1() {
        // Further clicks are ignored for 0.1 s after one plays.
        if (canClick) {
            canClick = false;
            audioSource.PlayOneShot(buttonClick1, 0.5f);
            StartCoroutine(Actions.DelayCall(() => { canClick = true; }, 0.1f));
        }
    }

    public void PlayLevelFailed() {
        audioSource.PlayOneShot(levelFailed, 2);
    }

    public void PlayPlayerHey() {
        // Integer Random.Range(1, 14) yields 1 to 13, e.g. "Voices/0/hey/7". A missing clip is
        // skipped silently.
        string path = string.Format("Voices/{0}/{1}/{2}", "0", "hey", Random.Range(1, 14));
        AudioClip a = Resources.Load(path) as AudioClip;
        if (a != null)
            PlayVoice(a);
    }

    public void PlayPhrase(string path, int characterId) {
        // E.g. characterId 3 and "greet" load "Voices/3/greet".
        path = string.Format("Voices/{0}/{1}", characterId, path);
        AudioClip a = Resources.Load(path) as AudioClip;
        if (a != null)
            PlayVoice(a);
    }

    public static float TWEEN_VOLUME_TIME = 0.2f;

    private Coroutine tweenVolume;
    private void PlayVoice(AudioClip a) {
        // This holds the clip's duration in seconds, not a time stamp.
        lastPhraseTime = a.length;
        if (audioSource.isPlaying) {
            // Stopping the previous fade leaves only one fade running, and the newest clip is the
            // one that plays.
            if (tweenVolume != null)
                StopCoroutine(tweenVolume);
            tweenVolume = StartCoroutine(TweenVolume(a, TWEEN_VOLUME_TIME));
        }
        else {
            audioSource.volume = masterVolume;
            audioSource.clip = a;
            audioSource.Play();
        }
    }

    private System.Collections.IEnumerator TweenVolume(AudioClip a, float time) {
        while (audioSource.volume > 0) {
            // The fade drops volume by 1 per 0.2 s, so it takes about 0.2 s from full volume and
            // 0.1 s from 0.5.
            audioSource.volume -= Time.deltaTime / time;
            yield return new WaitForEndOfFrame();
        }
        audioSource.Stop();
        // Volume returns to masterVolume, the level the NPC coroutine last set.
        audioSource.volume = masterVolume;
        audioSource.clip = a;
        audioSource.Play();
    }
}
