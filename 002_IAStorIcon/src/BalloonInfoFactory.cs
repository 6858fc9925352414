/*
 * Turns storage events and system snapshots into BalloonInfo objects (title, description,
 * severity) and into progress strings, using resource text from L10N.IAStorIcon. Each event-args
 * overload starts from a default title and description and copies the event's severity. It then
 * overwrites the description from a switch on the event type, adding a port or volume name where
 * the resource takes one. GetLogOnBalloonInfo and FormatBusyText read a SystemData snapshot
 * instead, walking its volume and cache tables through private helpers. These helpers decide
 * redundancy, cache trouble, simple-volume eligibility and per-volume progress text. The class
 * holds no state, and its private constructor leaves only the static members usable.
 */
namespace IAStorIcon
{
    using System;
    using IAStorUtil;
    using IAStorUtil.Events;
    using IAStorIcon.L10N;
    using System.Globalization;

    /// <summary>
    /// Supply a central point to produce BalloonInfos.
    /// </summary>
    public sealed class BalloonInfoFactory
    {
        #region Constructors

        /// <summary>
        /// Creates an instance of the BalloonInfoFactory class.
        /// </summary>
        private BalloonInfoFactory()
        {
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Returns a BalloonInfo that describes a Disk-Related Event.
        /// </summary>
        ///
        /// <param name="e">The event that's happened.</param>
        ///
        /// <returns>
        /// An instance of BalloonInfo containing the data and description for the
        /// specified StorageEvent.
        /// </returns>
        ///
        public static BalloonInfo GetBalloonInfo(DiskEventArgs e)
        {
            // Default Text.
            BalloonInfo info = new BalloonInfo();
            // Title and description both start as the same resource I_1_0_1. The title is never
            // changed below, and the description keeps this value for any disk event type the
            // switch does not list.
            info.Description = L10N.IAStorIcon.I_1_0_1;
            // Severity comes straight from the event and is not adjusted per event type, so the
            // switch below chooses wording only.
            info.Severity = e.Severity;
            info.Title = L10N.IAStorIcon.I_1_0_1;

            // Specific Text per event.
            switch (e.EventType)
            {
                // The port name fills the resource's first format item. string.Format ignores
                // surplus arguments, so a resource without {0} simply drops the name.
                case DiskEventType.DiskDetached:
                    info.Description = string.Format(
                        CultureInfo.CurrentCulture,
                        L10N.IAStorIcon.I_1_0_10,
                        e.PortName);

                    // When e.Data shows that a RAID0, RAID1 or RAID5 volume can be created simply,
                    // the port-specific text built just above is discarded for I_1_0_46, which
                    // takes no port name. This check must come after the formatted assignment for
                    // the override to win.
                    if (canSimpleCreate(e.Data))
                    {
                        info.Description = L10N.IAStorIcon.I_1_0_46;
                    }

                    break;

                // The attached, path and port cases differ only in the resource key. Each formats
                // e.PortName under CultureInfo.CurrentCulture.
                case DiskEventType.DiskAttached:
                    info.Description = string.Format(
                        CultureInfo.CurrentCulture,
                        L10N.IAStorIcon.I_1_0_11,
                        e.PortName);

                    break;

                case DiskEventType.PathDetached:
                    info.Description = string.Format(
                        CultureInfo.CurrentCulture,
                        L10N.IAStorIcon.I_1_0_12,
                        e.PortName);

                    break;

                case DiskEventType.PathAdded:
                    info.Description = string.Format(
                        CultureInfo.CurrentCulture,
                        L10N.IAStorIcon.I_1_0_13,
                        e.PortName);

                    break;

                case DiskEventType.PredictedFailure:
                    info.Description = string.Format(
                        CultureInfo.CurrentCulture,
                        L10N.IAStorIcon.I_1_0_14,
                        e.PortName);

                    break;

                case DiskEventType.PortCreated:
                    info.Description = string.Format(
                        CultureInfo.CurrentCulture,
                        L10N.IAStorIcon.I_1_0_15,
                        e.PortName);

                    break;
            }

            // A new, non-null object is returned on every path, even for event types with no case.
            return info;
        }

        /// <summary>
        /// Returns a BalloonInfo that describes a Volume-Related event.
        /// </summary>
        ///
        /// <param name="e">The event that's happened.</param>
        ///
        /// <returns>
        /// An instance of BalloonInfo containing the data and description for the
        /// specified StorageEvent.
        /// </returns>
        ///
        public static BalloonInfo GetBalloonInfo(VolumeEventArgs e)
        {
            // Default Text.
            BalloonInfo info = new BalloonInfo();
            // Same default as the disk overload: any volume event type without a case keeps
            // I_1_0_1 as its description.
            info.Description = L10N.IAStorIcon.I_1_0_1;
            info.Severity = e.Severity;
            info.Title = L10N.IAStorIcon.I_1_0_1;

            // Specific Text per event.
            switch (e.EventType)
            {
                // VolumeAborted is the only volume case that does not read e.Volume. Every other
                // listed case dereferences e.Volume.VolumeName, so those events need e.Volume set.
                case VolumeEventType.VolumeAborted:
                    info.Description = L10N.IAStorIcon.I_1_0_19;

                    break;

                // From here to VolumeVerifyPending, every case follows one pattern: the volume's
                // name goes into the resource's first format item under the current culture.
                case VolumeEventType.VolumeAutorebuild:
                    info.Description = string.Format(
                                        CultureInfo.CurrentCulture,
                                        L10N.IAStorIcon.I_1_0_20,
                                        e.Volume.VolumeName);

                    break;

                case VolumeEventType.VolumeDeleted:
                    info.Description = string.Format(
                                        CultureInfo.CurrentCulture,
                                        L10N.IAStorIcon.I_1_0_21,
                                        e.Volume.VolumeName);

                    break;

                case VolumeEventType.VolumeDegraded:
                    info.Description = string.Format(
                                        CultureInfo.CurrentCulture,
                                        L10N.IAStorIcon.I_1_0_22,
                                        e.Volume.VolumeName);

                    break;

                case VolumeEventType.VolumeFailed:
                    info.Description = string.Format(
                                        CultureInfo.CurrentCulture,
                                        L10N.IAStorIcon.I_1_0_23,
                                        e.Volume.VolumeName);

                    break;

                case VolumeEventType.VolumeInitializeCompleted:
                    info.Description = string.Format(
                                        CultureInfo.CurrentCulture,
                                        L10N.IAStorIcon.I_1_0_24,
                                        e.Volume.VolumeName);

                    break;

                case VolumeEventType.VolumeInitializeStarted:
                    info.Description = string.Format(
                                        CultureInfo.CurrentCulture,
                                        L10N.IAStorIcon.I_1_0_25,
                                        e.Volume.VolumeName);

                    break;

                case VolumeEventType.VolumeInitializing:
                    info.Description = string.Format(
                                        CultureInfo.CurrentCulture,
                                        L10N.IAStorIcon.I_1_0_26,
                                        e.Volume.VolumeName);

                    break;

                case VolumeEventType.VolumeRebuilding:
                    info.Description = string.Format(
                                        CultureInfo.CurrentCulture,
                                        L10N.IAStorIcon.I_1_0_27,
                                        e.Volume.VolumeName);

                    break;

                case VolumeEventType.VolumeRebuildFailed:
                    info.Description = string.Format(
                                        CultureInfo.CurrentCulture,
                                        L10N.IAStorIcon.I_1_0_28,
                                        e.Volume.VolumeName);

                    break;

                case VolumeEventType.VolumeRebuildFailedUpdate:
                    info.Description = string.Format(
                                        CultureInfo.CurrentCulture,
                                        L10N.IAStorIcon.I_1_0_29,
                                        e.Volume.VolumeName);

                    break;

                case VolumeEventType.VolumeVerifyAndRepairCompleted:
                    info.Description = string.Format(
                                        CultureInfo.CurrentCulture,
                                        L10N.IAStorIcon.I_1_0_30,
                                        e.Volume.VolumeName);

                    break;

                case VolumeEventType.VolumeVerifyAndRepairFound:
                    info.Description = string.Format(
                                        CultureInfo.CurrentCulture,
                                        L10N.IAStorIcon.I_1_0_31,
                                        e.Volume.VolumeName);

                    break;

                case VolumeEventType.VolumeVerifyAndRepairFailed:
                    info.Description = string.Format(
                                        CultureInfo.CurrentCulture,
                                        L10N.IAStorIcon.I_1_0_32,
                                        e.Volume.VolumeName);

                    break;

                case VolumeEventType.VolumeVerifyAndRepairCanceled:
                    info.Description = string.Format(
                                        CultureInfo.CurrentCulture,
                                        L10N.IAStorIcon.I_1_0_33,
                                        e.Volume.VolumeName);

                    break;

                case VolumeEventType.VolumeVerifyAndRepairStarted:
                    info.Description = string.Format(
                                        CultureInfo.CurrentCulture,
                                        L10N.IAStorIcon.I_1_0_34,
                                        e.Volume.VolumeName);

                    break;

                case VolumeEventType.VolumeVerifyAndRepairRunning:
                    info.Description = string.Format(
                                        CultureInfo.CurrentCulture,
                                        L10N.IAStorIcon.I_1_0_35,
                                        e.Volume.VolumeName);

                    break;

                // This case uses I_1_0_41, while the cases around it use I_1_0_30 to I_1_0_35 and
                // I_1_0_36 to I_1_0_40. Keys are matched to events, not numbered by their position
                // in this switch.
                case VolumeEventType.VolumeVerifyAndRepairPending:
                    info.Description = string.Format(
                                        CultureInfo.CurrentCulture,
                                        L10N.IAStorIcon.I_1_0_41,
                                        e.Volume.VolumeName);

                    break;

                case VolumeEventType.VolumeExpanding:
                    info.Description = string.Format(
                                        CultureInfo.CurrentCulture,
                                        L10N.IAStorIcon.I_1_0_36,
                                        e.Volume.VolumeName);

                    break;

                case VolumeEventType.VolumeVerifying:
                    info.Description = string.Format(
                                        CultureInfo.CurrentCulture,
                                        L10N.IAStorIcon.I_1_0_37,
                                        e.Volume.VolumeName);

                    break;

                case VolumeEventType.VolumeVerifyPaused:
                    info.Description = string.Format(
                                        CultureInfo.CurrentCulture,
                                        L10N.IAStorIcon.I_1_0_38,
                                        e.Volume.VolumeName);

                    break;

                case VolumeEventType.VolumeVerifyStarted:
                    info.Description = string.Format(
                                        CultureInfo.CurrentCulture,
                                        L10N.IAStorIcon.I_1_0_39,
                                        e.Volume.VolumeName);

                    break;

                case VolumeEventType.VolumeVerifyPending:
                    info.Description = string.Format(
                                        CultureInfo.CurrentCulture,
                                        L10N.IAStorIcon.I_1_0_40,
                                        e.Volume.VolumeName);

                    break;
            }

            // As in the disk overload, the result is never null.
            return info;
        }

        /// <summary>
        /// Returns a BalloonInfo that describes a cache-related event.
        /// </summary>
        ///
        /// <param name="e">The event that's happened.</param>
        ///
        /// <returns>
        /// An instance of BalloonInfo containing the data and description for the
        /// specified StorageEvent.
        /// </returns>
        ///
        public static BalloonInfo GetBalloonInfo(NvmEventArgs e)
        {
            // Default Text.
            BalloonInfo info = new BalloonInfo();
            // Default title and description, with the severity copied from the event. Cache event
            // types without a case keep I_1_0_1.
            info.Description = L10N.IAStorIcon.I_1_0_1;
            info.Severity = e.Severity;
            info.Title = L10N.IAStorIcon.I_1_0_1;

            switch (e.EventType)
            {
                // The cache resources get no format arguments. string.Format still parses them as
                // composite formats, so a literal brace in one of them has to be doubled to come
                // out as written.
                case NvmEventType.NvmAccelUnavailable:
                    info.Description = string.Format(
                        CultureInfo.CurrentCulture,
                        L10N.IAStorIcon.I_9_5_1);
                    break;
                case NvmEventType.NvmCacheBroken:
                    info.Description = string.Format(
                        CultureInfo.CurrentCulture,
                        L10N.IAStorIcon.I_9_5_6);
                    break;
                // Fall-through: a quiescent damaged peer and a missing cache volume share message
                // I_9_5_7. GetLogOnBalloonInfo shows the same text when nvmCacheMismatch finds any
                // cache problem.
                case NvmEventType.NvmCachePeerDamagedQuiescent:
                case NvmEventType.NvmCacheVolMissing:
                    info.Description = string.Format(
                        CultureInfo.CurrentCulture,
                        L10N.IAStorIcon.I_9_5_7);
                    break;
                // At logon these states, like DirtyShutdown below, are folded into I_9_5_7. As
                // events they get their own messages, I_9_5_2 and I_9_5_4.
                case NvmEventType.NvmCachePeerDamagedSmrtStats:
                    info.Description = string.Format(
                        CultureInfo.CurrentCulture,
                        L10N.IAStorIcon.I_9_5_2);
                    break;
                case NvmEventType.NvmCacheDirtyData:
                    info.Description = string.Format(
                        CultureInfo.CurrentCulture,
                        L10N.IAStorIcon.I_9_5_3);
                    break;
                case NvmEventType.NvmCacheDirtyShutdown:
                    info.Description = string.Format(
                        CultureInfo.CurrentCulture,
                        L10N.IAStorIcon.I_9_5_4);
                    break;
                case NvmEventType.NvmCachePeerPresentCleared:
                    info.Description = string.Format(
                        CultureInfo.CurrentCulture,
                        L10N.IAStorIcon.I_9_5_5);
                    break;
            }

            // Never null; only the description varies by cache event type.
            return info;
        }

        /// <summary>
        /// Converts SystemData class into balloon properties.
        /// </summary>
        ///
        /// <param name="data">The system data.</param>
        ///
        /// <returns>The BalloonInfo.</returns>
        ///
        public static BalloonInfo GetLogOnBalloonInfo(SystemData data)
        {
            // Unlike FormatBusyText, this method accepts a null snapshot and returns no balloon
            // for it. Callers must handle a null result anyway, because the final else also
            // returns null.
            if (data == null)
            {
                return null;
            }

            BalloonInfo info = new BalloonInfo();
            // Only the title is set up front. Severity and description are assigned in whichever
            // branch below matches.
            info.Title = L10N.IAStorIcon.I_1_0_1;

            // Branches are checked in priority order and the first match wins: Failed outranks
            // Degraded, which outranks any cache mismatch, which outranks the two Ok-only
            // informational messages. For example, status Ok with one cache in DirtyShutdown and
            // room for a simple RAID1 volume gives Warning with I_9_5_7, not I_1_0_45.
            if (data.Status == StorageStatus.Failed)
            {
                info.Severity = EventSeverity.Critical;
                info.Description = L10N.IAStorIcon.I_1_0_44;
            }
            else if (data.Status == StorageStatus.Degraded)
            {
                info.Severity = EventSeverity.Warning;
                info.Description = L10N.IAStorIcon.I_1_0_43;
            }
            else if (nvmCacheMismatch(data))
            {
                // Reached for any status other than Failed or Degraded. Cache trouble is reported
                // even when the status is not Ok, and this case alone decides the severity.
                info.Severity = EventSeverity.Warning;
                info.Description = L10N.IAStorIcon.I_9_5_7;
            }
            else if (data.Status == StorageStatus.Ok && canSimpleCreate(data))
            {
                // Simple-create eligibility is checked before redundancy. A system that is both
                // redundant and able to take a new simple volume therefore shows I_1_0_45, not
                // I_1_0_42.
                info.Severity = EventSeverity.Info;
                info.Description = L10N.IAStorIcon.I_1_0_45;
            }
            else if (data.Status == StorageStatus.Ok && systemRedundant(data))
            {
                info.Severity = EventSeverity.Info;
                info.Description = L10N.IAStorIcon.I_1_0_42;
            }
            else
            {
                // No notification.
                return null;
            }

            // Reached only through one of the five branches above, so the returned info always has
            // severity, description and title set.
            return info;
        }

        /// <summary>
        /// Returns true at the first cache entry in DirtyShutdown, PeerDamagedSmrtStats or
        /// PeerDamagedQuiescent state, or one that reports a missing volume. An empty Nvms
        /// collection gives false.
        /// </summary>
        private static bool nvmCacheMismatch(SystemData data)
        {
            foreach (NvmTable entry in data.Nvms)
            {
                if ((entry.State == NvmState.DirtyShutdown) ||
                    (entry.State == NvmState.PeerDamagedSmrtStats) ||
                    (entry.State == NvmState.PeerDamagedQuiescent) ||
                    (entry.MissingVolume))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns a string that describes the status of the
        /// asynchronous operation on a volume.
        /// </summary>
        ///
        /// <param name="data">
        /// The SystemData structure to get the info from.
        /// </param>
        ///
        /// <returns>
        /// A string in form x% complete, describing the percent complete
        /// property for the last busy volume, or the cache state when no
        /// volume is busy.
        /// </returns>
        ///
        public static string FormatBusyText(SystemData data)
        {
            // This default is returned only when no volume is busy and no cache is in the Partial
            // or CreateFlush state. There is no null check here, so data and its Volumes and Nvms
            // collections must be non-null.
            string busy = L10N.IAStorIcon.I_1_0_1;

            bool foundBusyVolume = false;

            // For each Volume in array.
            foreach (VolumeTable volume in data.Volumes)
            {
                // Is this volume busy?
                if (volume.Busy)
                {
                    // We found at lease one volume that is busy.
                    foundBusyVolume = true;

                    // The loop does not stop at the first busy volume, so each one overwrites the
                    // text and the last busy volume in data.Volumes wins. With volumes A and B
                    // both busy, B's progress is shown. A busy volume whose state has no case in
                    // getVolumeBusyText still counts as found and yields I_1_0_1.
                    busy = getVolumeBusyText(volume);
                } // End IF
            } // End ForEach

            // Cache states are consulted only when no volume was busy, so volume progress always
            // takes precedence over cache text.
            if (!foundBusyVolume)
            {
                // As with volumes, later caches overwrite earlier ones, but a cache in neither
                // state leaves the text unchanged. For example, caches [Partial, other] give
                // I_9_5_8, and [Partial, CreateFlush] give I_9_5_9.
                foreach (NvmTable cache in data.Nvms)
                {
                    // Is this doing a rebuild?
                    if (cache.State == NvmState.Partial)
                    {
                        busy = L10N.IAStorIcon.I_9_5_8;
                    }
                    else if (cache.State == NvmState.CreateFlush)
                    {
                        busy = L10N.IAStorIcon.I_9_5_9;
                    }
                }
            }

            return busy;
        }

        /// <summary>
        /// Returns the busy text for a volume.
        /// </summary>
        ///
        /// <param name="volume">
        /// The volume to get the busy text out of.
        /// </param>
        ///
        /// <returns>
        /// A string describing the text, like "xx% complete."
        /// </returns>
        ///
        private static string getVolumeBusyText(VolumeTable volume)
        {
            // States without a case keep this default, and FormatBusyText then returns it for that
            // volume.
            string busy = L10N.IAStorIcon.I_1_0_1;

            // Update Busy text
            switch (volume.State)
            {
                // Every case passes volume.PercentComplete as the single format argument, so each
                // resource decides how the percentage is shown.
                case VolumeState.BgInit:
                    busy = String.Format(
                        CultureInfo.CurrentCulture, 
                        L10N.IAStorIcon.I_1_0_6,
                        volume.PercentComplete);

                    break;

                case VolumeState.BgInitFailed:
                    busy = String.Format(
                        CultureInfo.CurrentCulture, 
                        L10N.IAStorIcon.I_1_0_7,
                        volume.PercentComplete);

                    break;

                case VolumeState.Initializing:
                    busy = String.Format(
                        CultureInfo.CurrentCulture, 
                        L10N.IAStorIcon.I_1_0_8,
                        volume.PercentComplete);

                    break;

                case VolumeState.Generalization:
                    busy = String.Format(
                        CultureInfo.CurrentCulture, 
                        L10N.IAStorIcon.I_1_0_49,
                        volume.PercentComplete);

                    break;

                // Failed generalization and failed migration share one message. So do the two
                // original-failed states below and the three verify or repair states further down.
                case VolumeState.GeneralizationFailed:
                case VolumeState.MigrationFailed:
                    busy = string.Format(
                        CultureInfo.CurrentCulture,
                        L10N.IAStorIcon.I_1_0_47,
                        volume.PercentComplete);

                    break;

                case VolumeState.GeneralizationOriginalFailed:
                case VolumeState.MigrationOriginalFailed:
                    busy = string.Format(
                        CultureInfo.CurrentCulture,
                        L10N.IAStorIcon.I_1_0_48,
                        volume.PercentComplete);

                    break;

                case VolumeState.Verifying:
                case VolumeState.VerifyingRepairing:
                case VolumeState.RepairPending:
                    busy = String.Format(
                        CultureInfo.CurrentCulture, 
                        L10N.IAStorIcon.I_1_0_9,
                        volume.PercentComplete);

                    break;

                // Non-explicit cases are intended to be meaningless.
            } // End Switch.

            return busy;
        }

        /// <summary>
        /// Returns true if the system is redundant.
        /// Conditions for a redundant system are:
        /// 1. Any volume with a RAID level that is redundant and not
        /// RAID-Unknown.
        /// </summary>
        ///
        /// <param name="data">System Data</param>
        /// <returns>
        /// True if system is redundant, false if it is not.
        /// </returns>
        private static bool systemRedundant(SystemData data)
        {
            // Looks up each volume's RAID level by id and returns true at the first one that is
            // redundant and not RaidUnknown. No volumes gives false. The lookup result is
            // dereferenced directly, so every volume's RaidLevelId is expected to resolve to an
            // entry.
            foreach (VolumeTable volume in data.Volumes)
            {
                RaidLevelTable raid = data.GetRaidLevelById(
                                        volume.RaidLevelId);

                if (raid.IsRedundant &&
                    raid.RaidLevel != RaidType.RaidUnknown)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns true if a simple volume can be created.
        /// </summary>
        ///
        /// <param name="data">System Data</param>
        /// <returns>True if volume can be created, false if not</returns>
        private static bool canSimpleCreate(SystemData data)
        {
            // The || operators stop at the first type that qualifies, trying RAID0, then RAID1,
            // then RAID5; no other type is considered. Both the disk-detached text and the logon
            // balloon rely on this check, so changing the list changes both.
            return IAStorUIHelper.DataHelper.CanSimpleCreateVolumeOfType(
                    data, RaidType.Raid0) ||
                    IAStorUIHelper.DataHelper.CanSimpleCreateVolumeOfType(
                    data, RaidType.Raid1) ||
                    IAStorUIHelper.DataHelper.CanSimpleCreateVolumeOfType(
                    data, RaidType.Raid5);
        }
        #endregion Methods
    } // End BalloonInfoFactory class.
} // End IAStorIcon namespace.
