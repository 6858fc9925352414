/*
 * A WPF content control that holds a list of breadcrumb view models in a dependency property, and
 * marks that list as its XAML content property so that elements nested in the tag are added to
 * Items.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using IAStorUI.Model;

namespace IAStorUI
{
    [ContentProperty(nameof(Items))]
    [DefaultProperty(nameof(Items))]
    public class BreadCrumb : ContentControl
    {
        public BreadCrumb()
        {
            // The registered default is null, so each instance builds its own collection here;
            // this keeps one collection from being shared by every BreadCrumb.
            this.Items = new ObservableCollection<BreadCrumbViewModel>();
        }

        public static readonly DependencyProperty ItemsProperty =
            DependencyProperty.Register("Items", typeof(ObservableCollection<BreadCrumbViewModel>), typeof(BreadCrumb), new PropertyMetadata(null));
        public ObservableCollection<BreadCrumbViewModel> Items
        {
            get { return (ObservableCollection<BreadCrumbViewModel>)GetValue(ItemsProperty); }
            set { SetValue(ItemsProperty, value); }
        }
    }
}
