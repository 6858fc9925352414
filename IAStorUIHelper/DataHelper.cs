using System.Linq;
using IAStorUtil;

namespace IAStorUIHelper
{
    /// <summary>Rules over the service's data that the tray and the console share.</summary>
    public static class DataHelper
    {
        /// <summary>
        /// True when a new volume of this level can be made in one step: the system offers the
        /// level, and a controller has a free volume slot and enough available disks for it.
        /// </summary>
        public static bool CanSimpleCreateVolumeOfType(SystemData data, RaidType type)
        {
            RaidLevelTable level = data.RaidLevels.FirstOrDefault(r => r.RaidLevel == type);
            if (level == null)
            {
                return false;
            }

            foreach (ControllerTable controller in data.Controllers)
            {
                int volumes = data.Volumes.Count(v => controllerOfArray(data, v.ArrayId) == controller.Id);
                int available = data.Disks.Count(d => d.Usage == DiskUsage.Available &&
                                                      d.State == DiskState.Normal &&
                                                      !d.SystemDisk &&
                                                      controllerOfPort(data, d.PortId) == controller.Id);
                if (volumes < controller.MaxVolumes && available >= level.MinDisks)
                {
                    return true;
                }
            }
            return false;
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
