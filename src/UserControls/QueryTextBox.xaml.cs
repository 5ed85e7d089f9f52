/*
 * A TextBox for the search query that also carries bindable info text, a completion suggestion and
 * a clear-button flag for its template, and a command that empties the text. It also moves
 * keyboard focus: into the box when it becomes visible, and to its parent when it is hidden.
 */
using System.Windows;
using System.Windows.Input;
using Common.MVVM.Helper;
using Prism.Commands;

namespace Sydalin.DAM.Search.UserControls
{
    public class QueryTextBox : System.Windows.Controls.TextBox
    {
        #region DEPENDENCY PROPERTIES
        /// <summary>
        /// The two string properties default to empty strings, so template bindings start with text
        /// rather than null.
        /// </summary>
        public static DependencyProperty AdditionalInfoProperty = DependencyProperty.Register(nameof(AdditionalInfo), typeof(string), typeof(QueryTextBox), new PropertyMetadata(string.Empty));
        public static DependencyProperty QuerySuggestionProperty = DependencyProperty.Register(nameof(QuerySuggestion), typeof(string), typeof(QueryTextBox), new PropertyMetadata(string.Empty));
        public static DependencyProperty ShowClearButtonProperty = DependencyProperty.Register(nameof(ShowClearButton), typeof(bool), typeof(QueryTextBox), new PropertyMetadata(false));
        /// <summary>
        /// The default is null, but the constructor gives each instance its own command.
        /// </summary>
        public static DependencyProperty ClearSearchQueryCommandProperty = DependencyProperty.Register(nameof(ClearSearchQueryCommand), typeof(ICommand), typeof(QueryTextBox), new FrameworkPropertyMetadata(null));
        #endregion

        #region PROPERTIES
        /// <summary>
        /// Gets or sets some info text
        /// </summary>
        public string AdditionalInfo
        {
            get => (string)GetValue(AdditionalInfoProperty);
            set => SetValue(AdditionalInfoProperty, value);
        }

        /// <summary>
        /// Gets or sets how user can complete query
        /// </summary>
        public string QuerySuggestion
        {
            get => (string)GetValue(QuerySuggestionProperty);
            set => SetValue(QuerySuggestionProperty, value);
        }

        /// <summary>
        /// Gets or sets whether to show clear button
        /// </summary>
        public bool ShowClearButton
        {
            get => (bool)GetValue(ShowClearButtonProperty);
            set => SetValue(ShowClearButtonProperty, value);
        }

        /// <summary>
        /// Gets or sets command to clear query
        /// </summary>
        public ICommand ClearSearchQueryCommand
        {
            get => (ICommand)GetValue(ClearSearchQueryCommandProperty);
            // The CLR setter is private, so this wrapper is assigned only in the constructor.
            private set => SetValue(ClearSearchQueryCommandProperty, value);
        }
        #endregion

        #region CONSTRUCTOR
        public QueryTextBox()
        {
            // Focus follows visibility, so showing the control is enough to start typing into it.
            IsVisibleChanged += QueryTextBox_IsVisibleChanged;
            ClearSearchQueryCommand = new DelegateCommand(ClearText);
        }
        #endregion

        #region PRIVATE
        private void QueryTextBox_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (IsVisible)
            {
                Keyboard.Focus(this);
            }
            else
            {
                // Parent is cast directly, so a parent that is not a FrameworkElement makes this
                // cast throw.
                UIHelper.SetFocusOnParent((FrameworkElement)Parent);
            }
        }

        private void ClearText()
        {
            // Assigning Text raises the normal text-change notifications, so any binding on Text
            // receives the empty value.
            Text = string.Empty;
        }
        #endregion
    }
}
