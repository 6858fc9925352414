using System.ComponentModel;

namespace IAStorUIHelper.ControlViews
{
    /// <summary>
    /// One choice of solid-state disk for the cache, shown as a radio button: checking it sets the
    /// owner's property of the given name to the disk.
    /// </summary>
    public class UINvcacheAvailableSSD : INotifyPropertyChanged
    {
        private readonly object mOwner;
        private readonly string mPropertyName;

        public UINvcacheAvailableSSD(object owner, string propertyName, UIDiskTable disk)
        {
            mOwner = owner;
            mPropertyName = propertyName;
            AssociatedObject = disk;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>The disk of this choice.</summary>
        public object AssociatedObject { get; private set; }

        public bool IsChecked
        {
            get { return Equals(mOwner.GetType().GetProperty(mPropertyName).GetValue(mOwner, null), AssociatedObject); }
            set
            {
                if (value)
                {
                    mOwner.GetType().GetProperty(mPropertyName).SetValue(mOwner, AssociatedObject, null);
                }
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsChecked"));
            }
        }

        public override string ToString()
        {
            return AssociatedObject.ToString();
        }
    }
}
