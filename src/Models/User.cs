/*
 * Reads and writes rows of the user table (Global.TABLE_USER) in the SQLite file named by
 * Global.DATABASE, and maps each row to a User object. Every static method opens its own
 * connection and runs one query or update; the multi-step updaters chain several of these. Errors
 * thrown inside a try are shown in a message box, and the method then returns its default or
 * partly built value instead of throwing. login is the one method that writes shared state: it
 * stores the matched user's id and type in Global for the rest of the application. updateITried,
 * blocked, unblocked and cleanITried first check existUser, then change iTried, iStatus or
 * dtExpiration for that vUser.
 */
using System;
using System.Collections.Generic;
using QuaviVan.Common;
using System.Data.SQLite;
using System.Windows;

namespace QuaviVan.Models
{
    /// <summary>
    /// In-memory copy of one user row; property names match the column names read by the query
    /// methods below.
    /// </summary>
    public class User
    {
        public int idUser { get; set; }
        public int idTypeUser { get; set; }
        public string vUser { get; set; }
        public string vPassword { get; set; }
        public int iTried { get; set; }
        /// <summary>
        /// Dates are kept as text exactly as stored, so comparing them requires parsing with the
        /// format they were written in (unblocked writes Global.FORMAT_DD_MM_YYYY_HH_mm_ss).
        /// </summary>
        public string dtCreation { get; set; }
        public string dtExpiration { get; set; }
        public int iStatus { get; set; }

        /// <summary>
        /// Plain field-by-field copy with no checks; the query methods pass values parsed from each
        /// column in this argument order.
        /// </summary>
        public User(int idUser, int idTypeUser, string vUser, string vPassword, int iTried, string dtCreation, string dtExpiration, int iStatus)
        {
            this.idUser = idUser;
            this.idTypeUser = idTypeUser;
            this.vUser = vUser;
            this.vPassword = vPassword;
            this.iTried = iTried;
            this.dtCreation = dtCreation;
            this.dtExpiration = dtExpiration;
            this.iStatus = iStatus;
        }

        /// <summary>
        /// Returns true when a row has this exact vUser and vPassword and its iStatus equals
        /// Global.STATUS_USER_OK; rows with any other status never match, whatever the password.
        /// </summary>
        public static bool login(string vUser, string vPassword)
        {
            bool result = false;
            int idTypeUser = 0;
            int idUser = 0;
            // Opened before the try, so a failure to open propagates to the caller instead of
            // reaching the message box; the finally block closes it once the try has been entered.
            SQLiteConnection conn = new SQLiteConnection("Data Source=" + Global.DATABASE + ";");
            conn.Open();
            try
            {
                // The user-supplied name and password are bound as parameters, while the status
                // constant is concatenated into the SQL text.
                string sql = "SELECT * FROM " + Global.TABLE_USER + " WHERE vUser=@vUser AND vPassword = @vPassword AND iStatus = "+ Global.STATUS_USER_OK ;
                using SQLiteCommand cmd = new SQLiteCommand(sql, conn);
                cmd.Parameters.AddWithValue("@vUser", vUser);
                cmd.Parameters.AddWithValue("@vPassword", vPassword);
                using SQLiteDataReader reader = cmd.ExecuteReader();
                // If several rows match, the last one read supplies idUser and idTypeUser.
                while (reader.Read())
                {
                    result = true;
                    idUser = int.Parse(reader["idUser"].ToString());                                        
                    idTypeUser = int.Parse(reader["idTypeUser"].ToString());
                }
                // Written on every call that gets this far, so a failed login resets both Global
                // fields to 0 rather than keeping a previous user's values; if an exception occurs
                // before this point they are left unchanged.
                Global.TYPE_USER_LOGIN = idTypeUser;
                Global.ID_USER_LOGIN = idUser;
                return result;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "", MessageBoxButton.OK);
                return result;
            }
            finally
            {
                conn.Close();
            }
        }
        /// <summary>
        /// Every row of the table, unfiltered; an empty table gives an empty list.
        /// </summary>
        public static List<User> getAll()
        {
            List<User> users = new List<User>();
            using SQLiteConnection conn = new SQLiteConnection("Data Source=" + Global.DATABASE + ";");
            conn.Open();
            try
            {
                string sql = "SELECT * FROM " + Global.TABLE_USER + ";";
                using SQLiteCommand cmd = new SQLiteCommand(sql, conn);
                using SQLiteDataReader reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    // int.Parse on ToString means a NULL or non-numeric value in any numeric
                    // column throws (DBNull converts to an empty string); the catch then returns
                    // the rows added before the failing one.
                    users.Add(new User(int.Parse(reader["idUser"].ToString()), int.Parse(reader["idTypeUser"].ToString()), reader["vUser"].ToString(), reader["vPassword"].ToString(), int.Parse(reader["iTried"].ToString()), reader["dtCreation"].ToString(), reader["dtExpiration"].ToString(), int.Parse(reader["iStatus"].ToString())));
                }
                return users;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "", MessageBoxButton.OK);
                return users;
            }
        }

        /// <summary>
        /// Users whose iStatus is Global.STATUS_USER_OK and whose idTypeUser is strictly below
        /// Global.TYPE_USER_TI; a row with a type equal to that constant is excluded.
        /// </summary>
        public static List<User> getUnlocked()
        {
            List<User> users = new List<User>();
            using SQLiteConnection conn = new SQLiteConnection("Data Source=" + Global.DATABASE + ";");
            conn.Open();
            try
            {
                // Both constants are concatenated into the SQL text; no parameters are used.
                string sql = "SELECT * FROM " + Global.TABLE_USER + " WHERE  iStatus = " + Global.STATUS_USER_OK + " AND idTypeUser < " + Global.TYPE_USER_TI + ";";
                using SQLiteCommand cmd = new SQLiteCommand(sql, conn);
                using SQLiteDataReader reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    users.Add(new User(int.Parse(reader["idUser"].ToString()), int.Parse(reader["idTypeUser"].ToString()), reader["vUser"].ToString(), reader["vPassword"].ToString(), int.Parse(reader["iTried"].ToString()), reader["dtCreation"].ToString(), reader["dtExpiration"].ToString(), int.Parse(reader["iStatus"].ToString())));
                }
                return users;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "", MessageBoxButton.OK);
                return users;
            }
        }

        /// <summary>
        /// Users whose iStatus equals Global.STATUS_USER_STANDBAY, the value that blocked writes.
        /// </summary>
        public static List<User> getlocked()
        {
            List<User> users = new List<User>();
            using SQLiteConnection conn = new SQLiteConnection("Data Source=" + Global.DATABASE + ";");
            conn.Open();
            try
            {
                string sql = "SELECT * FROM " + Global.TABLE_USER + " WHERE  iStatus = " + Global.STATUS_USER_STANDBAY + ";";
                using SQLiteCommand cmd = new SQLiteCommand(sql, conn);
                using SQLiteDataReader reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    users.Add(new User(int.Parse(reader["idUser"].ToString()), int.Parse(reader["idTypeUser"].ToString()), reader["vUser"].ToString(), reader["vPassword"].ToString(), int.Parse(reader["iTried"].ToString()), reader["dtCreation"].ToString(), reader["dtExpiration"].ToString(), int.Parse(reader["iStatus"].ToString())));
                }
                return users;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "", MessageBoxButton.OK);
                return users;
            }
        }

        /// <summary>
        /// Exact, case-sensitive match on vUser under SQLite's default comparison; returns a list,
        /// so duplicate names all come back and a missing name gives an empty list.
        /// </summary>
        public static List<User> getByName(string vUser)
        {
            List<User> users = new List<User>();
            using SQLiteConnection conn = new SQLiteConnection("Data Source=" + Global.DATABASE + ";");
            conn.Open();
            try
            {
                string sql = "SELECT * FROM " + Global.TABLE_USER + " WHERE vUser = @vUser;";
                using SQLiteCommand cmd = new SQLiteCommand(sql, conn);
                cmd.Parameters.AddWithValue("@vUser", vUser);
                using SQLiteDataReader reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    users.Add(new User(int.Parse(reader["idUser"].ToString()), int.Parse(reader["idTypeUser"].ToString()), reader["vUser"].ToString(), reader["vPassword"].ToString(), int.Parse(reader["iTried"].ToString()), reader["dtCreation"].ToString(), reader["dtExpiration"].ToString(), int.Parse(reader["iStatus"].ToString())));
                }
                return users;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "", MessageBoxButton.OK);
                return users;
            }
        }

        /// <summary>
        /// True when at least one row has this vUser; the loop only sets the flag, so the row
        /// contents are never read.
        /// </summary>
        public static bool existUser(string vUser)
        {
            bool result = false;
            using SQLiteConnection conn = new SQLiteConnection("Data Source=" + Global.DATABASE + ";");
            conn.Open();
            try
            {
                string sql = "SELECT * FROM " + Global.TABLE_USER + " WHERE vUser = @vUser;";
                using SQLiteCommand cmd = new SQLiteCommand(sql, conn);
                cmd.Parameters.AddWithValue("@vUser", vUser);
                using SQLiteDataReader reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    result = true;
                }
                return result;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "", MessageBoxButton.OK);
                return result;
            }
        }

        /// <summary>
        /// Returns the stored iTried for vUser, or 0 when no row matches, so a missing user and a
        /// user with zero tries give the same result.
        /// </summary>
        public static int getTriedByUser(string vUser)
        {
            int tried = 0;
            using SQLiteConnection conn = new SQLiteConnection("Data Source=" + Global.DATABASE + ";");
            conn.Open();
            try
            {
                string sql = "SELECT * FROM " + Global.TABLE_USER + " WHERE vUser = @vUser;";
                using SQLiteCommand cmd = new SQLiteCommand(sql, conn);
                cmd.Parameters.AddWithValue("@vUser", vUser);
                using SQLiteDataReader reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    // With duplicate names, the last row read wins.
                    tried =int.Parse(reader["iTried"].ToString());
                }
                return tried;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "", MessageBoxButton.OK);
                return tried;
            }
        }

        /// <summary>
        /// Returns the vUser of the row with this id, or an empty string when none exists; the id
        /// is an int, so concatenating it into the SQL cannot add anything but digits and a minus
        /// sign.
        /// </summary>
        public static string getById(int idUser)
        {
            string result = string.Empty;
            using SQLiteConnection conn = new SQLiteConnection("Data Source=" + Global.DATABASE + ";");
            conn.Open();
            try
            {
                string sql = "SELECT * FROM " + Global.TABLE_USER + " WHERE idUser = " + idUser + ";";
                using SQLiteCommand cmd = new SQLiteCommand(sql, conn);
                using SQLiteDataReader reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    result = reader["vUser"].ToString();
                }
                return result;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "", MessageBoxButton.OK);
                return result;
            }
        }
        /// <summary>
        /// Upserts by id: idUser greater than 0 rewrites every column of that row; 0 or less
        /// inserts a new row.
        /// </summary>
        public static bool save(int idUser, int idTypeUser, string vUser, string vPassword, int iTried, string dtCreation, string dtExpiration, int iStatus)
        {
            bool result = false;
            using SQLiteConnection conn = new SQLiteConnection("Data Source=" + Global.DATABASE + ";");
            conn.Open();
            try
            {
                using SQLiteCommand cmd = conn.CreateCommand();
                // The UPDATE matches by idUser only, so an id with no row changes nothing, yet the
                // method still returns true because the affected-row count from ExecuteNonQuery is
                // ignored.
                if (idUser > 0)
                {
                    cmd.CommandText = " UPDATE " + Global.TABLE_USER + " SET idTypeUser = " + idTypeUser + ", vUser = @vUser, vPassword = @vPassword, iTried = " + iTried + ", dtCreation = @dtCreation, dtExpiration = @dtExpiration, iStatus = " + iStatus + " WHERE idUser = " + idUser + ";";
                }
                else
                {
                    // idUser is left out of the column list, so the new row's id comes from the
                    // table definition, and this method does not return it.
                    cmd.CommandText = "INSERT INTO " + Global.TABLE_USER + " (idTypeUser, vUser, vPassword,iTried,dtCreation,dtExpiration,iStatus) VALUES(" + idTypeUser + ", @vUser, @vPassword, " + iTried + ", @dtCreation, @dtExpiration," + iStatus + ");";
                }
                // Both command texts use the same four names, so binding after choosing the text
                // works for either branch; the int values are already inside the SQL text.
                cmd.Parameters.AddWithValue("@vUser", vUser);
                cmd.Parameters.AddWithValue("@vPassword", vPassword);
                cmd.Parameters.AddWithValue("@dtCreation", dtCreation);
                cmd.Parameters.AddWithValue("@dtExpiration", dtExpiration);
                cmd.ExecuteNonQuery();
                result = true;
                return result;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "", MessageBoxButton.OK);
                return result;
            }
        }
        /// <summary>
        /// Returns true whenever the DELETE runs without error, including when no row had this id.
        /// </summary>
        public static bool delete(int idUser)
        {
            bool result = false;
            using SQLiteConnection conn = new SQLiteConnection("Data Source=" + Global.DATABASE + ";");
            conn.Open();
            try
            {
                using SQLiteCommand cmd = conn.CreateCommand();
                cmd.CommandText = "DELETE FROM " + Global.TABLE_USER + " WHERE idUser = " + idUser + ";";
                cmd.ExecuteNonQuery();
                result = true;
                return result;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "", MessageBoxButton.OK);
                return result;
            }
        }

        /// <summary>
        /// Adds one to iTried for vUser; returns false without writing when the name is unknown.
        /// </summary>
        public static bool updateITried(string vUser)
        {
            bool result = false;
            // Unlike the query methods, the connection here is opened inside the try, so open
            // failures, including those thrown by existUser and getTriedByUser, end in the message
            // box and return false.
            try
            {
                bool existUser = User.existUser(vUser);
                if (existUser)
                {
                    // The count is read and written back as two separate statements on separate
                    // connections. For example, a stored value of 2 becomes 3 and is written as a
                    // literal, so a change to iTried between the read and the write is
                    // overwritten.
                    int tried = User.getTriedByUser(vUser);
                    tried++;
                    using SQLiteConnection conn = new SQLiteConnection("Data Source=" + Global.DATABASE + ";");
                    conn.Open();
                    using SQLiteCommand cmd = conn.CreateCommand();
                    // The WHERE clause matches by name, so every row sharing this vUser receives
                    // the same new count.
                    cmd.CommandText = " UPDATE " + Global.TABLE_USER + " SET iTried = " + tried + " WHERE vUser = @vUser;";
                    cmd.Parameters.AddWithValue("@vUser", vUser);
                    cmd.ExecuteNonQuery();
                    result = true;
                    

                }
                return result;
               
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "", MessageBoxButton.OK);
                return result;
            }
        }

        /// <summary>
        /// Sets iStatus to Global.STATUS_USER_STANDBAY for vUser, which keeps the user out of login
        /// and getUnlocked and puts them in getlocked; iTried and dtExpiration are left as they
        /// are.
        /// </summary>
        public static bool blocked(string vUser)
        {
            bool result = false;
            try
            {
                bool existUser = User.existUser(vUser);
                if (existUser)
                {
                    int tried = User.getTriedByUser(vUser);
                    tried++;
                    using SQLiteConnection conn = new SQLiteConnection("Data Source=" + Global.DATABASE + ";");
                    conn.Open();
                    using SQLiteCommand cmd = conn.CreateCommand();
                    cmd.CommandText = " UPDATE " + Global.TABLE_USER + " SET iStatus = " + Global.STATUS_USER_STANDBAY + " WHERE vUser = @vUser;";
                    cmd.Parameters.AddWithValue("@vUser", vUser);
                    cmd.ExecuteNonQuery();
                    result = true;
                }
                return result;

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "", MessageBoxButton.OK);
                return result;
            }
        }


        /// <summary>
        /// Sets iStatus back to Global.STATUS_USER_OK and sets dtExpiration to now plus
        /// Global.TYPE_EXPIRATION_3 months; iTried is not reset here, which cleanITried does.
        /// </summary>
        public static bool unblocked(string vUser)
        {
            bool result = false;
            string fecha;
            DateTime now = DateTime.Now;
            // AddMonths keeps the time of day and clamps the day to the end of the target month,
            // so adding one month to 31 March gives 30 April.
            now = now.AddMonths(Global.TYPE_EXPIRATION_3);
            // This format string is the text shape getExpiration later returns to callers.
            fecha = now.ToString(Global.FORMAT_DD_MM_YYYY_HH_mm_ss);
            try
            {
                bool existUser = User.existUser(vUser);
                if (existUser)
                {
                    int tried = User.getTriedByUser(vUser);
                    tried++;
                    SQLiteConnection conn = new SQLiteConnection("Data Source=" + Global.DATABASE + ";");
                    conn.Open();
                    SQLiteCommand cmd = conn.CreateCommand();
                    // The date is placed in quotes inside the SQL text rather than bound, so it is
                    // stored as text in the format produced above.
                    cmd.CommandText = " UPDATE " + Global.TABLE_USER + " SET iStatus = " + Global.STATUS_USER_OK + ", dtExpiration = '" + fecha + "' WHERE vUser = @vUser;";
                    cmd.Parameters.AddWithValue("@vUser", vUser);
                    cmd.ExecuteNonQuery();
                    result = true;

                }
                return result;


            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "", MessageBoxButton.OK);
                return result;
            }
        }


        /// <summary>
        /// Writes Global.TRIED_DEFAULT into iTried for vUser; returns false for an unknown name.
        /// </summary>
        public static bool cleanITried(string vUser)
        {
            bool result = false;
            try
            {
                bool existUser = User.existUser(vUser);
                if (existUser)
                {                    
                    using SQLiteConnection conn = new SQLiteConnection("Data Source=" + Global.DATABASE + ";");
                    conn.Open();
                    using SQLiteCommand cmd = conn.CreateCommand();
                    cmd.CommandText = " UPDATE " + Global.TABLE_USER + " SET iTried = " + Global.TRIED_DEFAULT + " WHERE vUser = @vUser;";
                    cmd.Parameters.AddWithValue("@vUser", vUser);
                    cmd.ExecuteNonQuery();
                    result = true;


                }
                return result;

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "", MessageBoxButton.OK);
                return result;
            }
        }


        /// <summary>
        /// Returns the stored iStatus for vUser, or 0 when no row matches; with duplicate names the
        /// last row read wins.
        /// </summary>
        public static int getStatus(string vUser)
        {
            int result = 0;            
            using SQLiteConnection conn = new SQLiteConnection("Data Source=" + Global.DATABASE + ";");
            conn.Open();
            try
            {
                string sql = "SELECT * FROM " + Global.TABLE_USER + " WHERE vUser = @vUser;";
                using SQLiteCommand cmd = new SQLiteCommand(sql, conn);
                cmd.Parameters.AddWithValue("@vUser", vUser);
                using SQLiteDataReader reader = cmd.ExecuteReader();
                while (reader.Read())
                {                    
                    result = int.Parse(reader["iStatus"].ToString());                    
                }
                return result;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "", MessageBoxButton.OK);
                return result;
            }
        }

        /// <summary>
        /// Same query and result as getById: the vUser for this id, or an empty string when the id
        /// is absent.
        /// </summary>
        public static string getUserById(int idUser)
        {
            string result = string.Empty;
            using SQLiteConnection conn = new SQLiteConnection("Data Source=" + Global.DATABASE + ";");
            conn.Open();
            try
            {
                string sql = "SELECT * FROM " + Global.TABLE_USER + " WHERE idUser = " + idUser + ";";
                using SQLiteCommand cmd = new SQLiteCommand(sql, conn);
                using SQLiteDataReader reader = cmd.ExecuteReader();
                while (reader.Read())
                {                    
                    result = reader["vUser"].ToString();
                }
                return result;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "", MessageBoxButton.OK);
                return result;
            }
        }


        /// <summary>
        /// Returns dtExpiration exactly as stored, or an empty string when no row has this vUser.
        /// </summary>
        public static string getExpiration(string vUser)
        {
            string result = string.Empty;
            // The connection, command and reader here are not in using declarations, so nothing in
            // this method disposes or closes them.
            SQLiteConnection conn = new SQLiteConnection("Data Source=" + Global.DATABASE + ";");
            conn.Open();
            try
            {
                string sql = "SELECT * FROM " + Global.TABLE_USER + " WHERE vUser = @vUser;";
                SQLiteCommand cmd = new SQLiteCommand(sql, conn);
                cmd.Parameters.AddWithValue("@vUser", vUser);
                SQLiteDataReader reader = cmd.ExecuteReader();
                while (reader.Read())
                {                    
                    result = reader["dtExpiration"].ToString();
                }
                return result;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "", MessageBoxButton.OK);
                return result;
            }
        }
    }
}
