// Stand-in for the storage driver: a storage system held in memory, changed by text commands (the
// hardware and its events) and by the actions that the console sends. It is not the real driver.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Threading;
using IAStorUtil;
using IAStorUtil.StorageAction;

namespace StorageService
{
    public sealed partial class StorageModel
    {
        private readonly object mLock = new object();
        private readonly SystemData mData = new SystemData();
        private readonly Dictionary<Type, MethodInfo> mActions = new Dictionary<Type, MethodInfo>();
        private Timer mTicker;

        public StorageModel()
        {
            mData.RaidLevels.Add(new RaidLevelTable { Id = 0, RaidLevel = RaidType.Raid0, MinDisks = 2 });
            mData.RaidLevels.Add(new RaidLevelTable { Id = 1, RaidLevel = RaidType.Raid1, MinDisks = 2, IsRedundant = true });
            mData.RaidLevels.Add(new RaidLevelTable { Id = 2, RaidLevel = RaidType.Raid5, MinDisks = 3, IsRedundant = true });
            mData.RaidLevels.Add(new RaidLevelTable { Id = 3, RaidLevel = RaidType.Raid10, MinDisks = 4, IsRedundant = true });
            mData.RaidLevels.Add(new RaidLevelTable { Id = 4, RaidLevel = RaidType.Recovery, MinDisks = 2, IsRedundant = true });
            Step = 10;
            mData.Pinning = new PinningTable();
            // each action of the console is applied by an apply(SomeAction) method of this class
            foreach (MethodInfo method in GetType().GetMethods(BindingFlags.NonPublic | BindingFlags.Instance).Where(m => m.Name == "apply"))
            {
                mActions[method.GetParameters()[0].ParameterType] = method;
            }
        }

        /// <summary>Raised after every change, outside the model's lock.</summary>
        public event Action Changed;

        /// <summary>How many percent a running operation moves on each tick.</summary>
        public int Step { get; set; }

        /// <summary>Moves running operations every <paramref name="milliseconds"/>.</summary>
        public void StartTicking(int milliseconds)
        {
            mTicker = new Timer(state => Tick(), null, milliseconds, milliseconds);
        }

        /// <summary>A deep copy of the current system.</summary>
        public SystemData Snapshot()
        {
            lock (mLock)
            {
                var stream = new MemoryStream();
                var formatter = new BinaryFormatter();
                formatter.Serialize(stream, mData);
                stream.Position = 0;
                return (SystemData)formatter.Deserialize(stream);
            }
        }

        /// <summary>Runs each line of a data file as a command.</summary>
        public void Load(string path)
        {
            foreach (string line in File.ReadAllLines(path))
            {
                string reply = Execute(line);
                if (reply.StartsWith("error", StringComparison.Ordinal))
                {
                    throw new InvalidDataException(path + ": " + line + ": " + reply);
                }
            }
        }

        /// <summary>Applies an action of the console; false when the system refuses it.</summary>
        public bool Apply(BaseAction action)
        {
            MethodInfo handler;
            bool done;
            lock (mLock)
            {
                try
                {
                    done = mActions.TryGetValue(action.GetType(), out handler) && (bool)handler.Invoke(this, new object[] { action });
                }
                catch (TargetInvocationException)
                {
                    // an action on something that is not there
                    done = false;
                }
                if (done)
                {
                    updateStatus();
                }
            }
            if (done)
            {
                Changed?.Invoke();
            }
            return done;
        }

        /// <summary>Runs one command line and answers with a line of text.</summary>
        public string Execute(string line)
        {
            string[] words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#", StringComparison.Ordinal))
            {
                return "ok";
            }

            string reply;
            lock (mLock)
            {
                try
                {
                    reply = command(words[0].ToLowerInvariant(), words.Skip(1).ToArray());
                }
                catch (Exception ex)
                {
                    return "error: " + ex.Message;
                }
                updateStatus();
            }
            Changed?.Invoke();
            return reply;
        }

        /// <summary>Moves every running operation one step; a finished one returns to normal.</summary>
        public void Tick()
        {
            bool moved = false;
            lock (mLock)
            {
                foreach (VolumeTable volume in mData.Volumes)
                {
                    if (!running(volume.State))
                    {
                        continue;
                    }
                    moved = true;
                    volume.PercentComplete = Math.Min(100, volume.PercentComplete + Step);
                    if (volume.PercentComplete == 100)
                    {
                        finish(volume);
                    }
                }
                foreach (NvmTable nvm in mData.Nvms.Where(n => n.State == NvmState.Partial || n.State == NvmState.CreateFlush))
                {
                    moved = true;
                    nvm.State = NvmState.Normal;
                }
                moved |= tickLocating();
                if (moved)
                {
                    updateStatus();
                }
            }
            if (moved)
            {
                Changed?.Invoke();
            }
        }

        private static bool running(VolumeState state)
        {
            return state == VolumeState.Rebuilding || state == VolumeState.BgInit || state == VolumeState.Initializing ||
                   state == VolumeState.Generalization || state == VolumeState.Verifying ||
                   state == VolumeState.VerifyingRepairing;
        }

        private void finish(VolumeTable volume)
        {
            if (volume.State == VolumeState.VerifyingRepairing)
            {
                volume.VerifyErrors = 0;
            }
            volume.AutoRebuild = false;
            volume.State = VolumeState.Normal;
            mSyncs.Remove(volume.Id);
        }

        /// <summary>The health of the system follows its worst volume or disk; caches report their own state.</summary>
        private void updateStatus()
        {
            if (mData.Volumes.Any(v => v.State == VolumeState.Failed))
            {
                mData.Status = StorageStatus.Error;
            }
            else if (mData.Volumes.Any(v => v.State == VolumeState.Degraded || v.State == VolumeState.BgInitFailed ||
                                            v.State == VolumeState.GeneralizationFailed || v.State == VolumeState.MigrationFailed ||
                                            v.State == VolumeState.GeneralizationOriginalFailed ||
                                            v.State == VolumeState.MigrationOriginalFailed) ||
                     mData.Disks.Any(d => d.SmartEvent || (d.State == DiskState.Failed && d.ArrayId >= 0)))
            {
                mData.Status = StorageStatus.Warning;
            }
            else
            {
                mData.Status = StorageStatus.Normal;
            }
        }

        #region model helpers
        private static int nextId<T>(IEnumerable<T> rows, Func<T, int> id)
        {
            return rows.Any() ? rows.Max(id) + 1 : 0;
        }

        /// <summary>Disks and volumes are devices: they share one set of ids, as the driver's devices do.</summary>
        private int nextDeviceId()
        {
            return Math.Max(nextId(mData.Disks, d => d.Id), nextId(mData.Volumes, v => v.Id));
        }

        private static int number(string word)
        {
            return int.Parse(word, CultureInfo.InvariantCulture);
        }

        private static T parse<T>(string word)
        {
            return (T)Enum.Parse(typeof(T), word, true);
        }

        private DiskTable disk(string id)
        {
            DiskTable disk = mData.GetDiskById(number(id));
            if (disk == null)
            {
                throw new ArgumentException("no disk " + id);
            }
            return disk;
        }

        private VolumeTable volume(string id)
        {
            VolumeTable volume = mData.Volumes.FirstOrDefault(v => v.Id == number(id));
            if (volume == null)
            {
                throw new ArgumentException("no volume " + id);
            }
            return volume;
        }

        private NvmTable nvm(string id)
        {
            NvmTable nvm = mData.Nvms.FirstOrDefault(n => n.Id == number(id));
            if (nvm == null)
            {
                throw new ArgumentException("no cache " + id);
            }
            return nvm;
        }

        private IEnumerable<DiskTable> membersOf(VolumeTable volume)
        {
            return mData.Disks.Where(d => d.ArrayId == volume.ArrayId);
        }

        private void leaveArray(DiskTable disk)
        {
            ArrayTable array = mData.GetArrayById(disk.ArrayId);
            if (array != null)
            {
                array.DiskIds.Remove(disk.Id);
            }
            disk.ArrayId = -1;
            disk.Usage = DiskUsage.Available;
        }

        /// <summary>A member disk is gone or failed: its redundant volumes degrade, the others fail.</summary>
        private void loseMember(DiskTable disk)
        {
            foreach (VolumeTable volume in mData.Volumes.Where(v => v.ArrayId == disk.ArrayId && disk.ArrayId >= 0))
            {
                bool redundant = mData.GetRaidLevelById(volume.RaidLevelId).IsRedundant;
                volume.State = redundant && volume.State != VolumeState.Degraded && volume.State != VolumeState.Failed ?
                               VolumeState.Degraded : VolumeState.Failed;
            }
        }

        /// <summary>Starts rebuilding a volume onto a disk that replaces its failed members.</summary>
        private void rebuild(VolumeTable volume, DiskTable target, bool auto)
        {
            ArrayTable array = mData.GetArrayById(volume.ArrayId);
            foreach (DiskTable failed in membersOf(volume).Where(d => d.State == DiskState.Failed).ToList())
            {
                leaveArray(failed);
            }
            if (target != null && target.ArrayId != array.Id)
            {
                target.ArrayId = array.Id;
                target.Usage = DiskUsage.ArrayMember;
                array.DiskIds.Add(target.Id);
            }
            volume.State = VolumeState.Rebuilding;
            volume.PercentComplete = 0;
            volume.AutoRebuild = auto;
            mSyncs.Remove(volume.Id);
        }

        /// <summary>Makes an array of the disks and a volume of the given level on it.</summary>
        private VolumeTable createVolume(string name, RaidType type, IList<int> diskIds, long sizeMB)
        {
            RaidLevelTable level = mData.RaidLevels.First(r => r.RaidLevel == type);
            List<DiskTable> disks = diskIds.Select(id => disk(id.ToString(CultureInfo.InvariantCulture))).ToList();
            if (disks.Count < level.MinDisks || disks.Any(d => d.Usage != DiskUsage.Available || d.State != DiskState.Normal))
            {
                throw new ArgumentException("the disks cannot make a " + type + " volume");
            }

            var array = new ArrayTable
            {
                Id = nextId(mData.Arrays, a => a.Id),
                ControllerId = mData.GetPortById(disks[0].PortId).ControllerId,
                DiskIds = disks.Select(d => d.Id).ToList()
            };
            array.Name = "Array_" + array.Id.ToString("0000", CultureInfo.InvariantCulture);
            array.SizeMB = level.Capacity(disks.Count, disks.Min(d => d.TotalMB));
            long size = sizeMB <= 0 || sizeMB > array.SizeMB ? array.SizeMB : sizeMB;
            array.FreeSize = array.SizeMB - size;
            mData.Arrays.Add(array);
            foreach (DiskTable member in disks)
            {
                member.ArrayId = array.Id;
                member.Usage = DiskUsage.ArrayMember;
            }

            var volume = new VolumeTable
            {
                Id = nextDeviceId(),
                ArrayId = array.Id,
                VolumeName = name,
                RaidLevelId = level.Id,
                SizeMB = size,
                SystemVolume = disks.Any(d => d.SystemDisk)
            };
            mData.Volumes.Add(volume);
            return volume;
        }
        #endregion

        /// <summary>One command of the data file, the standard input or the control port.</summary>
        private string command(string verb, string[] args)
        {
            switch (verb)
            {
                case "controller":
                    mData.Controllers.Add(new ControllerTable { Id = nextId(mData.Controllers, c => c.Id), Name = args[0], MaxVolumes = number(args[1]) });
                    return "ok controller " + mData.Controllers.Last().Id;
                case "port":
                    mData.Ports.Add(new PortTable { Id = nextId(mData.Ports, p => p.Id), ControllerId = number(args[0]), Name = string.Join(" ", args.Skip(1)) });
                    return "ok port " + mData.Ports.Last().Id;
                case "disk":
                    if (mData.GetPortById(number(args[0])) == null)
                    {
                        throw new ArgumentException("no port " + args[0]);
                    }
                    var added = new DiskTable
                    {
                        Id = nextDeviceId(),
                        PortId = number(args[0]),
                        TotalMB = long.Parse(args[1], CultureInfo.InvariantCulture),
                        SystemDisk = args.Contains("system"),
                        HasData = args.Contains("system") || args.Contains("data"),
                        SolidState = args.Contains("ssd"),
                        Usage = args.Contains("spare") ? DiskUsage.Spare : DiskUsage.Available
                    };
                    added.Model = "Disk " + added.TotalMB / 1024 + " GB";
                    added.SerialNumber = "SN" + added.Id.ToString("0000", CultureInfo.InvariantCulture);
                    mData.Disks.Add(added);
                    return "ok disk " + added.Id;
                case "remove-disk":
                    DiskTable removed = disk(args[0]);
                    loseMember(removed);
                    leaveArray(removed);
                    mData.Disks.Remove(removed);
                    return "ok";
                case "fail-disk":
                    DiskTable failed = disk(args[0]);
                    failed.State = DiskState.Failed;
                    loseMember(failed);
                    return "ok";
                case "smart":
                    disk(args[0]).SmartEvent = true;
                    return "ok";
                case "lock":
                    // lock <disk> <password>: the disk is locked until the console unlocks it
                    lockDisk(disk(args[0]), args[1]);
                    return "ok";
                case "path-lost":
                    disk(args[0]).PathCount--;
                    return "ok";
                case "path-added":
                    disk(args[0]).PathCount++;
                    return "ok";
                case "volume":
                    VolumeTable created = createVolume(args[0], parse<RaidType>(args[1]),
                        args[2].Split(',').Select(number).ToList(), args.Length > 3 ? long.Parse(args[3], CultureInfo.InvariantCulture) : 0);
                    return "ok volume " + created.Id;
                case "delete-volume":
                    VolumeTable deleted = volume(args[0]);
                    mData.Volumes.Remove(deleted);
                    if (!mData.Volumes.Any(v => v.ArrayId == deleted.ArrayId))
                    {
                        foreach (DiskTable member in membersOf(deleted).ToList())
                        {
                            leaveArray(member);
                        }
                        mData.Arrays.RemoveAll(a => a.Id == deleted.ArrayId);
                    }
                    return "ok";
                case "state":
                    VolumeTable changed = volume(args[0]);
                    changed.State = parse<VolumeState>(args[1]);
                    changed.PercentComplete = args.Length > 2 ? number(args[2]) : 0;
                    return "ok";
                case "degrade":
                    volume(args[0]).State = VolumeState.Degraded;
                    return "ok";
                case "rebuild":
                    // rebuild <volume> [disk] [auto]: the failed members leave the array and the
                    // given disk, else a spare, takes their place
                    VolumeTable rebuilt = volume(args[0]);
                    DiskTable target = args.Length > 1 && args[1] != "auto" ? disk(args[1]) :
                                       mData.Disks.FirstOrDefault(d => d.Usage == DiskUsage.Spare && d.State == DiskState.Normal);
                    rebuild(rebuilt, target, args.Contains("auto"));
                    return "ok";
                case "init":
                    volume(args[0]).State = VolumeState.Initializing;
                    volume(args[0]).PercentComplete = 0;
                    return "ok";
                case "migrate":
                    volume(args[0]).State = VolumeState.Generalization;
                    volume(args[0]).PercentComplete = 0;
                    return "ok";
                case "verify":
                    VolumeTable verified = volume(args[0]);
                    verified.State = args.Contains("repair") ? VolumeState.VerifyingRepairing : VolumeState.Verifying;
                    verified.PercentComplete = 0;
                    return "ok";
                case "errors":
                    volume(args[0]).VerifyErrors = number(args[1]);
                    return "ok";
                case "cancel":
                    volume(args[0]).State = VolumeState.Normal;
                    return "ok";
                case "nvm":
                    // nvm <device>: a memory cache accelerating a disk or a volume
                    int device = number(args[0]);
                    mData.Nvms.Add(new NvmTable
                    {
                        Id = nextId(mData.Nvms, n => n.Id),
                        AssociatedDeviceId = device,
                        CachedTableType = mData.GetDiskById(device) != null ? NvmCachedTableType.Disk : NvmCachedTableType.Volume,
                        State = NvmState.Normal
                    });
                    return "ok cache " + mData.Nvms.Last().Id;
                case "nvcache":
                    // nvcache on|off: the system can cache on a solid-state disk, or cannot
                    if (args[0] != "on")
                    {
                        mData.Nvcaches.Clear();
                    }
                    else if (mData.Nvcaches.Count == 0)
                    {
                        mData.Nvcaches.Add(new NvcacheTable());
                    }
                    return "ok";
                case "nvm-state":
                    nvm(args[0]).State = parse<NvmState>(args[1]);
                    return "ok";
                case "nvm-missing":
                    nvm(args[0]).MissingVolume = args.Length < 2 || args[1] != "off";
                    return "ok";
                case "nvm-dirty":
                    nvm(args[0]).DirtyData = args.Length < 2 || args[1] != "off";
                    return "ok";
                case "pinning":
                    return pinning(args);
                case "pin":
                    return pin(args);
                case "unpin":
                    return unpin(args);
                case "server":
                    mData.ServerPlatform = args[0] == "on";
                    return "ok";
                case "email":
                    mData.EmailNotificationSupport = args[0] == "on";
                    return "ok";
                case "reset":
                    // an empty system, to load another one
                    mData.Controllers.Clear();
                    mData.Ports.Clear();
                    mData.Disks.Clear();
                    mData.Arrays.Clear();
                    mData.Volumes.Clear();
                    mData.Nvms.Clear();
                    mData.EmailSettings = new IAStorUtil.Preferences.EmailSettings();
                    mSyncs.Clear();
                    mData.Nvcaches.Clear();
                    mData.ServerPlatform = false;
                    mData.EmailNotificationSupport = false;
                    pinning(new[] { "off" });
                    return "ok";
                case "show":
                    return describe();
                default:
                    throw new ArgumentException("unknown command " + verb);
            }
        }

        private string describe()
        {
            var text = new StringBuilder("status " + mData.Status);
            foreach (DiskTable d in mData.Disks)
            {
                text.AppendFormat(CultureInfo.InvariantCulture, "\ndisk {0} port {1} {2} MB {3} {4}{5}{6}", d.Id, d.PortId, d.TotalMB, d.State, d.Usage,
                                  d.ArrayId >= 0 ? " array " + d.ArrayId : "", d.SmartEvent ? " smart" : "");
            }
            foreach (VolumeTable v in mData.Volumes)
            {
                text.AppendFormat(CultureInfo.InvariantCulture, "\nvolume {0} {1} {2} {3} {4}%", v.Id, v.VolumeName,
                                  mData.GetRaidLevelById(v.RaidLevelId).RaidLevel, v.State, v.PercentComplete);
            }
            foreach (NvmTable n in mData.Nvms)
            {
                text.AppendFormat(CultureInfo.InvariantCulture, "\ncache {0} device {1} {2}", n.Id, n.AssociatedDeviceId, n.State);
            }
            foreach (NvcacheTable c in mData.Nvcaches)
            {
                text.AppendFormat(CultureInfo.InvariantCulture, "\nssd cache on disk {0} volume {1} data {2} accelerates {3} {4}", c.CacheDiskId,
                                  c.CacheVolumeId, c.DataVolumeId, c.AcceleratedDeviceId, c.NvcacheMode);
            }
            return text.ToString();
        }
    }
}
