/*
 * Code-behind for the notifications page of a WPF window; it turns user clicks into calls on the
 * shared WindowViewModel and its SystemData. Clicking a notification tile looks up the drive or
 * volume named in the notification's event and navigates to that item's page, first setting the
 * search text or the current controller, array and volume. Other handlers clear all notifications
 * or one of them, set the page size, re-enable the severity filters, export to CSV on a background
 * task, or open Windows Event Viewer filtered to a fixed list of event providers. Deactivate
 * resets the search filters, so the page is unfiltered the next time it is shown.
 */
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using IAStorCommon;
using IAStorUI.Model;
using Path = System.IO.Path;
using Page = IAStorUI.Model.Page;

namespace IAStorUI;

/// <summary>
/// Notifications.xaml 的交互逻辑
/// </summary>
public partial class Notifications : IPageViewModel
{
    /// <summary>
    /// OpenEventViewer joins these provider names into its XPath filter, so adding a name here
    /// widens what Event Viewer shows.
    /// </summary>
    private readonly string[] eventsSources =
        { "VROC_UI", "iaStorE", "iaStorB", "iaStorT", "iaVROC", "iaVROCP" };

    public Notifications(WindowViewModel model)
    {
        Model = model;
        InitializeComponent();
        // Copies the window-wide layout direction so this page matches the rest of the window.
        FlowDirection = WindowViewModel.FlowDirection;
    }

    public bool IsActivated { get; set; }
    public WindowViewModel Model { get; }
    Page IPageViewModel.Name => Page.Notifications;

    #region IPageViewModel Methods

    public void Activate()
    {
        // No-op
    }

    /// <summary>
    /// Clears the search text and turns all three severity filters back on, so no filter outlasts a
    /// visit to the page.
    /// </summary>
    public void Deactivate()
    {
        Model.SystemData.NotificationsSearcher.SearchText = string.Empty;
        Model.SystemData.NotificationsSearcher.ErrorsEnabled = true;
        Model.SystemData.NotificationsSearcher.WarningsEnabled = true;
        Model.SystemData.NotificationsSearcher.InfoEnabled = true;
    }
    #endregion

    #region Private Methods
    private void ClearAllNotifications(object sender, RoutedEventArgs e)
    {
        // Runs the removal synchronously on the application's dispatcher thread. It passes no
        // notification and true, unlike RemoveSelectedNotification, which passes one notification
        // and false.
        Application.Current.Dispatcher.Invoke(() =>
        {
            NotificationsViewModel.RemoveStorageEvents(null, true);
        });
    }

    private void NotificationCountPerPage_OnSelected(object sender, RoutedEventArgs e)
    {
        // A cleared selection gives null and is skipped. Otherwise the item is cast straight to
        // int, so the list must hold int values.
        if (NotificationCountPerPage.SelectedItem is not null)
        {
            Model.SystemData.NotificationsSearcher.PageParameters.PageSize = 
                (int)NotificationCountPerPage.SelectedItem;
        }
    }

    private void Notifications_OnLoaded(object sender, RoutedEventArgs e)
    {
        // The DataContext is set when the page loads, not in the constructor.
        DataContext = Model;
    }

    private void NotificationTile_OnClick(object sender, RoutedEventArgs e)
    {
        Application.Current.Dispatcher.Invoke(() =>
        {
            // The loop does not break on a match, so it runs through every notification. Event
            // types not listed in the switch do nothing.
            foreach (NotificationViewModel notification in Model.SystemData.NotificationsData.AvailableNotifications)
            {
                // Only a Tile source can match. The tile's Tag must hold the NotificationViewModel
                // it shows.
                if (e.Source is MahApps.Metro.Controls.Tile tile && (NotificationViewModel)tile.Tag == notification)
                {
                    switch (notification.RelatedEvent.Type)
                    {
                        // drives-related event
                        case EventType.UpdateDriveInfo:
                        case EventType.LedTurnedOn:
                        case EventType.LedTurnedOff:
                        case EventType.ExerciseCiphertext:
                        case EventType.EraseDrive:
                        case EventType.Hibernate:
                            {
                                foreach (DriveViewModel drive in Model.SystemData.AvailableDrives)
                                {
                                    // Ids are compared as strings: the drive's Id is formatted
                                    // with ToString and compared with the event's Id text.
                                    if (drive.Model.Id.ToString() == notification.RelatedEvent.Id)
                                    {
                                        // Filters the drives list by the drive's serial number so
                                        // the target drive is shown, then switches the hamburger
                                        // menu to index 1.
                                        Model.SystemData.DrivesSearcher.SearchText = drive.Model.SerialNumber;
                                        Model.ChangeHamburgerPageIndex(1, Model.Drives, false, false);
                                        break;
                                    }
                                }
                            }
                            break;
                        // volume-related event
                        case EventType.InitializeRaidVolume:
                        case EventType.RebuildCompleted:
                        case EventType.SpareInUsePhysicalDrive:
                        case EventType.RebuildPhysicalDrive:
                        case EventType.MigrationRaidVolume:
                        case EventType.MigrationPhysicalDrive:
                        case EventType.GenerateParityPhysicalDrive:
                        case EventType.ParityErrorVerifyPhysicalDrive:
                        case EventType.RestorePhysicalDrive:
                        case EventType.ClearBadOk:
                        case EventType.UpdateVolume:
                        case EventType.RunConsistency:
                        case EventType.VolumeRebuildComplete:
                        case EventType.VolumeRebuildFailed:
                            {
                                foreach (VolumeViewModel volume in Model.SystemData.AvailableVolumes)
                                {
                                    // find target volume
                                    if (volume.Model.Id.ToString() == notification.RelatedEvent.Id)
                                    {
                                        // first match correct controller
                                        foreach (ControllerViewModel controller in Model.SystemData.AvailableControllers)
                                        {
                                            // A controller matches if its Id equals the volume's
                                            // ControllerId, or if its DeviceId equals the device
                                            // id mapped from that GUID. The map lookup runs only
                                            // when the Id check fails.
                                            if (!controller.Model.Id.Equals(volume.Model.ControllerId) &&
                                                !controller.Model.DeviceId.Equals(
                                                    Model.SystemData.Management.ControllerGuidToDeviceId[volume.Model.ControllerId]))
                                            {
                                                continue;
                                            }

                                            // No break follows, so if several controllers match,
                                            // the last one stays current.
                                            Model.SystemData.CurrentController = controller;
                                        }
                                        // then match correct array
                                        foreach (ArrayViewModel array in Model.SystemData.AvailableArrays)
                                        {
                                            // The last matching array wins. If none matches,
                                            // CurrentArray keeps its earlier value.
                                            if (array.Model.Id.Equals(volume.Model.ArrayId))
                                            {
                                                Model.SystemData.CurrentArray = array;
                                            }
                                        }
                                        // The controller and array are set before the volume and
                                        // before navigating to VolumeInformation at menu index 0.
                                        Model.SystemData.CurrentVolume = volume;
                                        Model.ChangeHamburgerPageIndex(0, Model.VolumeInformation, false, false);
                                    }
                                }
                            }
                            break;
                    }
                }
            }
        });
    }

    private void OpenEventViewer(object sender, RoutedEventArgs e)
    {
        // Path.Combine with one element returns it unchanged, so the path is the system directory
        // plus "/eventvwr.exe".
        string eventViewerLocation = Path.Combine(
            new string[] {
                Environment.SystemDirectory + "/eventvwr.exe"
            }
        );

        // If Event Viewer is missing, the click silently does nothing.
        if (!File.Exists(eventViewerLocation))
        {
            return;
        }

        // get event viewer filters from `eventsSources` var
        StringBuilder builder = new();
        foreach(string provider in eventsSources)
        {
            // "or" goes only between predicates. The first two providers give
            // @Name='VROC_UI'or@Name='iaStorE'.
            if (builder.Length != 0)
            {
                builder.Append("or");
            }
            builder.Append($@"@Name='{provider}'");
        }

        // The /f: argument passes a QueryList with two queries, one over the Application log and
        // one over the System log, and both use the same provider filter.
        Process.Start(
            eventViewerLocation,
            @$"/f:"" <QueryList><Query Id='0' Path='Application'><Select Path='Application'>*[System[Provider[{builder}]]]</Select></Query><Query Id='1' Path='Application'><Select Path='System'>*[System[Provider[{builder}]]]</Select></Query></QueryList>"""
        );
    }

    private void RemoveSelectedNotification(object sender, RoutedEventArgs e)
    {
        Application.Current.Dispatcher.Invoke(() =>
        {
            foreach (NotificationViewModel notification in Model.SystemData.NotificationsData.AvailableNotifications)
            {
                // The source must be a Button whose Tag holds the notification. The loop stops at
                // the first match.
                if ((NotificationViewModel)((Button)e.Source).Tag == notification)
                {
                    NotificationsViewModel.RemoveStorageEvents(notification, false);
                    break;
                }
            }
        });
    }

    private void SaveAllNotifications(object sender, RoutedEventArgs e)
    {
        // Saving files takes a while depending on HDD speed
        // Avoid freezing the UI here
        Task.Run(() =>
        {
            Model.SystemData.NotificationsData.ExportToCsv();
        });
    }

    /// <summary>
    /// Unlike Deactivate, this leaves the search text as it is.
    /// </summary>
    private void ToggleButtonEnableAllNotification(object sender, RoutedEventArgs e)
    {
        Model.SystemData.NotificationsSearcher.ErrorsEnabled = true;
        Model.SystemData.NotificationsSearcher.WarningsEnabled = true;
        Model.SystemData.NotificationsSearcher.InfoEnabled = true;
    }
    #endregion
}
