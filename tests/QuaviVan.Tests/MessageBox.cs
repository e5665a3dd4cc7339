// Test double of System.Windows.MessageBox, the one WPF piece that the model classes call (in their catch blocks).
// It records the last message so that the error paths can be checked.
namespace System.Windows
{
    public enum MessageBoxButton
    {
        OK,
        OKCancel,
        YesNoCancel,
        YesNo
    }

    public enum MessageBoxResult
    {
        None,
        OK,
        Cancel,
        Yes,
        No
    }

    public static class MessageBox
    {
        /// <summary>
        /// Static, so it carries over between tests until cleared.
        /// </summary>
        public static string LastMessage;

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            LastMessage = messageBoxText;
            // Returns OK whatever the buttons, so a Yes/No question never reads as Yes.
            return MessageBoxResult.OK;
        }
    }
}
