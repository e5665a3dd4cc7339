/*
 * Builds the main window and, when the logged-in user is a client, collapses the report, model,
 * slices, user and blocked-user tabs.
 */
using QuaviVan.Common;
using System.Windows;

namespace QuaviVan
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();

            if (Global.TYPE_USER_LOGIN == Global.TYPE_USER_CLIENT)
            {
                tabReport.Visibility = Visibility.Collapsed;
                tabModel.Visibility = Visibility.Collapsed;
                tabSlices.Visibility = Visibility.Collapsed;
                tabUser.Visibility = Visibility.Collapsed;
                tabUserBlocked.Visibility = Visibility.Collapsed;
            }
        }
    }
}
