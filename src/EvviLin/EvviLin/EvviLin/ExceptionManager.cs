using Dorvitec.Generic;

namespace EvviLin
{
    /// <summary>
    /// Logs an error text, then shows it in a modal ExceptionForm.
    /// </summary>
    public class ExceptionManager
    {
        /// <summary>Displays the message with the given text and
        /// the exception tostring value loaded into a details
        /// text-box that opens if the Button is pressed. </summary>
        public static void ShowMessage(string text, string errorText)
        {
            // Uses an empty caption.
            ShowMessage(text, "", errorText);
        }

        /// <summary>Displays the message with the given text, caption 
        /// and details text-box that opens if the button is pressed. </summary>
        public static void ShowMessage(string text, string caption, string errorText)
        {
            // The form is disposed explicitly, since a form shown with ShowDialog is not disposed
            // when it closes.
            using (ExceptionForm dialog = new ExceptionForm())
            {
                // The log is written before the modal dialog blocks.
                GenericObject.WriteTextLog(errorText);

                dialog.MessageText = text;
                dialog.MessageCaption = caption;
                dialog.ErrorText = errorText;

                dialog.ShowDialog();
            }
        }

    }
}
