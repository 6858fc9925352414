using System.ComponentModel;
using IAStorUtil.Preferences;
using IAStorUtil.StorageAction;

namespace IAStorUIHelper
{
    /// <summary>The service's e-mail notification settings as the console edits them, until they are applied.</summary>
    public class EmailNotificationView : INotifyPropertyChanged
    {
        private EmailSettings mPersisted;
        private EmailSettings mSettings;

        public EmailNotificationView()
        {
            LoadPersistedSettings();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>The settings being edited; replaced, and announced, when the edits are dropped.</summary>
        public EmailSettings EmailSettings
        {
            get { return mSettings; }
            private set
            {
                mSettings = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("EmailSettings"));
            }
        }

        /// <summary>The edited settings differ from those the service keeps.</summary>
        public bool Dirty
        {
            get { return !EmailSettings.Equals(mPersisted); }
        }

        /// <summary>Drops the edits and takes the service's settings again.</summary>
        public void LoadPersistedSettings()
        {
            UIHelper helper = UIHelper.TheHelper;
            mPersisted = helper == null || helper.SysData == null ? new EmailSettings() : helper.SysData.EmailSettings;
            EmailSettings = mPersisted.Clone();
        }

        /// <summary>Has the service keep the edited settings; false when it refused them.</summary>
        public bool WritePersistedSettings()
        {
            BaseAction action = new EmailSettingsChange { Settings = EmailSettings.Clone() };
            bool done = UIHelper.TheHelper.ApplyAction(ref action);
            if (done)
            {
                mPersisted = EmailSettings.Clone();
            }
            return done;
        }
    }
}
