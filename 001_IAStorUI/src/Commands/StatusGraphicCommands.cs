namespace IAStorUI.Commands
{
    using System.Windows.Input;

    /// <summary>
    /// Encapsulates the commands used by the status graphic
    /// </summary>
    public sealed class StatusGraphicCommands
    {
        #region Constructors (1)

        /// <summary>
        /// Only a static holder; no instances are meant to exist.
        /// </summary>
        private StatusGraphicCommands()
        {
        }

        #endregion Constructors

        #region Properties (1)

        /// <summary>
        /// Gets the command raised when an item of the status graphic is clicked
        /// </summary>
        /// <value>The item click command.</value>
        public static RoutedCommand ItemClickCmd
        {
            get { return mItemClickCmd; }
        }

        #endregion Properties

        #region Fields (1)

        /// <summary>
        /// One shared instance, so every CommandBinding on ItemClickCmd matches the same command.
        /// </summary>
        private static RoutedCommand mItemClickCmd = new RoutedCommand();

        #endregion Fields
    }
}
