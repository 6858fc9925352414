namespace IAStorUI.Commands
{
    using System.Windows.Input;

    /// <summary>
    /// Helper class that exposes all KeyBinding RoutedCommands
    /// </summary>
    public sealed class HelpCommands
    {
        /// <summary>
        /// Prevents a default instance of the <see cref="HelpCommands"/> class from being created.
        /// </summary>
        private HelpCommands()
        {
        }

        /// <summary>
        /// Gets the command used to launch help.
        /// </summary>
        public static RoutedCommand HelpClickCmd
        {
            // One static instance is shared by every binding, so all key bindings and handlers
            // refer to the same command object.
            get { return helpClickCmd; }
        }

        #region Member Variables

        /// <summary>
        /// Backing field for help click command.
        /// </summary>
        private static RoutedCommand helpClickCmd = new RoutedCommand();

        #endregion
    }
}
