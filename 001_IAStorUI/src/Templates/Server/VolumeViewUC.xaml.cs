/*
 * Shows arrays in a ListView inside a WrapPanel and adds top and bottom buttons that jump to
 * arrays scrolled out of view that hold a related volume. All of this state is static, so the most
 * recently built control owns it. When the binding calls VolumeConverter, it subscribes to volume
 * changes and list size changes. Each of these rebuilds the offset list from the current layout.
 * Scroll changes then call UpdateSuperScroll, which compares the offsets with the viewport to set
 * button visibility and choose each button's target.
 */
using IAStorViewModel.DataViewModels;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Collections.ObjectModel;
using System.Windows.Media;
using IAStorUtil.DebugLogs;

namespace IAStorUI.Templates.Server
{
    /// <summary>
    /// Records one array item's top within the WrapPanel and its height. MakeOffsets truncates both
    /// to whole pixels.
    /// </summary>
    public class ListViewItemDescriptor
    {
        public double Offset { get; set; }
        public int ActualHeightValue { get; set; }
        public ListViewItem Item { get; set; }
    }

    /// <summary>
    /// Interaction logic for VolumeViewUC.xaml
    /// </summary>
    public partial class VolumeViewUC : UserControl
    {
        #region Support for Supersizing the array info and accesing ListView

        //Supersizing utilties
        static private Collection<ListViewItemDescriptor> mOffsets = new Collection<ListViewItemDescriptor>();
        /// <summary>
        /// Entries follow the order of the ListView items, from top to bottom. UpdateSuperScroll
        /// depends on that order when it stops at the first item below the view.
        /// </summary>
        public static Collection<ListViewItemDescriptor> GetOffsets
        {
            get { return mOffsets; }
        }

        /// <summary>
        /// Each constructor replaces this, so the converter and helpers always work on the latest
        /// instance's list.
        /// </summary>
        static private ListView mListView = null;
        public static ListView GetListView
        {
            get
            {
                return mListView;
            }
        }

        static private Label mTopSuperScrollButton = null;
        static private Label mBottomSuperScrollButton = null;
        /// <summary>
        /// These stay null until UpdateSuperScroll finds an item outside the view. The click
        /// handlers dereference them.
        /// </summary>
        static private ListViewItem mNextItemToScrollUp = null;
        static private ListViewItem mNextItemToScrollDown = null;
        /// <summary>
        /// An item counts as out of view once fewer than 30 pixels of it would show at the top or
        /// bottom edge.
        /// </summary>
        const double mMinimumPixelsToBeVisible = 30;

        static private bool mMustScrollUp = false;
        static public bool MustScrollUp
        {
            get { return mMustScrollUp; }
            set
            {
                // The button is touched only when the value changes. The setter depends on the
                // constructor having stored the button reference.
                if (mMustScrollUp != value)
                {
                    mMustScrollUp = value;
                    if (mMustScrollUp)
                        mTopSuperScrollButton.Visibility = Visibility.Visible;
                    else
                        mTopSuperScrollButton.Visibility = Visibility.Collapsed;
                }
            }
        }

        static private bool mMustScrollDown = false;
        static public bool MustScrollDown
        {
            get { return mMustScrollDown; }
            set
            {
                if (mMustScrollDown != value)
                {
                    mMustScrollDown = value;
                    if (mMustScrollDown)
                        mBottomSuperScrollButton.Visibility = Visibility.Visible;
                    else
                        mBottomSuperScrollButton.Visibility = Visibility.Collapsed;
                }
            }
        }
        #endregion

        #region Initialization
        public VolumeViewUC()
        {
            InitializeComponent();

            //Grab a shared reference
            mListView = ComplexLogicalView;
            // The buttons are stored statically so the static MustScroll setters can show and hide
            // them.
            mTopSuperScrollButton = TopSuperScrollButton;
            mBottomSuperScrollButton = BottomSuperScrollButton;

            //Add handlers for our supersize buttons
            TopSuperScrollButton.MouseDown += new System.Windows.Input.MouseButtonEventHandler(TopSuperScrollButton_MouseDown);
            BottomSuperScrollButton.MouseDown += new System.Windows.Input.MouseButtonEventHandler(BottomSuperScrollButton_MouseDown);

            //Hookup our item location test
            GetListView.AddHandler(ScrollViewer.ScrollChangedEvent, new ScrollChangedEventHandler(lv_ScrollChanged));
        }

        private void BottomSuperScrollButton_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Only UpdateSuperScroll makes this button visible, and it does so in the same pass
            // that sets this target.
            mNextItemToScrollDown.BringIntoView();
        }

        private void TopSuperScrollButton_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            mNextItemToScrollUp.BringIntoView();
        }
        #endregion

        #region Support for Supersizing the array info

        private void lv_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Horizontal-only or size-only scroll events leave visibility unchanged.
            if (e.VerticalChange != 0)
                UpdateSuperScroll(e.VerticalOffset, e.ViewportHeight);
        }

        #region Supersize Scrolling Support

        /// <summary>
        /// Example with offset 200 and viewport 400: an item at 0 with height 150 gives 120 &lt;
        /// 200, so it is above the view. An item at 300 is shown. An item at 600 &gt; 570 is below
        /// the view and ends the loop. The up target becomes the last item above the view, because
        /// each match overwrites it. The down target is the first item below.
        /// </summary>
        public static void UpdateSuperScroll(double verticalOffset, double viewportHeight)
        {
            bool scrollUp = false;
            bool scrollDown = false;

            foreach (ListViewItemDescriptor item in GetOffsets)
            {
                if (((item.Offset + item.ActualHeightValue) - mMinimumPixelsToBeVisible) < verticalOffset)
                {
                    mNextItemToScrollUp = item.Item;
                    scrollUp = true;
                }
                else if (item.Offset > verticalOffset + viewportHeight - mMinimumPixelsToBeVisible)
                {
                    mNextItemToScrollDown = item.Item;
                    scrollDown = true;
                    break;
                }
            }

            // Assigning through the properties keeps the button visibility in step.
            MustScrollUp = scrollUp;
            MustScrollDown = scrollDown;
        }
        #endregion
        #endregion
    }

    #region Converters
    /// <summary>
    /// Returns the bound value unchanged. It exists for the side effect of wiring the rebuild
    /// triggers each time the binding converts.
    /// </summary>
    public class VolumeConverter : IValueConverter
    {
        //Support for the supersize situation
        static private ObservableCollection<ArrayViewModel> mArrays;

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value must be an ObservableCollection<ArrayViewModel>, because HookupEvents
            // enumerates mArrays directly.
            mArrays = value as ObservableCollection<ArrayViewModel>;		
            HookupEvents();

            // Removing before adding keeps exactly one size-change rebuild however often the
            // binding converts.
            VolumeViewUC.GetListView.SizeChanged -= new System.Windows.SizeChangedEventHandler(GetListView_SizeChanged);
            // VolumeViewUC must already have been constructed, since GetListView is read here.
            VolumeViewUC.GetListView.SizeChanged += new System.Windows.SizeChangedEventHandler(GetListView_SizeChanged);
            return value;
        }
        private static void HookupEvents()
        {
            foreach (ArrayViewModel array in mArrays)
            {
                foreach (VolumeViewModel volume in array.ArrayVolumes)
                {
                    // Removing before adding leaves exactly one subscription per volume. Only
                    // volumes present at conversion time are hooked.
                    volume.PropertyChanged -= volume_PropertyChanged;
                    volume.PropertyChanged += volume_PropertyChanged;
                }
            }
        }

        private void GetListView_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            InitializeSuperScroll();
        }

        static void volume_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if ("AllRelatedItemsHaveBeenSet" == e.PropertyName)
            {
                BaseDataViewModel model = sender as BaseDataViewModel;
                // The rebuild runs only when the flag becomes true, once the volume's related
                // items are all known.
                if ((null != model) && model.AllRelatedItemsHaveBeenSet)
                    InitializeSuperScroll();
            }
        }

        static private void InitializeSuperScroll()
        {
            try
            {
                //Setup our array scroll handling
                ListView theListView = VolumeViewUC.GetListView;

                // Both buttons are hidden first. If the walk below fails or finds no container,
                // they stay hidden.
                VolumeViewUC.MustScrollUp = false;
                VolumeViewUC.MustScrollDown = false;

                if (theListView.Items.Count > 0)
                {
                    // Assumption being made about our visual tree structure
                    // ListViewItem->WrapPanel->ItemsPresenter->ScrollContentPresenter
                    ListViewItem firstItem = theListView.ItemContainerGenerator.ContainerFromIndex(0) as ListViewItem;

                    if (null != firstItem)
                    {
                        WrapPanel itemParent = VisualTreeHelper.GetParent(firstItem) as WrapPanel;
                        MakeOffsets(itemParent);

                        // This climbs the visual tree described above to reach the scroll
                        // presenter, which holds the live offset and viewport height.
                        ItemsPresenter presenter = VisualTreeHelper.GetParent(itemParent) as ItemsPresenter;
                        ScrollContentPresenter scroll = VisualTreeHelper.GetParent(presenter) as ScrollContentPresenter;

                        if (null != scroll)
                        {
                            VolumeViewUC.UpdateSuperScroll(scroll.VerticalOffset, scroll.ViewportHeight);
                        }
                    }
                }
            }
            catch (Exception anException)
            {
                // The exception is logged and swallowed, including any rethrown by MakeOffsets.
                DebugLog.LogEvent("Exception in VolumeView InitializeSuperScroll(): " + anException.ToString());
            }
        }

        /// <summary>
        /// Rebuilds the shared offsets with at most one entry per array: the first related volume
        /// found is enough to add the array's container. Arrays without a generated container are
        /// skipped. Errors are logged and rethrown to the caller.
        /// </summary>
        private static void MakeOffsets(WrapPanel wrap)
        {
            try
            {
                ListView theListView = VolumeViewUC.GetListView;
                VolumeViewUC.GetOffsets.Clear();

                foreach (ArrayViewModel anArray in theListView.Items)
                {
                    // The foreach casts every item to ArrayViewModel, so the list must hold only
                    // arrays.
                    ListViewItem lvItem = (ListViewItem)theListView.ItemContainerGenerator.ContainerFromItem(anArray);

                    if (null != lvItem)
                    {
                        foreach (VolumeViewModel model in anArray.ArrayVolumes)
                        {
                            if (model.IsRelated)
                            {
                                ListViewItemDescriptor descriptor = new ListViewItemDescriptor();
                                // Get the position of the current ListViewItem  
                                // with respect to its parent panel, which is a WrapPanel  
                                var position = lvItem.TransformToAncestor(wrap).Transform(new Point(0, 0));
                                // The item's top-left corner is mapped into WrapPanel coordinates
                                // and truncated, so Y 312.7 is stored as 312.
                                descriptor.Offset = (int)position.Y;
                                descriptor.ActualHeightValue = (int)lvItem.ActualHeight;
                                descriptor.Item = lvItem;

                                VolumeViewUC.GetOffsets.Add(descriptor);
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception anException)
            {
                DebugLog.LogEvent("Exception in MakeOffsets(): " + anException.ToString());
                throw;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The converter is one-way; writing back is not supported.
            throw new NotSupportedException();
        }

    }
    #endregion
}
