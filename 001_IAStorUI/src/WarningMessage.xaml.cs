/*
 * A warning control that exposes two string dependency properties, the message text and an
 * automation id for it, both starting as empty strings so that XAML can set or bind them.
 */
using System.Windows;
using System.Windows.Controls;

namespace IAStorUI
{
    /// <summary>
    /// Interaction logic for WarningMessage.xaml
    /// </summary>
    public partial class WarningMessage
    {
        /// <summary>
        /// The registered name must match the property name below, because XAML and bindings look
        /// the property up by that name.
        /// </summary>
        public static readonly DependencyProperty WarningTextAutomationIdProperty =
            DependencyProperty.Register(
                "WarningTextAutomationId",
                typeof(string),
                typeof(WarningMessage),
                new PropertyMetadata(
                    string.Empty));

        public static readonly DependencyProperty WarningTextProperty =
            DependencyProperty.Register(
                "WarningText",
                typeof(string),
                typeof(WarningMessage),
                new PropertyMetadata(
                    string.Empty));

        /// <summary>
        /// Only forwards to GetValue and SetValue, since bindings and styles set the dependency
        /// property directly and skip any extra logic in this wrapper.
        /// </summary>
        public string WarningText
        {
            get
            {
                return (string)GetValue(WarningTextProperty);
            }

            set
            {
                SetValue(
                    WarningTextProperty,
                    value);
            }
        }

        public string WarningTextAutomationId
        {
            get
            {
                return (string)GetValue(WarningTextAutomationIdProperty);
            }

            set
            {
                SetValue(
                    WarningTextAutomationIdProperty,
                    value);
            }
        }

        /// <summary>
        /// Loads the control's XAML content.
        /// </summary>
        public WarningMessage()
        {
            InitializeComponent();
        }
    }
}
