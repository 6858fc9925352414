namespace IAStorUI.Pages.Common
{
    /// <summary>The menu's Help entry: choosing it opens the help, and the page shown stays.</summary>
    public class Help : BasePage
    {
        public Help()
        {
            Title = L10N.IAStorUI.HELP_TITLE;
            InfoTipString = L10N.IAStorUI.HELP_INFOTIP;
            KeyName = "Help";
        }
    }
}
