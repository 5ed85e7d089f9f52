/*
 * Drives the live-search dialog: each assignment to Query runs a synchronous search through
 * SearchModel, whose event fills Results and QuerySuggestion, and while Query is empty Results
 * shows recent picks instead. Recent picks are kept in two forms: _recentSearchDataModels is the
 * stored list, loaded at construction and saved after changes, and _recentSearchResults holds the
 * SearchResult objects validated from it each time the dialog is shown. UpdateUIProperties runs
 * after state changes to recompute ShowRecentSearches, IsResultsVisible and command availability.
 * Choosing a result runs its action, closes the dialog, moves to the metadata editor module and
 * puts the pick at the top of the recent list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Infrastructure;
using Common.Infrastructure.Common.Collections;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Logics.Special;
using Common.MVVM;
using Common.Web.Helpers;
using Sydalin.DAM.Core.DataModels.Search;
using Sydalin.DAM.Core.Interfaces.Managers;
using Sydalin.DAM.Search.Models;
using Prism.Commands;

namespace Sydalin.DAM.Search.ViewModels
{
    public class SearchViewModel : ObservableItem
    {
        #region CONSTANTS
        /// <summary>
        /// Passed as the limit to the Insert call that adds a new pick at the front of the recent
        /// list.
        /// </summary>
        private const int MaxRecentResultsCount = 5;
        #endregion

        #region FIELDS
        private readonly SearchModel _model;

        private bool _isVisible;
        private bool _isResultsVisible;
        private bool _showRecentSearches;
        private SearchResult _selectedSearchResult;
        private string _query = string.Empty;
        private string _querySuggestion = string.Empty;

        private DelegateCommand _closeSearchCommand;
        private DelegateCommand _navigateToNextSearchResultCommand;
        private DelegateCommand _navigateToPreviousSearchResultCommand;
        private DelegateCommand<SearchResult> _goToSearchResultCommand;
        private DelegateCommand _clearLastSearchResultsCommand;
        #endregion

        #region OTHER
        private readonly RangeObservableCollection<SearchResult> _recentSearchResults = new RangeObservableCollection<SearchResult>();
        private readonly RangeObservableCollection<RecentSearchDataModel> _recentSearchDataModels = new();
        #endregion

        #region RESULTS
        /// <summary>
        /// Search hits and recent picks both go into this one instance, which is changed in place
        /// with Replace.
        /// </summary>
        private RangeObservableCollection<SearchResult> _results = new RangeObservableCollection<SearchResult>();
        #endregion

        #region PROPERTIES

        #region PUBLIC
        /// <summary>
        /// Получает либо задает текущий выделенный предмет поиска
        /// </summary>
        public SearchResult SelectedSearchResult
        {
            get => _selectedSearchResult;
            set => SetProperty(ref _selectedSearchResult, value, nameof(SelectedSearchResult));
        }

        /// <summary>
        /// Задает либо получает значение, отвечающее за видимость окна живого поиска
        /// </summary>
        public bool IsVisible
        {
            get => _isVisible;
            set => SetProperty(ref _isVisible, value, nameof(IsVisible));
        }

        /// <summary>
        /// Получает либо задает значение, показывающее, видны ли результаты поиска
        /// </summary>
        public bool IsResultsVisible
        {
            get => _isResultsVisible;
            set => SetProperty(ref _isResultsVisible, value, nameof(IsResultsVisible));
        }

        public bool ShowRecentSearches
        {
            get => _showRecentSearches;
            set => SetProperty(ref _showRecentSearches, value, nameof(ShowRecentSearches));
        }

        /// <summary>
        /// Получает либо задает паттерн поискового запроса
        /// </summary>
        public string Query
        {
            get => _query;
            // LiveSearch is passed to SetProperty as the callback, so typing into the bound box
            // starts a search for the new text.
            set => SetProperty(ref _query, value, () => LiveSearch(value), nameof(Query));
        }

        /// <summary>
        /// Get or sets how user can complete query
        /// </summary>
        public string QuerySuggestion
        {
            get => _querySuggestion;
            set => SetProperty(ref _querySuggestion, value, nameof(QuerySuggestion));
        }

        /// <summary>
        /// Получает либо задает результаты поиска
        /// </summary>
        public RangeObservableCollection<SearchResult> Results
        {
            get => _results;
            set => SetProperty(ref _results, value, nameof(Results));
        }
        #endregion

        #region COMMANDS
        /// <summary>
        /// Commands are built on first access; UpdateUIProperties reads the two navigation
        /// commands, so they exist once the constructor has run.
        /// </summary>
        public DelegateCommand CloseSearchCommand => _closeSearchCommand ?? (_closeSearchCommand = new DelegateCommand(CloseSearchCommandExecute));

        public DelegateCommand NavigateToNextSearchResultCommand => _navigateToNextSearchResultCommand ?? (_navigateToNextSearchResultCommand = new DelegateCommand(NavigateToNextSearchResultCommandExecute, NavigateToCanExecute));

        public DelegateCommand NavigateToPreviousSearchResultCommand => _navigateToPreviousSearchResultCommand ?? (_navigateToPreviousSearchResultCommand = new DelegateCommand(NavigateToPreviousSearchResultCommandExecute, NavigateToCanExecute));

        public DelegateCommand<SearchResult> GoToSearchResultCommand => _goToSearchResultCommand ?? (_goToSearchResultCommand = new DelegateCommand<SearchResult>(GoToSearchResultCommandExecute));

        public DelegateCommand ClearLastSearchResultsCommand => _clearLastSearchResultsCommand ?? (_clearLastSearchResultsCommand = new DelegateCommand(ClearLastSearchResults));
        #endregion

        #endregion

        #region CONSTRUCTOR
        public SearchViewModel(ISearchManager searchManager)
        {
            _model = new SearchModel(searchManager);

            _model.SearchVisibilityChanged += OnSearchVisibilityChanged;
            _model.SearchResultObtained += OnSearchResultObtained;

            // Only the stored data models are loaded here; _recentSearchResults stays empty until
            // the dialog is first shown and validated.
            FillLastSearchResults();
        }
        #endregion

        #region PRIVATE
        private bool NavigateToCanExecute()
        {
            // Navigation is enabled only while Results has items, and UpdateUIProperties asks the
            // commands to query this again.
            return Results.HasItems();
        }

        private void LiveSearch(string value)
        {
            // With an empty value this first fills Results with recent picks, before the search
            // itself runs.
            UpdateUIProperties();
            _model.RequestSearch(value);
        }

        private void OnSearchResultObtained(List<SearchResult> results, string querySuggestion)
        {
            QuerySuggestion = querySuggestion;
            Results.Replace(results);
            // Runs after Replace, so while Query is empty the recent picks overwrite whatever the
            // search returned.
            UpdateUIProperties();
        }

        private void OnSearchVisibilityChanged(bool isVisible)
        {
            if (isVisible)
            {
                // Validation runs before IsVisible changes, so the recent list is ready when the
                // view appears.
                ValidateRecentSearchResults();
            }

            IsVisible = isVisible;
        }

        private void ValidateRecentSearchResults()
        {
            // The manager splits the stored picks into usable results and the data models to drop.
            var goodResults = _model.GetValidatedSearchResults(_recentSearchDataModels, out var removedSearchResults);
            _recentSearchResults.Replace(goodResults);

            UpdateUIProperties();

            // The trimmed list is saved only when something was actually removed.
            if (removedSearchResults.HasItems())
            {
                _recentSearchDataModels.RemoveRange(removedSearchResults);
                _model.SaveSearchResults(_recentSearchDataModels);
            }
        }

        private void CloseSearchCommandExecute()
        {
            Analytics.Send(AnalyticsEventsEnum.CloseUISearch, "Search");
            CloseSearchDialog();
        }

        private void CloseSearchDialog()
        {
            _model.CloseSearch();
            ClearSearchDialog();
        }

        private void NavigateToNextSearchResultCommandExecute()
        {
            // IndexOf gives -1 when nothing is selected, so next selects index 0 and previous asks
            // for -2, which wraps to the last item.
            var currentIndex = Results.IndexOf(SelectedSearchResult);
            var nextSearchResult = GetResultsItemToSelectByIndex(currentIndex + 1);

            SelectedSearchResult = nextSearchResult;
        }

        private void NavigateToPreviousSearchResultCommandExecute()
        {
            var currentIndex = Results.IndexOf(SelectedSearchResult);
            var previousSearchResult = GetResultsItemToSelectByIndex(currentIndex - 1);

            SelectedSearchResult = previousSearchResult;
        }

        /// <summary>
        /// Wraps around: with 3 results, index 3 gives Results[0], index -1 gives Results[2], and
        /// an empty list gives null.
        /// </summary>
        private SearchResult GetResultsItemToSelectByIndex(int index)
        {
            SearchResult searchResult;
            var resultsCount = Results.Count;

            if (resultsCount == 0)
            {
                searchResult = null;
            }
            else if (index < 0)
            {
                searchResult = Results[^1];
            }
            else if (index >= resultsCount)
            {
                searchResult = Results[0];
            }
            else
            {
                searchResult = Results[index];
            }

            return searchResult;
        }

        private void ClearSearchDialog()
        {
            // Query is reset through its setter, so LiveSearch runs once more for the empty text.
            Query = string.Empty;
            SelectedSearchResult = null;

            // These are rebuilt from the stored data models the next time the dialog is shown.
            _recentSearchResults.Clear();
        }

        private void GoToSearchResultCommandExecute(SearchResult result)
        {
            // A null argument is treated as a request to move to the next result.
            if (result is null)
            {
                NavigateToNextSearchResultCommandExecute();
                return;
            }

            SelectedSearchResult = result;
            result.PerformAction();
            // Closing after the action also clears the selection set just above.
            CloseSearchDialog();

            // The module change is started but not awaited, so the code below runs at once.
            if (!NavigationManager.Instance.IsCurrentModule(Common.Infrastructure.Enums.NavigationToViewEnum.MetadataEditor))
            {
                NavigationManager.Instance.NavigateToModuleAsync(Common.Infrastructure.Enums.NavigationToViewEnum.MetadataEditor);
            }

            // A pick taken from the recent list is not re-added, so choosing it leaves the list
            // order unchanged.
            if (!result.IsRecentResult)
            {
                AddRecentResult(result);
                UpdateUIProperties();
            }
        }

        private void FillLastSearchResults()
        {
            var lastSearchResults = _model.GetLastSearchResults();

            _recentSearchDataModels.Replace(lastSearchResults);
            UpdateUIProperties();
        }

        private void ClearLastSearchResults()
        {
            _recentSearchDataModels.Clear();
            _recentSearchResults.Clear();
            // Saving the now-empty list makes the clearing persist.
            _model.SaveSearchResults(_recentSearchDataModels);
            UpdateUIProperties();
        }

        private void AddRecentResult(SearchResult result)
        {
            var dataModel = result.GetDataModel();
            // Matching relies on RecentSearchDataModel.Equals, so an equal pick is moved rather
            // than added twice; for [A, B, C], picking C gives [C, A, B].
            var existingDataModel = _recentSearchDataModels.FirstOrDefault(x => x.Equals(dataModel));

            if (existingDataModel is not null)
            {
                var existingIndex = _recentSearchDataModels.IndexOf(existingDataModel);
                _recentSearchDataModels.Move(existingIndex, 0);
            }
            else
            {
                _recentSearchDataModels.Insert(0, dataModel, MaxRecentResultsCount);
            }

            // The list is saved after both a move and an insert.
            _model.SaveSearchResults(_recentSearchDataModels);
        }

        /// <summary>
        /// Recomputes the panel state from Query. While the query is empty, Results is overwritten
        /// with the recent picks, and the results area is shown only when Results has items. Next and
        /// previous are told to ask CanExecute again, as Results changes in place.
        /// </summary>
        private void UpdateUIProperties()
        {
            ShowRecentSearches = string.IsNullOrEmpty(Query);

            if (ShowRecentSearches)
            {
                Results.Replace(_recentSearchResults);
            }

            IsResultsVisible = Results.HasItems();
            NavigateToNextSearchResultCommand.RaiseCanExecuteChanged();
            NavigateToPreviousSearchResultCommand.RaiseCanExecuteChanged();
        }
        #endregion
    }
}
