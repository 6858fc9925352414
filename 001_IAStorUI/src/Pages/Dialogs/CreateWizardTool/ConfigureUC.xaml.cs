/*
 * Code-behind for a wizard page control: it merges the shared wizard resources, builds its XAML
 * tree, and attaches a Loaded handler that does nothing.
 */
using System.Windows;
using System.Windows.Controls;
using IAStorViewModel.DialogViewModels;
using IAStorUtil;

namespace IAStorUI.Pages.Dialogs.CreateWizardTool
{
   /// <summary>
   /// Interaction logic for ConfigureUC.xaml
   /// </summary>
   public partial class ConfigureUC : System.Windows.Controls.UserControl
   {

      public ConfigureUC()
      {
         // Runs before InitializeComponent so that resource references in the markup can resolve
         // while the tree is built.
         CreateWizardHelper.LoadResources(this);
         InitializeComponent();


         this.Loaded += new RoutedEventHandler(ConfigureUC_Loaded);
      }

      private void ConfigureUC_Loaded(object sender, RoutedEventArgs e)
      {
      }
   }
}
