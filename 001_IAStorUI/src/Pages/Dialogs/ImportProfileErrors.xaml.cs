/*
 * Popup type with a parameterless constructor whose body is empty.
 */
namespace IAStorUI.Pages.Dialogs
{
    public partial class ImportProfileErrors :  BasePopup
    {
        public ImportProfileErrors()
        {
        }
    }
}
