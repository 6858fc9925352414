/*
 * Defines the kinds of disk, volume and cache events and the argument types that carry them. Every
 * typed argument derives from StorageEventArgs, so it holds the whole snapshot it was found in,
 * plus its kind, its severity and its subject. UserSettingsEventArgs stands apart and carries only
 * the name of a user.
 */
using System;

namespace IAStorUtil.Events
{
    /// <summary>
    /// Besides disk changes, this also holds port creation, which is raised through the disk event
    /// with the port's name.
    /// </summary>
    public enum DiskEventType
    {
        DiskDetached,
        DiskAttached,
        PathDetached,
        PathAdded,
        PredictedFailure,
        PortCreated
    }

    public enum VolumeEventType
    {
        VolumeAborted,
        VolumeAutorebuild,
        VolumeDeleted,
        VolumeDegraded,
        VolumeFailed,
        VolumeInitializeCompleted,
        VolumeInitializeStarted,
        VolumeInitializing,
        VolumeRebuilding,
        VolumeRebuildFailed,
        VolumeRebuildFailedUpdate,
        VolumeVerifyAndRepairCompleted,
        VolumeVerifyAndRepairFound,
        VolumeVerifyAndRepairFailed,
        VolumeVerifyAndRepairCanceled,
        VolumeVerifyAndRepairStarted,
        VolumeVerifyAndRepairRunning,
        VolumeVerifyAndRepairPending,
        VolumeExpanding,
        VolumeVerifying,
        VolumeVerifyPaused,
        VolumeVerifyStarted,
        VolumeVerifyPending
    }

    public enum NvmEventType
    {
        NvmAccelUnavailable,
        NvmCacheBroken,
        NvmCachePeerDamagedQuiescent,
        NvmCacheVolMissing,
        NvmCachePeerDamagedSmrtStats,
        NvmCacheDirtyData,
        NvmCacheDirtyShutdown,
        NvmCachePeerPresentCleared
    }

    /// <summary>A new snapshot of the storage system; null when the service is gone.</summary>
    public class StorageEventArgs : EventArgs
    {
        /// <summary>
        /// null data marks a lost service; the translator returns on it without raising anything.
        /// </summary>
        public StorageEventArgs(SystemData data)
        {
            Data = data;
        }

        public SystemData Data { get; private set; }
    }

    /// <summary>The preferences of a user were changed by one of the user's processes.</summary>
    public class UserSettingsEventArgs : EventArgs
    {
        public UserSettingsEventArgs(string user)
        {
            User = user;
        }

        public string User { get; private set; }
    }

    public class DiskEventArgs : StorageEventArgs
    {
        /// <summary>
        /// Disks are named only by their port; portName is empty when the port is not in the
        /// snapshot used for the lookup.
        /// </summary>
        public DiskEventArgs(SystemData data, DiskEventType type, EventSeverity severity, string portName)
            : base(data)
        {
            EventType = type;
            Severity = severity;
            PortName = portName;
        }

        public DiskEventType EventType { get; private set; }
        public EventSeverity Severity { get; private set; }
        public string PortName { get; private set; }
    }

    public class VolumeEventArgs : StorageEventArgs
    {
        /// <summary>
        /// volume comes from the new snapshot, except for VolumeDeleted, which carries the table
        /// from the old one.
        /// </summary>
        public VolumeEventArgs(SystemData data, VolumeEventType type, EventSeverity severity, VolumeTable volume)
            : base(data)
        {
            EventType = type;
            Severity = severity;
            Volume = volume;
        }

        public VolumeEventType EventType { get; private set; }
        public EventSeverity Severity { get; private set; }
        public VolumeTable Volume { get; private set; }
    }

    public class NvmEventArgs : StorageEventArgs
    {
        public NvmEventArgs(SystemData data, NvmEventType type, EventSeverity severity, NvmTable nvm)
            : base(data)
        {
            EventType = type;
            Severity = severity;
            Nvm = nvm;
        }

        public NvmEventType EventType { get; private set; }
        public EventSeverity Severity { get; private set; }
        public NvmTable Nvm { get; private set; }
    }
}
