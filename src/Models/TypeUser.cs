/*
 * Loads user types from the user-type table into TypeUser objects holding an id and a name. Each
 * static method opens its own SQLite connection and runs one SELECT. If an error occurs while it
 * runs, the method shows the message in a box and returns what was read before it. Besides listing
 * all rows, the methods filter by an id threshold from Global, by name or by id, or return only
 * the name for an id.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Windows;
using QuaviVan.Common;

namespace QuaviVan.Models
{
    public class TypeUser
    {
        public int idTypeUser { get; set; }
        public string vTypeUser { get; set; }

        public TypeUser(int idTypeUser, string vTypeUser)
        {
            this.idTypeUser = idTypeUser;
            this.vTypeUser = vTypeUser;
        }

        public static List<TypeUser> getClientAdmin()
        {
            List<TypeUser> lstTypeUser = new List<TypeUser>();
            using SQLiteConnection con = new SQLiteConnection("Data Source=" + Global.DATABASE + ";");
            // The connection is opened before the try, so a failure to open propagates to the
            // caller instead of showing a message box.
            con.Open();
            try
            {
                // The comparison is strictly less than, so the type whose id equals
                // Global.TYPE_USER_TI and every type with a higher id are left out. All lower ids
                // are kept.
                string query = "SELECT * FROM " + Global.TABLE_TYPE_USER + " WHERE idTypeUser < "+ Global.TYPE_USER_TI.ToString() +";";

                using SQLiteCommand command = new SQLiteCommand(query, con);
                using SQLiteDataReader dr = command.ExecuteReader();
                while (dr.Read())
                {
                    // A NULL idTypeUser becomes an empty string, and int.Parse then throws,
                    // sending control to the catch with the rows read so far.
                    lstTypeUser.Add(new TypeUser(int.Parse(dr["idTypeUser"].ToString()), dr["vTypeUser"].ToString()));
                }
                return lstTypeUser;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "", MessageBoxButton.OK);
                // The caller gets a list that may be partial or empty, with no flag distinguishing
                // it from a complete result.
                return lstTypeUser;
            }
        }

        public static List<TypeUser> getAll()
        {
            List<TypeUser> lstTypeUser = new List<TypeUser>();
            using SQLiteConnection con = new SQLiteConnection("Data Source=" + Global.DATABASE + ";");
            con.Open();
            try
            {
                string query = "SELECT * FROM " + Global.TABLE_TYPE_USER + ";";

                using SQLiteCommand command = new SQLiteCommand(query, con);
                using SQLiteDataReader dr = command.ExecuteReader();
                while (dr.Read())
                {
                    lstTypeUser.Add(new TypeUser(int.Parse(dr["idTypeUser"].ToString()), dr["vTypeUser"].ToString()));
                }
                return lstTypeUser;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "", MessageBoxButton.OK);
                return lstTypeUser;
            }
        }

        public static List<TypeUser> getByTypeUser(string vTypeUser)
        {
            List<TypeUser> lstTypeUser = new List<TypeUser>();
            using SQLiteConnection con = new SQLiteConnection("Data Source=" + Global.DATABASE + ";");
            con.Open();
            try
            {
                string query = "SELECT * FROM " + Global.TABLE_TYPE_USER + " WHERE vTypeUser = @vTypeUser;";

                using SQLiteCommand command = new SQLiteCommand(query, con);
                // Finds types by exact name through a parameter, and several rows with the same
                // name are all returned. A null argument searches for the empty string.
                command.Parameters.AddWithValue("@vTypeUser", vTypeUser ?? string.Empty);
                using SQLiteDataReader dr = command.ExecuteReader();
                while (dr.Read())
                {
                    lstTypeUser.Add(new TypeUser(int.Parse(dr["idTypeUser"].ToString()), dr["vTypeUser"].ToString()));
                }
                return lstTypeUser;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "", MessageBoxButton.OK);
                return lstTypeUser;
            }
        }

        public static List<TypeUser> getByidTypeUser(int idTypeUser)
        {
            List<TypeUser> lstTypeUser = new List<TypeUser>();
            using SQLiteConnection con = new SQLiteConnection("Data Source=" + Global.DATABASE + ";");
            con.Open();
            try
            {
                // The int id is formatted into the query text. The list is empty for an unknown id
                // and has one entry for a unique one.
                string query = "SELECT * FROM " + Global.TABLE_TYPE_USER + " WHERE idTypeUser = " + idTypeUser.ToString() + ";";

                using SQLiteCommand command = new SQLiteCommand(query, con);
                using SQLiteDataReader dr = command.ExecuteReader();
                while (dr.Read())
                {
                    lstTypeUser.Add(new TypeUser(int.Parse(dr["idTypeUser"].ToString()), dr["vTypeUser"].ToString()));
                }
                return lstTypeUser;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "", MessageBoxButton.OK);
                return lstTypeUser;
            }
        }

        /// <summary>
        /// Returns only the name for an id. An unknown id or a failed query gives the empty string
        /// set below.
        /// </summary>
        public static string getvTypeUserById(int idTypeUser)
        {
            string vTypeUser = string.Empty;
            using SQLiteConnection con = new SQLiteConnection("Data Source=" + Global.DATABASE + ";");
            con.Open();
            try
            {
                string query = "SELECT * FROM " + Global.TABLE_TYPE_USER +
                    " WHERE idTypeUser = "+ idTypeUser.ToString() +";";

                using SQLiteCommand command = new SQLiteCommand(query, con);
                using SQLiteDataReader dr = command.ExecuteReader();
                while (dr.Read())
                {
                    // Each matching row overwrites the value, so the last row read is the one
                    // returned.
                    vTypeUser = dr["vTypeUser"].ToString();
                }
                return vTypeUser;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "", MessageBoxButton.OK);
                return vTypeUser;
            }
        }
    }
}
