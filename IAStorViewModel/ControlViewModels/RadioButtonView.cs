using System.ComponentModel;

namespace IAStorViewModel.ControlViewModels
{
    /// <summary>One choice among several, shown as a radio button, standing for the object it chooses.</summary>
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
