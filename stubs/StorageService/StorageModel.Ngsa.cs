// Stand-in for the storage driver: the pinning cache, its use and the files pinned to it.
using System;
using System.Globalization;
using System.Linq;
using IAStorUtil;

namespace StorageService
{
    public sealed partial class StorageModel
    {
        /// <summary>The size of the pinning cache, of which the service reports only the use.</summary>
        private long mPinningCacheMB;

        /// <summary>
        /// pinning off, or pinning &lt;cache MB&gt; [system MB] [most used MB] [disabled]: the system
        /// offers no pinning cache, or one of that size holding that much of the system's files and
        /// of the most used data, on unless disabled. Files already pinned stay while it is offered.
        /// </summary>
        private string pinning(string[] args)
        {
            if (args[0] == "off")
            {
                mData.Pinning = new PinningTable();
                mPinningCacheMB = 0;
                return "ok";
            }
            long[] sizes = args.Where(a => a != "disabled").Select(a => long.Parse(a, CultureInfo.InvariantCulture)).ToArray();
            PinningTable table = mData.Pinning;
            long system = sizes.Length > 1 ? sizes[1] : 0;
            long mostUsed = sizes.Length > 2 ? sizes[2] : 0;
            if (sizes[0] < system + mostUsed + table.UserPinnedMB)
            {
                throw new ArgumentException("the cache is smaller than what it holds");
            }
            mPinningCacheMB = sizes[0];
            table.SystemFilesMB = system;
            table.TopAccessedMB = mostUsed;
            table.Supported = true;
            table.Enabled = !args.Contains("disabled");
            updatePinning();
            return "ok";
        }

        /// <summary>pin &lt;size MB&gt; &lt;path&gt;: a file is pinned, where the cache is on and has room for it.</summary>
        private string pin(string[] args)
        {
            long size = long.Parse(args[0], CultureInfo.InvariantCulture);
            string path = string.Join(" ", args.Skip(1));
            PinningTable table = mData.Pinning;
            if (!table.Enabled || path.Length == 0 || table.PinnedFiles.Any(f => f.Path == path))
            {
                throw new ArgumentException("cannot pin " + path);
            }
            if (size > table.UnallocatedMB)
            {
                throw new ArgumentException("no room in the cache for " + path);
            }
            table.PinnedFiles.Add(new PinnedFileTable { Path = path, SizeMB = size });
            updatePinning();
            return "ok";
        }

        /// <summary>unpin &lt;path&gt;: the file, or every file in the folder, is no longer pinned.</summary>
        private string unpin(string[] args)
        {
            string path = string.Join(" ", args).TrimEnd('\\');
            if (mData.Pinning.PinnedFiles.RemoveAll(f => f.Path == path || f.Path.StartsWith(path + "\\", StringComparison.OrdinalIgnoreCase)) == 0)
            {
                throw new ArgumentException("nothing pinned at " + path);
            }
            updatePinning();
            return "ok";
        }

        /// <summary>What the user pinned takes room from what is unallocated.</summary>
        private void updatePinning()
        {
            PinningTable table = mData.Pinning;
            table.UserPinnedMB = table.PinnedFiles.Sum(f => f.SizeMB);
            table.UnallocatedMB = Math.Max(0, mPinningCacheMB - table.SystemFilesMB - table.TopAccessedMB - table.UserPinnedMB);
        }
    }
}
