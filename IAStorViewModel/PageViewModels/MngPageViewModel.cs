using System.Collections.Generic;
using System.Linq;
using IAStorUIHelper;
using IAStorViewModel.DataViewModels;

namespace IAStorViewModel.PageViewModels
{
    /// <summary>The Manage page: the tree of the storage system and the item chosen in it.</summary>
    public class MngPageViewModel : BasePageViewModel
    {
        private BaseDataViewModel mSelectedItem;

        /// <summary>The item chosen in the tree, whose details the page shows; null for none.</summary>
        public BaseDataViewModel SelectedItem
        {
            get { return mSelectedItem; }
            set
            {
                if (mSelectedItem == value)
                {
                    return;
                }
                if (mSelectedItem != null)
                {
                    mSelectedItem.IsSelected = false;
                }
                mSelectedItem = value;
                if (mSelectedItem != null)
                {
                    mSelectedItem.IsSelected = true;
                }
                OnPropertyChanged("SelectedItem");
            }
        }

        /// <summary>
        /// Chooses the item that another page marked current in <see cref="UIHelper"/> (the
        /// Status page's way to this page), matched by its kind and id, and clears the mark.
        /// </summary>
        public override bool InitializeViewModel()
        {
            UIHelper helper = UIHelper.TheHelper;
            if (helper == null || SystemData == null)
            {
                return false;
            }
            var rows = new List<BaseUITable>();
            foreach (UIArrayTable array in helper.Arrays)
            {
                rows.Add(array);
                rows.AddRange(array.ArrayVolumes);
                rows.AddRange(array.ArrayDisks);
            }
            rows.AddRange(helper.AvailableDisks);

            BaseUITable marked = rows.FirstOrDefault(r => r.IsCurrent);
            foreach (BaseUITable row in rows)
            {
                row.IsCurrent = false;
            }
            BaseDataViewModel item = marked is UIArrayTable ? SystemData.Arrays.FirstOrDefault(a => a.Id == marked.Id) :
                                     marked is UIVolumeTable ? SystemData.GetVolume(marked.Id) :
                                     marked is UIDiskTable ? (BaseDataViewModel)SystemData.GetDisk(marked.Id) : null;
            if (item != null)
            {
                SelectedItem = item;
            }
            return true;
        }
    }
}
