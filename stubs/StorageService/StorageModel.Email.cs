// Stand-in for the storage service: its e-mail notification settings and the test message.
using System;
using System.Net.Mail;
using IAStorUtil.Preferences;
using IAStorUtil.StorageAction;

namespace StorageService
{
    public sealed partial class StorageModel
    {
        /// <summary>How long (ms) a test message may take, well inside the console's wait for an answer.</summary>
        private const int SmtpTimeout = 10000;

        /// <summary>Keeps the settings; a system without e-mail notification refuses them.</summary>
        private bool apply(EmailSettingsChange action)
        {
            if (!mData.EmailNotificationSupport || action.Settings == null)
            {
                return false;
            }
            mData.EmailSettings = action.Settings.Clone();
            return true;
        }

        /// <summary>
        /// Sends a test message with the given settings to their mail server; false when the
        /// system has no e-mail notification, the settings name no sender or recipient, or the
        /// server does not take the message.
        /// </summary>
        private bool apply(EmailTest action)
        {
            EmailSettings settings = action.Settings;
            if (!mData.EmailNotificationSupport || settings == null || string.IsNullOrWhiteSpace(settings.SmtpServer))
            {
                return false;
            }
            try
            {
                using (var message = new MailMessage())
                using (var client = new SmtpClient(settings.SmtpServer, settings.SmtpPort))
                {
                    message.From = new MailAddress(settings.Sender);
                    foreach (string recipient in new[] { settings.Recipient1, settings.Recipient2, settings.Recipient3 })
                    {
                        if (!string.IsNullOrWhiteSpace(recipient))
                        {
                            message.To.Add(recipient);
                        }
                    }
                    if (message.To.Count == 0)
                    {
                        return false;
                    }
                    message.Subject = "Storage notification test";
                    message.Body = "This test message was sent by the storage service with your e-mail notification settings.";
                    client.Timeout = SmtpTimeout;
                    client.Send(message);
                }
                return true;
            }
            catch (Exception ex) when (ex is SmtpException || ex is FormatException || ex is ArgumentException || ex is InvalidOperationException)
            {
                // no such server, an address that is no address, or a refused message
                return false;
            }
        }
    }
}
