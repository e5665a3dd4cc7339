/*
 * Reads and writes rows of the model table in the SQLite file named by Global.DATABASE, mapping
 * each row to a Model with one property per column. Each static method opens its own connection,
 * runs one statement and disposes the connection when the method ends, so calls share no state.
 * Read methods return a list that is empty when nothing matches, and write methods return true
 * once the statement has run. Exceptions thrown inside the try blocks are shown in a message box
 * and swallowed, so callers see only an empty or partial list, or false.
 */
using QuaviVan.Common;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Windows;

namespace QuaviVan.Models
{
    /// <summary>
    /// One row of the model table. Ids are integers, and all text, including the two timestamps, is
    /// held as strings exactly as the reader's ToString produced them.
    /// </summary>
    public class Model
    {
        public int idModel { get; set; }
        public int idUserCreation { get; set; }
        public int idUserLastUpdate { get; set; }
        public string vModel { get; set; }
        public string vModelSAP { get; set; }
        public string vGae { get; set; }
        public string vImage { get; set; }
        public string dtCreation { get; set; }
        public string dtLastUpdate { get; set; }

        /// <summary>
        /// Copies each argument into the property of the same name without checks, so ids of zero
        /// and null strings are accepted.
        /// </summary>
        public Model(int idModel, int idUserCreation, int idUserLastUpdate, string vModel, string vModelSAP, string vGae, string vImage, string dtCreation, string dtLastUpdate)
        {
            this.idModel = idModel;
            this.idUserCreation = idUserCreation;
            this.idUserLastUpdate = idUserLastUpdate;
            this.vModel = vModel;
            this.vModelSAP = vModelSAP;
            this.vGae = vGae;
            this.vImage = vImage;
            this.dtCreation = dtCreation;
            this.dtLastUpdate = dtLastUpdate;
        }
        /// <summary>
        /// Returns every row whose vModel equals the argument exactly. A null argument is sent as
        /// an empty string, so it matches rows holding "" rather than rows holding NULL.
        /// </summary>
        public static List<Model> getByModel(string vModel)
        {
            List<Model> model = new List<Model>();
            using SQLiteConnection myConnection = new SQLiteConnection("Data Source=" + Global.DATABASE + ";");
            // Open sits before the try, so a failure to open the file is not caught here and
            // reaches the caller as an exception.
            myConnection.Open();
            try
            {
                string query = @"SELECT * FROM " + Global.TABLE_MODEL + " WHERE vModel = @vModel;";
                using SQLiteCommand sqlite_cmd = new SQLiteCommand(query, myConnection);
                sqlite_cmd.Parameters.AddWithValue("@vModel", vModel ?? "");
                using SQLiteDataReader myReader = sqlite_cmd.ExecuteReader();
                while (myReader.Read())
                {
                    // A NULL or non-numeric id column becomes an empty or invalid string, and
                    // Int32.Parse throws on it. The catch then returns the rows already added, so
                    // the list can be partial.
                    model.Add(new Model(Int32.Parse(myReader["idModel"].ToString()),
                        Int32.Parse(myReader["idUserCreation"].ToString()),
                        Int32.Parse(myReader["idUserLastUpdate"].ToString()),
                        myReader["vModel"].ToString(),
                        myReader["vModelSAP"].ToString(),
                        myReader["vGae"].ToString(),
                        myReader["vImage"].ToString(),
                        myReader["dtCreation"].ToString(),
                        myReader["dtLastUpdate"].ToString()));
                }
                return model;
            }
            catch (Exception ex)
            {
                // The modal message box has an empty caption and waits to be dismissed; the method
                // then returns whatever was collected.
                MessageBox.Show(ex.Message, "", MessageBoxButton.OK);
                return model;
            }
        }
        /// <summary>
        /// Uses the same mapping as getByModel but filters on vGae. Several models may share one
        /// value, so the list can hold more than one entry.
        /// </summary>
        public static List<Model> getByGae(string vGae)
        {
            List<Model> model = new List<Model>();
            using SQLiteConnection myConnection = new SQLiteConnection("Data Source=" + Global.DATABASE + ";");
            myConnection.Open();
            try
            {
                string query = @"SELECT * FROM " + Global.TABLE_MODEL + " WHERE vGae = @vGae;";
                using SQLiteCommand sqlite_cmd = new SQLiteCommand(query, myConnection);
                sqlite_cmd.Parameters.AddWithValue("@vGae", vGae ?? "");
                using SQLiteDataReader myReader = sqlite_cmd.ExecuteReader();
                while (myReader.Read())
                {
                    model.Add(new Model(Int32.Parse(myReader["idModel"].ToString()),
                       Int32.Parse(myReader["idUserCreation"].ToString()),
                       Int32.Parse(myReader["idUserLastUpdate"].ToString()),
                       myReader["vModel"].ToString(),
                       myReader["vModelSAP"].ToString(),
                       myReader["vGae"].ToString(),
                       myReader["vImage"].ToString(),
                       myReader["dtCreation"].ToString(),
                       myReader["dtLastUpdate"].ToString()));
                }
                return model;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "", MessageBoxButton.OK);
                return model;
            }
        }
        /// <summary>
        /// Returns the models linked to one slice through the relation table, one entry per
        /// relation row, so a model linked twice to the same slice appears twice.
        /// </summary>
        public static List<Model> getModelByIdSlice(int idSlices)
        {
            List<Model> model = new List<Model>();
            using SQLiteConnection myConnection = new SQLiteConnection("Data Source=" + Global.DATABASE + ";");
            myConnection.Open();
            try
            {
                // The slice id is written into the SQL text as a number, and the ON clause names
                // the tables Model and RelationSlicesModel directly, so the two Global table
                // constants must resolve to those names. SELECT * returns idModel from both
                // tables; the join makes them equal, so the reader gets the same value whichever
                // column it picks.
                string query = @"SELECT * FROM " + Global.TABLE_RELATION_SLICES_MODEL + " INNER JOIN "+ Global.TABLE_MODEL + " ON Model.idModel = RelationSlicesModel.idModel WHERE idSlices = " + idSlices + ";";
                using SQLiteCommand sqlite_cmd = new SQLiteCommand(query, myConnection);
                using SQLiteDataReader myReader = sqlite_cmd.ExecuteReader();
                while (myReader.Read())
                {
                    model.Add(new Model(Int32.Parse(myReader["idModel"].ToString()),
                        Int32.Parse(myReader["idUserCreation"].ToString()),
                        Int32.Parse(myReader["idUserLastUpdate"].ToString()),
                        myReader["vModel"].ToString(),
                        myReader["vModelSAP"].ToString(),
                        myReader["vGae"].ToString(),
                        myReader["vImage"].ToString(),
                        myReader["dtCreation"].ToString(),
                        myReader["dtLastUpdate"].ToString()));
                }
                return model;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "", MessageBoxButton.OK);
                return model;
            }
        }
        /// <summary>
        /// Returns every model row in whatever order SQLite yields them, since the query has no
        /// ORDER BY.
        /// </summary>
        public static List<Model> getAll()
        {
            List<Model> model = new List<Model>();
            using SQLiteConnection myConnection = new SQLiteConnection("Data Source=" + Global.DATABASE + ";");
            myConnection.Open();
            try
            {
                string query = @"SELECT * FROM " + Global.TABLE_MODEL + ";";
                using SQLiteCommand sqlite_cmd = new SQLiteCommand(query, myConnection);
                using SQLiteDataReader myReader = sqlite_cmd.ExecuteReader();
                while (myReader.Read())
                {
                    model.Add(new Model(Int32.Parse(myReader["idModel"].ToString()), 
                        Int32.Parse(myReader["idUserCreation"].ToString()), 
                        Int32.Parse(myReader["idUserLastUpdate"].ToString()),
                        myReader["vModel"].ToString(),
                        myReader["vModelSAP"].ToString(),
                        myReader["vGae"].ToString(),
                        myReader["vImage"].ToString(),
                        myReader["dtCreation"].ToString(),
                        myReader["dtLastUpdate"].ToString()));
                }
                return model;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "", MessageBoxButton.OK);
                return model;
            }
        }
        /// <summary>
        /// Updates the row with the given idModel when it is positive; otherwise inserts a new row
        /// and lets the database assign the id. Zero and negative ids both insert.
        /// </summary>
        public static bool save(int idModel, int idUserCreation, int idUserLastUpdate, string vModel, string vModelSAP, string vGae, string vImage, string dtCreation, string dtLastUpdate)
        {
            bool flag = false;
            using SQLiteConnection myConnection = new SQLiteConnection("Data Source=" + Global.DATABASE + ";");
            myConnection.Open();
            try
            {
                using SQLiteCommand cmd = myConnection.CreateCommand();
                if (idModel > 0)
                {
                    // Numeric ids go into the text directly while strings are bound as parameters.
                    // An update for an id with no row changes nothing and still returns true.
                    cmd.CommandText = " UPDATE " + Global.TABLE_MODEL + " SET idUserCreation = " + idUserCreation + ", idUserLastUpdate = " + idUserLastUpdate + ", vModel = @vModel, vModelSAP = @vModelSAP, vGae = @vGae, vImage = @vImage, dtCreation = @dtCreation, dtLastUpdate = @dtLastUpdate WHERE idModel = " + idModel + ";";
                }
                else
                {
                    // idModel is left out of the column list and the new id is not read back, so
                    // learning it takes a separate query.
                    cmd.CommandText = "INSERT INTO " + Global.TABLE_MODEL + " (idUserCreation, idUserLastUpdate,vModel,vModelSAP,vGae,vImage,dtCreation,dtLastUpdate) VALUES(" + idUserCreation + ", " + idUserLastUpdate + ", @vModel, @vModelSAP, @vGae, @vImage, @dtCreation, @dtLastUpdate);";
                }
                // Both branches use the same six named parameters, so they are bound once after
                // the text is chosen. Null strings are stored as empty strings.
                cmd.Parameters.AddWithValue("@vModel", vModel ?? "");
                cmd.Parameters.AddWithValue("@vModelSAP", vModelSAP ?? "");
                cmd.Parameters.AddWithValue("@vGae", vGae ?? "");
                cmd.Parameters.AddWithValue("@vImage", vImage ?? "");
                cmd.Parameters.AddWithValue("@dtCreation", dtCreation ?? "");
                cmd.Parameters.AddWithValue("@dtLastUpdate", dtLastUpdate ?? "");

                cmd.ExecuteNonQuery();
                // true only means ExecuteNonQuery did not throw; the affected row count is
                // ignored.
                flag = true;
                return flag;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "", MessageBoxButton.OK);
                return flag;
            }
        }
        /// <summary>
        /// Deletes the model row with this id and returns true even when no such row exists. This
        /// statement touches no relation or report rows.
        /// </summary>
        public static bool delete(int idModel)
        {
            bool flag = false;
            using SQLiteConnection myConnection = new SQLiteConnection("Data Source=" + Global.DATABASE + ";");
            myConnection.Open();
            try
            {
                using SQLiteCommand cmd = myConnection.CreateCommand();
                cmd.CommandText = "DELETE FROM " + Global.TABLE_MODEL + " WHERE idModel = " + idModel + ";";
                cmd.ExecuteNonQuery();
                flag = true;
                return flag;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "", MessageBoxButton.OK);
                return flag;
            }
        }
    }
}
