using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using IAStorUtil;

namespace IAStorViewModel.Pinning
{
    /// <summary>How the cache's space is used.</summary>
    public class CacheDataStatisticsModel
    {
        /// <summary>The cache is on, so the sizes hold.</summary>
        public bool CacheDataValid { get; set; }
        public long SystemFileSizeMB { get; set; }
        public long HardPinnedSizeMB { get; set; }
        public long TopAccessedMB { get; set; }
        public long UnallocatedMB { get; set; }
    }

    /// <summary>A file pinned to the cache, or a folder that holds pinned files.</summary>
    public class PinItemViewModel : BaseViewModel
    {
        public string Name { get; internal set; }

        /// <summary>The full path; the parent entry ("..") has its folder's parent, and the top is empty.</summary>
        public string Path { get; internal set; }

        public bool IsFolder { get; internal set; }

        /// <summary>The file's size, or that of the pinned files in the folder.</summary>
        public long SizeMB { get; internal set; }
    }

    /// <summary>The files and folders of the pinning view, one folder at a time.</summary>
    public class OptanePinningFileViewModel : BaseViewModel
    {
        private const char Separator = '\\';
        private List<PinnedFileTable> mFiles = new List<PinnedFileTable>();
        private string mCurrentFolder = string.Empty;

        public OptanePinningFileViewModel()
        {
            PinItems = new ObservableCollection<PinItemViewModel>();
        }

        /// <summary>The folder shown; empty at the top, where the drives are.</summary>
        public string CurrentFolder
        {
            get { return mCurrentFolder; }
            private set
            {
                mCurrentFolder = value;
                OnPropertyChanged("CurrentFolder");
            }
        }

        /// <summary>The folder's parent entry (but at the top), then its folders, then its pinned files.</summary>
        public ObservableCollection<PinItemViewModel> PinItems { get; private set; }

        /// <summary>Follows the files the service reports pinned; a folder left with none gives way to the nearest that has some.</summary>
        public void Update(IEnumerable<PinnedFileTable> files)
        {
            mFiles = files.ToList();
            string folder = CurrentFolder;
            while (folder.Length > 0 && !mFiles.Any(f => isIn(f.Path, folder)))
            {
                folder = parentOf(folder);
            }
            show(folder);
        }

        /// <summary>Shows what a folder holds; a file is not entered.</summary>
        public void EnterFolder(PinItemViewModel item)
        {
            if (item != null && item.IsFolder)
            {
                show(item.Path);
            }
        }

        private void show(string folder)
        {
            CurrentFolder = folder;
            int start = folder.Length == 0 ? 0 : folder.Length + 1;
            List<PinItemViewModel> items = mFiles.Where(f => isIn(f.Path, folder))
                .GroupBy(f => f.Path.Substring(start).Split(Separator)[0], StringComparer.OrdinalIgnoreCase)
                .Select(g => new PinItemViewModel
                {
                    Name = g.Key,
                    Path = pathOf(folder, g.Key),
                    IsFolder = g.Any(file => file.Path.Length > start + g.Key.Length),
                    SizeMB = g.Sum(file => file.SizeMB)
                })
                .OrderBy(i => !i.IsFolder).ThenBy(i => i.Name, StringComparer.OrdinalIgnoreCase).ToList();
            if (folder.Length > 0)
            {
                items.Insert(0, new PinItemViewModel { Name = "..", Path = parentOf(folder), IsFolder = true });
            }
            PinItems.Clear();
            foreach (PinItemViewModel item in items)
            {
                PinItems.Add(item);
            }
        }

        private static string pathOf(string folder, string name)
        {
            return folder.Length == 0 ? name : folder + Separator + name;
        }

        private static bool isIn(string path, string folder)
        {
            return folder.Length == 0 || path.StartsWith(folder + Separator, StringComparison.OrdinalIgnoreCase);
        }

        private static string parentOf(string folder)
        {
            int last = folder.LastIndexOf(Separator);
            return last < 0 ? string.Empty : folder.Substring(0, last);
        }
    }
}
