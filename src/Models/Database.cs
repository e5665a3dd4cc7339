/*
 * Builds the SQLite database: opening a connection to Global.DATABASE makes the file, and the text
 * of Global.DATABASE_SCRIPT runs as one command. Returns true on success; on any error it shows
 * the message and deletes the file.
 */
using QuaviVan.Common;
using System;
using System.Data.SQLite;
using System.IO;
using System.Windows;

namespace QuaviVan.Models
{
    public class Database
    {
        public static bool create()
        {
            bool flag = false;
            using SQLiteConnection myConnection = new SQLiteConnection("Data Source=" + Global.DATABASE + ";");
            // Opened outside the try, so a failure to open is thrown to the caller, not returned
            // as false.
            myConnection.Open();
            try
            {
                using SQLiteCommand cmd = myConnection.CreateCommand();
                cmd.CommandText = File.ReadAllText(Global.DATABASE_SCRIPT);
                cmd.ExecuteNonQuery();
                flag = true;
                return flag;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "", MessageBoxButton.OK);
                // Opening the connection made the file: remove it, so that the next start runs the script again.
                myConnection.Close();
                File.Delete(Global.DATABASE);
                return flag;
            }
        }
    }
}
