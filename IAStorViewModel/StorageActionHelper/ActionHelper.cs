using IAStorUtil.Remoting;
using IAStorUtil.StorageAction;

namespace IAStorViewModel.StorageActionHelper
{
    /// <summary>Sends actions that take a while, and tells whether one is running.</summary>
    public static class ActionHelper
    {
        private static int sRunning;

        /// <summary>True while an action sent here waits for the service.</summary>
        public static bool ActionInProgress
        {
            get { return sRunning > 0; }
        }

        /// <summary>Has the service look for changed hardware; the view models follow the system it reports.</summary>
        public static bool ApplyRescanAction()
        {
            return ApplyAction(new SystemRescan());
        }

        /// <summary>Sends an action and waits for the service's answer; false when it refused.</summary>
        public static bool ApplyAction(BaseAction action)
        {
            System.Threading.Interlocked.Increment(ref sRunning);
            try
            {
                return ServiceConnection.ApplyAction(ref action);
            }
            finally
            {
                System.Threading.Interlocked.Decrement(ref sRunning);
            }
        }
    }
}
