#region Using Directives

using System.Windows;
using System.Windows.Controls;
using IntelVisualDesign;
using System.ComponentModel;
using System.ServiceProcess;

#endregion Using Directives

namespace IAStorUI.Pages
{
    /// <summary>
    /// Base Page provides the common features that can be used on any
    /// page.
    /// </summary>
    public class BasePage : Common.BasePage
    {
        /// <summary>
        /// Gets or sets the helper.
        /// </summary>
        /// <value>The helper.</value>
        protected IAStorUIHelper.UIHelper Helper { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="BasePage"/> class.
        /// </summary>
        public BasePage()
        {
            // if we are not in design mode, set the helper
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                // Design mode leaves Helper null, so any page code that runs in the designer must
                // tolerate a null Helper.
                Helper = IAStorUIHelper.UIHelper.TheHelper;
            }
        }
    }

}
