/*
 * Loads slice types from the type table into TypeSlices objects that carry only an id and a name,
 * exposed as id and Nombre. Each static method opens its own connection, runs one SELECT and shows
 * any error that occurs while it runs in a message box. It then returns the list or the name built
 * so far. Lookups go by name, by id as a list, or by id as just the name string.
 */
using QuaviVan.Common;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Windows;

namespace QuaviVan.Models
{
    public class TypeSlices
    {
        /// <summary>
        /// The properties are named id and Nombre rather than after the columns. The constructor
        /// maps idTypeSlices and vTypeSlices onto them.
        /// </summary>
        public int id { get; set; }
        public string Nombre { get; set; }

        public TypeSlices(int idTypeSlices, string vTypeSlices)
        {
            this.id = idTypeSlices;
            this.Nombre = vTypeSlices;
        }

        public static List<TypeSlices> getAll()
        {
            List<TypeSlices> lstTypeSlices = new List<TypeSlices>();
            using SQLiteConnection con = new SQLiteConnection("Data Source=" + Global.DATABASE + ";");
            con.Open();
            try
            {
                string query = "SELECT * FROM " + Global.TABLE_TYPE_SLICES + ";";
                using SQLiteCommand command = new SQLiteCommand(query, con);
                using SQLiteDataReader dr = command.ExecuteReader();
                while (dr.Read())
                {
                    // A NULL or non-numeric idTypeSlices makes int.Parse throw, which jumps to the
                    // catch. The list then holds only the rows read before it.
                    lstTypeSlices.Add(new TypeSlices(int.Parse(dr["idTypeSlices"].ToString()), dr["vTypeSlices"].ToString()));
                }
                return lstTypeSlices;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "", MessageBoxButton.OK);
                // The message box has an empty caption. The returned list may be empty or partial,
                // and the caller cannot tell either case from a real result.
                return lstTypeSlices;
            }
        }

        public static List<TypeSlices> getTypeSlices(string vTypeSlices)
        {
            List<TypeSlices> lstTypeSlices = new List<TypeSlices>();
            using SQLiteConnection con = new SQLiteConnection("Data Source=" + Global.DATABASE + ";");
            con.Open();
            try
            {
                // The name is bound as a parameter, and every row with that name is returned. A
                // null argument searches for an empty name.
                string query = "SELECT * FROM " + Global.TABLE_TYPE_SLICES + " WHERE vTypeSlices = @vTypeSlices;";
                using SQLiteCommand command = new SQLiteCommand(query, con);
                command.Parameters.AddWithValue("@vTypeSlices", vTypeSlices ?? string.Empty);
                using SQLiteDataReader dr = command.ExecuteReader();
                while (dr.Read())
                {
                    lstTypeSlices.Add(new TypeSlices(int.Parse(dr["idTypeSlices"].ToString()), dr["vTypeSlices"].ToString()));
                }
                return lstTypeSlices;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "", MessageBoxButton.OK);
                return lstTypeSlices;
            }
        }

        /// <summary>
        /// Returns a list rather than one object: it is empty when the id does not exist and has
        /// one entry for a unique id.
        /// </summary>
        public static List<TypeSlices> getById(int idTypeSlices)
        {
            List<TypeSlices> lstTypeSlices = new List<TypeSlices>();
            using SQLiteConnection con = new SQLiteConnection("Data Source=" + Global.DATABASE + ";");
            con.Open();
            try
            {
                string query = "SELECT * FROM " + Global.TABLE_TYPE_SLICES + " WHERE idTypeSlices = " + idTypeSlices.ToString() + ";";
                using SQLiteCommand command = new SQLiteCommand(query, con);
                using SQLiteDataReader dr = command.ExecuteReader();
                while (dr.Read())
                {
                    lstTypeSlices.Add(new TypeSlices(int.Parse(dr["idTypeSlices"].ToString()), dr["vTypeSlices"].ToString()));
                }
                return lstTypeSlices;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "", MessageBoxButton.OK);
                return lstTypeSlices;
            }
        }

        public static string getTypeSlicesById(int idTypeSlices)
        {
            string vTypeSlices = string.Empty;
            using SQLiteConnection con = new SQLiteConnection("Data Source=" + Global.DATABASE + ";");
            con.Open();
            try
            {
                string query = "SELECT * FROM " + Global.TABLE_TYPE_SLICES + 
                    " WHERE idTypeSlices = " + idTypeSlices.ToString() + ";";

                using SQLiteCommand command = new SQLiteCommand(query, con);
                using SQLiteDataReader dr = command.ExecuteReader();
                // If no row matches, the empty string set above is returned. If several rows
                // match, the last one read wins.
                while (dr.Read())
                {
                    vTypeSlices = dr["vTypeSlices"].ToString();
                }
                return vTypeSlices;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "", MessageBoxButton.OK);
                return vTypeSlices;
            }
        }
    }
}
