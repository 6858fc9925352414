namespace IAStorViewModel.PageViewModels
{
    /// <summary>The Manage page: the tree of the storage system and the item chosen in it.</summary>
    public class MngPageViewModel : BasePageViewModel
    {
    }
}
