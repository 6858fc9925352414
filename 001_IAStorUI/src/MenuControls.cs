namespace IAStorUI
{
    /// <summary>
    /// Specifies the valid Parents of Submenu Items
    /// </summary>
    public enum MenuVisibilityType
    {
        /// <summary>
        /// False and True come first, so their numeric values are the opposite of those in
        /// SubmenuVisibilityType.
        /// </summary>
        False,
        True,
        Create,
        Accelerate
    }

    /// <summary>
    /// Specifies the valid parents of BucketMenu Items
    /// </summary>
    public enum SubmenuVisibilityType
    {
        /// <summary>
        /// True is 0 and False is 1, the reverse of MenuVisibilityType; convert between them by
        /// name, not by number.
        /// </summary>
        True,
        False,
        Email,
        AccelerateMemory,
        AccelerateFlash,
        AccelerateApps,
        AccelerateNVCache
    }
}
