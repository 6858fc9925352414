using System;
using System.Windows.Forms;
using IAStorUtil;

namespace IAStorIcon
{
    /// <summary>
    /// Contains the information needed to create a balloon to notify
    /// the user a storage event has occured.
    /// </summary>
    public sealed class BalloonInfo
    {
        /// <summary>The title of the balloon tip.</summary>
        public String Title { get; set; }

        /// <summary>The icon to display with the balloon.</summary>
        private ToolTipIcon mIcon;
        
        /// <summary>
        /// The icon is worked out from Severity on every read, so it always matches the current
        /// severity.
        /// </summary>
        public ToolTipIcon Icon
        {
            get
            {
                switch (this.Severity)
                {
                    case EventSeverity.Critical:
                    case EventSeverity.Error:
                        mIcon = ToolTipIcon.Error;
                        break;
                    case EventSeverity.Info:
                        mIcon = ToolTipIcon.Info;
                        break;
                    case EventSeverity.Warning:
                        mIcon = ToolTipIcon.Warning;
                        break;
                    default:
                        // NoAction gets no icon.
                        mIcon = ToolTipIcon.None;
                        break;
                }
                return mIcon;
            }
        }

        /// <summary>The body of the balloon.</summary>
        public String Description { get; set; }
        
        /// <summary>The severity of the event the balloon is for.</summary>
        public EventSeverity Severity { get; set; }
    }
}
