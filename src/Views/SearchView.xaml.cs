/*
 * Code-behind for the search view; its constructor only loads the XAML through
 * InitializeComponent.
 */
using System.Windows.Controls;
using Sydalin.DAM.Search.ViewModels;

namespace Sydalin.DAM.Search.Views
{
    public partial class SearchView : UserControl
    {
        public SearchView()
        {
            InitializeComponent();
        }
    }
}
