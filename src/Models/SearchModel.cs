/*
 * Sits between the search view model and an ISearchManager. Searches and the loading, saving and
 * validation of recent searches are passed straight to the manager, but search results come back
 * through the SearchResultObtained event instead of a return value. Dialog visibility goes through
 * the shared Prism event aggregator: CloseSearch publishes SearchDialogVisibilityChanged with
 * false, and the subscription made in the constructor relays each published value, from here or
 * from other publishers, to SearchVisibilityChanged on the UI thread.
 */
using System;
using System.Collections.Generic;
using Common.Infrastructure;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Logics;
using Sydalin.DAM.Core.DAMEvents;
using Sydalin.DAM.Core.DataModels.Search;
using Sydalin.DAM.Core.Interfaces.Managers;
using Prism.Events;

namespace Sydalin.DAM.Search.Models
{
    public class SearchModel
    {
        private readonly ISearchManager _searchManager;
        private readonly IEventAggregator _eventAggregator;

        public event Action<bool> SearchVisibilityChanged;
        public event Action<List<SearchResult>, string> SearchResultObtained;

        public SearchModel(ISearchManager searchManager)
        {
            _searchManager = searchManager.OrThrowIfNull(nameof(searchManager));
            // The aggregator comes from a static container instead of the constructor, so every
            // SearchModel shares the same event channel.
            _eventAggregator = EventContainer.EventInstance.EventAggregator;

            Init();
        }

        public void RequestSearch(string pattern)
        {
            // The search is synchronous, so the event is raised before RequestSearch returns.
            var searchResults = _searchManager.RequestSearch(pattern, out var querySuggestion);
            SearchResultObtained?.Invoke(searchResults, querySuggestion);
        }

        public IEnumerable<RecentSearchDataModel> GetLastSearchResults()
        {
            return _searchManager.GetLastSearchResults();
        }

        public void SaveSearchResults(IReadOnlyCollection<RecentSearchDataModel> searchResults)
        {
            _searchManager.SaveSearchResults(searchResults);
        }

        public IEnumerable<SearchResult> GetValidatedSearchResults(IEnumerable<RecentSearchDataModel> recentSearchResults, out List<RecentSearchDataModel> removedDataModels)
        {
            return _searchManager.GetValidatedSearchResults(recentSearchResults, out removedDataModels);
        }

        public void CloseSearch()
        {
            _eventAggregator.GetEvent<SearchDialogVisibilityChanged>().Publish(false);
        }

        private void Init()
        {
            // Passing false for keepSubscriberReferenceAlive makes Prism hold this handler weakly,
            // so the subscription lasts only while something else keeps this model alive.
            _eventAggregator.GetEvent<SearchDialogVisibilityChanged>().Subscribe(OnSearchVisibilityChanged, ThreadOption.UIThread, false);
        }

        private void OnSearchVisibilityChanged(bool isVisible)
        {
            SearchVisibilityChanged?.Invoke(isVisible);
        }
    }
}
