using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

using System.Security.Principal;

using IAStorUI.Pages.Dialogs;
using IAStorUIHelper;

using IAStorUtil.Events;
using IAStorUtil.Remoting;

namespace IAStorUI.Pages
{
    public partial class PreferencesSystem : BasePage
    {
        // used to link help topics to buttons
        private static string HelpLinkPreferencesSingleTopic
        {
            get { return "PreferencesSingleTopic"; }
        }

        // used to link help topics to buttons
        private static string HelpLinkPreferencesCustomizeNotifications
        {
            get { return "PreferencesCustomizeNotifications"; }
        }

        private TrayIconView mTrayView = new TrayIconView();


        public PreferencesSystem()
        {
            InitializeComponent();

            // constructor binds data to xaml
            DataContext = mTrayView;

            // The handler may be raised off the UI thread; see the dispatch in
            // EventSink_UserSettingsChanged.
            ServiceConnection.EventSink.UserSettingsChanged += new EventHandler<UserSettingsEventArgs>(EventSink_UserSettingsChanged);

            // special events
            mTrayView.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(mTrayView_PropertyChanged);
        }


        /// <summary>
        /// Runs on every property change of the tray view, including the one made here when the
        /// icon is restored.
        /// </summary>
        void mTrayView_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // special event for removing the icon
            if(string.Equals(e.PropertyName, "ShowIcon") && !mTrayView.ShowIcon && !reminderDialog())
                mTrayView.ShowIcon = true;
        }


        public override bool CanChangePage()
        {
            // Tray settings have no pending-edit state, so leaving this page is never blocked.
            return true;
        }

/******************************************************************************************/

        void EventSink_UserSettingsChanged(object sender, UserSettingsEventArgs e)
        {
            // Settings changes for other users are ignored; only the current Windows identity's
            // changes trigger a reload.
            if(e.User.Equals(WindowsIdentity.GetCurrent().Name))
            {
                // special dispatch method because we are on the service thread
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new naiSettingCallback(naiSettingChange));
            }
        }


        private delegate void naiSettingCallback();

        /// <summary>
        /// Reloading replaces any tray settings on screen with the persisted values.
        /// </summary>
        private void naiSettingChange()
        {
            // reload
            mTrayView.LoadPersistedSettings();
        }

/******************************************************************************************/
        // Event Handlers

        private static bool reminderDialog()
        {
            bool show = false;

            SimplePopup popup = new SimplePopup(IAStorUI.L10N.IAStorUI.U_1_0_197,
                                                IAStorUI.L10N.IAStorUI.U_1_0_198,
                                                "NotificationArea", SimplePopupButton.YesNo);

            // this must be set in order to be default
            popup.YesButton.IsDefault = true;

            popup.ShowDialog();

            if (popup.Result == SimplePopupResult.Yes)
            {
                show = true;
            }

            return show;

        }


        private void HelpClickCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            string topic;

            // this help topic differs for systems with and without email notification support
            if (UIHelper.TheHelper.SysData.EmailNotificationSupport == true)
            {
                topic = HelpLinkPreferencesCustomizeNotifications;
            }
            else
            {
                topic = HelpLinkPreferencesSingleTopic;
            }

            MainWindow.LaunchHelp(topic);
        }
    }  // End PreferencesSystem Class

}   // End namespace IAStorUI.Pages
