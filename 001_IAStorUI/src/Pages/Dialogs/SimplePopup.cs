/*
 * Builds a message dialog from lines of content and a set of buttons. The constructor shows only
 * the buttons asked for and hooks each button's click. A click records the button in Result and
 * closes the dialog by setting DialogResult, except Help, which opens the help topic and leaves
 * the dialog open.
 */
using System.Windows;
using System.Windows.Controls;
using IntelVisualDesign;

namespace IAStorUI.Pages.Dialogs
{
    public enum SimplePopupButton
    {
        Ok,
        Close,
        YesNo
    }

    public enum SimplePopupIcon
    {
        None,
        Info,
        Warning,
        Error
    }

    /// <summary>
    /// None stays the result when the dialog closes without one of its buttons.
    /// </summary>
    public enum SimplePopupResult
    {
        None,
        Ok,
        Yes,
        No,
        Close
    }

    /// <summary>
    /// A message with its title, lines of content marked by an icon, a help link and the buttons
    /// asked for; <see cref="Result"/> tells which button closed it.
    /// </summary>
    public class SimplePopup : SimpleDialog
    {
        private readonly string mHelpTopic;

        public SimplePopup(string title, string message, string helpTopic, SimplePopupButton buttons)
        {
            Title = title;
            mHelpTopic = helpTopic;
            // A null or empty message adds no line, so callers can pass null and add their lines
            // themselves.
            if (!string.IsNullOrEmpty(message))
            {
                AddContentItem(SimplePopupIcon.None, message);
            }

            // The base dialog's hyperlink and cancel buttons are always hidden.
            setup(HyperlinkButton, null, SimplePopupResult.None, false);
            setup(CancelButton, null, SimplePopupResult.None, false);
            setup(HelpButton, L10N.IAStorUI.BUTTON_HELP, SimplePopupResult.None, helpTopic != null);
            setup(OkButton, L10N.IAStorUI.BUTTON_OK, SimplePopupResult.Ok, buttons == SimplePopupButton.Ok);
            setup(CloseButton, L10N.IAStorUI.BUTTON_CLOSE, SimplePopupResult.Close, buttons == SimplePopupButton.Close);
            setup(YesButton, L10N.IAStorUI.BUTTON_YES, SimplePopupResult.Yes, buttons == SimplePopupButton.YesNo);
            setup(NoButton, L10N.IAStorUI.BUTTON_NO, SimplePopupResult.No, buttons == SimplePopupButton.YesNo);
        }

        /// <summary>The button that closed the popup; None when it was closed another way.</summary>
        public SimplePopupResult Result { get; private set; }

        /// <summary>Adds a line of content, marked by an icon.</summary>
        public void AddContentItem(SimplePopupIcon icon, string text)
        {
            var line = new DockPanel();
            // The fixed 24-wide mark column keeps the text of every line aligned, even when a line
            // has no icon.
            var mark = new TextBlock { Width = 24, FontWeight = FontWeights.Bold, Text = glyph(icon) };
            DockPanel.SetDock(mark, Dock.Left);
            line.Children.Add(mark);
            line.Children.Add(new TextBlock { Text = text, TextWrapping = TextWrapping.Wrap, MaxWidth = 420 });
            SimpleDialogContentList.Items.Add(line);
        }

        private static string glyph(SimplePopupIcon icon)
        {
            switch (icon)
            {
                case SimplePopupIcon.Info:
                    return "i";
                case SimplePopupIcon.Warning:
                    return "!";
                case SimplePopupIcon.Error:
                    return "X";
                // None gives an empty mark.
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Hidden buttons get their click handler too.
        /// </summary>
        private void setup(Button button, string text, SimplePopupResult result, bool shown)
        {
            button.Visibility = shown ? Visibility.Visible : Visibility.Collapsed;
            button.Content = text;
            button.Margin = new Thickness(4);
            button.MinWidth = 75;
            button.Click += (sender, e) =>
            {
                // Help sets neither Result nor DialogResult, so the popup stays open.
                if (button == HelpButton)
                {
                    HelpMediator.Launch(mHelpTopic);
                    return;
                }
                Result = result;
                // True only for Ok and Yes. Close and No close the dialog with false, so a caller
                // that reads a bool sees only agreement as true.
                DialogResult = result == SimplePopupResult.Ok || result == SimplePopupResult.Yes;
            };
        }
    }
}
