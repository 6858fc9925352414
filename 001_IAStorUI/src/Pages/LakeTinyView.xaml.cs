/*
 * Sets this page's content path, localized title, info tip and key in the constructor, then builds
 * its XAML components.
 */
using IAStorUI.Pages.Common;

namespace IAStorUI.Pages
{
    public partial class LakeTinyView : Common.BasePage
    {
        public LakeTinyView()
        {
            PageSource = "../Pages/Client/LakeTinyView.xaml";
            Title = IAStorUI.L10N.IAStorUI.U_12_0_8;
            InfoTipString = IAStorUI.L10N.IAStorUI.U_12_0_267;

            KeyName = "LakeTinyPage";

            // Called last, so those properties are already assigned when the components are built.
            InitializeComponent();
        }      
    }
}
