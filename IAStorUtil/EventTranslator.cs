/*
 * Compares each new snapshot of the storage system with the one before it and raises typed disk,
 * volume and cache events for what differs. TranslateEvent has the shape of an event handler and
 * is the entry point. It swaps in the new snapshot, runs the port, disk, volume and cache
 * comparisons in that order into one list, then raises the list through raise, which sends each
 * entry to the handler for its type. The comparison methods are static and read only the two
 * snapshots they are given, so mLast is the only state kept between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IAStorUtil.Events;

namespace IAStorUtil
{
    /// <summary>
    /// Turns each new snapshot of the storage system into the disk, volume and cache events that
    /// happened since the last one, with their severity.
    /// </summary>
    public class EventTranslator
    {
        /// <summary>
        /// The snapshot the next one is compared with. It is replaced only by non-null data, so
        /// after the service comes back the new snapshot is compared with the last one seen before
        /// it went away.
        /// </summary>
        private SystemData mLast;

        /// <summary>
        /// initial may be null; then the first snapshot given to TranslateEvent only becomes the
        /// baseline and raises nothing.
        /// </summary>
        public EventTranslator(SystemData initial)
        {
            mLast = initial;
        }

        /// <summary>
        /// Handlers get this translator as sender, not the sender of the snapshot event, and every
        /// argument carries the new snapshot in Data.
        /// </summary>
        public event EventHandler<DiskEventArgs> DiskHandler;
        public event EventHandler<VolumeEventArgs> VolumeHandler;
        public event EventHandler<NvmEventArgs> NvmHandler;

        /// <summary>
        /// Compares the snapshot in <paramref name="e"/> with the last one and raises an event for
        /// each change. The first snapshot and a lost service (null data) raise nothing.
        /// </summary>
        public void TranslateEvent(object sender, StorageEventArgs e)
        {
            // A null argument and a null snapshot are treated alike: nothing is raised and mLast
            // is kept.
            SystemData data = e == null ? null : e.Data;
            if (data == null)
            {
                return;
            }

            // mLast is replaced before any comparison runs, so the next call compares against this
            // snapshot even if a comparison throws.
            SystemData old = mLast;
            mLast = data;
            if (old == null)
            {
                return;
            }

            // All events are gathered first and raised afterwards, so no handler runs until every
            // comparison is done, in the order ports, disks, volumes, caches.
            var events = new List<StorageEventArgs>();
            translatePorts(old, data, events);
            translateDisks(old, data, events);
            translateVolumes(old, data, events);
            translateNvms(old, data, events);

            // Each raise is guarded on its own. With a multicast handler, an exception still stops
            // the later subscribers of that one event, but the remaining events in the list are
            // still raised.
            foreach (StorageEventArgs args in events)
            {
                try
                {
                    raise(args);
                }
                catch (Exception)
                {
                    // one bad handler must not drop the events after it
                }
            }
        }

        /// <summary>
        /// Dispatches by runtime type. An event whose handler has no subscriber is dropped.
        /// </summary>
        private void raise(StorageEventArgs args)
        {
            if (args is DiskEventArgs)
            {
                DiskHandler?.Invoke(this, (DiskEventArgs)args);
            }
            else if (args is VolumeEventArgs)
            {
                VolumeHandler?.Invoke(this, (VolumeEventArgs)args);
            }
            else if (args is NvmEventArgs)
            {
                NvmHandler?.Invoke(this, (NvmEventArgs)args);
            }
        }

        /// <summary>
        /// Looks the port up in the given snapshot; an unknown id gives an empty name rather than
        /// null.
        /// </summary>
        private static string portName(SystemData data, int portId)
        {
            PortTable port = data.GetPortById(portId);
            return port == null ? string.Empty : port.Name;
        }

        /// <summary>
        /// Only ports that are new since the last snapshot raise anything, and they go out through
        /// DiskHandler as PortCreated. A port that disappears raises no event.
        /// </summary>
        private static void translatePorts(SystemData old, SystemData data, List<StorageEventArgs> events)
        {
            foreach (PortTable port in data.Ports.Where(p => old.GetPortById(p.Id) == null))
            {
                events.Add(new DiskEventArgs(data, DiskEventType.PortCreated, EventSeverity.Info, port.Name));
            }
        }

        private static void translateDisks(SystemData old, SystemData data, List<StorageEventArgs> events)
        {
            // The port name of a detached disk is taken from the old snapshot, where its port can
            // still be found.
            foreach (DiskTable gone in old.Disks.Where(d => data.GetDiskById(d.Id) == null))
            {
                events.Add(new DiskEventArgs(data, DiskEventType.DiskDetached, EventSeverity.Warning, portName(old, gone.PortId)));
            }

            // A new disk raises only DiskAttached; its paths and SMART flag are not compared. For
            // a known disk, a change in path count gives one path event, for example 2 to 1 gives
            // PathDetached as a Warning. SMART raises PredictedFailure only when the flag goes
            // from false to true, so a disk that stays flagged is not reported again.
            foreach (DiskTable disk in data.Disks)
            {
                DiskTable before = old.GetDiskById(disk.Id);
                string port = portName(data, disk.PortId);
                if (before == null)
                {
                    events.Add(new DiskEventArgs(data, DiskEventType.DiskAttached, EventSeverity.Info, port));
                    continue;
                }

                if (disk.PathCount < before.PathCount)
                {
                    events.Add(new DiskEventArgs(data, DiskEventType.PathDetached, EventSeverity.Warning, port));
                }
                else if (disk.PathCount > before.PathCount)
                {
                    events.Add(new DiskEventArgs(data, DiskEventType.PathAdded, EventSeverity.Info, port));
                }

                if (disk.SmartEvent && !before.SmartEvent)
                {
                    events.Add(new DiskEventArgs(data, DiskEventType.PredictedFailure, EventSeverity.Warning, port));
                }
            }
        }

        private static void translateVolumes(SystemData old, SystemData data, List<StorageEventArgs> events)
        {
            // Volumes are matched by Id with a linear search. A deleted volume's event carries the
            // old table, since the new snapshot no longer has it.
            foreach (VolumeTable gone in old.Volumes.Where(v => !data.Volumes.Any(n => n.Id == v.Id)))
            {
                events.Add(new VolumeEventArgs(data, VolumeEventType.VolumeDeleted, EventSeverity.Info, gone));
            }

            foreach (VolumeTable volume in data.Volumes)
            {
                VolumeTable before = old.Volumes.FirstOrDefault(v => v.Id == volume.Id);
                // A new volume is treated as coming from Normal. A new Normal volume therefore
                // raises nothing, and a new Initializing one raises VolumeInitializeStarted.
                VolumeState from = before == null ? VolumeState.Normal : before.State;
                if (before != null && from == volume.State)
                {
                    continue;
                }

                VolumeEventType type;
                EventSeverity severity;
                if (volumeChange(from, volume, out type, out severity))
                {
                    events.Add(new VolumeEventArgs(data, type, severity, volume));
                }
            }
        }

        /// <summary>
        /// BgInit and Initializing count as one initialization phase, so moving between them reads
        /// as continuing rather than starting.
        /// </summary>
        private static bool isInit(VolumeState state)
        {
            return state == VolumeState.BgInit || state == VolumeState.Initializing;
        }

        /// <summary>Names the event for a volume that went from one state to another.</summary>
        private static bool volumeChange(VolumeState from, VolumeTable volume, out VolumeEventType type, out EventSeverity severity)
        {
            severity = EventSeverity.Info;
            type = VolumeEventType.VolumeAborted;
            switch (volume.State)
            {
                case VolumeState.Degraded:
                    // Degraded straight after Rebuilding means the rebuild failed, so it is
                    // reported as an Error, not as a fresh Warning.
                    type = from == VolumeState.Rebuilding ? VolumeEventType.VolumeRebuildFailedUpdate : VolumeEventType.VolumeDegraded;
                    severity = from == VolumeState.Rebuilding ? EventSeverity.Error : EventSeverity.Warning;
                    return true;
                case VolumeState.Failed:
                    type = from == VolumeState.Rebuilding ? VolumeEventType.VolumeRebuildFailed :
                           from == VolumeState.VerifyingRepairing ? VolumeEventType.VolumeVerifyAndRepairFailed :
                           VolumeEventType.VolumeFailed;
                    severity = EventSeverity.Error;
                    return true;
                case VolumeState.Rebuilding:
                    type = volume.AutoRebuild ? VolumeEventType.VolumeAutorebuild : VolumeEventType.VolumeRebuilding;
                    return true;
                case VolumeState.BgInit:
                case VolumeState.Initializing:
                    // Switching between BgInit and Initializing gives VolumeInitializing with
                    // NoAction severity. Any other way into initialization gives
                    // VolumeInitializeStarted at Info.
                    type = isInit(from) ? VolumeEventType.VolumeInitializing : VolumeEventType.VolumeInitializeStarted;
                    severity = isInit(from) ? EventSeverity.NoAction : EventSeverity.Info;
                    return true;
                case VolumeState.Generalization:
                    type = VolumeEventType.VolumeExpanding;
                    return true;
                case VolumeState.BgInitFailed:
                case VolumeState.GeneralizationFailed:
                case VolumeState.GeneralizationOriginalFailed:
                case VolumeState.MigrationFailed:
                case VolumeState.MigrationOriginalFailed:
                    type = VolumeEventType.VolumeAborted;
                    severity = EventSeverity.Error;
                    return true;
                case VolumeState.Verifying:
                    // Resuming from VerifyPaused or VerifyPending counts as continuing (NoAction);
                    // coming from any other state counts as a new start (Info).
                    type = from == VolumeState.VerifyPaused || from == VolumeState.VerifyPending ?
                           VolumeEventType.VolumeVerifying : VolumeEventType.VolumeVerifyStarted;
                    severity = type == VolumeEventType.VolumeVerifying ? EventSeverity.NoAction : EventSeverity.Info;
                    return true;
                case VolumeState.VerifyPaused:
                    type = VolumeEventType.VolumeVerifyPaused;
                    return true;
                case VolumeState.VerifyPending:
                    type = VolumeEventType.VolumeVerifyPending;
                    return true;
                case VolumeState.VerifyingRepairing:
                    // Leaving RepairPending counts as running (NoAction); any other previous state
                    // counts as started (Info).
                    type = from == VolumeState.RepairPending ?
                           VolumeEventType.VolumeVerifyAndRepairRunning : VolumeEventType.VolumeVerifyAndRepairStarted;
                    severity = type == VolumeEventType.VolumeVerifyAndRepairRunning ? EventSeverity.NoAction : EventSeverity.Info;
                    return true;
                case VolumeState.RepairPending:
                    type = VolumeEventType.VolumeVerifyAndRepairPending;
                    return true;
                case VolumeState.Normal:
                    // Reaching Normal is reported only after initialization or a verify. Found
                    // errors win over completion, and a plain Verify that ends without errors
                    // raises nothing.
                    if (isInit(from))
                    {
                        type = VolumeEventType.VolumeInitializeCompleted;
                        return true;
                    }
                    if (from == VolumeState.Verifying || from == VolumeState.VerifyingRepairing)
                    {
                        if (volume.VerifyErrors > 0)
                        {
                            type = VolumeEventType.VolumeVerifyAndRepairFound;
                            severity = EventSeverity.Warning;
                            return true;
                        }
                        if (from == VolumeState.VerifyingRepairing)
                        {
                            // A repair that stops short of 100 percent counts as canceled, for
                            // example 40 gives VolumeVerifyAndRepairCanceled. At 100 it gives
                            // VolumeVerifyAndRepairCompleted.
                            type = volume.PercentComplete < 100 ?
                                   VolumeEventType.VolumeVerifyAndRepairCanceled : VolumeEventType.VolumeVerifyAndRepairCompleted;
                            return true;
                        }
                    }
                    return false;
                // Locked, and Normal after any other state, raise nothing.
                default:
                    return false;
            }
        }

        private static void translateNvms(SystemData old, SystemData data, List<StorageEventArgs> events)
        {
            foreach (NvmTable nvm in data.Nvms)
            {
                NvmTable before = old.Nvms.FirstOrDefault(n => n.Id == nvm.Id);
                // A cache that is new in this snapshot is skipped, and a cache that is removed
                // raises nothing.
                if (before == null)
                {
                    continue;
                }

                if (nvm.State != before.State)
                {
                    switch (nvm.State)
                    {
                        case NvmState.AccelUnavailable:
                            events.Add(new NvmEventArgs(data, NvmEventType.NvmAccelUnavailable, EventSeverity.Warning, nvm));
                            break;
                        case NvmState.Broken:
                            events.Add(new NvmEventArgs(data, NvmEventType.NvmCacheBroken, EventSeverity.Error, nvm));
                            break;
                        case NvmState.DirtyShutdown:
                            events.Add(new NvmEventArgs(data, NvmEventType.NvmCacheDirtyShutdown, EventSeverity.Warning, nvm));
                            break;
                        case NvmState.PeerDamagedSmrtStats:
                            events.Add(new NvmEventArgs(data, NvmEventType.NvmCachePeerDamagedSmrtStats, EventSeverity.Warning, nvm));
                            break;
                        case NvmState.PeerDamagedQuiescent:
                            events.Add(new NvmEventArgs(data, NvmEventType.NvmCachePeerDamagedQuiescent, EventSeverity.Warning, nvm));
                            break;
                        default:
                            // Leaving a peer-damaged state for a state without its own event
                            // raises PeerPresentCleared. For example, PeerDamagedQuiescent to
                            // Normal gives it, but PeerDamagedQuiescent to Broken gives only
                            // NvmCacheBroken.
                            if (before.State == NvmState.PeerDamagedSmrtStats || before.State == NvmState.PeerDamagedQuiescent)
                            {
                                events.Add(new NvmEventArgs(data, NvmEventType.NvmCachePeerPresentCleared, EventSeverity.Info, nvm));
                            }
                            break;
                    }
                }

                // The missing-volume and dirty-data flags are checked apart from the state and
                // only on a false-to-true change, so one snapshot can add up to three events for a
                // cache.
                if (nvm.MissingVolume && !before.MissingVolume)
                {
                    events.Add(new NvmEventArgs(data, NvmEventType.NvmCacheVolMissing, EventSeverity.Warning, nvm));
                }

                if (nvm.DirtyData && !before.DirtyData)
                {
                    events.Add(new NvmEventArgs(data, NvmEventType.NvmCacheDirtyData, EventSeverity.Warning, nvm));
                }
            }
        }
    }
}
