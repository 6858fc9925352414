/*
 * Wizard page control that, like the other create-wizard pages, merges platform-specific resources
 * before InitializeComponent so resource references in its XAML resolve.
 */
namespace IAStorUI.Pages.Dialogs.CreateWizardTool {
    
    
    /// <summary>
    /// SelectTypeUC
    /// </summary>
    public partial class SelectTypeUC : System.Windows.Controls.UserControl {
        
        /// <summary>
        /// SelectTypeUC
        /// </summary>
        public SelectTypeUC() {
            CreateWizardTool.CreateWizardHelper.LoadResources(this);
            this.InitializeComponent();
        }
    }
}
