/*
 * Maintains the link table that pairs a slice id with a model id in the same SQLite file, so one
 * slice can be tied to several models and one model to several slices. Each method opens its own
 * connection. Exceptions inside the try are shown in a message box and reported as false.
 */
using QuaviVan.Common;
using System;
using System.Data.SQLite;
using System.Windows;

namespace QuaviVan.Models
{
    /// <summary>
    /// One link row. The constructor copies the three ids without checks.
    /// </summary>
    public class RelationSlicesModel
    {
        public int idRelationSlicesModel { get; set; }
        public int idModel { get; set; }
        public int idSlices { get; set; }
        public RelationSlicesModel(int idRelationSlicesModel, int idModel, int idSlices)
        {
            this.idRelationSlicesModel = idRelationSlicesModel;
            this.idModel = idModel;
            this.idSlices = idSlices;
        }
        /// <summary>
        /// A positive idRelationSlicesModel rewrites that link's two ids; any other value inserts a
        /// new link. Neither branch looks for an identical pair already stored; existRelation
        /// answers that question.
        /// </summary>
        public static bool save(int idRelationSlicesModel, int idModel, int idSlices)
        {
            bool flag = false;
            using SQLiteConnection myConnection = new SQLiteConnection("Data Source=" + Global.DATABASE + ";");
            myConnection.Open();
            try
            {
                using SQLiteCommand cmd = myConnection.CreateCommand();
                if (idRelationSlicesModel > 0)
                {
                    cmd.CommandText = " UPDATE " + Global.TABLE_RELATION_SLICES_MODEL + " SET idModel = " + idModel + ", idSlices = " + idSlices + " WHERE idRelationSlicesModel = " + idRelationSlicesModel + ";";
                }
                else
                {
                    cmd.CommandText = "INSERT INTO " + Global.TABLE_RELATION_SLICES_MODEL + " (idModel, idSlices) VALUES(" + idModel + ", " + idSlices + ");";
                }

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

        /// <summary>
        /// Returns true when at least one link exists for the slice. The loop reads every matching
        /// row, although the first one already settles the answer.
        /// </summary>
        public static bool exist(int idSlices)
        {
            bool flag = false;
            using SQLiteConnection myConnection = new SQLiteConnection("Data Source=" + Global.DATABASE + ";");
            myConnection.Open();
            try
            {
                string query = @"SELECT * FROM " + Global.TABLE_RELATION_SLICES_MODEL + " WHERE idSlices = " + idSlices + ";";
                using SQLiteCommand sqlite_cmd = new SQLiteCommand(query, myConnection);
                using SQLiteDataReader myReader = sqlite_cmd.ExecuteReader();
                while (myReader.Read())
                {
                    flag = true;
                }
                return flag;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "", MessageBoxButton.OK);
                return flag;
            }
        }
        /// <summary>
        /// The parameter is a slice id, not a link id, so the statement removes every link of that
        /// slice at once. It returns true even when there were none.
        /// </summary>
        public static bool delete(int idSlices)
        {
            bool flag = false;
            using SQLiteConnection myConnection = new SQLiteConnection("Data Source=" + Global.DATABASE + ";");
            myConnection.Open();
            try
            {
                using SQLiteCommand cmd = myConnection.CreateCommand();
                cmd.CommandText = "DELETE FROM " + Global.TABLE_RELATION_SLICES_MODEL + " WHERE idSlices = " + idSlices + ";";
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

        /// <summary>
        /// Returns true when this exact slice and model pair is already linked. For example, after
        /// save(0, 9, 4) inserts model 9 for slice 4, existRelation(4, 9) returns true; note that
        /// the argument order is reversed between the two methods.
        /// </summary>
        public static bool existRelation(int idSlices, int idModel)
        {
            bool flag = false;
            using SQLiteConnection myConnection = new SQLiteConnection("Data Source=" + Global.DATABASE + ";");
            myConnection.Open();
            try
            {
                string query = @"SELECT * FROM " + Global.TABLE_RELATION_SLICES_MODEL + " WHERE idSlices = " + idSlices + " AND idModel = " + idModel + ";";
                using SQLiteCommand sqlite_cmd = new SQLiteCommand(query, myConnection);
                using SQLiteDataReader myReader = sqlite_cmd.ExecuteReader();
                while (myReader.Read())
                {
                    flag = true;
                }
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
