/*
 * Validates the login form and either opens MainWindow or shows an error. The checks run in order:
 * empty fields, blocked status, a match against the MD5 hash of the password, then expiration. A
 * wrong password counts an attempt and blocks the user at the limit.
 */
using QuaviVan.Common;
using QuaviVan.Controller;
using QuaviVan.Models;
using System;
using System.Windows;

namespace QuaviVan
{
    public partial class Login : Window
    {
        public Login()
        {
            InitializeComponent();
            vUser.Focus();
        }

        private void btnLogin_Click(object sender, RoutedEventArgs e)
        {
            vError.Text = string.Empty;

            if (vUser.Text == string.Empty)
            {
                vError.Text = Global.ERROR_EMAIL;
            }
            else if (vPassword.Password == string.Empty)
            {
                vError.Text = Global.ERROR_PASSWORD;
            }
            else if (User.getStatus(vUser.Text) == Global.STATUS_USER_STANDBAY)
            {
                vError.Text = Global.ERROR_USER_BLOCKED;
            }
            else if (User.login(vUser.Text, AdminUser.MD5Hash(vPassword.Password)))
            {
                // Expiration is checked only after a correct password. An expired user is blocked
                // and not let in.
                DateTime dtExpiration = DateTime.ParseExact(User.getExpiration(vUser.Text), Global.FORMAT_DD_MM_YYYY_HH_mm_ss, null);
                if (dtExpiration < DateTime.Now)
                {
                    User.blocked(vUser.Text);
                    vError.Text = Global.ERROR_USER_EXPIRED;
                }
                else
                {
                    User.cleanITried(vUser.Text);
                    new MainWindow().Show();
                    Close();
                }
            }
            else
            {
                User.updateITried(vUser.Text);
                // The count is read after it is incremented, so the comparison includes the
                // attempt that just failed.
                if (User.getTriedByUser(vUser.Text) >= Global.TRIED_MAX)
                    User.blocked(vUser.Text);
                vError.Text = Global.ERROR_LOGIN;
            }
        }
    }
}
