using Common.MVVM.Helper;

namespace Sydalin.DAM.Search.ViewModels
{
    /// <summary>
    /// Closes BindingProxy over SearchViewModel, giving XAML a non-generic type it can declare.
    /// </summary>
    public class SearchViewModelProxy: BindingProxy<SearchViewModel>
    {
    }
}
