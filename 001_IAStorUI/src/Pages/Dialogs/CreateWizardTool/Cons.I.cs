namespace IAStorUI.Pages.Dialogs.CreateWizardTool {
    
    
    /// <summary>
    /// ConfirmUC
    /// </summary>
    public class ConfirmUC : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector {
        #pragma warning disable 1591
        
        #line 404 "..\..\..\..\pages\dialogs\createwizardtool\ConfirmUC.xaml"
        internal System.Windows.Controls.TextBlock DeleteDataWarningTextBlock;
        #line default
        #line hidden

        #line 481 "..\..\..\..\pages\dialogs\createwizardtool\ConfirmUC.xaml"
        internal System.Windows.Controls.CheckBox ConfirmCreateCheckBox;
        #line default
        #line hidden
        
        #line 561 "..\..\..\..\pages\dialogs\createwizardtool\ConfirmUC.xaml"
        internal System.Windows.Controls.StackPanel ConfirmationGraphic;
        #line default
        #line hidden
        
        #line 579 "..\..\..\..\pages\dialogs\createwizardtool\ConfirmUC.xaml"
        internal System.Windows.Controls.TextBlock ConfirmationTitle;
        #line default
        #line hidden
        
        #line 626 "..\..\..\..\pages\dialogs\createwizardtool\ConfirmUC.xaml"
        internal System.Windows.Controls.Border ArrayBorder;
        #line default
        #line hidden
        
        #line 721 "..\..\..\..\pages\dialogs\createwizardtool\ConfirmUC.xaml"
        internal System.Windows.Controls.ListView ProposedGraphicConfirm;
        #line default
        #line hidden
        
        #line 1077 "..\..\..\..\pages\dialogs\createwizardtool\ConfirmUC.xaml"
        internal System.Windows.Controls.Button ConfirmMoreHelp;
        #line default
        #line hidden
        
        #line 1236 "..\..\..\..\pages\dialogs\createwizardtool\ConfirmUC.xaml"
        internal System.Windows.Controls.Button ConfirmBackButton;
        #line default
        #line hidden
        
        #line 1315 "..\..\..\..\pages\dialogs\createwizardtool\ConfirmUC.xaml"
        internal System.Windows.Controls.Button ConfirmCreateButton;
        #line default
        #line hidden
        
        #line 1365 "..\..\..\..\pages\dialogs\createwizardtool\ConfirmUC.xaml"
        internal System.Windows.Controls.Button ConfirmCancelButton;
        #line default
        #line hidden
        #pragma warning restore 1591
        
        private bool _contentLoaded;
        
        /// <summary>
        /// ConfirmUC
        /// </summary>
        public ConfirmUC() {
            CreateWizardTool.CreateWizardHelper.LoadResources(this);
            this.InitializeComponent();
        }
        
        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/IAStorUI;component/pages/dialogs/createwizardtool/confirmuc.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\..\..\pages\dialogs\createwizardtool\ConfirmUC.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
            this.DeleteDataWarningTextBlock = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 2:
            this.ConfirmCreateCheckBox = ((System.Windows.Controls.CheckBox)(target));
            return;
            case 3:
            this.ConfirmationGraphic = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 4:
            this.ConfirmationTitle = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 5:
            this.ArrayBorder = ((System.Windows.Controls.Border)(target));
            return;
            case 6:
            this.ProposedGraphicConfirm = ((System.Windows.Controls.ListView)(target));
            return;
            case 7:
            this.ConfirmMoreHelp = ((System.Windows.Controls.Button)(target));
            return;
            case 8:
            this.ConfirmBackButton = ((System.Windows.Controls.Button)(target));
            return;
            case 9:
            this.ConfirmCreateButton = ((System.Windows.Controls.Button)(target));
            return;
            case 10:
            this.ConfirmCancelButton = ((System.Windows.Controls.Button)(target));
            return;
            }
            this._contentLoaded = true;
        }
    }
}
