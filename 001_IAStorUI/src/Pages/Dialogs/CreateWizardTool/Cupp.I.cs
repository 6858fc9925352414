namespace IAStorUI.Pages.Dialogs.CreateWizardTool {
    
    
    /// <summary>
    /// SelectTypeUC
    /// </summary>
    public class SelectTypeUC : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector {
        
        #pragma warning disable 1591
        
        #line 277 "..\..\..\..\pages\dialogs\createwizardtool\SelectTypeUC.xaml"
        internal System.Windows.Controls.Image RaidLevelGraphic;
        #line default
        #line hidden
        
        #line 394 "..\..\..\..\pages\dialogs\createwizardtool\SelectTypeUC.xaml"
        internal System.Windows.Controls.Button MoreHelpButtonPanel;
        #line default
        #line hidden
        
        #line 509 "..\..\..\..\pages\dialogs\createwizardtool\SelectTypeUC.xaml"
        internal System.Windows.Controls.Button SelectTypeNextButton;
        #line default
        #line hidden
        
        #line 558 "..\..\..\..\pages\dialogs\createwizardtool\SelectTypeUC.xaml"
        internal System.Windows.Controls.Button SelectTypeCancelButton;
        #line default
        #line hidden
        #pragma warning restore 1591
        
        private bool _contentLoaded;
        
        /// <summary>
        /// SelectTypeUC
        /// </summary>
        public SelectTypeUC() {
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
            System.Uri resourceLocater = new System.Uri("/IAStorUI;component/pages/dialogs/createwizardtool/selecttypeuc.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\..\..\pages\dialogs\createwizardtool\SelectTypeUC.xaml"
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
            this.RaidLevelGraphic = ((System.Windows.Controls.Image)(target));
            return;
            case 2:
            this.MoreHelpButtonPanel = ((System.Windows.Controls.Button)(target));
            return;
            case 3:
            this.SelectTypeNextButton = ((System.Windows.Controls.Button)(target));
            return;
            case 4:
            this.SelectTypeCancelButton = ((System.Windows.Controls.Button)(target));
            return;
            }
            this._contentLoaded = true;
        }
    }
}
