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

        public string SmtpServer { get; set; }
        public int SmtpPort { get; set; }
        public string Sender { get; set; }
        public string Recipient1 { get; set; }
        public string Recipient2 { get; set; }
        public string Recipient3 { get; set; }
        public bool NotifyErrors { get; set; }
        public bool NotifyWarnings { get; set; }
        public bool NotifyInfo { get; set; }

        public EmailSettings Clone()
        {
            return (EmailSettings)MemberwiseClone();
        }

        public override bool Equals(object obj)
        {
            var other = obj as EmailSettings;
            return other != null && SmtpServer == other.SmtpServer && SmtpPort == other.SmtpPort && Sender == other.Sender &&
                   Recipient1 == other.Recipient1 && Recipient2 == other.Recipient2 && Recipient3 == other.Recipient3 &&
                   NotifyErrors == other.NotifyErrors && NotifyWarnings == other.NotifyWarnings && NotifyInfo == other.NotifyInfo;
        }

        public override int GetHashCode()
        {
            return (SmtpServer ?? string.Empty).GetHashCode() ^ SmtpPort;
        }
    }
}
