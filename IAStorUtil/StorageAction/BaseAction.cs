using System;

namespace IAStorUtil.StorageAction
{
    /// <summary>
    /// A request that the console sends to the service to change the storage system. The service
    /// applies it and sends it back, with any result it fills in.
    /// </summary>
    [Serializable]
    public abstract class BaseAction
    {
    }
}
