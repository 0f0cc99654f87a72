/*
 * Contract for showing error, information and warning messages, asking yes/no, yes/no/cancel or
 * ok/cancel questions, and prompting the user for a text answer that starts from a default value.
 * The three enums below give the icon, the button set and the outcome of a dialog, and the
 * question methods return the outcome.
 */
using System.Windows;


namespace ServicesGeneraux.Interfaces
{
    public interface IMessageBoxService
    {
        void ShowError(string message);

        void ShowInformation(string message);

        void ShowWarning(string message);

        CustomDialogResults ShowYesNo(string message, string title, CustomDialogIcons icon);

        CustomDialogResults ShowYesNoCancel(string message, string title, CustomDialogIcons icon);

        CustomDialogResults ShowOkCancel(string message, string title, CustomDialogIcons icon);

        string AskInfosToUser(string question, string title, string defaultValue);
    }

    public enum CustomDialogIcons
    {
        None,
        Information,
        Question,
        Exclamation,
        Stop,
        Warning,
        Error
    }

    public enum CustomDialogButtons
    {
        Ok,
        OkCancel,
        YesNo,
        YesNoCancel
    }

    public enum CustomDialogResults
    {
        None,
        Ok,
        Cancel,
        Yes,
        No
    }
}
