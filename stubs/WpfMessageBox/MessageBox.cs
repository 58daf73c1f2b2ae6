// Stands in for WPF's System.Windows.MessageBox (PresentationFramework), which Mono lacks.
// The message is shown with the Windows Forms message box.
namespace System.Windows
{
    public enum MessageBoxButton
    {
        OK = 0
    }

    public enum MessageBoxImage
    {
        Exclamation = 48
    }

    public enum MessageBoxResult
    {
        OK = 1
    }

    public enum MessageBoxOptions
    {
        DefaultDesktopOnly = 0x20000
    }

    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageBoxText)
        {
            return (MessageBoxResult)Forms.MessageBox.Show(messageBoxText);
        }

        /// <summary>
        /// The enum values equal their Windows Forms counterparts, so they are passed on as they
        /// are. defaultResult picks no button here: OK is the only button there is.
        /// </summary>
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button,
            MessageBoxImage icon, MessageBoxResult defaultResult, MessageBoxOptions options)
        {
            return (MessageBoxResult)Forms.MessageBox.Show(messageBoxText, caption, (Forms.MessageBoxButtons)button,
                (Forms.MessageBoxIcon)icon, Forms.MessageBoxDefaultButton.Button1, (Forms.MessageBoxOptions)options);
        }
    }
}
