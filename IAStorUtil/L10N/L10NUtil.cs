using System.Globalization;

namespace IAStorUtil.L10N
{
    public static class L10NUtil
    {
        /// <summary>
        /// Makes the user's culture the culture of every thread of the process, so that texts and
        /// formats read alike on the UI thread and on the threads that raise service events.
        /// </summary>
        public static void SetCulture()
        {
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture;
            CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.CurrentUICulture;
        }
    }
}
