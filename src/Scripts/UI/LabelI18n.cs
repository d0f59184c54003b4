/*
 * Sets a sibling UILabel's text once on Awake from I18n.GetString(key).
 */
using UnityEngine;

public class LabelI18n : MonoBehaviour {
    public string key;

    static Font arial;

    void Awake()
    {
        UILabel label = GetComponent<UILabel>();
        if (label != null)
            label.text = I18n.GetString(key);
    }
}
