namespace IAStorViewModel.PageViewModels.Ngsa
{
    /// <summary>The pinning page: what the cache holds, and the files pinned to it.</summary>
    public class NgsaPageViewModel : BasePageViewModel
    {
    }
}
