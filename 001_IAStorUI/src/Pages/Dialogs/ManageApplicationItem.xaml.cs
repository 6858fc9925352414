namespace IAStorUI.Pages.Dialogs
{
    #region Using Directives

    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Animation;
    using IntelVisualDesign;

    #endregion Using Directives

    /// <summary>
    /// Interaction logic for ManageApplicationItem.xaml
    /// </summary>
    public partial class ManageApplicationItem : BasePopup
    {
    }
}
