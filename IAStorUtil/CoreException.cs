using System;

namespace IAStorUtil
{
    /// <summary>The console cannot work: the service cannot be reached or its data cannot be read.</summary>
    [Serializable]
    public class CoreException : Exception
    {
        public CoreException() : base("The storage service cannot be reached.")
        {
        }
    }
}
