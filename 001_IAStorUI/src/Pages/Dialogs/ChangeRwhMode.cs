/*
 * Sets up the ChangeRwhMode popup. Before its XAML markup loads, it merges one shared resource
 * dictionary into the dialog's resources, picking the client or server template set from
 * App.IsClientPlatform.
 */
#region Using directives

using System;

#endregion

namespace IAStorUI.Pages.Dialogs
{
    /// <summary>
    /// Interactive Logic for IAStorUI.Pages.Dialogs.ChangeRwhMode
    /// </summary>
    public partial class ChangeRwhMode : BasePopup
    {
        public ChangeRwhMode()
        {
          // Resources are merged first so that lookups made while InitializeComponent loads the
          // markup can find them.
          LoadResources();
          InitializeComponent();
        }

        private bool LoadResources() {
            const string kClientResourceFile = "/IAStorUI;component/Templates/Client/SystemViewResources.xaml";
            const string kServerResourceFile = "/IAStorUI;component/Templates/Server/SystemViewResources.xaml";
            bool result = true;
            // Only one dictionary is merged: the client file when App.IsClientPlatform is true,
            // otherwise the server file. The two branches differ only in that path.
            if (App.IsClientPlatform) {
                Uri url = new Uri(kClientResourceFile, UriKind.Relative);
                if (url != null) {
                  System.Windows.ResourceDictionary dictionary = new System.Windows.ResourceDictionary();
                  dictionary.Source = url;
                  Resources.MergedDictionaries.Add(dictionary);
                } else
                    result = false;
            } else {
                Uri url = new Uri(kServerResourceFile, UriKind.Relative);
                if (url != null) {
                  System.Windows.ResourceDictionary dictionary = new System.Windows.ResourceDictionary();
                  dictionary.Source = url;
                  Resources.MergedDictionaries.Add(dictionary);
                } else
                    result = false;
            }

            return result;

        }
    }
}
