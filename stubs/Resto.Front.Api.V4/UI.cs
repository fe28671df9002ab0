// Stand-in for the host's user-interface part of the plug-in API (the host is not available):
// only the members the plug-in calls.
using System;
using Resto.Front.Api.V4.Data.View;

namespace Resto.Front.Api.V4.UI
{
    public interface IViewManager
    {
        IInputResult ShowInputPopup(string title, InputTypes inputTypes, string initialValue);
    }

    public interface IReceiptPrinter
    {
    }

    public interface IProgressBar
    {
        void ChangeMessage(string message);
    }

    /// <summary>
    /// A button the plug-in adds to the host; the host calls Action when it is pressed.
    /// </summary>
    public class Button
    {
        public Button(string caption, Action<IViewManager, IReceiptPrinter, IProgressBar> action)
        {
            Caption = caption;
            Action = action;
        }

        public string Caption { get; }

        public Action<IViewManager, IReceiptPrinter, IProgressBar> Action { get; }
    }
}

namespace Resto.Front.Api.V4.Data.View
{
    [Flags]
    public enum InputTypes
    {
        Numpad = 1
    }

    public interface IInputResult
    {
    }

    public interface INumberInputResult : IInputResult
    {
        long Number { get; }
    }
}
