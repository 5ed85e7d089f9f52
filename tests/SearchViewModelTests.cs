/*
 * Drives SearchViewModel through a real SearchManager over a fixed six-title catalog, with a fresh
 * recent-picks file in the temp folder for each test. The event aggregator and NavigationManager
 * are single instances for the whole process, and tests open the panel by publishing on that
 * shared event as the host does. xunit makes a new instance for each test, so the file path and
 * the list of opened titles are never shared, and Dispose removes the file afterwards. The tests
 * cover live search, validation of stored picks, wrapping navigation, picking and remembering,
 * closing, clearing and the model's null check.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Logics.Special;
using Sydalin.DAM.Core.DAMEvents;
using Sydalin.DAM.Core.Managers;
using Sydalin.DAM.Search.Models;
using Sydalin.DAM.Search.ViewModels;
using Xunit;

namespace Sydalin.DAM.Search.Tests
{
    /// <summary>
    /// The panel as its host joins it. The aggregator is one for the process, so these tests stay in
    /// one class, which xunit runs one test at a time.
    /// </summary>
    public class SearchViewModelTests : IDisposable
    {
        /// <summary>
        /// Matching is by substring ignoring case, so "ap" finds apple, apricot, grape and
        /// pineapple, and the suggestion is apple, the first title that starts with "ap".
        /// </summary>
        private static readonly string[] Catalog = { "apple", "apricot", "banana", "cherry", "grape", "pineapple" };

        private readonly string _recentPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
        /// <summary>
        /// Receives each title that the manager's open action is given, in order, through
        /// _opened.Add.
        /// </summary>
        private readonly List<string> _opened = new();

        /// <summary>
        /// The static constructor runs before the first test touches EventInstance, so the
        /// aggregator is created here on a thread-pool thread.
        /// </summary>
        static SearchViewModelTests()
        {
            // Made off xunit's synchronization context, so that handlers run at once on publish.
            Task.Run(() => EventContainer.EventInstance.EventAggregator).Wait();
        }

        /// <summary>
        /// File.Delete does not throw when the file is absent.
        /// </summary>
        public void Dispose() => File.Delete(_recentPath);

        private SearchViewModel CreateViewModel(params string[] recentPicks)
        {
            // Written before the view model exists so that the picks are there to read; with no
            // picks this leaves an empty file.
            File.WriteAllLines(_recentPath, recentPicks);
            return new SearchViewModel(new SearchManager(Catalog, _recentPath, _opened.Add));
        }

        private static void Publish(bool isVisible) => EventContainer.EventInstance.EventAggregator.GetEvent<SearchDialogVisibilityChanged>().Publish(isVisible);

        private static string[] Titles(SearchViewModel viewModel) => viewModel.Results.Select(result => result.Title).ToArray();

        private string[] StoredPicks() => File.ReadAllLines(_recentPath);

        /// <summary>
        /// Requires at least one match, as Results[0] throws otherwise; the catalog order puts the
        /// exact title first, so "apple" opens apple and not pineapple.
        /// </summary>
        private void Pick(SearchViewModel viewModel, string query)
        {
            viewModel.Query = query;
            viewModel.GoToSearchResultCommand.Execute(viewModel.Results[0]);
        }

        [Fact]
        public void LiveSearch_ShowsMatchesAndSuggestion()
        {
            var viewModel = CreateViewModel("banana");
            Publish(true);

            viewModel.Query = "ap";

            Assert.Equal(new[] { "apple", "apricot", "grape", "pineapple" }, Titles(viewModel));
            Assert.Equal("apple", viewModel.QuerySuggestion);
            Assert.False(viewModel.ShowRecentSearches);
            Assert.True(viewModel.IsResultsVisible);

            viewModel.Query = "kiwi";
            Assert.Empty(viewModel.Results);
            Assert.False(viewModel.IsResultsVisible);
        }

        /// <summary>
        /// Kiwi is not in the catalog, so it is dropped and the file is rewritten with the two
        /// remaining picks; nothing is loaded before the open event.
        /// </summary>
        [Fact]
        public void RecentPicks_ValidatedOnOpening_DropMissingAndSaveRest()
        {
            var viewModel = CreateViewModel("cherry", "kiwi", "banana");
            Assert.Empty(viewModel.Results);

            Publish(true);

            Assert.True(viewModel.ShowRecentSearches);
            Assert.Equal(new[] { "cherry", "banana" }, Titles(viewModel));
            Assert.All(viewModel.Results, result => Assert.True(result.IsRecentResult));
            Assert.Equal(new[] { "cherry", "banana" }, StoredPicks());
        }

        [Fact]
        public void OpeningPanel_MakesItVisible()
        {
            var viewModel = CreateViewModel();
            Assert.False(viewModel.IsVisible);

            Publish(true);

            Assert.True(viewModel.IsVisible);
        }

        /// <summary>
        /// No Publish is needed here. From no selection, previous goes to the last of four matches
        /// and next goes to the first; past either end the selection wraps.
        /// </summary>
        [Fact]
        public void Navigate_WrapsAroundAndStartsAtEitherEnd()
        {
            var viewModel = CreateViewModel();
            viewModel.Query = "ap";

            viewModel.NavigateToPreviousSearchResultCommand.Execute();
            Assert.Equal("pineapple", viewModel.SelectedSearchResult.Title);
            viewModel.NavigateToNextSearchResultCommand.Execute();
            Assert.Equal("apple", viewModel.SelectedSearchResult.Title);
            viewModel.NavigateToPreviousSearchResultCommand.Execute();
            Assert.Equal("pineapple", viewModel.SelectedSearchResult.Title);

            viewModel.SelectedSearchResult = null;
            viewModel.NavigateToNextSearchResultCommand.Execute();
            Assert.Equal("apple", viewModel.SelectedSearchResult.Title);
        }

        /// <summary>
        /// The senders are collected to prove that each command raised CanExecuteChanged itself
        /// when results arrived.
        /// </summary>
        [Fact]
        public void Navigate_CanExecuteOnlyWithResults_AndTellsWhenResultsArrive()
        {
            var viewModel = CreateViewModel();
            viewModel.Query = "kiwi";

            Assert.False(viewModel.NavigateToNextSearchResultCommand.CanExecute());
            Assert.False(viewModel.NavigateToPreviousSearchResultCommand.CanExecute());

            var raised = new List<object>();
            viewModel.NavigateToNextSearchResultCommand.CanExecuteChanged += (sender, _) => raised.Add(sender);
            viewModel.NavigateToPreviousSearchResultCommand.CanExecuteChanged += (sender, _) => raised.Add(sender);
            viewModel.Query = "ap";

            Assert.Contains(viewModel.NavigateToNextSearchResultCommand, raised);
            Assert.Contains(viewModel.NavigateToPreviousSearchResultCommand, raised);
            Assert.True(viewModel.NavigateToNextSearchResultCommand.CanExecute());
        }

        /// <summary>
        /// A pick opens the item, hides and resets the panel, navigates to the metadata editor and
        /// puts the title in front of the stored picks.
        /// </summary>
        [Fact]
        public void GoToSearchResult_OpensClosesNavigatesAndRemembers()
        {
            var viewModel = CreateViewModel("banana");
            Publish(true);

            Pick(viewModel, "cherry");

            Assert.Equal(new[] { "cherry" }, _opened);
            Assert.False(viewModel.IsVisible);
            Assert.Equal(string.Empty, viewModel.Query);
            Assert.Null(viewModel.SelectedSearchResult);
            Assert.True(NavigationManager.Instance.IsCurrentModule(NavigationToViewEnum.MetadataEditor));
            Assert.Equal(new[] { "cherry", "banana" }, StoredPicks());
        }

        /// <summary>
        /// Six picks in catalog order are each put in front and the list is capped at five, so
        /// apple, the first, falls off. Picking cherry again moves it to the front instead of
        /// adding a second copy.
        /// </summary>
        [Fact]
        public void GoToSearchResult_KeepsFiveAndMovesRepeatToFront()
        {
            var viewModel = CreateViewModel();

            foreach (var title in Catalog)
            {
                Pick(viewModel, title);
            }

            Assert.Equal(new[] { "pineapple", "grape", "cherry", "banana", "apricot" }, StoredPicks());

            Pick(viewModel, "cherry");
            Assert.Equal(new[] { "cherry", "pineapple", "grape", "banana", "apricot" }, StoredPicks());
        }

        /// <summary>
        /// Opening banana from the recent list leaves the stored order apple, banana unchanged.
        /// </summary>
        [Fact]
        public void GoToSearchResult_FromRecentList_IsNotAddedAgain()
        {
            var viewModel = CreateViewModel("apple", "banana");
            Publish(true);

            viewModel.GoToSearchResultCommand.Execute(viewModel.Results[1]);

            Assert.Equal(new[] { "banana" }, _opened);
            Assert.Equal(new[] { "apple", "banana" }, StoredPicks());
        }

        /// <summary>
        /// A null parameter acts like next: apple becomes selected, nothing opens and the panel
        /// stays shown.
        /// </summary>
        [Fact]
        public void GoToSearchResult_WithoutResult_StepsAndOpensNothing()
        {
            var viewModel = CreateViewModel();
            Publish(true);
            viewModel.Query = "ap";

            viewModel.GoToSearchResultCommand.Execute(null);

            Assert.Equal("apple", viewModel.SelectedSearchResult.Title);
            Assert.Empty(_opened);
            Assert.True(viewModel.IsVisible);
        }

        [Fact]
        public void CloseSearch_SendsAnalyticsHidesAndClears()
        {
            var viewModel = CreateViewModel();
            Publish(true);
            viewModel.Query = "ap";
            viewModel.NavigateToNextSearchResultCommand.Execute();
            var trace = new StringWriter();
            var listener = new TextWriterTraceListener(trace);
            // The listener catches the analytics line written through Trace and is removed in
            // finally, so later tests do not write into this writer.
            Trace.Listeners.Add(listener);

            try
            {
                viewModel.CloseSearchCommand.Execute();
            }
            finally
            {
                Trace.Listeners.Remove(listener);
            }

            Assert.Contains("CloseUISearch", trace.ToString());
            Assert.False(viewModel.IsVisible);
            Assert.Equal(string.Empty, viewModel.Query);
            Assert.Null(viewModel.SelectedSearchResult);
        }

        [Fact]
        public void ClearLastSearchResults_EmptiesAndSaves()
        {
            var viewModel = CreateViewModel("apple");
            Publish(true);

            viewModel.ClearLastSearchResultsCommand.Execute();

            Assert.Empty(viewModel.Results);
            Assert.False(viewModel.IsResultsVisible);
            Assert.Empty(StoredPicks());
        }

        [Fact]
        public void SearchModel_RefusesMissingManager()
        {
            // Asserts the parameter name as well as the exception type.
            var exception = Assert.Throws<ArgumentNullException>(() => new SearchModel(null));
            Assert.Equal("searchManager", exception.ParamName);
        }
    }
}
