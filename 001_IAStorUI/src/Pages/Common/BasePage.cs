using IntelVisualDesign;
using IAStorViewModel;

namespace IAStorUI.Pages.Common
{
    /// <summary>The base of the console's pages: the menu's view of a page, and the storage system it shows.</summary>
    public class BasePage : BaseUIPage
    {
        /// <summary>The view models of the storage system.</summary>
        public SystemDataViewModel SystemDataViewModel
        {
            get { return SystemDataViewModel.SystemDataVMInstance; }
        }
    }
}
