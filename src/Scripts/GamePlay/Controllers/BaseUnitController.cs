/*
 * Shared character behaviour that finds the Animator on the active wear object, feeds it a damped
 * floor-angle parameter while the unit stands in a stairs trigger, and turns animation events into
 * footstep notifications and one-shot sounds. Awake and Start fill in hash, characterSound and
 * anim when they are missing. CurrentAppearance caches the wear's CharacterPrefabPreferences and
 * reloads it whenever appearanceIndex changes. After swapping wear, call NotifyOnAppearanceChanged
 * so anim follows the new model and OnAppearanceChanged listeners run. Trigger enter and exit
 * track the current stairs and, on an object tagged Senpai, tell an approaching player.
 */
using UnityEngine;
using System.Collections;

// Base of PlayerController and NpcController.
public class BaseUnitController : MonoBehaviour
{
    public const float HEAD_IK_LOOKAT_WEIGHT = 0.85f;
    private const float FLOOR_ANGLE_DAMP = 0.25f;

    public Animator anim;
    public HashIDs hash;
    public CharacterSound characterSound;
    public GameObject[] characterWear;
    public int appearanceIndex;

    public float handWeight;
    public float lookWeight;
    public float lookSmoother = 3f;

    public event System.Action OnAppearanceChanged;
    public event System.Action OnFootStep;

    private Transform cachedTransform_;
    private StairsDirection stairs;
    private CharacterPrefabPreferences currentAppearance;
    /// <summary>
    /// -1 never matches a valid index, so the first read of CurrentAppearance loads the cache.
    /// </summary>
    private int currentAppearanceIndex = -1;
    private bool isAlive = true;

    public Transform cachedTransform {
        get {
            if (cachedTransform_ == null) {
                cachedTransform_ = transform;
            }
            return cachedTransform_;
        }
    }

    public virtual bool IsAlive {
        get { return isAlive; }
        set { isAlive = value; }
    }

    // The active wear's preferences (bones, weapons in hand, hand items, ragdoll).
    public CharacterPrefabPreferences CurrentAppearance {
        get {
            // Reloads when the index changed, and also whenever the cached value is null, so a
            // wear without CharacterPrefabPreferences is looked up again on every read.
            if (currentAppearance == null || currentAppearanceIndex != appearanceIndex) {
                GameObject wear = GetCharacterWear(appearanceIndex);
                currentAppearance = wear != null ? wear.GetComponent<CharacterPrefabPreferences>() : null;
                currentAppearanceIndex = appearanceIndex;
            }
            return currentAppearance;
        }
    }

    // The wear object for an appearance index; an index without its own wear falls back to the first one.
    public GameObject GetCharacterWear(int index) {
        if (characterWear == null || characterWear.Length == 0) {
            return null;
        }
        // Example: index 5 with wear [null, A, B] fails this test, and the loop below returns A,
        // the first non-null entry.
        if (index >= 0 && index < characterWear.Length && characterWear[index] != null) {
            return characterWear[index];
        }
        foreach (GameObject wear in characterWear) {
            if (wear != null) {
                return wear;
            }
        }
        return null;
    }

    protected void Awake() {
        cachedTransform_ = transform;
        hash = HashIDs.Instance();
        characterSound = GetComponentInChildren<CharacterSound>();
        if (anim == null) {
            GameObject wear = GetCharacterWear(appearanceIndex);
            if (wear != null) {
                anim = wear.GetComponent<Animator>();
            }
        }
    }

    protected virtual void Start() {
        if (hash == null) {
            hash = HashIDs.Instance();
        }
        if (characterSound == null) {
            characterSound = GetComponentInChildren<CharacterSound>();
        }
        // Runs after Awake and replaces even an inspector-assigned anim whenever the current wear
        // has an Animator.
        if (CurrentAppearance != null && CurrentAppearance.GetComponent<Animator>() != null) {
            anim = CurrentAppearance.GetComponent<Animator>();
        }
    }

    protected void Update() {
        if (anim == null || hash == null || !anim.enabled) {
            return;
        }
        // On stairs the animator leans the body: up the stairs positive, down negative.
        float floorAngle = 0;
        if (stairs != null && IsAlive) {
            // Example: angle 30 gives +30 when facing along upDirection and -30 when facing
            // against it; Mathf.Sign(0) is 1, so facing across the stairs gives +30.
            floorAngle = stairs.angle * Mathf.Sign(Vector3.Dot(cachedTransform.forward, stairs.upDirection));
        }
        anim.SetFloat(hash.FloorAngle, floorAngle, FLOOR_ANGLE_DAMP, Time.deltaTime);
    }

    public void OnTriggerEnter(Collider other) {
        if (other.tag == Tags.Stairs && other.GetComponent<StairsDirection>() != null) {
            stairs = other.GetComponent<StairsDirection>();
        }
        // senpai feels the player come close: she blushes (PlayerController.SenpaiNear)
        if (tag == Tags.Senpai && other.tag == Tags.Player && IsAlive) {
            other.GetComponent<PlayerController>().SenpaiNear(true);
        }
    }

    public void OnTriggerExit(Collider other) {
        // Only leaving the stairs currently in use clears it, so leaving an older stairs trigger
        // after entering a newer one keeps the newer one.
        if (stairs != null && other.GetComponent<StairsDirection>() == stairs) {
            stairs = null;
        }
        // Unlike on enter, this does not check IsAlive, so a player leaving a dead Senpai is still
        // told false.
        if (tag == Tags.Senpai && other.tag == Tags.Player) {
            other.GetComponent<PlayerController>().SenpaiNear(false);
        }
    }

    public void NotifyOnAppearanceChanged() {
        currentAppearance = null;
        if (CurrentAppearance != null && CurrentAppearance.GetComponent<Animator>() != null) {
            anim = CurrentAppearance.GetComponent<Animator>();
        }
        if (OnAppearanceChanged != null) {
            OnAppearanceChanged();
        }
    }

    // Head look-at fades out unless a subclass drives it.
    public virtual void OnAnimatorIK() {
        if (anim == null) {
            return;
        }
        // Eases toward zero every IK pass. Example: weight 1, deltaTime 0.02 and lookSmoother 3
        // give a lerp factor of 0.06, leaving 0.94; a subclass must raise the weight itself to
        // keep the head turned.
        lookWeight = Mathf.Lerp(lookWeight, 0f, Time.deltaTime * lookSmoother);
        anim.SetLookAtWeight(lookWeight);
    }

    // Animation event of the walk/run clips.
    public void FootStep() {
        if (IsAlive && OnFootStep != null) {
            OnFootStep();
        }
    }

    // Animation event that names a sound clip of Sounds/actions.
    public void AnimationAudio(string clip) {
        // Example: clip "door" loads Resources path "Sounds/actions/door"; a name with no clip
        // there plays nothing.
        AudioClip audioClip = Resources.Load("Sounds/actions/" + clip) as AudioClip;
        if (audioClip != null) {
            characterSound.audioSource.PlayOneShot(audioClip, characterSound.masterVolume);
        }
    }
}
