using System.Linq;
using System.Windows.Controls;

namespace IntelVisualDesign
{
    public static class MainMenuHelpers
    {
        /// <summary>The menu's entry of this name, which is a page, or null.</summary>
        public static BaseUIPage GetMenuItemFromName(Menu menu, string name)
        {
            return menu == null ? null : menu.Items.OfType<BaseUIPage>().FirstOrDefault(page => page.KeyName == name);
        }
    }
}
