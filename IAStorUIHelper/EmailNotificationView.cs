using IAStorUtil.Preferences;
using IAStorUtil.StorageAction;

namespace IAStorUIHelper
{
    /// <summary>The service's e-mail notification settings as the console edits them, until they are applied.</summary>
    public class EmailNotificationView
    {
        private EmailSettings mPersisted;

        public EmailNotificationView()
        {
            LoadPersistedSettings();
        }

        /// <summary>The settings being edited.</summary>
        public EmailSettings EmailSettings { get; private set; }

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
