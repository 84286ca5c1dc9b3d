/*
 * An MVVM Light message that carries confirmation text under the fixed notification "Confirm"; the
 * recipient reports the user's MessageBoxResult through the callback.
 */
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Windows;

namespace ZalnoBex.UI.Framework.Utils
{
    public class ShowConfirmDialogArgs : NotificationMessageAction<MessageBoxResult>
    {
        public ShowConfirmDialogArgs(object sender, string message, Action<MessageBoxResult> callback)
            : base(sender, "Confirm", callback)
        {
            Message = message;
        }

        public string Message { get; }
    }
}
