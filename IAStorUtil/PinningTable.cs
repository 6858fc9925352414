using System;
using System.Collections.Generic;

namespace IAStorUtil
{
    /// <summary>
    /// The pinning cache as the service reports it: whether the system offers it, whether it is on,
    /// how its space is used, and the files pinned to it.
    /// </summary>
    [Serializable]
    public class PinningTable
    {
        public PinningTable()
        {
            PinnedFiles = new List<PinnedFileTable>();
        }

        /// <summary>The system offers the pinning cache.</summary>
        public bool Supported { get; set; }
        /// <summary>The cache is on; its statistics hold only then.</summary>
        public bool Enabled { get; set; }
        public long SystemFilesMB { get; set; }
        public long UserPinnedMB { get; set; }
        public long TopAccessedMB { get; set; }
        public long UnallocatedMB { get; set; }
        public List<PinnedFileTable> PinnedFiles { get; set; }
    }

    /// <summary>A file pinned to the cache; the folders are those of its path.</summary>
    [Serializable]
    public class PinnedFileTable
    {
        /// <summary>The full path, its folders separated by a backslash.</summary>
        public string Path { get; set; }
        public long SizeMB { get; set; }
    }
}
