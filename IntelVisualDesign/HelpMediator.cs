using System;
using System.Diagnostics;
using System.IO;

namespace IntelVisualDesign
{
    /// <summary>Opens the help that ships beside the program, at a topic or at its contents.</summary>
    public static class HelpMediator
    {
        /// <summary>The help's start page, in the Help folder beside the program.</summary>
        public static string HelpFile
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Help", "index.html"); }
        }

        /// <summary>The address that shows a topic; a null or empty topic shows the contents.</summary>
        public static string GetTopicUri(string topic)
        {
            string uri = new Uri(HelpFile).AbsoluteUri;
            return string.IsNullOrEmpty(topic) ? uri : uri + "#" + Uri.EscapeDataString(topic);
        }

        /// <summary>Shows the topic in the system's browser; help that cannot open is not worth an error.</summary>
        public static void Launch(string topic)
        {
            try
            {
                Process.Start(new ProcessStartInfo(GetTopicUri(topic)) { UseShellExecute = true });
            }
            catch (Exception)
            {
                // no browser to show it
            }
        }
    }
}
