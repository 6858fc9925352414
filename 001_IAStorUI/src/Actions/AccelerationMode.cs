namespace IAStorUI.Actions
{
    using System.Windows;
    using System.Windows.Controls;
    using IAStorUIHelper;
    using IAStorUtil;
    using IAStorUI.Pages;
    using IAStorUI.Properties;

    /// <summary>
    /// Specifies whether creating acceleration condifured by Full ar Custom
    /// </summary>
    public enum AccelerationMode
    {
        /// <summary>
        /// Full is the default value, 0, for an uninitialized field of this type.
        /// </summary>
        Full,
        Custom
    }
}
