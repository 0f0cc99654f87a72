/*
 * Shows the application's dialogs. Each public method fixes a title, an icon or a button set and
 * passes them to one of two private helpers. Those helpers turn the enums into WPF values through
 * GetImage and GetButton, call MessageBox.Show, and map the clicked button back through GetResult.
 * The three basic dialogs show a single OK button and return nothing, while the question dialogs
 * return the mapped choice. Text input goes through the Visual Basic InputBox instead. No state is
 * kept between calls, so the methods may be called in any order.
 */
using System.Windows;
using ServicesGeneraux.Interfaces;

namespace ServicesGeneraux.Model
{
    /// <summary>
    /// Maps the application's CustomDialog enums to WPF MessageBox, so callers do not depend on
    /// System.Windows types.
    /// </summary>
    public class MessageBoxService : IMessageBoxService
    {
        #region Basic Dialogs
        public void ShowError(string message)
        {
            // Stop becomes MessageBoxImage.Hand in GetImage, which WPF treats as the same icon as
            // Error, so errors show the stop-sign icon.
            ShowMessage(message, "Erreur", CustomDialogIcons.Stop);
        }

        public void ShowInformation(string message)
        {
            ShowMessage(message, "Information", CustomDialogIcons.Information);
        }

        public void ShowWarning(string message)
        {
            ShowMessage(message, "Avertissement", CustomDialogIcons.Warning);
        }

        public CustomDialogResults ShowYesNo(string message, string title, CustomDialogIcons icon)
        {
            // The caller chooses the title and the icon; only the button set is fixed by each of
            // these three wrappers.
            return ShowQuestionWithButton(message, title, icon, CustomDialogButtons.YesNo);
        }

        public CustomDialogResults ShowYesNoCancel(string message, string title, CustomDialogIcons icon)
        {
            return ShowQuestionWithButton(message, title, icon, CustomDialogButtons.YesNoCancel);
        }

        public CustomDialogResults ShowOkCancel(string message, string title, CustomDialogIcons icon)
        {
            return ShowQuestionWithButton(message, title, icon, CustomDialogButtons.OkCancel);
        }

        public string AskInfosToUser(string question, string title, string defaultValue)
        {
            // -1, -1 lets the prompt use its default position. Cancel returns an empty string, the
            // same as an empty answer.
            return Microsoft.VisualBasic.Interaction.InputBox(question, title, defaultValue, -1, -1);
        }
        #endregion

        #region Private methods
        private static void ShowMessage(string message, string heading, CustomDialogIcons icon)
        {
            // The value returned by Show is discarded, because the only button offered is OK.
            MessageBox.Show(message, heading, MessageBoxButton.OK, GetImage(icon));
        }

        private static CustomDialogResults ShowQuestionWithButton(string message, string title, CustomDialogIcons icon, CustomDialogButtons button)
        {
            // For example, ShowOkCancel with the user pressing OK gives MessageBoxResult.OK, which
            // GetResult turns into CustomDialogResults.Ok.
            MessageBoxResult result = MessageBox.Show(message, title, GetButton(button), GetImage(icon));
            return GetResult(result);
        }

        private static MessageBoxImage GetImage(CustomDialogIcons icon)
        {
            MessageBoxImage img = MessageBoxImage.None;

            switch(icon)
            {
                case CustomDialogIcons.Information: 
                    // Asterisk and Information are the same WPF icon.
                    img = MessageBoxImage.Asterisk;
                    break;
                case CustomDialogIcons.Question:
                    img = MessageBoxImage.Question;
                    break;
                case CustomDialogIcons.Exclamation:
                    img = MessageBoxImage.Exclamation;
                    break;
                case CustomDialogIcons.Stop:
                    img = MessageBoxImage.Hand;
                    break;
                case CustomDialogIcons.Warning:
                    // Warning and Exclamation show the same icon.
                    img = MessageBoxImage.Exclamation;
                    break;
                case CustomDialogIcons.Error:
                    img = MessageBoxImage.Error;
                    break;
            }
            // None, or any value not handled, shows no icon.
            return img;
        }

        private static MessageBoxButton GetButton(CustomDialogButtons btn)
        {
            // The starting value is OK, so any value outside the four cases below still gives a
            // box with a single OK button.
            MessageBoxButton btnResult = MessageBoxButton.OK;

            switch(btn)
            {
                case CustomDialogButtons.Ok:
                    btnResult = MessageBoxButton.OK;
                    break;
                case CustomDialogButtons.OkCancel:
                    btnResult = MessageBoxButton.OKCancel;
                    break;
                case CustomDialogButtons.YesNo:
                    btnResult = MessageBoxButton.YesNo;
                    break;
                case CustomDialogButtons.YesNoCancel:
                    btnResult = MessageBoxButton.YesNoCancel;
                    break;
            }
            return btnResult;
        }

        /// <summary>
        /// Only the five WPF results listed are mapped; anything else becomes None.
        /// </summary>
        private static CustomDialogResults GetResult(MessageBoxResult result)
        {
            // The starting value None is what the caller receives when the WPF result matches none
            // of the cases.
            CustomDialogResults customResult = CustomDialogResults.None;

            switch(result)
            {
                case MessageBoxResult.Cancel:
                    customResult = CustomDialogResults.Cancel;
                    break;
                case MessageBoxResult.No:
                    customResult = CustomDialogResults.No;
                    break;
                // This case is explicit, but the starting value above already gives the same None.
                case MessageBoxResult.None:
                    customResult = CustomDialogResults.None;
                    break;
                case MessageBoxResult.OK:
                    customResult = CustomDialogResults.Ok;
                    break;
                case MessageBoxResult.Yes:
                    customResult = CustomDialogResults.Yes;
                    break;
            }
            return customResult;
        }
        #endregion
    }
}
