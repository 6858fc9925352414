using System;

namespace IAStorUtil.Preferences
{
    /// <summary>Where and about what the service sends e-mail when storage events happen.</summary>
    [Serializable]
    public class EmailSettings
    {
        public EmailSettings()
        {
            SmtpPort = 25;
            NotifyErrors = true;
            NotifyWarnings = true;
        }

        /// <summary>The mail server that takes the messages, and its port.</summary>
        public string SmtpServer { get; set; }
        public int SmtpPort { get; set; }
        /// <summary>The address that the messages come from.</summary>
        public string Sender { get; set; }
        /// <summary>Up to three addresses that get the messages; an empty one is none.</summary>
        public string Recipient1 { get; set; }
        public string Recipient2 { get; set; }
        public string Recipient3 { get; set; }
        /// <summary>Which events are mailed: errors, warnings, information.</summary>
        public bool NotifyErrors { get; set; }
        public bool NotifyWarnings { get; set; }
        public bool NotifyInfo { get; set; }

        /// <summary>A copy to edit or to send.</summary>
        public EmailSettings Clone()
        {
            return (EmailSettings)MemberwiseClone();
        }

        /// <summary>The same settings; an empty text is the same as none, as an emptied field gives one.</summary>
        public override bool Equals(object obj)
        {
            var other = obj as EmailSettings;
            return other != null && same(SmtpServer, other.SmtpServer) && SmtpPort == other.SmtpPort && same(Sender, other.Sender) &&
                   same(Recipient1, other.Recipient1) && same(Recipient2, other.Recipient2) && same(Recipient3, other.Recipient3) &&
                   NotifyErrors == other.NotifyErrors && NotifyWarnings == other.NotifyWarnings && NotifyInfo == other.NotifyInfo;
        }

        private static bool same(string one, string other)
        {
            return (one ?? string.Empty) == (other ?? string.Empty);
        }

        public override int GetHashCode()
        {
            return (SmtpServer ?? string.Empty).GetHashCode() ^ SmtpPort;
        }
    }
}
