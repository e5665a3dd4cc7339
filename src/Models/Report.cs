/*
 * Reads and writes report rows, each tied to a model and a user, in the same SQLite file. The read
 * queries join the report table with the model and user tables, so each Report carries the model
 * name, image path and creator name instead of their ids. The inner joins leave out reports whose
 * model or user row is missing. Each method opens its own connection, and exceptions inside the
 * try are shown in a message box and turn into an empty list, a partial list, zero or false.
 * Saving runs the insert or update, then looks the row up again by all its values to return its
 * id.
 */
using QuaviVan.Common;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Windows;

namespace QuaviVan.Models
{
    /// <summary>
    /// Creado holds the creating user's name, while Actualizado holds only the numeric id taken
    /// from idUserLastUpdate.
    /// </summary>
    public class Report
    {
        public int id { get; set; }
        public string Modelo { get; set; }
        public string No_Serie { get; set; }
        public string Creado { get; set; }
        public int Actualizado { get; set; }
        public string Fecha { get; set; }
        public string Fecha_Actualizacion { get; set; }
        public int Estatus { get; set; }
        public string Imagen { get; set; }
        /// <summary>
        /// Full form used by getAll and getByDate. The argument order is model, serial, user name,
        /// then user id.
        /// </summary>
        public Report(int idReport, string vModel, string vSerialNumber, string vUser, int idUser, string dtCreation, string dtLastUpdate, int iStatus, string vImage)
        {
            this.id = idReport;
            this.Modelo = vModel;
            this.No_Serie = vSerialNumber;
            this.Creado = vUser;
            this.Actualizado = idUser;
            this.Fecha = dtCreation;
            this.Fecha_Actualizacion = dtLastUpdate;
            this.Estatus = iStatus;
            this.Imagen = vImage;
        }
        /// <summary>
        /// Short form used by getBySerialNumber, with the user name before the model. Actualizado
        /// and Estatus stay 0, and Fecha_Actualizacion and Imagen stay null.
        /// </summary>
        public Report(int idReport, string vUser, string vModel, string vSerialNumber, string dtCreation)
        {
            this.id = idReport;
            this.Modelo = vModel;
            this.No_Serie = vSerialNumber;
            this.Creado = vUser;
            this.Fecha = dtCreation;
        }
        /// <summary>
        /// Returns every report with its model and user data, in no guaranteed order.
        /// </summary>
        public static List<Report> getAll()
        {
            List<Report> report = new List<Report>();
            using SQLiteConnection myConnection = new SQLiteConnection("Data Source=" + Global.DATABASE + ";");
            myConnection.Open();
            try
            {
                // The ON clauses name Model, Report and User directly, so the Global table
                // constants must resolve to those names. The nine selected columns are read back
                // by name below.
                string query = @"SELECT Report.idReport,Model.vModel,Report.vSerialNumber,User.vUser,Report.idUserLastUpdate,Report.dtCreation,Report.dtLastUpdate,Report.iStatus,Model.vImage "
                    + " FROM "+ Global.TABLE_REPORT
                    + " INNER JOIN " + Global.TABLE_MODEL
                    + " on Model.idModel = Report.idModel"
                    + " INNER JOIN " + Global.TABLE_USER
                    + " on User.idUser = Report.idUser;";

                using SQLiteCommand sqlite_cmd = new SQLiteCommand(query, myConnection);
                using SQLiteDataReader myReader = sqlite_cmd.ExecuteReader();
                while (myReader.Read())
                {
                    // idUserLastUpdate and iStatus are parsed as integers, so a NULL in either
                    // makes Int32.Parse throw and ends the loop with the rows read so far.
                    report.Add(new Report(Int32.Parse(myReader["idReport"].ToString()),
                        myReader["vModel"].ToString(),
                        myReader["vSerialNumber"].ToString(),
                        myReader["vUser"].ToString(),
                        Int32.Parse(myReader["idUserLastUpdate"].ToString()),
                        myReader["dtCreation"].ToString(),
                        myReader["dtLastUpdate"].ToString(),
                        Int32.Parse(myReader["iStatus"].ToString()),
                        myReader["vImage"].ToString()));
                }
                return report;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "", MessageBoxButton.OK);
                return report;
            }
        }
        /// <summary>
        /// Returns the id of the report with this serial number, or 0 when none matches or the
        /// query fails.
        /// </summary>
        public static int getIdBySerialNumber(string vSerialNumber)
        {
            int idReport = 0;
            using SQLiteConnection myConnection = new SQLiteConnection("Data Source=" + Global.DATABASE + ";");
            myConnection.Open();
            try
            {
                string query = @"SELECT Report.idReport,User.vUser,Model.vModel,Report.vSerialNumber,Report.dtCreation"
                    + " FROM " + Global.TABLE_REPORT
                    + " INNER JOIN " + Global.TABLE_MODEL
                    + " on Model.idModel = Report.idModel"
                    + " INNER JOIN " + Global.TABLE_USER
                    + " on User.idUser = Report.idUser"
                    + " WHERE vSerialNumber = @vSerialNumber;";

                using SQLiteCommand sqlite_cmd = new SQLiteCommand(query, myConnection);
                sqlite_cmd.Parameters.AddWithValue("@vSerialNumber", vSerialNumber ?? "");
                using SQLiteDataReader myReader = sqlite_cmd.ExecuteReader();
                // Each matching row overwrites idReport, so with duplicate serial numbers the id
                // of the last row read wins. Without ORDER BY, which row that is isn't fixed.
                while (myReader.Read())
                {
                   idReport = Int32.Parse(myReader["idReport"].ToString());                        
                }
                return idReport;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "", MessageBoxButton.OK);
                return idReport;
            }
        }

        /// <summary>
        /// Lists every report with exactly this serial number, in the short form. A null serial is
        /// sent as an empty string.
        /// </summary>
        public static List<Report> getBySerialNumber(string vSerialNumber)
        {
            List<Report> report = new List<Report>();
            using SQLiteConnection myConnection = new SQLiteConnection("Data Source=" + Global.DATABASE + ";");
            myConnection.Open();
            try
            {
                string query = @"SELECT Report.idReport,User.vUser,Model.vModel,Report.vSerialNumber,Report.dtCreation"
                    + " FROM " + Global.TABLE_REPORT
                    + " INNER JOIN " + Global.TABLE_MODEL
                    + " on Model.idModel = Report.idModel"
                    + " INNER JOIN " + Global.TABLE_USER
                    + " on User.idUser = Report.idUser"
                    + " WHERE vSerialNumber = @vSerialNumber;";

                using SQLiteCommand sqlite_cmd = new SQLiteCommand(query, myConnection);
                sqlite_cmd.Parameters.AddWithValue("@vSerialNumber", vSerialNumber ?? "");
                using SQLiteDataReader myReader = sqlite_cmd.ExecuteReader();
                while (myReader.Read())
                {
                    report.Add(new Report(Int32.Parse(myReader["idReport"].ToString()),
                        myReader["vUser"].ToString(),
                        myReader["vModel"].ToString(),
                        myReader["vSerialNumber"].ToString(),
                        myReader["dtCreation"].ToString()));
                }
                return report;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "", MessageBoxButton.OK);
                return report;
            }
        }

        /// <summary>
        /// Matches reports whose dtCreation text starts with the argument, so a shorter prefix
        /// widens the match. A null argument becomes just "%", which matches every report with a
        /// non-null dtCreation, and any % or _ inside the argument also acts as a wildcard.
        /// </summary>
        public static List<Report> getByDate(string dtCreation)
        {
            List<Report> report = new List<Report>();
            using SQLiteConnection myConnection = new SQLiteConnection("Data Source=" + Global.DATABASE + ";");
            myConnection.Open();
            try
            {
                string query = @"SELECT Report.idReport,Model.vModel,Report.vSerialNumber,User.vUser,Report.idUserLastUpdate,Report.dtCreation,Report.dtLastUpdate,Report.iStatus,Model.vImage "
                    + " FROM " + Global.TABLE_REPORT
                    + " INNER JOIN " + Global.TABLE_MODEL
                    + " on Model.idModel = Report.idModel"
                    + " INNER JOIN " + Global.TABLE_USER
                    + " on User.idUser = Report.idUser"
                    + " WHERE Report.dtCreation LIKE @dtCreation;";

                using SQLiteCommand sqlite_cmd = new SQLiteCommand(query, myConnection);
                // The % is appended to the bound value rather than to the SQL, so the argument is
                // still passed as a parameter.
                sqlite_cmd.Parameters.AddWithValue("@dtCreation", dtCreation + "%");
                using SQLiteDataReader myReader = sqlite_cmd.ExecuteReader();
                while (myReader.Read())
                {
                    report.Add(new Report(Int32.Parse(myReader["idReport"].ToString()),
                        myReader["vModel"].ToString(),
                        myReader["vSerialNumber"].ToString(),
                        myReader["vUser"].ToString(),
                        Int32.Parse(myReader["idUserLastUpdate"].ToString()),
                        myReader["dtCreation"].ToString(),
                        myReader["dtLastUpdate"].ToString(),
                        Int32.Parse(myReader["iStatus"].ToString()),
                        myReader["vImage"].ToString()));
                }
                return report;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "", MessageBoxButton.OK);
                return report;
            }
        }
        /// <summary>
        /// Finds a report id by matching all seven stored values exactly and returns 0 when nothing
        /// matches. save relies on it to learn the id of the row it has just written.
        /// </summary>
        public static int getByInfo(int idModel, int idUser, int idUserLastUpdate, string vSerialNumber, string dtCreation, string dtLastUpdate, int iStatus)
        {
            int idReport = 0;
            using SQLiteConnection myConnection = new SQLiteConnection("Data Source=" + Global.DATABASE + ";");
            myConnection.Open();
            try
            {
                // Strings compare exactly, so a null serial or date here matches only rows stored
                // with an empty string, which is how save stores nulls.
                string query = @"SELECT * FROM " + Global.TABLE_REPORT + " WHERE idModel = " + idModel + " AND idUser = " + idUser + " AND idUserLastUpdate = " + idUserLastUpdate + " AND vSerialNumber = @vSerialNumber AND dtCreation = @dtCreation AND dtLastUpdate = @dtLastUpdate AND iStatus = " + iStatus;
                using SQLiteCommand sqlite_cmd = new SQLiteCommand(query, myConnection);
                sqlite_cmd.Parameters.AddWithValue("@vSerialNumber", vSerialNumber ?? "");
                sqlite_cmd.Parameters.AddWithValue("@dtCreation", dtCreation ?? "");
                sqlite_cmd.Parameters.AddWithValue("@dtLastUpdate", dtLastUpdate ?? "");
                using SQLiteDataReader myReader = sqlite_cmd.ExecuteReader();
                // When several rows hold identical values, the last one read is returned.
                while (myReader.Read())
                {
                    idReport = Int32.Parse(myReader["idReport"].ToString());
                }
                return idReport;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "", MessageBoxButton.OK);
                return idReport;
            }
        }
        /// <summary>
        /// Updates the report with a positive idReport, otherwise inserts one, then returns the id
        /// that getByInfo finds for the same values, or 0 on failure. For example, save(0, 2, 7, 7,
        /// "S1", c, c, 1) inserts a row and returns its new id; if an identical row already
        /// existed, either id may come back.
        /// </summary>
        public static int save(int idReport, int idModel, int idUser, int idUserLastUpdate, string vSerialNumber, string dtCreation, string dtLastUpdate, int iStatus)
        {
            int idReportSaved = 0;
            using SQLiteConnection myConnection = new SQLiteConnection("Data Source=" + Global.DATABASE + ";");
            myConnection.Open();
            try
            {
                using SQLiteCommand cmd = myConnection.CreateCommand();
                // Zero and negative ids both take the insert branch. An update of a missing id
                // changes nothing, and getByInfo then returns 0 unless another row holds the same
                // values.
                if (idReport > 0)
                {
                    cmd.CommandText = " UPDATE " + Global.TABLE_REPORT + " SET idModel = " + idModel + ", idUser = " + idUser + ", idUserLastUpdate = " + idUserLastUpdate + ", vSerialNumber = @vSerialNumber, dtCreation = @dtCreation, dtLastUpdate = @dtLastUpdate, iStatus = " + iStatus + " WHERE idReport = " + idReport + ";";
                }
                else
                {
                    cmd.CommandText = "INSERT INTO " + Global.TABLE_REPORT + " (idModel, idUser,idUserLastUpdate,vSerialNumber,dtCreation,dtLastUpdate,iStatus) VALUES(" + idModel + ", " + idUser + ", " + idUserLastUpdate + ", @vSerialNumber,@dtCreation,@dtLastUpdate, " + iStatus +");";
                }
                cmd.Parameters.AddWithValue("@vSerialNumber", vSerialNumber ?? "");
                cmd.Parameters.AddWithValue("@dtCreation", dtCreation ?? "");
                cmd.Parameters.AddWithValue("@dtLastUpdate", dtLastUpdate ?? "");

                cmd.ExecuteNonQuery();
                // getByInfo opens a second connection while this one is still open, and both read
                // the same file. A failure inside getByInfo shows its own message and yields 0
                // rather than reaching this catch.
                idReportSaved = getByInfo(idModel, idUser, idUserLastUpdate, vSerialNumber, dtCreation, dtLastUpdate, iStatus);
                return idReportSaved;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "", MessageBoxButton.OK);
                return idReportSaved;
            }
        }

        /// <summary>
        /// Deletes one report by id and returns true once the statement runs, whether or not the
        /// row existed.
        /// </summary>
        public static bool delete(int idReport)
        {
            bool flag = false;
            using SQLiteConnection myConnection = new SQLiteConnection("Data Source=" + Global.DATABASE + ";");
            myConnection.Open();
            try
            {
                using SQLiteCommand cmd = myConnection.CreateCommand();
                cmd.CommandText = "DELETE FROM " + Global.TABLE_REPORT + " WHERE idReport = " + idReport + ";";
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
