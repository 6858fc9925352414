using System.Linq;
using System.Windows.Controls;

namespace IntelVisualDesign
{
    public static class MainMenuHelpers
    {
        /// <summary>The menu's entry of this name, or null.</summary>
        public static BaseMenuItem GetMenuItemFromName(Menu menu, string name)
        {
            return menu == null ? null : menu.Items.OfType<BaseMenuItem>().FirstOrDefault(item => item.Name == name);
        }
    }
}
