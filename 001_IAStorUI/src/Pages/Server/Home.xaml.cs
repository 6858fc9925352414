namespace IAStorUI.Pages.Server
{
    /// <summary>The server's home page: its volumes and the disks they sit on.</summary>
    public partial class Home
    {
        public Home()
        {
            Title = L10N.IAStorUI.HOME_TITLE;
            InfoTipString = L10N.IAStorUI.HOME_INFOTIP;
            KeyName = "Home";
            InitializeComponent();
        }
    }
}
