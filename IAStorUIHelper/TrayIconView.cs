using System;
using System.ComponentModel;
using System.Security.Principal;
using IAStorUtil.Preferences;
using IAStorUtil.Remoting;

namespace IAStorUIHelper
{
    /// <summary>
    /// The tray icon's settings as the console's Preferences page shows them. A change is stored
    /// where the tray reads it and announced, so a running tray follows it.
    /// </summary>
    public class TrayIconView : INotifyPropertyChanged
    {
        private TrayIconSettings mSettings;

        public TrayIconView()
        {
            LoadPersistedSettings();
        }

        /// <summary>
        /// Raised with "ShowIcon" when the user's change has been stored, and with an empty name
        /// (every property) when the stored settings were read again.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Whether the tray shows its icon; setting it stores and announces the change.</summary>
        public bool ShowIcon
        {
            get { return mSettings.ShowIcon; }
            set
            {
                if (mSettings.ShowIcon != value)
                {
                    mSettings.ShowIcon = value;
                    mSettings.Write();
                    ServiceConnection.OnUserSettingsChange(WindowsIdentity.GetCurrent().Name);
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ShowIcon"));
                }
            }
        }

        /// <summary>
        /// Reads the stored settings again, after another process changed them. This is no change
        /// of the user's here, so it is not raised as one.
        /// </summary>
        public void LoadPersistedSettings()
        {
            mSettings = TrayIconSettings.Create();
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(string.Empty));
        }
    }
}
