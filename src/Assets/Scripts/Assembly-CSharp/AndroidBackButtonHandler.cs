/*
 * Routes the Escape key, which Unity reports for the Android back button, to the listener pushed
 * most recently onto a stack, so each open screen can supply its own back behaviour. Nothing
 * happens until EnableBackKey is called, because the enabled flag starts false. With an empty
 * stack, the back key goes to the quit-confirmation handler if one is set, and otherwise the
 * application quits.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class AndroidBackButtonHandler : MonoBehaviour
{
    private UnityAction quitConfirmationHandler;
    /// <summary>
    /// Non-generic stack of boxed BackKeyListner values; it is created on the first push and stays
    /// null until then.
    /// </summary>
    private Stack androidBackKeyListners;
    private bool BackKeyEnabled { get; set; }

    private struct BackKeyListner
    {
        public UnityAction backKeyListner;
        public bool isPopImmediately;

        public BackKeyListner(UnityAction _backKeyListner, bool _isPopImmediately)
        {
            backKeyListner = _backKeyListner;
            isPopImmediately = _isPopImmediately;
        }
    }

    void Update()
    {
        if (BackKeyEnabled && Input.GetKeyDown(KeyCode.Escape))  // 27 is the back button on android
        {
            OnBackKeyPress();
        }
    }

    private void OnBackKeyPress()
    {
        if (androidBackKeyListners != null && androidBackKeyListners.Count > 0)
        {
            BackKeyListner topBackKeyListner = (BackKeyListner)androidBackKeyListners.Peek();
            // A listener whose target Unity object has been destroyed compares equal to null and
            // is not called, but it is still popped below if it was flagged to pop immediately.
            if (!topBackKeyListner.backKeyListner.Target.Equals(null))
            {
                topBackKeyListner.backKeyListner();
            }

            // Count is checked again because the listener just called may have popped or cleared
            // the stack itself.
            if (topBackKeyListner.isPopImmediately && androidBackKeyListners.Count > 0)
            {
                androidBackKeyListners.Pop();
            }
        }
        else if (quitConfirmationHandler != null)
        {
            if (!quitConfirmationHandler.Target.Equals(null))
            {
                quitConfirmationHandler();
            }
        }
        else
        {
            Application.Quit();
        }
    }

    public void EnableBackKey()
    {
        BackKeyEnabled = true;
    }

    public void DisableBackKey()
    {
        BackKeyEnabled = false;
    }

    public void SetQuitConfirmationHandler(UnityAction quitConfirmationHandler)
    {
        this.quitConfirmationHandler = quitConfirmationHandler;
    }

    public void PushAndroidBackKeyListner(UnityAction backKeyListner, bool isPopImmediately)
    {
        if (androidBackKeyListners == null)
        {
            androidBackKeyListners = new Stack();
        }
        BackKeyListner backKeyListnerToBePushed = new BackKeyListner(backKeyListner, isPopImmediately);
        // Struct equality compares both the delegate and the flag, so pushing the same callback
        // twice with the same flag adds it only once.
        if (!androidBackKeyListners.Contains(backKeyListnerToBePushed))
        {
            androidBackKeyListners.Push(backKeyListnerToBePushed);
        }
    }

    public void PopAndroidBackKeyListner()
    {
        if (androidBackKeyListners != null && androidBackKeyListners.Count > 0)
        {
            androidBackKeyListners.Pop();
        }
    }

    public void PopAllAndroidBackKeyListners()
    {
        if (androidBackKeyListners != null)
        {
            androidBackKeyListners.Clear();
        }
    }
}
