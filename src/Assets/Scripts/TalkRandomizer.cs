/*
 * Whenever this animator state is entered, sets TalkIndex to a random 0 to 3.
 */
using UnityEngine;

public class TalkRandomizer : StateMachineBehaviour {
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        animator.SetInteger(HashIDs.Instance().TalkIndex, Random.Range(0, 4));
    }
}
