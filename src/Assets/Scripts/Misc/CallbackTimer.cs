/*
 * Counts delay down in unscaled time, at most one second per frame, then sends methodName to
 * onFinished once and removes itself.
 */
using UnityEngine;

public class CallbackTimer : MonoBehaviour
{
    public float delay;
    public MonoBehaviour onFinished;
    public string methodName;

	// Update is called once per frame
	void Update ()
    {
        delay -= Mathf.Clamp01(Time.unscaledDeltaTime);
        if (delay < 0)
        {
            onFinished.SendMessage(methodName);
            Destroy(this);
        }
	}
}
