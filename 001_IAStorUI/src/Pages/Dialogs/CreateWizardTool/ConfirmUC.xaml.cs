/*
 * Wizard page control that merges the server or client create-view resources into itself before
 * building its XAML content.
 */
namespace IAStorUI.Pages.Dialogs.CreateWizardTool {
    
    
    /// <summary>
    /// ConfirmUC
    /// </summary>
    public partial class ConfirmUC : System.Windows.Controls.UserControl {
        
        /// <summary>
        /// ConfirmUC
        /// </summary>
        public ConfirmUC() {
            CreateWizardTool.CreateWizardHelper.LoadResources(this);
            this.InitializeComponent();
        }
    }
}
