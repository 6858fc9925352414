using System.ComponentModel;

namespace IAStorViewModel.ControlViewModels
{
    /// <summary>
    /// One choice, standing for the object it chooses: shown as a radio button where one of several
    /// is chosen, as a check box where several may be.
    /// </summary>
    public class RadioButtonView : INotifyPropertyChanged
    {
        private bool mIsChecked;

        public RadioButtonView(object associatedObject, string text)
        {
            AssociatedObject = associatedObject;
            Text = text;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>What the choice stands for.</summary>
        public object AssociatedObject { get; private set; }

        /// <summary>What the choice shows; null for the choice of nothing.</summary>
        public string Text { get; private set; }

        public bool IsChecked
        {
            get { return mIsChecked; }
            set
            {
                if (mIsChecked != value)
                {
                    mIsChecked = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsChecked"));
                }
            }
        }

        public override string ToString()
        {
            return Text;
        }
    }
}
