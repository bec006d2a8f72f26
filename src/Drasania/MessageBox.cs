/*
 * Shows a text message with OK and Cancel. Either button runs the notify callback, then the
 * dismiss handler with true for OK or false for Cancel, and then hides the box.
 */
using System;
using UnityEngine;

namespace DrasaNia
{
    public class MessageBox : GameBehaviour
    {
        public UILabel                                                          label;
        private Action<bool>                                                    dismissHandler;
        private Action                                                          notifyWhenDismissed;

        public void Init(string                                                 text,
                         Action                                                 notifyWhenDismissed,
                         Action<bool>                                           dismissHandler=null)
        {
            label.text                                                          = text;
            // A null handler becomes GameManager.DoNothing so both buttons can call it.
            // notifyWhenDismissed gets no such default and must not be null.
            this.dismissHandler                                                 = dismissHandler ?? GameManager.DoNothing;
            this.notifyWhenDismissed                                            = notifyWhenDismissed;
        }

        public void OnOK()
        {
            notifyWhenDismissed();
            dismissHandler(true);
            // Hiding comes last, after both callbacks have run.
            gameObject.SetActive(false);
        }

        public void OnCancel()
        {
            notifyWhenDismissed();
            dismissHandler(false);
            gameObject.SetActive(false);
        }
    }
}
