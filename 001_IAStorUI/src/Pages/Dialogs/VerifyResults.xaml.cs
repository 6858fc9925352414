using System.Windows.Controls;

namespace IAStorUI.Pages.Dialogs
{
	/// <summary>
	/// Interaction logic for VerifyResults.xaml
	/// </summary>
	public partial class VerifyResults : BasePopup
	{
		/// <summary>
		/// Content and layout come from the XAML; code-behind only constructs.
		/// </summary>
		public VerifyResults()
		{
			// Must run first so XAML-named elements exist before use.
			this.InitializeComponent();
		}
	}
}
