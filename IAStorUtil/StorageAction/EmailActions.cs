using System;
using IAStorUtil.Preferences;

namespace IAStorUtil.StorageAction
{
    /// <summary>Stores the service's e-mail notification settings.</summary>
    [Serializable]
    public class EmailSettingsChange : BaseAction
    {
        public EmailSettings Settings { get; set; }
    }

    /// <summary>Has the service send a test message with these settings.</summary>
    [Serializable]
    public class EmailTest : BaseAction
    {
        public EmailSettings Settings { get; set; }
    }
}
