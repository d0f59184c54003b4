/*
 * Polls GameController.loadingOperation until it is set, then shows its progress on the bar's fill
 * amount.
 */
using UnityEngine;

public class LoadingScreen : MonoBehaviour
{
    private AsyncOperation loading = null;
    public UITexture progressBar;

    void Update()
    {
        if (this.loading == null)
        {
            this.loading = GameController.loadingOperation;
        }
        else
        {
            this.progressBar.fillAmount = this.loading.progress;
        }
    }
}
