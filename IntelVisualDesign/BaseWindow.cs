using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

namespace IntelVisualDesign
{
    /// <summary>
    /// The base of the console's windows: the flow direction of the texts' language, and system
    /// colours while the system runs in high contrast.
    /// </summary>
    public class BaseWindow : Window
    {
        public BaseWindow() : this(false)
        {
        }

        public BaseWindow(bool serverPlatform)
        {
            ServerPlatform = serverPlatform;
            string flow = L10N.IntelVisualDesign.FlowDirection;
            FlowDirection = string.Equals(flow, "RightToLeft", StringComparison.OrdinalIgnoreCase) ?
                            FlowDirection.RightToLeft : FlowDirection.LeftToRight;
            SystemParameters.StaticPropertyChanged += highContrastChanged;
            applyContrast();
        }

        /// <summary>The window belongs to the console of a server system.</summary>
        protected bool ServerPlatform { get; private set; }

        /// <summary>Stops following the system's high contrast setting; called when the window closes.</summary>
        public void RemoveHighContrastCheck()
        {
            SystemParameters.StaticPropertyChanged -= highContrastChanged;
        }

        private void highContrastChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "HighContrast")
            {
                applyContrast();
            }
        }

        private void applyContrast()
        {
            if (SystemParameters.HighContrast)
            {
                Background = SystemColors.WindowBrush;
                Foreground = SystemColors.WindowTextBrush;
            }
            else
            {
                ClearValue(BackgroundProperty);
                ClearValue(ForegroundProperty);
            }
        }
    }
}
