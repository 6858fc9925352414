using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using IAStorUtil;

namespace IAStorUIHelper
{
    /// <summary>Rules over the service's data that the tray and the console share.</summary>
    public static class DataHelper
    {
        /// <summary>
        /// True when a new volume of this level can be made in one step: the system offers the
        /// level, and a controller has a free volume slot and the disks for it (see
        /// <see cref="SimpleCreateDisks"/>).
        /// </summary>
        public static bool CanSimpleCreateVolumeOfType(SystemData data, RaidType type)
        {
            return SimpleCreateDisks(data, type) != null;
        }

        /// <summary>
        /// The disks of a volume of this level made in one step, or null when none can be: on the
        /// first controller with a free volume slot, the level's fewest disks among its usable
        /// disks in no array other than the system disk, those without data and the largest first.
        /// A recovery volume copies the system disk, its master and first in the list, to the
        /// smallest other usable disk that is at least as large.
        /// </summary>
        public static List<DiskTable> SimpleCreateDisks(SystemData data, RaidType type)
        {
            RaidLevelTable level = data.RaidLevels.FirstOrDefault(r => r.RaidLevel == type);
            if (level == null)
            {
                return null;
            }

            foreach (ControllerTable controller in data.Controllers)
            {
                int volumes = data.Volumes.Count(v => controllerOfArray(data, v.ArrayId) == controller.Id);
                List<DiskTable> usable = data.Disks.Where(d => d.Usage == DiskUsage.Available &&
                                                               d.State == DiskState.Normal &&
                                                               controllerOfPort(data, d.PortId) == controller.Id).ToList();
                List<DiskTable> disks;
                if (type == RaidType.Recovery)
                {
                    DiskTable master = usable.FirstOrDefault(d => d.SystemDisk);
                    DiskTable copy = master == null ? null :
                                     usable.Where(d => !d.SystemDisk && d.TotalMB >= master.TotalMB)
                                           .OrderBy(d => d.HasData).ThenBy(d => d.TotalMB).FirstOrDefault();
                    disks = copy == null ? new List<DiskTable>() : new List<DiskTable> { master, copy };
                }
                else
                {
                    disks = usable.Where(d => !d.SystemDisk).OrderBy(d => d.HasData).ThenByDescending(d => d.TotalMB)
                                  .Take(level.MinDisks).ToList();
                }
                if (volumes < controller.MaxVolumes && disks.Count >= level.MinDisks)
                {
                    return disks;
                }
            }
            return null;
        }

        /// <summary>The first name Volume_NNNN that no volume has.</summary>
        public static string NewVolumeName(SystemData data)
        {
            for (int i = 0; ; i++)
            {
                string name = "Volume_" + i.ToString("0000", CultureInfo.InvariantCulture);
                if (!data.Volumes.Any(v => v.VolumeName == name))
                {
                    return name;
                }
            }
        }

        /// <summary>
        /// True when a volume can be created at all: a controller has a free volume slot and
        /// either two usable disks in no array or an array with free space.
        /// </summary>
        public static bool CanCreateVolume(SystemData data)
        {
            foreach (ControllerTable controller in data.Controllers)
            {
                int volumes = data.Volumes.Count(v => controllerOfArray(data, v.ArrayId) == controller.Id);
                int available = data.Disks.Count(d => d.Usage == DiskUsage.Available && d.State == DiskState.Normal &&
                                                      controllerOfPort(data, d.PortId) == controller.Id);
                bool freeSpace = data.Arrays.Any(a => a.ControllerId == controller.Id && a.FreeSize > 0);
                if (volumes < controller.MaxVolumes && (available >= 2 || freeSpace))
                {
                    return true;
                }
            }
            return false;
        }

        private static int controllerOfPort(SystemData data, int portId)
        {
            PortTable port = data.GetPortById(portId);
            return port == null ? -1 : port.ControllerId;
        }

        private static int controllerOfArray(SystemData data, int arrayId)
        {
            ArrayTable array = data.GetArrayById(arrayId);
            return array == null ? -1 : array.ControllerId;
        }
    }
}
