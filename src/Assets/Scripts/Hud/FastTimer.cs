/*
 * Drives a clock-style HUD fill. When enabled, the foreground texture fills up, then drains back
 * to the point matching how far the current day has run, then follows that point every frame. Each
 * stage starts the next coroutine when it finishes. Disabling stops the chain, and re-enabling
 * restarts it from empty.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System;

public class FastTimer : MonoBehaviour
{
    public TweenRotation tween;
    public UITexture background;
    public UITexture foregraund;


    private Quaternion initialRot;
    private GameController gameController;
    /// <summary>
    /// Scales day progress so the fill runs from 1 at day start down to 1 - 300/360, about 0.17,
    /// when timeSinceDayStart reaches dayDuration.
    /// </summary>
    private const float CLOCK_OFFSET = 300f / 360;

    void Start()
    {
        initialRot = tween.transform.rotation;
        gameController = GameController.Instance();
    }

    public void OnTweenFinished()
    {
        tween.from = tween.to;
        // Chains another wobble from where the last one ended; integer Random.Range gives angles
        // from -20 to 19, and z is left at 0.
        tween.to = new Vector3(UnityEngine.Random.Range(-20, 20), UnityEngine.Random.Range(-20, 20));
        tween.ResetToBeginning();
        tween.PlayForward();
    }

    private float slideSpeed = 0.3f;

    void OnEnable()
    {
        foregraund.invert = true;
        StartCoroutine(Slide1());
    }

    void OnDisable()
    {
        StopAllCoroutines();
    }

    IEnumerator Slide1()
    {
        float v = 0;
        while (v < 1)
        {
            // At 0.3 per second the fill takes about 3.3 seconds to reach 1.
            v += slideSpeed * Time.deltaTime;
            foregraund.fillAmount = v;
            yield return new WaitForEndOfFrame();
        }

        StartCoroutine(Slide2());
    }

    IEnumerator Slide2()
    {
        foregraund.invert = false;
        
        float v = 1f;
        // Drains at a third of that speed until reaching the day's target; halfway through the day
        // the target is 1 - 0.5 × 5/6 ≈ 0.58.
        while (v > 1 - gameController.timeSinceDayStart / gameController.dayDuration * CLOCK_OFFSET)
        {
            v -= slideSpeed/3 * Time.deltaTime;
            foregraund.fillAmount = v;
            yield return new WaitForEndOfFrame();
        }

        StartCoroutine(Slide3());
    }

    IEnumerator Slide3()
    {
        while (true)
        {
            foregraund.fillAmount = 1 - gameController.timeSinceDayStart / gameController.dayDuration * CLOCK_OFFSET;
            yield return new WaitForEndOfFrame();
        }        
    }
}
