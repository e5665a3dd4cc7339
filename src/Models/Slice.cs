/*
 * Reads and writes the slices table through SQLite, turning each row into a Slice with its type
 * id, name, serial number, comment, image and creation text. Each static method opens its own
 * connection to Global.DATABASE, runs one statement and lets the connection close when it returns.
 * Lookups filter by id, by name or by serial number, or go through the relation table that links
 * slices to models. There, getSliceByGae narrows the result to one slice type and one serial
 * number, while getReleaseByGae takes every linked slice. save picks insert or update from the id,
 * and delete removes one row by id. Errors while a statement runs are shown in a message box, and
 * the method returns what it has gathered so far.
 */
using QuaviVan.Common;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Windows;

namespace QuaviVan.Models
{
    public class Slice
    {
        public int idSlices { get; set; }
        public int idTypeSlices { get; set; }
        public string vSlices { get; set; }
        public string vSerialNumber { get; set; }
        public string vComent { get; set; }
        public string vImage { get; set; }
        /// <summary>
        /// Kept as the text stored in the column. save writes it back exactly as given, with no
        /// date parsing.
        /// </summary>
        public string dtCreation { get; set; }

        public Slice(int idSlices, int idTypeSlices, string vSlices, string vSerialNumber, string vComent, string vImage, string dtCreation)
        {
            this.idSlices = idSlices;
            this.idTypeSlices = idTypeSlices;
            this.vSlices = vSlices;
            this.vSerialNumber = vSerialNumber;
            this.vComent = vComent;
            this.vImage = vImage;
            this.dtCreation = dtCreation;
        }

        public static List<Slice> getAll()
        {
            List<Slice> lstSlice = new List<Slice>();
            using SQLiteConnection con = new SQLiteConnection("Data Source=" + Global.DATABASE + ";");
            // Opening happens outside the try, so a connection failure is not caught by this
            // method.
            con.Open();
            try
            {
                string query = "SELECT * FROM " + Global.TABLE_SLICES + ";";

                using SQLiteCommand command = new SQLiteCommand(query, con);
                using SQLiteDataReader dr = command.ExecuteReader();
                while (dr.Read())
                {
                    // Columns are read by name. A NULL idSlices or idTypeSlices reaches int.Parse
                    // as an empty string and throws, which ends the loop.
                    lstSlice.Add(new Slice(int.Parse(dr["idSlices"].ToString()),
                                             int.Parse(dr["idTypeSlices"].ToString()), 
                                             dr["vSlices"].ToString(), 
                                             dr["vSerialNumber"].ToString(), 
                                             dr["vComent"].ToString(), 
                                             dr["vImage"].ToString(),
                                             dr["dtCreation"].ToString()));
                }
                return lstSlice;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "", MessageBoxButton.OK);
                // The caller gets the slices read before the error, possibly none, with nothing
                // marking the list as partial.
                return lstSlice;
            }
        }

        /// <summary>
        /// Returns the name of the slice with this id. When no row matches or the query fails, it
        /// returns an empty string.
        /// </summary>
        public static string getSlicesById(int idSlices)
        {
            string vSlices = string.Empty;
            using SQLiteConnection con = new SQLiteConnection("Data Source=" + Global.DATABASE + ";");
            con.Open();
            try
            {
                string query = "SELECT * FROM " + Global.TABLE_SLICES +
                    " WHERE idSlices = "+ idSlices.ToString()+";";

                using SQLiteCommand command = new SQLiteCommand(query, con);
                using SQLiteDataReader dr = command.ExecuteReader();
                while (dr.Read())
                {
                    // Each row overwrites vSlices, so if several rows shared the id, the last one
                    // read would be returned.
                    vSlices = dr["vSlices"].ToString();
                }
                return vSlices;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "", MessageBoxButton.OK);
                return vSlices;
            }
        }

        public static List<Slice> getBySlice(string vSlices)
        {
            List<Slice> lstSlice = new List<Slice>();
            using SQLiteConnection con = new SQLiteConnection("Data Source=" + Global.DATABASE + ";");
            con.Open();
            try
            {
                // Matches the name exactly through a parameter, and every slice with that name is
                // returned. A null argument searches for the empty string.
                string query = "SELECT * FROM " + Global.TABLE_SLICES +
                    " WHERE vSlices = @vSlices;";

                using SQLiteCommand command = new SQLiteCommand(query, con);
                command.Parameters.AddWithValue("@vSlices", vSlices ?? string.Empty);
                using SQLiteDataReader dr = command.ExecuteReader();
                while (dr.Read())
                {
                    lstSlice.Add(new Slice(int.Parse(dr["idSlices"].ToString()),
                                             int.Parse(dr["idTypeSlices"].ToString()),
                                             dr["vSlices"].ToString(),
                                             dr["vSerialNumber"].ToString(),
                                             dr["vComent"].ToString(),
                                             dr["vImage"].ToString(),
                                             dr["dtCreation"].ToString()));
                }
                return lstSlice;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "", MessageBoxButton.OK);
                return lstSlice;
            }
        }

        public static List<Slice> getSliceByGae(string vGae,string vSerialNumber)
        {
            List<Slice> lstSlice = new List<Slice>();
            using SQLiteConnection con = new SQLiteConnection("Data Source=" + Global.DATABASE + ";");
            con.Open();
            try
            {
                // idSlices is taken from the relation table, where the join makes it equal to
                // Slices.idSlices. A row is kept only if its model has this vGae, its slice type
                // equals Global.TYPE_SLICES_SLICE and its serial number matches. A slice linked to
                // two such models appears twice.
                string query = "SELECT RelationSlicesModel.idSlices,Slices.idTypeSlices,Slices.vSlices,Slices.vComent,Slices.vSerialNumber,Slices.vImage,Slices.dtCreation" +
                    " FROM "+ Global.TABLE_RELATION_SLICES_MODEL +
                    " INNER JOIN "+ Global.TABLE_SLICES+" ON Slices.idSlices = RelationSlicesModel.idSlices " +
                    " INNER JOIN "+ Global.TABLE_MODEL+" ON Model.idModel = RelationSlicesModel.idModel " +
                    " WHERE Model.vGae = @vGae AND Slices.idTypeSlices = "+Global.TYPE_SLICES_SLICE.ToString()+" AND Slices.vSerialNumber = @vSerialNumber;";

                using SQLiteCommand command = new SQLiteCommand(query, con);
                // Null arguments become empty strings, so they match only rows that store an empty
                // value.
                command.Parameters.AddWithValue("@vGae", vGae ?? string.Empty);
                command.Parameters.AddWithValue("@vSerialNumber", vSerialNumber ?? string.Empty);
                using SQLiteDataReader dr = command.ExecuteReader();
                while (dr.Read())
                {
                    lstSlice.Add(new Slice(int.Parse(dr["idSlices"].ToString()),
                                             int.Parse(dr["idTypeSlices"].ToString()),
                                             dr["vSlices"].ToString(),
                                             dr["vSerialNumber"].ToString(),
                                             dr["vComent"].ToString(),
                                             dr["vImage"].ToString(),
                                             dr["dtCreation"].ToString()));
                }
                return lstSlice;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "", MessageBoxButton.OK);
                return lstSlice;
            }
        }

        public static List<Slice> getReleaseByGae(string vGae)
        {
            List<Slice> lstSlice = new List<Slice>();
            using SQLiteConnection con = new SQLiteConnection("Data Source=" + Global.DATABASE + ";");
            con.Open();
            try
            {
                // Uses the same joins as getSliceByGae but without the type and serial filters.
                // Every slice of any type linked to a model with this vGae is returned, once per
                // matching link.
                string query = "SELECT RelationSlicesModel.idSlices,Slices.idTypeSlices,Slices.vSlices,Slices.vComent,Slices.vSerialNumber,Slices.vImage,Slices.dtCreation" +
                    " FROM " + Global.TABLE_RELATION_SLICES_MODEL +
                    " INNER JOIN " + Global.TABLE_SLICES + " ON Slices.idSlices = RelationSlicesModel.idSlices " +
                    " INNER JOIN " + Global.TABLE_MODEL + " ON Model.idModel = RelationSlicesModel.idModel " +
                    " WHERE Model.vGae = @vGae;";

                using SQLiteCommand command = new SQLiteCommand(query, con);
                command.Parameters.AddWithValue("@vGae", vGae ?? string.Empty);
                using SQLiteDataReader dr = command.ExecuteReader();
                while (dr.Read())
                {
                    lstSlice.Add(new Slice(int.Parse(dr["idSlices"].ToString()),
                                             int.Parse(dr["idTypeSlices"].ToString()),
                                             dr["vSlices"].ToString(),
                                             dr["vSerialNumber"].ToString(),
                                             dr["vComent"].ToString(),
                                             dr["vImage"].ToString(),
                                             dr["dtCreation"].ToString()));
                }
                return lstSlice;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "", MessageBoxButton.OK);
                return lstSlice;
            }
        }

        public static List<Slice> getBySerialNumber(string vSerialNumber)
        {
            List<Slice> lstSlice = new List<Slice>();
            using SQLiteConnection con = new SQLiteConnection("Data Source=" + Global.DATABASE + ";");
            con.Open();
            try
            {
                // Matches the serial number across all slice types, unlike getSliceByGae, which
                // also restricts the type and the model.
                string query = "SELECT * FROM " + Global.TABLE_SLICES +
                    " WHERE vSerialNumber = @vSerialNumber;";

                using SQLiteCommand command = new SQLiteCommand(query, con);
                command.Parameters.AddWithValue("@vSerialNumber", vSerialNumber ?? string.Empty);
                using SQLiteDataReader dr = command.ExecuteReader();
                while (dr.Read())
                {
                    lstSlice.Add(new Slice(int.Parse(dr["idSlices"].ToString()),
                                             int.Parse(dr["idTypeSlices"].ToString()),
                                             dr["vSlices"].ToString(),
                                             dr["vSerialNumber"].ToString(),
                                             dr["vComent"].ToString(),
                                             dr["vImage"].ToString(),
                                             dr["dtCreation"].ToString()));
                }
                return lstSlice;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "", MessageBoxButton.OK);
                return lstSlice;
            }
        }

        public static bool save(int idSlices, int idTypeSlices, string vSlices, string vComent, string vSerialNumber, string vImage, string dtCreation)
        {
            bool ret = false;
            using SQLiteConnection con = new SQLiteConnection("Data Source=" + Global.DATABASE + ";");
            con.Open();
            try
            {
                using SQLiteCommand command = con.CreateCommand();
                // An id above zero rewrites every column of that row. Otherwise a new row is
                // inserted with a database-assigned id. idTypeSlices is formatted into the text as
                // a number, and the other values go in as parameters.
                if (idSlices > 0)
                {
                    command.CommandText = " UPDATE " + Global.TABLE_SLICES +
                        " SET idTypeSlices = " + idTypeSlices.ToString() +
                        ", vSlices = @vSlices" +
                        ", vComent = @vComent" +
                        ", vSerialNumber = @vSerialNumber" +
                        ", vImage = @vImage" +
                        ", dtCreation = @dtCreation" +
                        " WHERE idSlices = " + idSlices.ToString() + ";";
                }
                else
                {
                    command.CommandText = "INSERT INTO " + Global.TABLE_SLICES + " (idTypeSlices, vSlices,vComent,vSerialNumber,vImage,dtCreation)" +
                        " VALUES(" + idTypeSlices.ToString() + ", @vSlices, @vComent, @vSerialNumber, @vImage, @dtCreation);";
                }
                // All five parameters are added for both branches. A null value is stored as an
                // empty string, so a cleared field becomes empty rather than NULL.
                command.Parameters.AddWithValue("@vSlices", vSlices ?? string.Empty);
                command.Parameters.AddWithValue("@vComent", vComent ?? string.Empty);
                command.Parameters.AddWithValue("@vSerialNumber", vSerialNumber ?? string.Empty);
                command.Parameters.AddWithValue("@vImage", vImage ?? string.Empty);
                command.Parameters.AddWithValue("@dtCreation", dtCreation ?? string.Empty);

                command.ExecuteNonQuery();
                // True only means the statement ran. An update for an id with no row changes
                // nothing but still returns true.
                ret = true;
                return ret;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "", MessageBoxButton.OK);
                return ret;
            }
        }
        public static bool delete(int idSlices)
        {
            bool ret = false;
            using SQLiteConnection con = new SQLiteConnection("Data Source=" + Global.DATABASE + ";");
            con.Open();
            try
            {
                using SQLiteCommand command = con.CreateCommand();
                // Deletes just the row with this id. The result is true even when no row matched.
                command.CommandText = "DELETE FROM " + Global.TABLE_SLICES + " WHERE idSlices = " + idSlices.ToString() + ";";
                command.ExecuteNonQuery();
                ret = true;
                return ret;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "", MessageBoxButton.OK);
                return ret;
            }
        }
    }
}
