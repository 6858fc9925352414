using System.Windows.Controls;

using IAStorViewModel;

namespace IAStorUI.Templates.Client
{
    /// <summary>
    /// Composite View User Control that combines all different device types
    /// in a single view. This will be more relevent for the client in the future
    /// Hence the position of components.
    /// </summary>
    public partial class CompositeViewUC : UserControl
    {
        /// <summary>
        /// Standard Constructor
        /// </summary>
        public CompositeViewUC()
        {
            // Loads the XAML layout, which holds only an empty ListView named StatusGraphic.
            this.InitializeComponent();
        }
    }
}
