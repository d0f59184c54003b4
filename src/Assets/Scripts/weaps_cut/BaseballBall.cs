/*
 * Moves a thrown ball from its spawn point to the bat held by target1, following that NPC's
 * baseball-hit animation. Once the swing is nearly done, it hands the ball to physics with a push
 * along target2. Init must be called to start the movement, and it schedules the object's
 * destruction five seconds later.
 */
using UnityEngine;

public class BaseballBall : MonoBehaviour {
    HashIDs hash;

    public NpcController target1;
    public Vector3 target2;
    public float force = 1000;
    public AudioClip hitBall;
    public AudioClip throwBall;
    bool isTarget1 = true;

    public void Init(NpcController target1, Vector3 target2) {
        hash = HashIDs.Instance();
        this.target1 = target1;
        this.target2 = target2;
        StartCoroutine(Move());
        gameObject.GetComponent<AudioSource>().PlayOneShot(throwBall);
        Destroy(gameObject, 5f);
    }

    System.Collections.IEnumerator Move() {
        Vector3 startPos = transform.position;
        // The bat position is sampled once at the start, so the ball flies toward where the bat
        // was at that moment.
        Vector3 endPos = target1.CurrentAppearance.handItems[(int)CharacterPrefabPreferences.HandItems.bat].transform.position;
        while (isTarget1) {
            if (target1.anim.GetCurrentAnimatorStateInfo(0).shortNameHash == hash.BaseballHit) {
                transform.parent = null;
                // Progress runs at 1.5 times the animation's normalized time, so the hit at t 0.95
                // lands at about 63% of the clip.
                float t = target1.anim.GetCurrentAnimatorStateInfo(0).normalizedTime * 1.5f;
                transform.position = Vector3.Slerp(startPos, endPos, t);
                // The height follows a parabola: startPos.y + 1 at t 0.5, and startPos.y - 0.25 at
                // t 0 and t 1.
                transform.position = new Vector3(transform.position.x, startPos.y - Mathf.Pow(t - 0.5f, 2) * 5 + 1, transform.position.z);
                if (t >= 0.95f) {
                    isTarget1 = false;
                    gameObject.GetComponent<AudioSource>().PlayOneShot(hitBall);
                    // target2 is normalized as if it were a direction from the world origin, and
                    // the force is applied along it.
                    gameObject.AddComponent<Rigidbody>().AddForce(target2.normalized * force);
                    gameObject.AddComponent<SphereCollider>();
                }
            }
            yield return new WaitForEndOfFrame();
        }
    }
}
