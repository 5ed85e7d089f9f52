/*
 * Runs the search panel's view model from the console. It reads the catalog titles from the first
 * argument's file and builds a SearchManager that keeps recent picks in the second argument's file
 * and prints each opened title. It then publishes the open event and feeds each standard-input
 * line to the view model, either as a command word or as the new query. The state is printed once
 * at the start and again after every line, until input ends.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Input;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Logics.Special;
using Sydalin.DAM.Core.DAMEvents;
using Sydalin.DAM.Core.Managers;
using Sydalin.DAM.Search.ViewModels;

namespace Sydalin.DAM.Search.Example
{
    /// <summary>
    /// Hosts the search panel in a console: does the host's part, and reads standard input in place
    /// of the view. Arguments: the catalog file (a title a line) and the recent-picks file.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            // Lines of only whitespace are dropped, but kept titles are not trimmed; the filter
            // runs once, when SearchManager copies the sequence into its list.
            var titles = File.ReadAllLines(args[0]).Where(title => title.Trim().Length > 0);
            var searchManager = new SearchManager(titles, args[1], title => Console.WriteLine($"opened {title}"));
            var viewModel = new SearchViewModel(searchManager);
            // A console program has no synchronization context, so the aggregator made here
            // captures none and handlers run inside Publish; the state printed next already shows
            // the opened panel.
            var visibilityChanged = EventContainer.EventInstance.EventAggregator.GetEvent<SearchDialogVisibilityChanged>();
            // Publishing true plays the host's part of opening the dialog, which makes the view
            // model load the recent picks.
            visibilityChanged.Publish(true);
            PrintState(viewModel);

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                switch (line)
                {
                    case ":next": Run(viewModel.NavigateToNextSearchResultCommand); break;
                    case ":prev": Run(viewModel.NavigateToPreviousSearchResultCommand); break;
                    // The selected result is the parameter; with nothing selected it is null,
                    // which the tests show steps to the first result instead of opening one.
                    case ":open": Run(viewModel.GoToSearchResultCommand, viewModel.SelectedSearchResult); break;
                    case ":close": Run(viewModel.CloseSearchCommand); break;
                    // Lets the panel be reopened after ":close" or after a pick has hidden it.
                    case ":show": visibilityChanged.Publish(true); break;
                    case ":clear": Run(viewModel.ClearLastSearchResultsCommand); break;
                    // Every other line, an empty one included, replaces the query and so reruns
                    // the live search.
                    default: viewModel.Query = line; break;
                }

                PrintState(viewModel);
            }
        }

        /// <summary>
        /// Runs the command only when it can execute, as the view's key bindings do.
        /// </summary>
        private static void Run(ICommand command, object parameter = null)
        {
            if (command.CanExecute(parameter))
            {
                command.Execute(parameter);
            }
        }

        private static void PrintState(SearchViewModel viewModel)
        {
            // Shows whether opening a result navigated to the metadata editor; NavigationManager
            // remembers the last module across the whole run.
            var isEditorCurrent = NavigationManager.Instance.IsCurrentModule(NavigationToViewEnum.MetadataEditor);
            Console.WriteLine($"[{(viewModel.IsVisible ? "shown" : "hidden")}] query \"{viewModel.Query}\", suggestion \"{viewModel.QuerySuggestion}\", "
                + $"{(viewModel.ShowRecentSearches ? "recent picks" : "matches")}, metadata editor {(isEditorCurrent ? "current" : "not current")}");

            foreach (var result in viewModel.Results)
            {
                // The selection is marked by comparing references, so only the very result object
                // held as SelectedSearchResult gets ">".
                Console.WriteLine($"  {(result == viewModel.SelectedSearchResult ? ">" : " ")} {result.Title}");
            }
        }
    }
}
