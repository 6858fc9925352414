/*
 * Holds subpages with one current at a time: SelectSubpage moves the IsCurrent flag and raises a
 * change notice, layout values derive from how many subpages show a menu, and the current subpage
 * can veto leaving.
 */
using System.Collections.ObjectModel;
using System.Linq;

namespace IAStorUI.Pages.Common
{
    public class BasePageWithMenu : BasePage
    {
        private BasePage _currentSubPage;

        public ObservableCollection<BasePage> Subpages { get; set; }

        public BasePage CurrentSubpage
        {
            get
            {
                return _currentSubPage;
            }

            private set
            {
                if (_currentSubPage == value)
                {
                    return;
                }

                _currentSubPage = value;
                OnPropertyChanged("CurrentSubpage");
            }
        }

        public int MenuCount
        {
            get
            {
                return Subpages.Count(sp => sp.MenuVisible);
            }
        }

        public bool IsMultipleMenuPage
        {
            get
            {
                return MenuCount > 1;
            }
        }

        public int MenuPageContentColumn
        {
            get
            {
                // Zero or one visible menu entry puts content in column 0; for example, three
                // visible entries give column 2.
                if (MenuCount <= 1)
                {
                    return 0;
                }

                return 2;
            }
        }

        public BasePageWithMenu()
        {
            Subpages = new ObservableCollection<BasePage>();
        }

        public override bool CanChangePage()
        {
            // With no subpage selected, leaving is allowed; otherwise the selected subpage
            // decides.
            return CurrentSubpage == null || CurrentSubpage.CanChangePage();
        }

        public void SelectSubpage(BasePage subpage)
        {
            if (CurrentSubpage != null)
            {
                CurrentSubpage.IsCurrent = false;
            }

            // The old flag is cleared first, so reselecting the same page leaves it current; a
            // null subpage throws here.
            subpage.IsCurrent = true;
            CurrentSubpage = subpage;
        }
    }
}
