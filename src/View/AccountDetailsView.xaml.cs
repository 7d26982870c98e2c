/*
 * Code-behind for the account details control. A column header click sorts the "userlogs" list by
 * that header's text. Clicking the same header again flips the direction, and the arrow template
 * moves to the clicked header. Selecting a character converts it with CharacterHelper and stores
 * it on the UserRecordViewModel in DataContext.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Neocron.Pegasus.Data.Dto;
using NeocronSuite.Plugins.AccountManagement.Helper;
using NeocronSuite.Plugins.AccountManagement.ViewModel;

namespace NeocronSuite.Plugins.AccountManagement.View
{
    /// <summary>
    /// Interaction logic for AccountDetailsView.xaml
    /// </summary>
    public partial class AccountDetailsView : UserControl
    {
        
        /// <summary>
        /// Together with _lastDirection, remembers the last sort so a repeat click on the same
        /// header can flip the order.
        /// </summary>
        private GridViewColumnHeader _lastHeader;
        private ListSortDirection _lastDirection;

        public AccountDetailsView()
        {
            // AccountStateColors.Init runs before InitializeComponent, so whatever it prepares is
            // ready when the XAML loads.
            AccountStateColors.Init();
            InitializeComponent();
        }

        private void GridViewColumnHeader_OnClick(object sender, RoutedEventArgs e)
        {
            var headerClicked = e.OriginalSource as GridViewColumnHeader;
            
            // Clicks on the padding header, the filler area to the right of the last column, are
            // ignored.
            if (headerClicked != null && headerClicked.Role != GridViewColumnHeaderRole.Padding)
            {
                ListSortDirection direction;
                // A newly clicked header always starts descending. Clicking it again goes to
                // ascending, and a third click goes back to descending.
                if (headerClicked != _lastHeader)
                {
                    direction = ListSortDirection.Descending;
                }
                else
                {
                    direction = _lastDirection == ListSortDirection.Descending ? ListSortDirection.Ascending : ListSortDirection.Descending;
                }
                
                // The header text is used as the sort property name, so each header must match a
                // property of the log items.
                var header = headerClicked.Column.Header as string;
                Sort(header, direction);

                if (direction == ListSortDirection.Ascending)
                {
                    headerClicked.Column.HeaderTemplate =
                        Resources["HeaderTemplateArrowUp"] as DataTemplate;
                }
                else
                {
                    headerClicked.Column.HeaderTemplate =
                        Resources["HeaderTemplateArrowDown"] as DataTemplate;
                }

                // Remove arrow from previously sorted header
                if (_lastHeader != null && _lastHeader != headerClicked)
                {
                    // Only the clicked header keeps an arrow, because the previous header's
                    // template is cleared here.
                    _lastHeader.Column.HeaderTemplate = null;
                }


                _lastHeader = headerClicked;
                _lastDirection = direction;
            }
        }
        /// <summary>
        /// The selected character becomes the record's character record, with its clan.
        /// </summary>
        private void Characters_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (DataContext is UserRecordViewModel record && characters.SelectedItem is Character character)
            {
                record.SelectedCharacterRecord = CharacterHelper.ConvertToCharacterRecord(character);
            }
        }

        private void Sort(string sortBy, ListSortDirection direction)
        {
            // Does nothing if no element named "userlogs" is found.
            if (this.FindName("userlogs") is ListView listView)
            {
                var dataView = CollectionViewSource.GetDefaultView(listView.ItemsSource);

                // Clearing first means the sort is always on a single column, replacing any
                // earlier sort.
                dataView.SortDescriptions.Clear();
                dataView.SortDescriptions.Add(new SortDescription(sortBy, direction));
                dataView.Refresh();
            }
        }

    }
}
