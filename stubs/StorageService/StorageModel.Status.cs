// Stand-in for the storage driver: the disk and volume actions of the console's Status page, locked
// disks, and recovery volumes (a master disk, DiskIds[0], copied to a recovery disk, DiskIds[1]).
using System.Collections.Generic;
using System.Linq;
using IAStorUtil;
using IAStorUtil.StorageAction;

namespace StorageService
{
    public sealed partial class StorageModel
    {
        /// <summary>The password of each locked disk.</summary>
        private readonly Dictionary<int, string> mPasswords = new Dictionary<int, string>();

        /// <summary>The recovery volumes whose running copy is an update that the user asked for, which may be cancelled.</summary>
        private readonly HashSet<int> mSyncs = new HashSet<int>();

        /// <summary>Locks a disk with a password: it, and the volumes of its array, cannot be read until it is unlocked.</summary>
        private void lockDisk(DiskTable target, string password)
        {
            target.State = DiskState.Locked;
            mPasswords[target.Id] = password;
            foreach (VolumeTable locked in mData.Volumes.Where(v => target.ArrayId >= 0 && v.ArrayId == target.ArrayId))
            {
                locked.State = VolumeState.Locked;
            }
        }

        /// <summary>Unlocks a locked disk with its password; its volumes are back once none of their disks is locked.</summary>
        private bool apply(DiskUnlock action)
        {
            DiskTable target = mData.GetDiskById(action.DiskId);
            string password;
            if (target == null || target.State != DiskState.Locked ||
                !mPasswords.TryGetValue(target.Id, out password) || password != action.Password)
            {
                return false;
            }
            mPasswords.Remove(target.Id);
            target.State = DiskState.Normal;
            foreach (VolumeTable volume in mData.Volumes.Where(v => v.State == VolumeState.Locked && v.ArrayId == target.ArrayId &&
                                                                    !membersOf(v).Any(d => d.State == DiskState.Locked)))
            {
                volume.State = VolumeState.Normal;
            }
            return true;
        }

        /// <summary>Clears a disk's SMART event; a disk without one is refused.</summary>
        private bool apply(DiskResetSmart action)
        {
            DiskTable target = mData.GetDiskById(action.DiskId);
            if (target == null || !target.SmartEvent)
            {
                return false;
            }
            target.SmartEvent = false;
            return true;
        }

        /// <summary>
        /// Returns a failed member of an array to normal. Its degraded volumes rebuild onto it; its
        /// failed ones stay failed until they are reset to normal themselves.
        /// </summary>
        private bool apply(DiskMarkAsNormal action)
        {
            DiskTable target = mData.GetDiskById(action.DiskId);
            if (target == null || target.State != DiskState.Failed || target.ArrayId < 0)
            {
                return false;
            }
            target.State = DiskState.Normal;
            foreach (VolumeTable volume in mData.Volumes.Where(v => v.ArrayId == target.ArrayId && v.State == VolumeState.Degraded).ToList())
            {
                rebuild(volume, target, false);
            }
            return true;
        }

        /// <summary>Returns a failed volume to normal once all of its disks are there and normal.</summary>
        private bool apply(VolumeMarkAsNormal action)
        {
            VolumeTable target = mData.Volumes.FirstOrDefault(v => v.Id == action.VolumeId);
            if (target == null || target.State != VolumeState.Failed ||
                membersOf(target).Count() < mData.GetRaidLevelById(target.RaidLevelId).MinDisks ||
                membersOf(target).Any(d => d.State != DiskState.Normal))
            {
                return false;
            }
            target.State = VolumeState.Normal;
            return true;
        }

        /// <summary>
        /// Rebuilds a degraded volume, and every other degraded volume of its array, onto a normal
        /// disk in no array that is as large as the array's smallest disk; the failed members leave.
        /// </summary>
        private bool apply(VolumeRebuild action)
        {
            VolumeTable target = mData.Volumes.FirstOrDefault(v => v.Id == action.VolumeId);
            DiskTable disk = mData.GetDiskById(action.DiskId);
            if (target == null || disk == null || target.State != VolumeState.Degraded || disk.ArrayId >= 0 ||
                disk.State != DiskState.Normal || disk.SystemDisk || disk.Usage == DiskUsage.Cache ||
                membersOf(target).Select(d => d.TotalMB).DefaultIfEmpty(0).Min() > disk.TotalMB)
            {
                return false;
            }
            foreach (VolumeTable volume in mData.Volumes.Where(v => v.ArrayId == target.ArrayId && v.State == VolumeState.Degraded).ToList())
            {
                rebuild(volume, disk, false);
            }
            return true;
        }

        /// <summary>
        /// Stops a verify, a pending repair or a recovery volume's update; the volume is normal
        /// again. A rebuild, an initialization and a migration cannot be stopped.
        /// </summary>
        private bool apply(VolumeCancelOperation action)
        {
            VolumeTable target = mData.Volumes.FirstOrDefault(v => v.Id == action.VolumeId);
            if (target == null)
            {
                return false;
            }
            switch (target.State)
            {
                case VolumeState.Verifying:
                case VolumeState.VerifyingRepairing:
                case VolumeState.VerifyPaused:
                case VolumeState.VerifyPending:
                case VolumeState.RepairPending:
                    break;
                case VolumeState.Rebuilding:
                    if (!mSyncs.Remove(target.Id))
                    {
                        return false;
                    }
                    break;
                default:
                    return false;
            }
            target.State = VolumeState.Normal;
            return true;
        }

        /// <summary>Shows or hides the files of a recovery volume's recovery disk, while no copy runs.</summary>
        private bool apply(VolumeIrrtToggleMountPartner action)
        {
            VolumeTable target = recoveryVolume(action.VolumeId);
            if (target == null || target.Busy)
            {
                return false;
            }
            target.MountPartner = !target.MountPartner;
            return true;
        }

        /// <summary>Copies the master disk to the recovery disk, with progress, as a rebuild does.</summary>
        private bool apply(VolumeSync action)
        {
            return startCopy(recoveryVolume(action.VolumeId));
        }

        /// <summary>Copies the recovery disk back to the master disk, with progress, as a rebuild does.</summary>
        private bool apply(VolumeReverseSync action)
        {
            return startCopy(recoveryVolume(action.VolumeId));
        }

        /// <summary>The recovery volume of this id, or null.</summary>
        private VolumeTable recoveryVolume(int id)
        {
            return mData.Volumes.FirstOrDefault(v => v.Id == id && mData.GetRaidLevelById(v.RaidLevelId).RaidLevel == RaidType.Recovery);
        }

        /// <summary>A copy between a normal recovery volume's disks; refused while the recovery disk's files show.</summary>
        private bool startCopy(VolumeTable volume)
        {
            if (volume == null || volume.State != VolumeState.Normal || volume.MountPartner)
            {
                return false;
            }
            volume.State = VolumeState.Rebuilding;
            volume.PercentComplete = 0;
            volume.AutoRebuild = false;
            mSyncs.Add(volume.Id);
            return true;
        }
    }
}
