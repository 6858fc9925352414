namespace IAStorUI.Pages.Dialogs
{
    #region Using Directives

    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Animation;
    using IAStorUI.Actions;
    using IntelVisualDesign;
    using IAStorUIHelper;
    using IAStorUtil;
    using IAStorUI.Commands;

    #endregion Using Directives

    /// <summary>
    /// Interaction logic for NameProfileItem.xaml
    /// </summary>
    public partial class NameProfileItem : BasePopup
    {
    }
}
