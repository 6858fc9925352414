using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using IAStorViewModel.DialogViewModels;
using IAStorViewModel;
using IAStorViewModel.DataViewModels;
using IAStorViewModel.CreateVolume;
using IAStorViewModel.ControlViewModels;
using IAStorUtil;
using System.Helper.VisualDesign;
using System.Windows.Automation;
using System.Windows.Markup;
using System.Windows.Media.Animation;

namespace IAStorUI.Pages.Dialogs.CreateWizardTool
{
   /// <summary>
   /// Exposes a tabbed menu for creating a RAID volume
   /// </summary>
   public partial class CreateWizard : BasePopup
   {
      private double FudgeFactor = 150.0;

      public CreateWizard() 
      {
         InitializeComponent();
         // These limits are lifted only until SetDimensions pins min and max to the computed size.
         MaxHeight = Double.PositiveInfinity;
         MaxWidth = Double.PositiveInfinity;
         CreateWizardTabControl.SelectedIndex = 0;

         // Set the Navigation controls after initialization is complete
         this.SourceInitialized += new EventHandler(CreateWizard_SourceInitialized);
         this.CreateWizardTabControl.SelectionChanged += new SelectionChangedEventHandler(CreateWizardTabControl_SelectionChanged);
      }

      /// <summary>
      /// Runs once the window has a handle. SetDimensions reads Owner, so the wizard must have an
      /// owner before it is shown.
      /// </summary>
      private void CreateWizard_SourceInitialized(object sender, EventArgs e)
      {
         BaseViewModel data = DataContext as BaseViewModel;

         if (data != null)
         {
            bool success = data.InitializeViewModel();
            if (success == false)
            {
               // Close does not end this handler, so sizing and button wiring still run
               // afterwards.
               this.Close();
            }
         }

         // Set the Dimensions off of the parent window
         SetDimensions();

         this.ResizeMode = ResizeMode.NoResize;

         // Setup navigation

         SelectTypeUserControl.SelectTypeNextButton.Click += Navigate_Click;
         SelectTypeUserControl.SelectTypeCancelButton.Click += Navigate_Click;
         ConfigureUserControl.ConfigureBackButton.Click += Navigate_Click;
         ConfigureUserControl.ConfigureNextButton.Click += Navigate_Click;
         ConfigureUserControl.ConfigureCancelButton.Click += Navigate_Click;
         ConfirmUserControl.ConfirmBackButton.Click += Navigate_Click;
         ConfirmUserControl.ConfirmCreateButton.Click += ConfirmCreateButton_Click;
         ConfirmUserControl.ConfirmCancelButton.Click += Navigate_Click;
      }

      /// <summary>
      /// Routing goes by button Name, so renaming a button in the XAML stops its navigation. Next
      /// moves one tab forward, Back moves one tab back, and any Cancel closes the wizard.
      /// </summary>
      private void Navigate_Click(object sender, RoutedEventArgs e)
      {
         Button button = sender as Button;
         if (button != null && CreateWizardTabControl.SelectedIndex >= 0)
         {
            if (button.Name.Equals("SelectTypeNextButton") || button.Name.Equals("ConfigureNextButton"))
            {
               this.CreateWizardTabControl.SelectedIndex += 1;
            }
            else if (button.Name.Equals("ConfigureBackButton") || button.Name.Equals("ConfirmBackButton"))
            {
               this.CreateWizardTabControl.SelectedIndex -= 1;
            }
            else if (button.Name.Equals("ConfigureCancelButton") || button.Name.Equals("ConfirmCancelButton") || button.Name.Equals("SelectTypeCancelButton"))
            {
               this.Close();
            }
         }
      }

      private void CreateWizardTabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
      {

      }

      private void SetDimensions()
      {
         // Get the size of the tool
         Size size = new Size();
         size.Height = Double.PositiveInfinity;
         size.Width = Double.PositiveInfinity;

         // Set the max widths of the warnings to be the same preset max that's also on the graphs to limit the children panel on resize
         ConfigureUserControl.ExistingArrayDiskCoercionWarning.MaxWidth = 350;
         ConfigureUserControl.VolumeSizeDiskCoercionWarning.MaxWidth = 350;
         ConfigureUserControl.OromWarning.MaxWidth = 350;

         // An infinite constraint gives the configure page's natural size, independent of the
         // current window.
         ConfigureUserControl.Measure(size);

         double ourHeight = ConfigureUserControl.DesiredSize.Height +
            SystemParameters.CaptionHeight //Top Bar
            + SystemParameters.BorderWidth //Bottom of Tool
            + 2; // Offset.

         // Add a fudge factor to the height in order to get it to barely remain on the screen.
         // This again is needed so the display of the primary and co-primary disks has enough 
         // room for its display before we utilize scroll bars.
         ourHeight += FudgeFactor; 

         // Set the Height
         double ownerRealHeight = Owner.ActualHeight - (2 * SystemParameters.CaptionHeight + SystemParameters.BorderWidth);
         
         if (ourHeight > ownerRealHeight)
         {
            ourHeight = ownerRealHeight;
         }

         // Set the Width
         // Tag as a magic number for Width
         this.CreateWizardTabControl.Tag = 100;

         double ourWidth = 100 + ConfigureUserControl.DesiredSize.Width
            + (2 * SystemParameters.BorderWidth)
            + 2;

         //  Add some for the scroll bars;
         ourWidth += (2 * SystemParameters.ScrollWidth) + 20;

         // The 800 floor is applied before the owner cap, so a narrow owner can still bring the
         // width under 800.
         if (ourWidth < 800)
         {
            ourWidth = 800;
         }

         double ownerRealWidth = Owner.ActualWidth - (2 * (SystemParameters.CaptionHeight + SystemParameters.BorderWidth));

         if (ourWidth > ownerRealWidth)
         {
            ourWidth = ownerRealWidth;
         }

         // Equal min and max pin the size. NoResize above keeps the user from changing it.
         this.MinWidth = ourWidth;
         this.MaxWidth = ourWidth;

         this.MinHeight = ourHeight;
         this.MaxHeight = ourHeight;

         // Now set the top and left so it's in the center of the parent
         Top = Owner.Top + ((Owner.ActualHeight - ourHeight) / 2);
         Left = Owner.Left + ((Owner.ActualWidth - ourWidth) / 2);
      }

      private void ConfirmCreateButton_Click(object sender, RoutedEventArgs e)
      {
         // Closing raises Dialog_Closing, so the proposed state is reset here just as it is on
         // Cancel.
         this.Close();  //either the simple or advanced mode we way close it.
      }

      /// <summary>
      /// Runs on every close, including after Create. It gives a matrix array back the proposed
      /// volume's footprint, clears the create-page flags on volumes and disks, and resets every
      /// listed controller's type to None.
      /// </summary>
      private void Dialog_Closing(object sender, CancelEventArgs e)
      {
         CreateWizardViewModel data = this.DataContext as CreateWizardViewModel;
         if(data != null 
            && data.CreateVolumeData != null 
            && data.CreateVolumeData.ProposedArray != null)
         {
            if (data.CreateVolumeData.ProposedArray is ProposedMatrixArrayViewModel)
            {
               data.CreateVolumeData.ProposedArray.ArrayModel.FreeSize += data.CreateVolumeData.ProposedVolume.Footprint;
            }
            foreach (VolumeViewModel va in data.CreateVolumeData.ProposedArray.ArrayVolumes)
            {
               va.CreatePageContext = false;
            }
            foreach (DiskViewModel d in data.CreateVolumeData.ProposedArray.Disks)
            {
               d.CreatePageContext = false;
            }
            foreach (RadioButtonView rb in data.CreateVolumeData.Controllers)
            {
               ((ControllerViewModel)rb.AssociatedObject).ControllerType = StorageCommon.DiskTypeDomain.None;
            }
         }
      }
   
   }

   // The motivation behind an extra panel guides us to the root of extendability.  For instance, we are 
   //    having to artificially constrain the size of our tool.  This is a complicated calculation and artificial
   //    solution which can be easily removed if we have a panel which sets the minimum height for us.
   // Following a similar idea, we can set the maximum or minimum widths if needed.
   internal class LimitPanel : Panel
   {
      /// <summary>
      /// Attached per child. The default of 0 keeps the child at its full desired height. A nonzero
      /// value lets the child shrink toward this value plus its vertical margins.
      /// </summary>
      static public DependencyProperty MinimumHeightIfNeededProperty;

      /// <summary>
      /// The max height of the limit panel.  Calculated during measurement phase.
      /// </summary>
      private double heightConstraint;

      static LimitPanel()
      {
         FrameworkPropertyMetadata propertyMetaData = new FrameworkPropertyMetadata();
         propertyMetaData.AffectsArrange = true;
         propertyMetaData.AffectsMeasure = true;

         MinimumHeightIfNeededProperty = DependencyProperty.RegisterAttached( 
            "MinimumHeightIfNeeded",
            typeof(double),
            typeof(LimitPanel),
            propertyMetaData);
      }

      public static void SetMinimumHeightIfNeeded(UIElement element, double value)
      {
         element.SetValue(MinimumHeightIfNeededProperty, value);
      }

      public static double GetMinimumHeightIfNeeded(UIElement element)
      {
         return (double) element.GetValue(MinimumHeightIfNeededProperty);
      }

      #region Measure & Arrange Parts
      protected override Size MeasureOverride(Size availableSize)
      {
         // Calculate the height outside the main scrollbox, and also get the widest width of all the children.

         double height = 0;
         double width = 0;
         List<FrameworkElement> canResize = new List<FrameworkElement>();

         if (availableSize.Height != double.PositiveInfinity)
         {
            // Remembers the last finite height so that later infinite measures, such as inside a
            // ScrollViewer, can still split that height.
            heightConstraint = availableSize.Height;
         }
         else if((heightConstraint.IsEqualTo(0)) && Parent is ScrollViewer)
         {
            // Disabling vertical scrolling makes the ScrollViewer hand its content a finite
            // height. ArrangeOverride sets it back to Auto.
            ScrollViewer pane = Parent as ScrollViewer;
            if(pane != null)
            {
               //SeriesIII - Temporary fix to remove DP.  Currently this property is always visible and
               // otherwise too expensive to measure properly.
               pane.VerticalScrollBarVisibility = ScrollBarVisibility.Disabled;
            }
         }

         
         // Determine if our children are elements and not something else
         bool cannotUseChild = false;
         foreach (UIElement childRaw in Children)
         {
            // If any child is not a FrameworkElement, nothing is measured and the panel reports
            // zero size.
            if (childRaw as FrameworkElement == null)
            {
               cannotUseChild = true;
               break;
            }
         }

         // If every child is a FrameworkElement object, then we break this into different parts.
         if(cannotUseChild == false)
         {
            // Pass 1: Measure the width and add to the height all those items which have no minimum height needed.
            double mandatoryHeight = 0;
            // Pass 1 measures with unlimited height to learn every child's natural height.
            Size constraint = new Size(availableSize.Width, double.PositiveInfinity);
            foreach (FrameworkElement child in Children)
            {
               child.Measure(constraint);
               double minHeight = GetMinimumHeightIfNeeded(child);

               // Width check
               if (child.DesiredSize.Width > width)
               {
                  width = child.DesiredSize.Width;
               }

               // Height check
               if (minHeight.IsEqualTo(0))
               {
                  height += child.DesiredSize.Height;
               }
               else
               {
                  // Add in the margins so we have a truer comparison between both the desired height and the minimum height.
                  minHeight += child.Margin.Bottom;
                  minHeight += child.Margin.Top;
                  
                  // Note on requested height.  To the best of my knowledge I don't think we should reduce this.  Let the requestor
                  // handle it internally instead of having another option here putting in heuristic constraints.
                  if (child.DesiredSize.Height < minHeight)
                  {
                     mandatoryHeight += child.DesiredSize.Height;
                  }
                  else
                  {
                     mandatoryHeight += minHeight;
                  }
                  
                  // Add so we can recalculate in Pass 2.
                  canResize.Add(child);
               }
            }

            // Pass 2: Use calculated available height with minimum heights to start calculating
            // the rest of the child heights and adjust them if needed.
            double availableHeight;
            // If no finite height has ever been seen, this is infinite and every child gets its
            // full height.
            if (heightConstraint.IsEqualTo(0))
            {
               availableHeight = availableSize.Height - height - mandatoryHeight;
            }
            else
            {
               availableHeight = heightConstraint - height - mandatoryHeight;
            }

            // Children needing the least extra space come first, so small requests are met before
            // the leftover is split.
            canResize.Sort(CompareScrollItemsByNeededExtraHeight);
            foreach (FrameworkElement child in canResize)
            {
               double measureHeight = double.PositiveInfinity;
               double minHeight = GetMinimumHeightIfNeeded(child);

               // Add in the margins so we have a truer comparison between both the desired height and the minimum height.
               minHeight += child.Margin.Bottom;
               minHeight += child.Margin.Top;

               double extraCalc = child.DesiredSize.Height - minHeight;
               // The child already fits within its minimum, so it is measured unconstrained and
               // its reservation is released.
               if (extraCalc <= 0)
               {
                  mandatoryHeight -= child.DesiredSize.Height;
               }
               else if (extraCalc <= availableHeight)
               {
                  mandatoryHeight -= minHeight;
                  availableHeight -= extraCalc;
               }
               else
               {
                  // Margins are left out here because they are added back below.
                  measureHeight = GetMinimumHeightIfNeeded(child);

                  if (availableHeight > 0)
                  {
                     // Example: minimum 100, remaining reservations 300 and leftover 60 give 100 +
                     // 100 / 300 * 60 = 120. Children in this branch all share the same leftover.
                     measureHeight += (minHeight / (mandatoryHeight)) * availableHeight;
                  }
               }

               // Add in the margins again for the measurement.
               measureHeight += child.Margin.Top + child.Margin.Bottom;
               Size childSize = new Size(availableSize.Width, measureHeight);
               child.Measure(childSize);
               height += child.DesiredSize.Height;
            }
         }

         return new Size(width, height);
      }

      /// <summary>
      /// Orders children by desired height minus (minimum + margins), smallest first.
      /// </summary>
      private static int CompareScrollItemsByNeededExtraHeight(FrameworkElement x, FrameworkElement y)
      {
         // Add in the margins so we have a truer comparison between both the desired height and the minimum height.
         double xValue = GetMinimumHeightIfNeeded(x);
         xValue += x.Margin.Top;
         xValue += x.Margin.Bottom;

         double yValue = GetMinimumHeightIfNeeded(y);
         yValue += y.Margin.Top;
         yValue += y.Margin.Bottom;

         double needsExtraSpaceLHS = x.DesiredSize.Height - xValue;
         double needsExtraSpaceRHS = y.DesiredSize.Height - yValue;

         // Return < 0 if lhs needs less space, 0 if it's equal, and > 0 if it needs more space.
         return needsExtraSpaceLHS.CompareTo(needsExtraSpaceRHS);
      }

      protected override Size ArrangeOverride(Size finalSize)
      {
         bool cannotUseChild = false;
         Point arrangePoint = new Point();

         // Determine if our children are elements and not something else
         foreach (UIElement childRaw in Children)
         {
            if (childRaw as FrameworkElement == null)
            {
               cannotUseChild = true;
               break;
            }
         }

         // We can use them!  Carry on, carry on.
         if(cannotUseChild == false)
         {
            foreach (FrameworkElement child in Children)
            {
               if (child != null)
               {
                  Rect arrage;
                  Size childSize = child.DesiredSize;
                  childSize.Width = finalSize.Width;

                  // Bottom-aligned children are pinned to the bottom edge and do not advance the
                  // stacking point. All children take the full panel width.
                  if (child.VerticalAlignment == VerticalAlignment.Bottom)
                  {
                     arrage = new Rect(
                        new Point{ X=0, Y=(finalSize.Height - child.DesiredSize.Height)},
                        childSize);
                  }
                  else
                  {
                     arrage= new Rect(
                        arrangePoint,
                        childSize);

                     arrangePoint.Offset(0, arrage.Height);         
                  }

                  child.Arrange(arrage);
               }
            }

            // Only set the vertical scroll bar back to autornatic if it is a ScrollViewer.

            if (Parent is ScrollViewer)
            {
               ScrollViewer pane = Parent as ScrollViewer;
               if(pane != null)
               {
                  //SeriesIII
                  // Temporary fix to remove un-used DP.  Also show the VerticalScrollBarVisibility to
                  // Auto unconditionally, since the above check can fail from invalid arrangements from
                  // the main window. (A user could be able to make the arrangement smaller than the content
                  // can be displayed.)
                  pane.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
               }
            }
         }

         return finalSize;
      }

      #endregion
   }
}
