using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using IAStorUtil;
using IAStorIcon.L10N;
using IAStorUtil.L10N;
using IAStorUtil.Remoting;
using IAStorUtil.Events;
using IAStorUtil.Preferences;
using IntelVisualDesign.L10N;

namespace IAStorIcon
{
    /// <summary>
    /// This is the main UI class of the Storage Utility Tray Icon.
    /// </summary>
    /// <remarks>
    /// This class handles the creation of and interaction with the tray
    /// icon and the context menu. It also handles event notifications from
    /// the service and translation from the service protocol to UI events.
    /// </remarks>
    public class StorageIcon : IDisposable
    {
        #region Fields
        /// <summary>
        /// The tray icon, its context menu and the menu items are owned by this class and released
        /// together in Dispose(bool).
        /// </summary>
        private NotifyIcon mIcon = new NotifyIcon();
        private ContextMenuStrip mMenu = new ContextMenuStrip();
        private ToolStripLabel mMenuTitle = new ToolStripLabel();
        private ToolStripSeparator mMenuSeparator = new ToolStripSeparator();
        private ToolStripMenuItem mMenuShowError = new ToolStripMenuItem();
        private ToolStripMenuItem mMenuShowWarning = new ToolStripMenuItem();
        private ToolStripMenuItem mMenuShowInfo = new ToolStripMenuItem();
        private ToolStripMenuItem mOpenUIConsole = new ToolStripMenuItem();
        private ToolStripMenuItem mMenuCloseIcon = new ToolStripMenuItem();

        /// <summary>
        /// Icons are static, so every StorageIcon shares the same instances; Dispose never releases
        /// them.
        /// </summary>
        private static Icon mNormalIcon = IAStorIcon.L10N.IAStorIcon.TrayDiskNormal;
        private static Icon mBusyIcon = IAStorIcon.L10N.IAStorIcon.TrayDiskBusy;
        private static Icon mErrorIcon = IAStorIcon.L10N.IAStorIcon.TrayDiskError;
        private static Icon mWarningIcon = IAStorIcon.L10N.IAStorIcon.TrayDiskWarning;
        private static Icon mNoServiceWarningIcon = IAStorIcon.L10N.IAStorIcon.TrayNoServiceWarning;

        private TrayIconSettings mSettings;
        private IAStorUtil.EventTranslator mTranslator;
        private BalloonQueue mBalloonQueue;
        private delegate void menuSettingCallback();
        private bool mDisposed = false;
        /// <summary>
        /// Volatile because the connection-changed callback may run on a thread other than the UI
        /// thread; it gates the logon balloon to a single showing.
        /// </summary>
        private volatile bool mDisplayedLogonBalloon = false;
        #endregion

        #region Constructor
        public StorageIcon()
        {
            // Settings must be loaded before createContextMenu, which reads them to set the
            // initial check marks.
            mSettings = TrayIconSettings.Create();
            createContextMenu();
            mTranslator = new IAStorUtil.EventTranslator(ServiceConnection.DataModel);  // hook up the event translator
            // The queue hooks BalloonTipClosed and BalloonTipClicked on the same NotifyIcon, so it
            // must be built from mIcon rather than a separate icon.
            mBalloonQueue = new BalloonQueue(mIcon);
        }
        #endregion

        #region Functions

        #region icon state
        /// <summary>
        /// Handle updates from the Storage Notification event handler.
        /// </summary>
        /// <param name="sender">The sender of the event, not user.</param>
        /// <param name="arg">Log information data.</param>
        private void HandleIconState(object sender, StorageEventArgs arg)
        {
            // A null arg.Data is passed through and shows the no-service icon.
            setIconState(arg.Data);
        }

        /// <summary>
        /// Sets the Tray Icon state and text.
        /// </summary>
        /// <param name="data">The information about the state of the service.</param>
        private void setIconState(SystemData data)
        {
            // Default text.
            string text = string.Format( System.Globalization.CultureInfo.CurrentCulture, IAStorIcon.L10N.IAStorIcon.I_1_0_1 );

            // Set the icon based on the state
            if (data == null)
            {
                // Null data means no service object was obtained; this branch must stay first
                // because every later branch dereferences data.
                mIcon.Icon = mNoServiceWarningIcon;
                text = string.Format( System.Globalization.CultureInfo.CurrentCulture, IAStorIcon.L10N.IAStorIcon.I_1_0_50 );
            }
            else if (data.Status == StorageStatus.Error)
            {
                // Error is checked before Warning and before busy, so an errored system never
                // shows the busy icon even while busy.
                mIcon.Icon = mErrorIcon;
                text = string.Format( System.Globalization.CultureInfo.CurrentCulture, IAStorIcon.L10N.IAStorIcon.I_1_0_17 );
            }
            else if (data.Status == StorageStatus.Warning)
            {
                mIcon.Icon = mWarningIcon;
                text = string.Format( System.Globalization.CultureInfo.CurrentCulture, IAStorIcon.L10N.IAStorIcon.I_1_0_18 );
            }
            else if (data.IsBusy())
            {
                mIcon.Icon = mBusyIcon;
                // Busy is tested only after Error and Warning, so the busy text replaces only the
                // default text.
                text = BalloonInfoFactory.FormatBusyText(data);
            }
            else if (data.Status == StorageStatus.Normal)
            {
                // This branch keeps the default text; a status matched by no branch leaves the
                // previous icon in place with the default text.
                mIcon.Icon = mNormalIcon;
            }
            
            //
            // Windows NotifyIcon.Text is _not_ (as of 3/27/2010) UI safe, so we 
            // catch the exception and simply use the default text if we need to.
            //
            // Known conditions that cause this exception:
            //   * Underlying disk is 'stolen' from remote system
            //
            try
            {
                mIcon.Text = text;
            }
            catch (ArgumentException)
            {
                // The fallback text is the same resource as the default text at the top of the
                // method.
                mIcon.Text = string.Format( System.Globalization.CultureInfo.CurrentCulture, IAStorIcon.L10N.IAStorIcon.I_1_0_1 );
            }
        }
        #endregion

        #region menu
        /// <summary>Create the context menu.</summary>
        private void createContextMenu()
        {
            // Attaching the strip here makes a right-click on the tray icon show it.
            mIcon.ContextMenuStrip = mMenu;

            // Insertion order sets the on-screen order: title, separator, then info, warning,
            // error, console, and in debug builds the close item.
            mMenu.Items.Add(mMenuTitle);
            mMenu.Items.Add(mMenuSeparator);
            
            mMenu.Items.Add(mMenuShowInfo);
            mMenu.Items.Add(mMenuShowWarning);
            mMenu.Items.Add(mMenuShowError);
            mMenu.Items.Add(mOpenUIConsole);
            addCloseTrayIcon();

            // set the flow direction of the menu
            string flow = IntelVisualDesign.L10N.IntelVisualDesign.FlowDirection;
            // An empty flow-direction resource falls back to the UI culture, so right-to-left
            // cultures still get a mirrored menu.
            if (string.IsNullOrEmpty(flow))
            {
                // Assume LeftToRight
                if (System.Globalization.CultureInfo.CurrentUICulture.TextInfo.IsRightToLeft)
                {
                    mMenu.RightToLeft = RightToLeft.Yes;
                }
            }
            else if (string.Compare(flow, "RIGHTTOLEFT", StringComparison.CurrentCultureIgnoreCase) == 0)
            {
                mMenu.RightToLeft = RightToLeft.Yes;
            }

            mMenuTitle.Text = IAStorIcon.L10N.IAStorIcon.I_1_0_1;   // Storage Utility
            mMenuShowInfo.Text = IAStorIcon.L10N.IAStorIcon.I_1_0_3;// Show information bubbles
            mMenuShowError.Text = IAStorIcon.L10N.IAStorIcon.I_1_0_5;// Show error bubbles
            mMenuShowWarning.Text = IAStorIcon.L10N.IAStorIcon.I_1_0_4;// Show warning bubbles
            mOpenUIConsole.Text = IAStorIcon.L10N.IAStorIcon.I_1_0_2;// Open User Console

            // A new Font is built from the current one because Font is immutable; only the style
            // changes.
            mMenuTitle.Font = new Font(mMenuTitle.Font, FontStyle.Bold);

            // CheckOnClick flips Checked before Click fires, so the click handlers read the new
            // value.
            mMenuShowError.CheckOnClick = true;
            mMenuShowWarning.CheckOnClick = true;
            mMenuShowInfo.CheckOnClick = true;

            // Check marks are set before handlers are attached, so this initial sync does not
            // write settings back.
            mMenuShowError.Checked = mSettings.ShowError;
            mMenuShowWarning.Checked = mSettings.ShowWarning;
            mMenuShowInfo.Checked = mSettings.ShowInfo;

            enableMenuPreferenceHandlers();
        }

        /// <summary>
        /// Under the Conditional attribute, calls to this method are removed from non-DEBUG builds,
        /// so the close item exists only in debug menus.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG")]
        private void addCloseTrayIcon()
        {
            mMenuCloseIcon.Text = "Debug Close the Tray Icon";
            mMenu.Items.Add(mMenuCloseIcon);
        }

        /// <summary>Enable Event handlers for user preferences.</summary>
        private void enableMenuPreferenceHandlers()
        {
            // Must be paired with disableMenuPreferenceHandlers; adding twice without removing
            // would fire each handler twice per click.
            mMenuShowError.Click += new EventHandler(menuShowError_Click);
            mMenuShowWarning.Click += new EventHandler(menuShowWarning_Click);
            mMenuShowInfo.Click += new EventHandler(menuShowInfo_Click);
            mOpenUIConsole.Click += new EventHandler(openUIConsole_Click);
            mMenuCloseIcon.Click += new EventHandler(closeIcon_Click);
        }

        /// <summary>Disable Event handlers for user preferences.</summary>
        private void disableMenuPreferenceHandlers()
        {
            // Removing a new delegate instance works because delegate equality compares target and
            // method.
            mMenuShowError.Click -= new EventHandler(menuShowError_Click);
            mMenuShowWarning.Click -= new EventHandler(menuShowWarning_Click);
            mMenuShowInfo.Click -= new EventHandler(menuShowInfo_Click);
            mOpenUIConsole.Click -= new EventHandler(openUIConsole_Click);
            mMenuCloseIcon.Click -= new EventHandler(closeIcon_Click);
        }

        /// <summary>Stops the tray icon and exits the application. </summary>
        private void closeIcon_Click(object sender, EventArgs e)
        {
            Stop();
        }

        /// <summary>
        /// Writes the new menu setting for showing (or hiding) error messages to permanent 
        /// storage and notifies other processes of the change.
        /// </summary>
        private void menuShowError_Click(object sender, EventArgs e)
        {
            // Settings are stored first and then other processes are told, so a listener that
            // rereads storage sees the new value.
            mSettings.ShowError = mMenuShowError.Checked;
            mSettings.Write();
            // The change is tagged with the current Windows user name;
            // EventSink_UserSettingsChanged only reacts when that name matches.
            ServiceConnection.OnUserSettingsChange(System.Security.Principal.WindowsIdentity.GetCurrent().Name);
        }

        /// <summary>
        /// Writes the new menu setting for showing (or hiding) warning messages to permanent
        /// storage and notifies other processes of the change.
        /// </summary>
        private void menuShowWarning_Click(object sender, EventArgs e)
        {
            mSettings.ShowWarning = mMenuShowWarning.Checked;
            mSettings.Write();
            ServiceConnection.OnUserSettingsChange(System.Security.Principal.WindowsIdentity.GetCurrent().Name);
        }

        /// <summary>
        /// Writes the new menu Setting for showing infomational messages to permanent
        /// storage and notifies other processes of the change.
        /// </summary>
        private void menuShowInfo_Click(object sender, EventArgs e)
        {
            mSettings.ShowInfo = mMenuShowInfo.Checked;
            mSettings.Write();
            ServiceConnection.OnUserSettingsChange(System.Security.Principal.WindowsIdentity.GetCurrent().Name);
        }

        /// <summary>
        /// Opens the IAStorUI user interface.
        /// </summary>
        private void openUIConsole_Click(object sender, EventArgs e)
        {
            System.Diagnostics.Process uiProcess = new System.Diagnostics.Process();
            // The path is built from the startup directory, so the console must sit beside this
            // executable.
            uiProcess.StartInfo.FileName = System.Windows.Forms.Application.StartupPath + "\\IAStorUI"; // Launch the UI .exe
            try
            {
                // Launch failures are swallowed so that a double-click or balloon click never
                // brings down the tray process.
                uiProcess.Start();
            }
            catch (InvalidOperationException) // the start info was null, this shouldn't happen in practice since we set FileName explicitly
            { }
            catch (System.ComponentModel.Win32Exception) // unable to start the file, e.g., not in window station, missing file.
            { }
            // Only the handle is released; the console keeps running.
            uiProcess.Dispose();
        }
        #endregion

        #region events
        /// <summary>Creates a disk state change event balloon if appropriate.</summary>
        /// <param name="sender">not used.</param>
        /// <param name="e">The disk event.</param>
        private void createDiskBalloon(object sender, DiskEventArgs e)
        {
            postBalloon(BalloonInfoFactory.GetBalloonInfo(e));
        }

        /// <summary>Creates volume state change event balloon if appropriate.</summary>
        /// <param name="sender">not used.</param>
        /// <param name="e">The volume event.</param>
        private void createVolumeBalloon(object sender, VolumeEventArgs e)
        {
            postBalloon(BalloonInfoFactory.GetBalloonInfo(e));
        }

        /// <summary>Creates NVM state change event balloon if appropriate.</summary>
        /// <param name="sender">not used.</param>
        /// <param name="e">The NVM event.</param>
        private void createNvmBalloon(object sender, NvmEventArgs e)
        {
            postBalloon(BalloonInfoFactory.GetBalloonInfo(e));
        }

        /// <summary>
        /// Create the balloon from the balloon info struct and post it to the notify icon
        /// if the user have the display set to that severity level
        /// </summary>
        /// <param name="info">Balloon info data.</param>
        private void postBalloon(BalloonInfo info)
        {
            // Each severity is gated by its own preference; a balloon is posted at most once
            // thanks to the early returns.
            if (mSettings.ShowError && (info.Severity == EventSeverity.Error || info.Severity == EventSeverity.Critical))
            {
                mBalloonQueue.Post(info);
                return;
            }

            if (mSettings.ShowWarning && (info.Severity == EventSeverity.Warning))
            {
                mBalloonQueue.Post(info);
                return;
            }

            // NoAction events are grouped with Info and follow the ShowInfo preference.
            if (mSettings.ShowInfo && 
                ((info.Severity == EventSeverity.Info) ||
                 (info.Severity == EventSeverity.NoAction)))
            {
                mBalloonQueue.Post(info);
            }
        }
        #endregion

        #region icon and service connection
        /// <summary>
        /// Starts the Storage Utility tray icon. This function should be called after
        /// the class is constructed.
        /// </summary>
        public void Start()
        {
            // Handlers are attached here, not in the constructor, so no event arrives before the
            // caller starts the icon.
            mTranslator.DiskHandler += new EventHandler<DiskEventArgs>(createDiskBalloon);
            mTranslator.VolumeHandler += new EventHandler<VolumeEventArgs>(createVolumeBalloon);
            mTranslator.NvmHandler += new EventHandler<NvmEventArgs>(createNvmBalloon);
            mIcon.BalloonTipClicked += new EventHandler(openUIConsole_Click);
            mIcon.DoubleClick += new EventHandler(openUIConsole_Click);

            ServiceConnection.EventSink.StorageDataChanged += new EventHandler<StorageEventArgs>(HandleIconState);
            // Two handlers are on the same event: one updates the icon, the other runs the
            // translator on the UI thread.
            ServiceConnection.EventSink.StorageDataChanged += new EventHandler<StorageEventArgs>(EventSink_StorageDataChanged);
            ServiceConnection.EventSink.UserSettingsChanged += new EventHandler<UserSettingsEventArgs>(EventSink_UserSettingsChanged);

            ServiceConnection.ConnectionChanged += new ServiceConnection.ConnectionChangedHandler(ServiceConnection_ConnectionChanged);
            // Called once by hand with false to set the initial icon and polling rate before any
            // connection event arrives.
            ServiceConnection_ConnectionChanged(false);
        }

        void EventSink_StorageDataChanged(object sender, StorageEventArgs e)
        {
            // Storage events can arrive off the UI thread; the menu control is used to marshal
            // onto the thread that created the tray UI.
            if (mMenu.InvokeRequired)
            {
                // Invoke blocks the calling thread until the handler has run on the UI thread.
                mMenu.Invoke(new EventHandler<StorageEventArgs>(EventSink_StorageDataChanged), sender, e);
            }
            else
            {
                try
                {
                    mTranslator.TranslateEvent(sender, e);   // notify the translator of the state change
                }
                catch (System.Exception) // we do nothing here... ICommands will retry.
                {
                    // no exeception handling required here
                }
            }
        }

        /// <summary>
        /// Handle when an initial connection is made to the service or the connection to the
        /// service is lost.
        /// </summary>
        /// <param name="connected">True if the service has been connected to.</param>
        void ServiceConnection_ConnectionChanged(bool connected)
        {
            SystemData data = ServiceConnection.DataModel;
            setIconState(data);   // update the tray icon state
            // Visibility follows the ShowIcon setting each time the connection changes.
            mIcon.Visible = mSettings.ShowIcon; // update the tray icon visibility

            if (data == null)   // If we couldn't get the service object, back off the polling rate until we get something back
            {
                // With no data, the method returns before the logon balloon, so it is tried again
                // on a later connection change.
                ServiceConnection.SetPollingPeriod(5000); // ms
                return;
            }

            // display the initial balloon only once
            if (!mDisplayedLogonBalloon)
            {
                BalloonInfo info = BalloonInfoFactory.GetLogOnBalloonInfo(data);
                // The flag is set only when a balloon was produced, so a null info lets a later
                // connection try again.
                if (info != null)
                {
                    mDisplayedLogonBalloon = true;
                    postBalloon(info);
                }
            }

            // We should always revert the connection to the slower polling rate so we don't annoy the service
            ServiceConnection.SetPollingPeriod(30000); // ms
        }
        #endregion
        #endregion

        #region preferences 
        /// <summary>
        /// Update the user visible settings from permanent storage.
        /// </summary>
        private void updatePreferences()
        {
            // Handlers are detached while Checked is set so that syncing from storage does not
            // trigger writes and another broadcast.
            disableMenuPreferenceHandlers();
            // A fresh settings object replaces the old one, so postBalloon filters with the stored
            // values from here on.
            mSettings = TrayIconSettings.Create();
            mMenuShowError.Checked = mSettings.ShowError;
            mMenuShowWarning.Checked = mSettings.ShowWarning;
            mMenuShowInfo.Checked = mSettings.ShowInfo;
            mIcon.Visible = mSettings.ShowIcon;
            enableMenuPreferenceHandlers();
        }

        /// <summary>
        /// Stops the StorageIcon agent.
        /// </summary>
        public void Stop()
        {
            // Hiding the icon first keeps it from lingering in the tray after exit.
            mIcon.Visible = false;  // hide the tray icon and stop polling
            // unsubscribe to events
            ServiceConnection.EventSink.StorageDataChanged -= this.EventSink_StorageDataChanged;
            mTranslator.DiskHandler -= this.createDiskBalloon;
            mTranslator.VolumeHandler -= this.createVolumeBalloon;
            mTranslator.NvmHandler -= this.createNvmBalloon;
            ServiceConnection.EventSink.StorageDataChanged -= this.HandleIconState;
            ServiceConnection.EventSink.UserSettingsChanged -= this.EventSink_UserSettingsChanged;

            mIcon.BalloonTipClicked -= new EventHandler(openUIConsole_Click);
            mIcon.DoubleClick -= new EventHandler(openUIConsole_Click);
            
            // Flush only drops queued balloons; a balloon already shown stays until it closes.
            mBalloonQueue.Flush();
            ServiceConnection.ConnectionChanged -= this.ServiceConnection_ConnectionChanged;
            ServiceConnection.Close();

            // Application.Exit raises ApplicationExit, whose handler in Program calls Stop again,
            // so this method runs twice on a menu-driven exit.
            System.Windows.Forms.Application.Exit();
        }

        /// <summary>
        /// Handle updates for the settings from the Protocol settings event handler.
        /// </summary>
        /// <param name="sender">The sender of the event, not used.</param>
        /// <param name="e">Standard event args, this contains the user name.</param>
        private void EventSink_UserSettingsChanged(object sender, UserSettingsEventArgs e)
        {
            // Settings broadcasts go to every process; only those for the current Windows user
            // reload preferences.
            if (e.User.Equals(System.Security.Principal.WindowsIdentity.GetCurrent().Name))
            {
                try
                {
                    if (mMenu.InvokeRequired)
                    {
                        // The update runs on the UI thread because it changes menu items and icon
                        // visibility.
                        mMenu.Invoke(new menuSettingCallback(updatePreferences));
                    }
                    else
                    {
                        updatePreferences();
                    }
                }
                catch(Exception) // we do nothing here... ICommands will retry.
                {
                    // no exeception handling required here
                }
            }
        }
        #endregion

        #region IDisposable Members
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Managed components are released only on the disposing path; the finalizer path touches
        /// no other objects.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!mDisposed)
            {
                if (disposing)
                {
                    mMenu.Dispose();
                    mMenuTitle.Dispose();
                    mMenuSeparator.Dispose();
                    mMenuShowError.Dispose();
                    mMenuShowInfo.Dispose();
                    mOpenUIConsole.Dispose();
                    mMenuCloseIcon.Dispose();
                    mIcon.Dispose();
                    mMenuShowWarning.Dispose();
                }
                mDisposed = true;
            }
        }

        ~StorageIcon()
        {
            Dispose(false);
        }
        #endregion
    }
}
