/*
 * Runs the volume-creation wizard as three tabs (select type, configure, confirm) that all bind to
 * one CreateVolumeData object set as the page's DataContext. The Back and Next buttons only switch
 * tabs, and each Cancel button returns to the previous page in navigation history. Confirm asks
 * for extra confirmation when data disks will be deleted, then creates the volume and reports the
 * result in a modal popup. After that popup closes, the page switches the main window to Status.
 * The data object is disposed when the page unloads.
 */
namespace IAStorUI.Pages
{
    #region Using Directives

    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media.Animation;
    using IAStorUI.Actions;
    using IAStorUI.Commands;
    using IAStorUI.L10N;
    using IAStorUI.Pages.Dialogs;
    using IAStorUI.Templates;
    using IAStorUIHelper;
    using IAStorUIHelper.CreateVolume;
    using IAStorUtil;
    using IntelVisualDesign;

    #endregion Using Directives

    /// <summary>
    /// Interaction logic for Create.xaml
    /// </summary>
    public partial class Create : BasePage
    {
        #region Fields (1)

        /// <summary>
        /// Owned by this page. It is created before InitializeComponent, so XAML-wired handlers
        /// that read it, such as the slider's ValueChanged, see a non-null object if they run
        /// during initialization.
        /// </summary>
        private CreateVolumeData mCreateData;

        #endregion Fields

        #region Constructors (1)

        /// <summary>
        /// Initializes a new instance of the <see cref="Create"/> class.
        /// </summary>
        public Create()
        {
            mCreateData = new CreateVolumeData();

            InitializeComponent();
            this.DataContext = mCreateData;
            mCreateData.PropertyChanged += new PropertyChangedEventHandler(mCreateData_PropertyChanged);

            MainWindow mainWindow = Application.Current.MainWindow as MainWindow;
            // Cleared every time a Create page is constructed, so a value left over from an
            // earlier visit does not carry over.
            mainWindow.CreatePageOk = false; // reset flag on entering Create Page 
        }

        /// <summary>
        /// When NewVolumeData changes, the proposed items in both graphics are deselected, so a
        /// selection made for the old proposal does not stay highlighted.
        /// </summary>
        void mCreateData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // unselect the para item on graphics when other elements changed
            if (e.PropertyName == "NewVolumeData")
            {
                // unselect the para item 
                StatusGraphicHelpers.UnselectAllProposedItems(StatusGraphic);
                StatusGraphicHelpers.UnselectAllProposedItems(StatusGraphicConfirm);
            }
        }

        #endregion Constructors

        #region Methods (16)

        // Private Methods (16) 

        private void ItemClickCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
        }

        /// <summary>
        /// Wizard steps move by selecting the target tab item, and the tab control then shows that
        /// tab's content.
        /// </summary>
        private void SelectTypeNextButton_Click(object sender, RoutedEventArgs e)
        {
            ConfigureTabItem.IsSelected = true;
        }

        private void ConfigureBackButton_Click(object sender, RoutedEventArgs e)
        {
            SelectTypeTab.IsSelected = true;
        }

        private void ConfigureNextButton_Click(object sender, RoutedEventArgs e)
        {
            ConfirmTabItem.IsSelected = true;
        }

        /// <summary>
        /// Runs in this order: optional delete confirmation, then Create, then a success or error
        /// popup, then the move to Status.
        /// </summary>
        private void ConfirmCreateButton_Click(object sender, RoutedEventArgs e)
        {
            MainWindow mainWindow = Application.Current.MainWindow as MainWindow;
            if (mCreateData.DisplayDeleteDataDisks)
            {
                // If the user declines, the method returns before anything is created and the page
                // stays on the Confirm tab.
                if (!CreateVolumeConfirm.ShowDialog(mCreateData))
                {
                    return;
                }
            }

            if (mCreateData.Create())
            {
                string warningText = null;
                // With data kept, only RAID 0, 5 and 10 get a warning. For example, RAID 1 with
                // data leaves warningText null, so no extra line is added. Without data, a
                // different warning is always shown.
                if (mCreateData.VolumeHasData())
                {
                    if (((UIRaidLevelTable)mCreateData.SelectedRaidLevelView).RaidLevel.RaidLevel == RaidType.Raid0 ||
                        ((UIRaidLevelTable)mCreateData.SelectedRaidLevelView).RaidLevel.RaidLevel == RaidType.Raid5 ||
                        ((UIRaidLevelTable)mCreateData.SelectedRaidLevelView).RaidLevel.RaidLevel == RaidType.Raid10)
                    {
                        warningText = L10N.IAStorUI.U_10_0_2;
                    }
                }
                else
                {
                    warningText = L10N.IAStorUI.U_1_0_402;
                }

                SimplePopup popup = new SimplePopup(
                    L10N.IAStorUI.U_1_0_400,
                    L10N.IAStorUI.U_1_0_401,
                    "CreateCompleteProcess",
                    SimplePopupButton.Ok);

                // if there is no data, specify a warning that the OS may not find it
                if (warningText != null)
                {
                    popup.AddContentItem(SimplePopupIcon.Info, warningText);
                }

                popup.OkButton.IsDefault = true;
                popup.ShowDialog();
            }
            else
            {
                SimplePopup popup = new SimplePopup(
                    L10N.IAStorUI.U_1_0_1,
                    null,
                    "TroubleshootSoftwareErrors",
                    SimplePopupButton.Close);
                popup.AddContentItem(SimplePopupIcon.Error, L10N.IAStorUI.U_9_5_251);
                popup.AddContentItem(SimplePopupIcon.None, L10N.IAStorUI.U_9_5_252);
                popup.CloseButton.IsDefault = true;

                popup.ShowDialog();
            }

            // ShowDialog is modal, so the page changes only after the user closes the result
            // popup.
            if (mainWindow != null)
            {
                mainWindow.ChangePage("Status");
            }
        }

        private void ConfirmBackButton_Click(object sender, RoutedEventArgs e)
        {
            ConfigureTabItem.IsSelected = true;
        }

        /// <summary>
        /// All three Cancel buttons behave the same way, whichever tab is open.
        /// </summary>
        private void SelectTypeCancelButton_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.GoBack();
        }

        private void ConfigureCancelButton_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.GoBack();
        }

        private void ConfirmCancelButton_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.GoBack();
        }

        /// <summary>
        /// Clamps the slider into the data's allowed range. For example, with Min 20 and Max 100,
        /// dragging to 10 sets the value to 20. That raises this handler again with 20, which
        /// passes both checks, so the clamping stops there.
        /// </summary>
        private void ArrayAllocSlider_ValueChanged(object sender,
                                                    RoutedPropertyChangedEventArgs<double> e)
        {
            // Enforce Min percentage
            if (e.NewValue < mCreateData.MinPercentage)
            {
                ArrayAllocSlider.Value = mCreateData.MinPercentage;
            }

            // make sure percentage doesn't go beyond maximum
            if (e.NewValue > mCreateData.MaxPercentage)
            {
                ArrayAllocSlider.Value = mCreateData.MaxPercentage;
            }
        }

        /// <summary>
        /// Releases the creation data when the page leaves the visual tree.
        /// </summary>
        private void BasePage_Unloaded(object sender, RoutedEventArgs e)
        {
            mCreateData.Dispose();
        }

        private void HelpLink_Click(object sender, ExecutedRoutedEventArgs e)
        {
            // execute the help link
            MainWindow.LaunchHelp(e.Parameter as String);
        }

        /// <summary>
        /// Clears the selection once the graphics load, so no proposed item starts out selected.
        /// </summary>
        private void StatusGraphic_Loaded(object sender, RoutedEventArgs e)
        {
            StatusGraphicHelpers.UnselectAllProposedItems(StatusGraphic);
            StatusGraphicHelpers.UnselectAllProposedItems(StatusGraphicConfirm);
        }

        #endregion Methods
    }
}
