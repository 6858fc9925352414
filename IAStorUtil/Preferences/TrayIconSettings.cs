using System;
using System.IO;
using System.Xml.Serialization;

namespace IAStorUtil.Preferences
{
    /// <summary>
    /// The user's choices for the tray icon: which balloons to show and whether to show the icon
    /// at all. Kept per user in the user's application data, where the tray and the console's
    /// Preferences page both read and write them.
    /// </summary>
    public class TrayIconSettings
    {
        public TrayIconSettings()
        {
            ShowError = true;
            ShowWarning = true;
            ShowInfo = true;
            ShowIcon = true;
        }

        public bool ShowError { get; set; }
        public bool ShowWarning { get; set; }
        public bool ShowInfo { get; set; }
        public bool ShowIcon { get; set; }

        /// <summary>The file that holds the settings of the current user.</summary>
        public static string SettingsFile
        {
            get
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                                    "IAStorUI", "TrayIconSettings.xml");
            }
        }

        /// <summary>Reads the stored settings; anything missing or unreadable reads as shown.</summary>
        public static TrayIconSettings Create()
        {
            try
            {
                using (var stream = new FileStream(SettingsFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
                {
                    return (TrayIconSettings)new XmlSerializer(typeof(TrayIconSettings)).Deserialize(stream);
                }
            }
            catch (Exception)
            {
                return new TrayIconSettings();
            }
        }

        /// <summary>
        /// Stores the settings for the current user. The file is replaced whole, so a process that
        /// reads it meanwhile sees the old settings or the new ones.
        /// </summary>
        public void Write()
        {
            string file = SettingsFile;
            string written = file + "." + Guid.NewGuid().ToString("N");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            using (var stream = File.Create(written))
            {
                new XmlSerializer(typeof(TrayIconSettings)).Serialize(stream, this);
            }
            if (File.Exists(file))
            {
                File.Replace(written, file, null);
            }
            else
            {
                File.Move(written, file);
            }
        }
    }
}
