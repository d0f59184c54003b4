/*
 * Backs a reusable one- or two-button dialog. Callers set the labels, subscribe to the two click
 * events and can clear them before reuse. Each click plays the button sound and raises its event
 * if anything is subscribed.
 */
using System;
using UnityEngine;

public class DialogScreen : MonoBehaviour
{
    public enum WindowButtonNumber
    {
        one,
        two
    }

    public event Action OnButton1Clicked;
    public event Action OnButton2Clicked;

    public UILabel textLabel;
    public UILabel button1Label;
    public UILabel button2Label;

    public void SetNumberOfButtons(WindowButtonNumber windowButtonNumber)
    {
        switch (windowButtonNumber)
        {
            case WindowButtonNumber.one:
                // Centres the first button horizontally, keeping its y and z, and hides the
                // second; choosing two changes nothing.
                button1Label.transform.parent.localPosition = new Vector3(0f, button1Label.transform.parent.localPosition.y, button1Label.transform.parent.localPosition.z);
                button2Label.transform.parent.gameObject.SetActive(false);
                break;
            default:
                break;
        }
    }

    public void ClearEvents()
    {
        OnButton1Clicked = null;
        OnButton2Clicked = null;
    }

    public void Button1Clicked()
    {
        SoundController.PlayButtonClick();
        if (OnButton1Clicked != null)
        {
            OnButton1Clicked();
        }
    }

    public void Button2Clicked()
    {
        SoundController.PlayButtonClick();
        // With the second button hidden, this click goes to the first button's handler, so OnClose
        // in a one-button dialog triggers that single button.
        if (button2Label.transform.parent.gameObject.activeSelf)
        {
            if (OnButton2Clicked != null)
            {
                OnButton2Clicked();
            }
        }
        else
        {
            Button1Clicked();
        }


    }

    private void OnClose()
    {
        Button2Clicked();

    }
}
