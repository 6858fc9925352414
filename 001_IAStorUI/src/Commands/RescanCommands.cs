using System.Windows.Input;

namespace IAStorUI.Commands
{
    /// <summary>
    /// Commands that can be bound to the general UI.
    /// </summary>
    public sealed class RescanCommands
    {
        // these routed commands can be rebound to
        private static RoutedCommand rescanClickCmd = new RoutedCommand();

        /// <summary>
        /// A single static instance is shared by every binding, so all rescan buttons route to the
        /// same handlers.
        /// </summary>
        public static RoutedCommand RescanClickCmd
        {
            get { return rescanClickCmd; }
        }

        // the constructor is private and body-less so this class can't be instantiated
        private RescanCommands()
        { }
    }
}
