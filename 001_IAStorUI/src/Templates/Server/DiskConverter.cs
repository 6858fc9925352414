using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

using IAStorUtil.DebugLogs;

using IAStorViewModel.DataViewModels;
using IAStorViewModel;

namespace IAStorUI.Templates.Server
{
    /// <summary>
    /// Resposible for calculating the offsets within the tree item view, in order to 
    /// draw the custom scroll bar.
    /// </summary>
    public class DiskConverter : IValueConverter
    {
        /// <summary>
        /// Shared by every DiskConverter instance, so the collection from the most recent Convert
        /// call is the one that gets hooked.
        /// </summary>
        static private ObservableCollection<ControllerViewModel> mControllers = null;

        //-----------------------------------------------------------------------
        // Function Name: Convert
        // Arguments:
        //
        //	value : value being converted from this converter.
        //	targetType : target type to convert the source value
        //	parameter : parameter to pass to the converter
        //	culture : culture params
        //
        // Return Val : UI control Value
        //
        // Description: We don't want to convert the view model objects's controllers
        //              value to anything. We simply use this value here to hook up
        //              our test change event.
        // Notes:
        //-----------------------------------------------------------------------
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A value that is not a controller collection leaves this null, and HookupEvents then
            // does nothing.
            mControllers = value as ObservableCollection<ControllerViewModel>;

            HookupEvents();

            //-----------------------------------------------------
            // NOTE: The Loaded event handler does not appear to be
            // firing in a timely manner, we will attach to a more
            // appropriate event handler that does fire and do our operation
            // there.
            //-----------------------------------------------------
            DeviceViewUC.GetTreeView.SizeChanged -= new SizeChangedEventHandler(GetTreeView_SizeChanged);
            // Removing before adding keeps exactly one SizeChanged subscription however often the
            // binding converts.
            DeviceViewUC.GetTreeView.SizeChanged += new SizeChangedEventHandler(GetTreeView_SizeChanged);

            // Passed through unchanged; the binding exists only to trigger the hookup.
            return value;
        }

        //-----------------------------------------------------------------------
        // Function Name: HookupEvents
        // Arguments: NONE
        //
        // Return Val : NONE
        //
        // Description: Hookup a event listener for all disk objects. We want to know when
        //              the View has finished loading before we attempt to measure offsets of
        //              said items.
        // Notes:
        //-----------------------------------------------------------------------
        static void HookupEvents()
        {
            if (mControllers == null)
            {
                return;
            }

            foreach (ControllerViewModel c in mControllers)
            {
                foreach (DiskViewModel arrayDisk in c.ArrayDisks)
                {
                    // Remove before add so each re-conversion does not stack handlers. Only disks
                    // present at conversion time get hooked; later disks wait for the next
                    // Convert.
                    arrayDisk.PropertyChanged -= disk_PropertyChanged;
                    arrayDisk.PropertyChanged += disk_PropertyChanged;
                }
                foreach (DiskViewModel nonArrayDisk in c.NonArrayDisks)
                {
                    nonArrayDisk.PropertyChanged -= disk_PropertyChanged;
                    nonArrayDisk.PropertyChanged += disk_PropertyChanged;
                }
            }
        }

        //-----------------------------------------------------------------------
        // Function Name: GetTreeView_SizeChanged
        // Arguments:
        //
        //	sender : reference of the sending object
        //	e : reference to the event args so that you can get access to other
        //		property values
        //
        // Return Val : NONE
        //
        // Description: Detect size changed event on the treeview, and initialize
        //              the super scroll when it occurs so that our control only
        //              appeared once the tree is ready to be viewed and painted
        //
        // Notes: based upon the change
        //-----------------------------------------------------------------------
        void GetTreeView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            InitializeSuperScroll();
        }

        //-----------------------------------------------------------------------
        // Function Name: disk_PropertyChanged
        // Arguments:
        //
        //	sender : reference of the sending object
        //	e : reference to the event args so that you can get access to other
        //		property values
        //
        // Return Val : NONE
        //
        // Description: Detect the incoming property changed event and act accordingly
        //
        // Notes: based upon the change
        //-----------------------------------------------------------------------
        static void disk_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Every other property change is ignored.
            if (e.PropertyName == "AllRelatedItemsHaveBeenSet")
            {
                if ((sender as BaseDataViewModel).AllRelatedItemsHaveBeenSet)
                {
                    InitializeSuperScroll();
                }
                else
                {
                    // Related items were cleared, so hide both arrows and drop the stale offsets.
                    DeviceViewUC.MustScrollUp = false;
                    DeviceViewUC.MustScrollDown = false;
                    DeviceViewUC.GetOffsets.Clear();
                }
            }
        }

        //-----------------------------------------------------------------------
        // Function Name: InitializeSuperScroll
        // Arguments:NONE
        //
        // Return Val : NONE
        //
        // Description: Main algorithm that get kick started for every Property change
        //              event on a disk item that the DiskConverter is bound to
        //
        // Note: 1. Locate the TreeView UI control
        //       2. get the scroll offsets and call UpdateSuperScroll
        //       3. Located in the Super Scroll Code Block
        //-----------------------------------------------------------------------
        static void InitializeSuperScroll()
        {
            try
            {
                TreeView tv = DeviceViewUC.GetTreeView;
                // An empty tree measures nothing and leaves the arrow flags as they were.
                if (tv.Items.Count != 0)
                {
                    ScrollContentPresenter cp = null;
                    // Null until the first container is generated; nothing is measured until then.
                    TreeViewItem firstTvi = tv.ItemContainerGenerator.ContainerFromIndex(0) as TreeViewItem;

                    if (firstTvi != null)
                    {
                        // Relies on the tree's template nesting items in StackPanel,
                        // ItemsPresenter and ScrollContentPresenter. With any other nesting no
                        // offsets are measured.
                        cp = VisualTreeHelper.GetParent(VisualTreeHelper.GetParent(VisualTreeHelper.GetParent(firstTvi) as StackPanel) as ItemsPresenter) as ScrollContentPresenter;
                        if (cp != null)
                        {
                            MakeOffsets(tv, cp.VerticalOffset);
                            DeviceViewUC.UpdateSuperScroll(cp.VerticalOffset, cp.ViewportHeight);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions rethrown by MakeOffsetsDriver end up here, so a failed walk is
                // logged, not propagated.
                DebugLog.LogEvent("Exception in DeviceView InitializeSuperScroll(): " + ex);
            }
        }

        //-----------------------------------------------------------------------
        // Function Name: MakeOffsets
        // Arguments:
        //
        //	tv : ItemsControl (TreeView) to get the offsets of items within
        //	scrollOffset : unloading scroll offset for the viewport on top of the
        //                     super scroll.
        //
        // Return Val : NONE
        //
        // Description: Initialize the offsets by attaching to layout updated for
        //              safety, and run offsets driver algorithm
        //
        // Notes: used to determine if any scroll arrows need to be shown at that
        //        offsets
        //-----------------------------------------------------------------------
        static public void MakeOffsets(ItemsControl tv, double scrollOffset)
        {
            if (tv == null)
            {
                return;
            }
            // Cleared before the walk so entries from an earlier layout never mix with the new
            // ones.
            DeviceViewUC.GetOffsets.Clear();

            /* http://msdn.microsoft.com/en-us/library/system.windows.frameworkelement.layoutupdated.aspx */
            /* The change we are making here requires an update of layout so we must attach a event handler that means it is safe */
            tv.LayoutUpdated -= new EventHandler(tv_LayoutUpdated);
            // The handler is static, so the remove matches and one subscription remains. Each
            // layout pass re-runs InitializeSuperScroll, which lands back here.
            tv.LayoutUpdated += new EventHandler(tv_LayoutUpdated);

            MakeOffsetsDriver(tv, scrollOffset, false);
        }

        //---------------------------------------------------------------
        // Function Name: MakeOffsetsDriver
        // Arguments:
        //
        //	container : ItemsControl (TreeView) to get the offsets of items within
        //	offset : Current offset at the ItemsControl
        //	AtLeastOneParentIsCollapsed : Flag value determines if any parent tree
        //	                              item is collapsed
        //
        // Return Val : bool
        //
        // Description: Algorithm works by checking parents and children 
        //              against the offsets within the tree. They determine if we
        //              need to show an scroll arrow out of bounds depending upon
        //              on if a parent or children is expanded.
        //
        // Notes:
        //---------------------------------------------------------------
        static private bool MakeOffsetsDriver(ItemsControl container, double offset, bool AtLeastOneParentIsCollapsed)
        {
            bool returnVal = false;

            try
            {            
                foreach (BaseDataViewModel viewModelItem in container.Items)
                {
                    // Items with no generated container are skipped together with their whole
                    // subtree.
                    TreeViewItem t = (TreeViewItem)container.ItemContainerGenerator.ContainerFromItem(viewModelItem);

                    if (t != null)
                    {
                        Point p = t.TransformToAncestor(container).Transform(new Point(0, 0));
                        double cOffset = p.Y;
                        // Converts the on-screen position to one within the full content. An item
                        // scrolled 50 up that appears at Y=30 gets 30 + 50 = 80 whatever the
                        // scroll position.
                        cOffset += offset;

                        bool b = false;

                        // A collapsed item with children hides its descendants, so they must not
                        // be graphed.
                        if (t.HasItems && !t.IsExpanded)
                        {
                            b = true;
                        }

                        // Descendants are walked first. The result is true when any of them is
                        // related.
                        bool drawArrow = MakeOffsetsDriver(t, cOffset, AtLeastOneParentIsCollapsed || b);
                        if (t.HasItems)
                        {
                            /* An item is expanded, will visibly cover the item below it so will require an appropriate arrow above/below (no matter if has parent) */
                            if (t.IsExpanded)
                            {
                                // An expanded item's related children are graphed themselves, so
                                // the item is not marked; they are still told upward, so a
                                // collapsed ancestor is marked.
                                viewModelItem.IsRelated = false;
                                returnVal |= drawArrow;
                            }
                            else
                            {
                                if (drawArrow)
                                {
                                    // The related descendant is hidden, so the collapsed item
                                    // stands in for it. A collapsed item with no related
                                    // descendants keeps its current IsRelated value.
                                    viewModelItem.IsRelated = true;
                                }
                            }
                        }

                        /* Check the item is related first */
                        if (viewModelItem.IsRelated)
                        {
                            // Tells the caller that this level holds a related item, so collapsed
                            // ancestors can be marked.
                            returnVal = true;

                            /* Check no parents are collapsed and graph the item */
                            if (AtLeastOneParentIsCollapsed == false)
                            {
                                // Only items with no collapsed ancestor have a visible position.
                                // Entries are added in depth-first tree order.
                                TreeViewItemDescriptor descriptor = new TreeViewItemDescriptor();
                                descriptor.Offset = cOffset;
                                descriptor.Item = t;
                                DeviceViewUC.GetOffsets.Add(descriptor);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                DebugLog.LogEvent("Exception in MakeOffsetsDriver(): " + e);
                // Rethrown so one failure aborts the whole walk instead of leaving a partial
                // offset list.
                throw;
            }

            return returnVal;
        }

        //---------------------------------------------------------------
        // Function Name: tv_LayoutUpdated
        // Arguments:
        //
        //	sender : reference of the sending object
        //	e : reference to the event args so that you can get access to other
        //		property values
        //
        // Return Val : NONE
        //
        // Description: Make a new off set and redo the super scroll
        //
        // Notes:
        //---------------------------------------------------------------
        static private void tv_LayoutUpdated(object sender, EventArgs e)
        {
            /* After we redo the scroll offsets, the layout will have updated again, we encapsulate our hookup event code in a
             * new method for that reason. */
            InitializeSuperScroll();
        }

        //-----------------------------------------------------------------------
        // Function Name: ConvertBack
        // Arguments:
        //
        //	value : value to be converted from super type
        //	targetType : target type to convert the original source value
        //	parameter : parameter to pass to the converter
        //	culture : culture params
        //
        // Return Val : No return
        //
        // Description: Not needed
        // Notes:
        //-----------------------------------------------------------------------
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
