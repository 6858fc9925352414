namespace IAStorUI.Commands
{
    #region Class: PinningSizeChangeCommand

    using System.Windows.Input;

    /// <summary>
    /// Encapsulates a command that changes the size of a pinning item
    /// </summary>
    public sealed class PinningSizeChangeCommand
    {
        #region Constructors (1)

        /// <summary>
        /// Only a static holder; no instances are meant to exist.
        /// </summary>
        private PinningSizeChangeCommand()
        {
        }

        #endregion Constructors

        #region Properties (1)

        /// <summary>
        /// Gets the size change CommandBinding, which toggles size changed state
        /// </summary>
        /// <value>The size change click.</value>
        public static RoutedCommand SizeChangeClick
        {
            get { return sizeChangeClick; }
        }

        #endregion Properties

        #region Fields (1)

        /// <summary>
        /// One shared instance, so every binding to SizeChangeClick handles the same command.
        /// </summary>
        private static RoutedCommand sizeChangeClick = new RoutedCommand();

        #endregion Fields
    }

    #endregion // Class: PinningSizeChangeCommand
}
