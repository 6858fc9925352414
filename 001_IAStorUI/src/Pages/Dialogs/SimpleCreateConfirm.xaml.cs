/*
 * Code-behind for a confirmation popup that picks a server or client resource dictionary by
 * platform and merges it before building its XAML. When the popup unloads, it disposes a
 * proposed-new-array view model. The constructor calls LoadResources before InitializeComponent.
 */
using System;
using System.Data.Objects.DataClasses;
using System.ServiceModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media.Animation;

using IAStorViewModel;
using IAStorViewModel.CreateVolume;
using IAStorViewModel.DataViewModels;
using IAStorUtil;
using System.Windows.Automation;
using System.Windows.Interop;

namespace IAStorUI.Pages.Dialogs
{
   /// <summary>
   /// Interaction logic for SimpleCreateConfirm.xaml
   /// </summary>
   public partial class SimpleCreateConfirm : BasePopup
   {
      public SimpleCreateConfirm()
      {
         // The returned flag is ignored, and a load failure propagates out of the constructor.
         this.LoadResources();
         InitializeComponent();
      }

      /// <summary>
      /// Returns true once one dictionary is merged. A load failure is rethrown as it is.
      /// </summary>
      public bool LoadResources()
      {
         try
         {
            // App.IsServerPlatform picks the Server or Client template folder; the two branches
            // differ only in that path.
            if (App.IsServerPlatform == true)
            {
               ResourceDictionary dictionary = new ResourceDictionary();
               Uri simpleCreateConfirmFileUrl = new Uri(@"../../Templates/Server/CreateViewResources.xaml", UriKind.Relative);
               if (simpleCreateConfirmFileUrl != null)
               {
                  // Setting Source loads the dictionary at this relative path, and any load
                  // exception reaches the catch below.
                  dictionary.Source = simpleCreateConfirmFileUrl;
                  this.Resources.MergedDictionaries.Add(dictionary);
               }
               else
               {
                  return false;
               }
            }
            else
            {
               ResourceDictionary dictionary = new ResourceDictionary();
               Uri simpleCreateConfirmFileUrl = new Uri(@"../../Templates/Client/CreateViewResources.xaml", UriKind.Relative);
               if (simpleCreateConfirmFileUrl != null)
               {
                  dictionary.Source = simpleCreateConfirmFileUrl;
                  this.Resources.MergedDictionaries.Add(dictionary);
               }
               else
               {
                  return false;
               }
            }
         }
         catch (Exception)
         {
            // A bare throw rethrows with the original stack trace, so no failure is swallowed
            // here.
            throw;
         }
         return true;   //succeeded.
      }
   
        private void BasePopup_Unloaded(object sender, RoutedEventArgs e)
        {
            // Only a ProposedNewArrayViewModel context is disposed; a null or other DataContext is
            // left alone.
            ProposedNewArrayViewModel data = DataContext as ProposedNewArrayViewModel;
            if (data != null)
            {
               data.Dispose();
            }
        }

   }
}
