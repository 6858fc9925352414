using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace IAStorUI.Templates.Server
{
    /// <summary>Where a related item stands in the disks' tree: the top of its item within the whole tree.</summary>
    public class TreeViewItemDescriptor
    {
        public double Offset { get; set; }
        public TreeViewItem Item { get; set; }
    }

    /// <summary>
    /// The server's disks, as a tree beside the volumes (<see cref="VolumeViewUC"/>). Labels above
    /// and below it take the user to disks of the chosen volume that are scrolled out of view.
    /// </summary>
    public partial class DeviceViewUC : UserControl
    {
        const double mMinimumPixelsToBeVisible = 30;

        static private Collection<TreeViewItemDescriptor> mOffsets = new Collection<TreeViewItemDescriptor>();
        static private TreeView mTreeView = null;
        static private Label mTopSuperScrollButton = null;
        static private Label mBottomSuperScrollButton = null;
        static private TreeViewItem mNextItemToScrollUp = null;
        static private TreeViewItem mNextItemToScrollDown = null;
        static private bool mMustScrollUp = false;
        static private bool mMustScrollDown = false;

        public DeviceViewUC()
        {
            InitializeComponent();

            mTreeView = ComplexPhysicalView;
            mTopSuperScrollButton = TopSuperScrollButton;
            mBottomSuperScrollButton = BottomSuperScrollButton;

            TopSuperScrollButton.MouseDown += (sender, e) => mNextItemToScrollUp.BringIntoView();
            BottomSuperScrollButton.MouseDown += (sender, e) => mNextItemToScrollDown.BringIntoView();
            GetTreeView.AddHandler(ScrollViewer.ScrollChangedEvent, new ScrollChangedEventHandler(tv_ScrollChanged));
        }

        /// <summary>The related disks' items, in the order of the tree.</summary>
        public static Collection<TreeViewItemDescriptor> GetOffsets
        {
            get { return mOffsets; }
        }

        public static TreeView GetTreeView
        {
            get { return mTreeView; }
        }

        static public bool MustScrollUp
        {
            get { return mMustScrollUp; }
            set
            {
                mMustScrollUp = value;
                if (mTopSuperScrollButton != null)
                {
                    mTopSuperScrollButton.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                }
            }
        }

        static public bool MustScrollDown
        {
            get { return mMustScrollDown; }
            set
            {
                mMustScrollDown = value;
                if (mBottomSuperScrollButton != null)
                {
                    mBottomSuperScrollButton.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                }
            }
        }

        private void tv_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (e.VerticalChange != 0)
            {
                UpdateSuperScroll(e.VerticalOffset, e.ViewportHeight);
            }
        }

        /// <summary>Shows the labels for related disks above or below the part of the tree in view.</summary>
        public static void UpdateSuperScroll(double verticalOffset, double viewportHeight)
        {
            bool scrollUp = false;
            bool scrollDown = false;

            foreach (TreeViewItemDescriptor item in GetOffsets)
            {
                if (((item.Offset + item.Item.ActualHeight) - mMinimumPixelsToBeVisible) < verticalOffset)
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

            MustScrollUp = scrollUp;
            MustScrollDown = scrollDown;
        }
    }
}
