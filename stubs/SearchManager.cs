// Stand-in for the larger program's catalog search (Sydalin.DAM.Core.Managers.SearchManager), which
// isn't public: it searches a list of item titles and keeps the recent picks in a text file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Sydalin.DAM.Core.DataModels.Search;
using Sydalin.DAM.Core.Interfaces.Managers;

namespace Sydalin.DAM.Core.Managers
{
    public class SearchManager : ISearchManager
    {
        private readonly List<string> _titles;
        private readonly string _recentSearchesPath;
        private readonly Action<string> _openItem;

        /// <param name="titles">The catalog's item titles.</param>
        /// <param name="recentSearchesPath">The file that keeps the recent picks, a title a line.</param>
        /// <param name="openItem">Opens the item of the given title.</param>
        public SearchManager(IEnumerable<string> titles, string recentSearchesPath, Action<string> openItem)
        {
            _titles = titles.ToList();
            _recentSearchesPath = recentSearchesPath;
            _openItem = openItem;
        }

        /// <summary>
        /// Gives the titles that contain the pattern, ignoring case, and as suggestion the first
        /// title that starts with it. An empty pattern gives nothing.
        /// </summary>
        public List<SearchResult> RequestSearch(string pattern, out string querySuggestion)
        {
            if (string.IsNullOrEmpty(pattern))
            {
                querySuggestion = string.Empty;
                return new List<SearchResult>();
            }

            querySuggestion = _titles.FirstOrDefault(title => title.StartsWith(pattern, StringComparison.OrdinalIgnoreCase)) ?? string.Empty;
            return _titles.Where(title => title.Contains(pattern, StringComparison.OrdinalIgnoreCase)).Select(title => CreateResult(title, false)).ToList();
        }

        public IEnumerable<RecentSearchDataModel> GetLastSearchResults()
        {
            return File.Exists(_recentSearchesPath) ? File.ReadAllLines(_recentSearchesPath).Select(title => new RecentSearchDataModel(title)).ToList() : new List<RecentSearchDataModel>();
        }

        public void SaveSearchResults(IReadOnlyCollection<RecentSearchDataModel> searchResults)
        {
            File.WriteAllLines(_recentSearchesPath, searchResults.Select(dataModel => dataModel.Title));
        }

        /// <summary>
        /// Gives a recent result for each pick still in the catalog, and the other picks as removed.
        /// </summary>
        public IEnumerable<SearchResult> GetValidatedSearchResults(IEnumerable<RecentSearchDataModel> recentSearchResults, out List<RecentSearchDataModel> removedDataModels)
        {
            var recentDataModels = recentSearchResults.ToLookup(dataModel => _titles.Contains(dataModel.Title));
            removedDataModels = recentDataModels[false].ToList();
            return recentDataModels[true].Select(dataModel => CreateResult(dataModel.Title, true)).ToList();
        }

        private SearchResult CreateResult(string title, bool isRecentResult)
        {
            return new SearchResult(title, () => _openItem(title), isRecentResult);
        }
    }
}
