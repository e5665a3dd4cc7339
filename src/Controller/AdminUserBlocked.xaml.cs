/*
 * Lists the locked users in a grid and lets an administrator unlock one after confirming.
 * loadControl reads the locked users, caches their full records in listUser, fills the grid and
 * clears the detail panel. Selecting a row copies that user's name and dates from the cache into
 * the panel. btnSave asks for a Yes/No confirmation, unlocks the user by name through
 * Models.User.unblocked and reloads the list on success.
 */
using QuaviVan.Common;
using QuaviVan.Models;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace QuaviVan.Controller
{
    public partial class AdminUserBlocked : UserControl
    {
        public int timeExpiration = Global.TYPE_EXPIRATION_3;
        public int idTypeUser = 0;

        /// <summary>
        /// Full records from the last load, searched by idUser when a row is selected.
        /// </summary>
        IList<UserList> listUser = new List<UserList>();

        public class UserList
        {
            public int idUser { get; set; }
            public int idTypeUser { get; set; }
            public string vTypeUser { get; set; }
            public string vUser { get; set; }
            public string vPassword { get; set; }
            public int iTried { get; set; }
            public string dtCreation { get; set; }
            public string dtExpiration { get; set; }
        }

        public AdminUserBlocked()
        {
            InitializeComponent();

            loadControl();
        }

        private void title_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            loadControl();
        }

        private void dtUser_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            Boolean vFind = false;

            DataGrid grid = (DataGrid)sender;
            // The selection becomes null when loadControl resets ItemsSource, and the null guard
            // below skips the update in that case.
            UserList selectedUser = (UserList)grid.SelectedItem;

            vError.Text = string.Empty;

            if (selectedUser != null)
            {
                foreach (UserList l in listUser)
                {
                    if (l.idUser == selectedUser.idUser)
                    {
                        vFind = true;
                        idUser.Text = l.idUser.ToString();
                        vUser.Text = l.vUser;
                        dtCreation.Text = l.dtCreation;
                        dtExpiration.Text = l.dtExpiration;
                    }
                }

                // The panel is shown only when the selected id is found in the cached list.
                if (vFind == true)
                    gUserDetail.Visibility = Visibility.Visible;
                else
                    gUserDetail.Visibility = Visibility.Collapsed;
            }
        }

        public void loadControl()
        {
            cleanDetail();

            dtUser.ItemsSource = null;

            // Rebuilt on every load from Models.User.getlocked, so users unlocked since the last
            // load drop out of the grid.
            listUser = new List<UserList>();

            foreach (Models.User s in Models.User.getlocked())
            {
                string vTypeUser = TypeUser.getvTypeUserById(s.idTypeUser);

                UserList u = new UserList();
                u.idUser = s.idUser;
                u.idTypeUser = s.idTypeUser;
                u.vTypeUser = vTypeUser;
                u.vUser = s.vUser;
                u.vPassword = s.vPassword;
                u.iTried = s.iTried;
                u.dtCreation = s.dtCreation;
                u.dtExpiration = s.dtExpiration;
                listUser.Add(u);
            }

            // Grid rows copy only the displayed fields; the selection handler reads the others
            // from listUser.
            List<UserList> data = new List<UserList>();
            foreach (UserList s in listUser)
            {
                data.Add(new UserList()
                {
                    idUser = s.idUser,
                    vTypeUser = s.vTypeUser,
                    vUser = s.vUser,
                    vPassword = s.vPassword,
                    dtCreation = s.dtCreation,
                    dtExpiration = s.dtExpiration
                });
            }

            dtUser.ItemsSource = data;
        }

        public void cleanDetail()
        {
            gUserDetail.Visibility = Visibility.Collapsed;
            // cleanDetail resets the panel; an id of "0" and an empty name mean no user is chosen.
            idUser.Text = "0";
            vUser.Text = string.Empty;
            dtCreation.Text = string.Empty;
            dtExpiration.Text = string.Empty;
            vError.Text = string.Empty;
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // The prompt begins with an inverted question mark and uses the selected user name
            // both in the message and as the dialog title.
            MessageBoxResult result = MessageBox.Show("¿" + Global.TEXT_ALERT_USER_UNLOCKED + " " + vUser.Text + "?", vUser.Text, MessageBoxButton.YesNo);
            switch (result)
            {
                case MessageBoxResult.Yes:
                    // The unlock is keyed on the user name shown in the panel, not on idUser; a
                    // failure leaves the list as it is and shows the save error.
                    Boolean vValid = Models.User.unblocked(vUser.Text);
                    if (vValid)
                        loadControl();
                    else
                        vError.Text = Global.ERROR_SAVE;
                    break;

                case MessageBoxResult.No:
                    break;
            }
        }
    }
}
