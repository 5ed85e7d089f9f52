// Stand-in for the larger program's Sydalin.DAM.Core library, which isn't public: the search event,
// data models and manager interface that the search module uses.
using System;
using System.Collections.Generic;
using Prism.Events;
using Sydalin.DAM.Core.DataModels.Search;

namespace Sydalin.DAM.Core.DAMEvents
{
    /// <summary>
    /// Carries whether the search dialog is shown; the host publishes true to open it.
    /// </summary>
    public class SearchDialogVisibilityChanged : PubSubEvent<bool>
    {
    }
}

namespace Sydalin.DAM.Core.DataModels.Search
{
    /// <summary>
    /// The stored form of a recent pick, equal by value.
    /// </summary>
    public record RecentSearchDataModel(string Title);

    /// <summary>
    /// One match of a search, or one recent pick, with the action that opens it.
    /// </summary>
    public class SearchResult
    {
        private readonly Action _action;

        public SearchResult(string title, Action action, bool isRecentResult)
        {
            Title = title;
            _action = action;
            IsRecentResult = isRecentResult;
        }

        public string Title { get; }

        public bool IsRecentResult { get; }

        public void PerformAction()
        {
            _action();
        }

        public RecentSearchDataModel GetDataModel()
        {
            return new RecentSearchDataModel(Title);
        }
    }
}

namespace Sydalin.DAM.Core.Interfaces.Managers
{
    public interface ISearchManager
    {
        List<SearchResult> RequestSearch(string pattern, out string querySuggestion);

        IEnumerable<RecentSearchDataModel> GetLastSearchResults();

        void SaveSearchResults(IReadOnlyCollection<RecentSearchDataModel> searchResults);

        IEnumerable<SearchResult> GetValidatedSearchResults(IEnumerable<RecentSearchDataModel> recentSearchResults, out List<RecentSearchDataModel> removedDataModels);
    }
}
