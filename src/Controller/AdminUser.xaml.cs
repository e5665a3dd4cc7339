/*
 * Shows the unlocked users in a grid and lets an administrator add, edit or delete them.
 * loadControl reads the users from the model, fills the grid and resets the detail panel through
 * cleanDetail. Selecting a row copies that user's full record from listUser into the detail fields
 * and switches to edit mode. btnAdd clears the panel for a new user instead. btnSave validates the
 * fields, turns the password into an MD5 hex string and calls Models.User.save, and btnDelete
 * calls Models.User.delete after a Yes/No prompt; each success reloads the whole view.
 */
using QuaviVan.Common;
using QuaviVan.Models;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace QuaviVan.Controller
{
    public partial class AdminUser : UserControl
    {
        /// <summary>
        /// Number of months added to the current time to get the expiration date; it starts at the
        /// first period so it matches the combo's default index 0.
        /// </summary>
        public int timeExpiration = Global.TYPE_EXPIRATION_3;
        /// <summary>
        /// Type id passed to save, kept in step with the type combo by iTypeUser_SelectionChanged;
        /// it is 0 while no type is selected.
        /// </summary>
        public int idTypeUser = 0;

        /// <summary>
        /// Full records from the last load; the selection handler looks rows up here by idUser
        /// because the grid rows do not carry every field.
        /// </summary>
        IList<UserList> listUser = new List<UserList>();

        /// <summary>
        /// Flat row shape used both for the grid source and for the cached full records.
        /// </summary>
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

        public AdminUser()
        {
            InitializeComponent();

            loadControl();
        }

        private void title_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            loadControl();
        }

        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            refreshAdd();
        }

        /// <summary>
        /// Maps the combo position to a period: index 0 to the 3 constant, index 1 to the 6
        /// constant, and any other index to the 12 constant.
        /// </summary>
        private void iExpiration_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (iExpiration.SelectedItem != null)
            {
                if (iExpiration.SelectedIndex == 0)
                {
                    timeExpiration = Global.TYPE_EXPIRATION_3;
                }
                else if (iExpiration.SelectedIndex == 1)
                {
                    timeExpiration = Global.TYPE_EXPIRATION_6;
                }
                else
                {
                    timeExpiration = Global.TYPE_EXPIRATION_12;
                }

                // Both dates are taken from the current time whenever the period changes, so a new
                // user's dates reflect when the period was picked, not when Save is pressed.
                string vDtCreation, vDtExpiration;

                vDtCreation = DateTime.Now.ToString(Common.Global.FORMAT_DD_MM_YYYY_HH_mm_ss);
                vDtExpiration = DateTime.Now.AddMonths(timeExpiration).ToString(Common.Global.FORMAT_DD_MM_YYYY_HH_mm_ss);

                dtCreation.Text = vDtCreation;
                dtExpiration.Text = vDtExpiration;
            }
        }

        private void dtUser_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            Boolean vFind = false;

            DataGrid grid = (DataGrid)sender;
            // SelectedItem is null when the selection is cleared, for example when loadControl
            // replaces ItemsSource; casting null gives null, and the guard below skips the update.
            UserList selectedUser = (UserList)grid.SelectedItem;

            iTypeSave.Text = Global.TYPE_SAVE_EDIT.ToString();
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
                        // Password boxes are emptied, so an edit needs the password entered again
                        // because btnSave rejects an empty one.
                        vPassword.Password = string.Empty;
                        vPasswordConfirmation.Password = string.Empty;
                        dtCreation.Text = l.dtCreation;
                        dtExpiration.Text = l.dtExpiration;
                        // If the combo was on another entry, this raises
                        // iExpiration_SelectionChanged, which replaces the dates just loaded with
                        // now and now plus the first period.
                        iExpiration.SelectedIndex = 0;
                        // Selecting the type name raises iTypeUser_SelectionChanged, which updates
                        // idTypeUser for the save.
                        iTypeUser.SelectedValue = TypeUser.getvTypeUserById(l.idTypeUser);
                    }
                }

                if (vFind == true)
                {
                    gUserDetail.Visibility = Visibility.Visible;
                    gBtnDelete.Visibility = Visibility.Visible;
                }
                else
                {
                    gUserDetail.Visibility = Visibility.Collapsed;
                    gBtnDelete.Visibility = Visibility.Collapsed;
                }
            }
        }

        private void iTypeUser_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (iTypeUser.SelectedItem != null)
            {
                // If several types come back for the name, the loop keeps the id of the last one.
                foreach (Models.TypeUser l in Models.TypeUser.getByTypeUser(iTypeUser.SelectedItem.ToString()))
                {
                    idTypeUser = l.idTypeUser;
                }
            }
            else
            {
                idTypeUser = 0;
            }
        }

        public void loadControl()
        {
            cleanDetail();

            // ItemsSource is detached before listUser is rebuilt, so the grid never shows the old
            // list during the reload.
            dtUser.ItemsSource = null;

            listUser = new List<UserList>();

            foreach (Models.User s in Models.User.getUnlocked())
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

            // Grid rows copy only the displayed fields, leaving idTypeUser and iTried at 0; the
            // selection handler reads those from listUser.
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
            idUser.Text = "0";
            vUser.Text = string.Empty;
            vPassword.Password = string.Empty;
            vPasswordConfirmation.Password = string.Empty;
            dtCreation.Text = string.Empty;
            dtExpiration.Text = string.Empty;
            iTypeSave.Text = string.Empty;
            vError.Text = string.Empty;
            // Passing through -1 before 0 makes sure SelectionChanged fires even when the index
            // was already 0, so the handler recomputes both dates; the -1 step arrives with a null
            // item, which the handler ignores.
            iExpiration.SelectedIndex = -1;
            iExpiration.SelectedValue = Global.TEXT_TYPE_EXPIRATION_3;
            iExpiration.SelectedIndex = 0;

            string vTypeUser = string.Empty;

            int i = 0;
            // Clearing the items drops the selection, so the handler sets idTypeUser to 0 until
            // the first type is selected below.
            iTypeUser.Items.Clear();
            foreach (Models.TypeUser t in Models.TypeUser.getClientAdmin())
            {
                if (i == 0) vTypeUser = t.vTypeUser;
                iTypeUser.Items.Add(t.vTypeUser);
                i++;
            }
            // If getClientAdmin returns nothing, vTypeUser stays empty, nothing is selected and
            // idTypeUser stays 0.
            iTypeUser.SelectedValue = vTypeUser;
        }

        public void refreshAdd()
        {
            cleanDetail();
            // Add mode: cleanDetail has left idUser at "0" and iTypeSave empty, and the delete
            // button is hidden.
            gUserDetail.Visibility = Visibility.Visible;
            gBtnDelete.Visibility = Visibility.Collapsed;
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            Boolean vValid = true;
            bool vUpperCase = Regex.IsMatch(vPassword.Password, @"[A-Z]");
            bool vLowerCase = Regex.IsMatch(vPassword.Password, @"[a-z]");
            bool vNumber = Regex.IsMatch(vPassword.Password, @"[0-9]");

            // Only the first failing check sets vError. For example "abcdefghi1" passes the length
            // check (10 characters) but fails the next one for lacking an uppercase letter, while
            // "Abcdefghi1" passes both.
            if (vUser.Text == string.Empty)
            {
                vError.Text = Global.ERROR_EMAIL;
                vValid = false;
            }
            else if (vPassword.Password == string.Empty)
            {
                vError.Text = Global.ERROR_PASSWORD;
                vValid = false;
            }
            else if (vPassword.Password.Length < 10)
            {
                vError.Text = Global.ERROR_PASSWORD_LENGTH;
                vValid = false;
            }
            else if (!vUpperCase || (!vLowerCase || !vNumber))
            {
                vError.Text = Global.ERROR_PASSWORD_VALID;
                vValid = false;
            }
             else if (vPasswordConfirmation.Password == string.Empty)
            {
                vError.Text = Global.ERROR_PASSWORD_CONFIRMATION;
                vValid = false;
            }
            else if (vPassword.Password != vPasswordConfirmation.Password)
            {
                vError.Text = Global.ERROR_MATCH_PASSWORD;
                vValid = false;
            }

            if (vValid)
            {
                // If a user with this name already exists, its id replaces the one in the panel,
                // so saving that name updates the existing record instead of creating another.
                foreach (Models.User u in Models.User.getByName(vUser.Text)) idUser.Text = u.idUser.ToString();

                string vEncryp = MD5Hash(vPassword.Password);

                // idUser.Text only ever holds digits set by this class, so int.Parse does not meet
                // free text here; the attempt count and status are reset to their default
                // constants on every save.
                vValid = Models.User.save(int.Parse(idUser.Text), idTypeUser, vUser.Text, vEncryp, Global.TRIED_DEFAULT, dtCreation.Text, dtExpiration.Text, Common.Global.STATUS_USER_OK);
                if (vValid)
                    loadControl();
                else
                    vError.Text = Global.ERROR_SAVE;
            }
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult result = MessageBox.Show("¿" + Global.TEXT_ALERT_DELETE_USER + " " + vUser.Text + "?", vUser.Text, MessageBoxButton.YesNo);
            switch (result)
            {
                case MessageBoxResult.Yes:
                    Boolean vValid = true;

                    // idUser.Text is "0" after cleanDetail rather than empty, so the empty check
                    // only matters if the field is cleared some other way.
                    if (idUser.Text != string.Empty) vValid = Models.User.delete(int.Parse(idUser.Text));

                    if (vValid)
                        loadControl();
                    else
                        vError.Text = Global.ERROR_SAVE;
                    break;

                case MessageBoxResult.No:
                    break;
            }
        }

        /// <summary>
        /// Hashes the UTF-8 bytes of the input and writes each of the 16 bytes as two lowercase hex
        /// digits, for example byte 10 becomes "0a", giving a 32-character string.
        /// </summary>
        public static string MD5Hash(string input)
        {
            StringBuilder hash = new StringBuilder();
            MD5CryptoServiceProvider md5provider = new MD5CryptoServiceProvider();
            byte[] bytes = md5provider.ComputeHash(new UTF8Encoding().GetBytes(input));

            for (int i = 0; i < bytes.Length; i++)
            {
                hash.Append(bytes[i].ToString("x2"));
            }
            return hash.ToString();
        }
    }
}
