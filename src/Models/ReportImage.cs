/*
 * Maps rows of the report-image table to ReportImage objects and writes them back through SQLite.
 * Each static method opens its own connection to Global.DATABASE, runs one statement and lets the
 * connection close when the method returns. Reads come in two shapes: getAll copies the table's
 * own columns, while getByReport joins in the slice name and slice image for one report. Errors
 * raised while the statement runs are shown in a message box, and the method returns what it has
 * gathered so far or false.
 */
using QuaviVan.Common;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Windows;

namespace QuaviVan.Models
{
    public class ReportImage
    {
        public int id { get; set; }
        public string vSlices { get; set; }
        public int idReport { get; set; }
        public int idSlices { get; set; }
        public string vImage { get; set; }
        public string vImageSlices { get; set; }
        public string vComent { get; set; }
        public int iStatus { get; set; }

        /// <summary>
        /// Fills the shape read straight from the table: the report and slice ids are set, while
        /// vSlices and vImageSlices stay null.
        /// </summary>
        public ReportImage(int idReportImage, int idReport, int idSlices, string vImage, string vComent, int iStatus)
        {
            this.id = idReportImage;
            this.idReport = idReport;
            this.idSlices = idSlices;
            this.vImage = vImage;
            this.vComent = vComent;
            this.iStatus = iStatus;
        }

        /// <summary>
        /// Fills the joined shape from getByReport, which carries the slice name and slice image
        /// instead of their ids, so idReport and idSlices stay 0. The comment comes before the
        /// image here but after it in the other constructor.
        /// </summary>
        public ReportImage(int idReportImage, string vSlices, string vComent, string vImage,string vImageSlices, int iStatus)
        {
            this.id = idReportImage;
            this.vSlices = vSlices;
            this.vComent = vComent;
            this.vImage = vImage;
            this.vImageSlices = vImageSlices;
            this.iStatus = iStatus;
        }

        public static List<ReportImage> getAll()
        {
            List<ReportImage> lstReportImage = new List<ReportImage>();
            using SQLiteConnection con = new SQLiteConnection("Data Source=" + Global.DATABASE + ";");
            // The connection is opened before the try, so a failure to open is not caught here and
            // reaches the caller.
            con.Open();
            try
            {
                string query = "SELECT * FROM " + Global.TABLE_REPORT_IMAGE + ";";

                using SQLiteCommand command = new SQLiteCommand(query, con);
                using SQLiteDataReader dr = command.ExecuteReader();
                // The command and reader are using declarations scoped to the try block, so they
                // are disposed when it exits, before the catch runs.
                while (dr.Read())
                {
                    // Columns are read by name and passed through ToString. A NULL or non-numeric
                    // id makes int.Parse throw, which ends the loop.
                    lstReportImage.Add(new ReportImage(int.Parse(dr["idReportImage"].ToString()),int.Parse(dr["idReport"].ToString()), int.Parse(dr["idSlices"].ToString()), dr["vImage"].ToString(), dr["vComent"].ToString(), int.Parse(dr["iStatus"].ToString())));
                }
                return lstReportImage;
            }
            catch (Exception ex)
            {
                // The caller still receives a list holding only the rows added before the error,
                // and it cannot tell that list from a complete result.
                MessageBox.Show(ex.Message, "", MessageBoxButton.OK);
                return lstReportImage;
            }
        }

        public static List<ReportImage> getByReport(int idReport)
        {
            List<ReportImage> lstReportImage = new List<ReportImage>();
            using SQLiteConnection con = new SQLiteConnection("Data Source=" + Global.DATABASE + ";");
            con.Open();
            try
            {
                // Slices.vImage is aliased to vImageSlices because both joined tables have a
                // vImage column and the reader looks columns up by name. The ON and WHERE clauses
                // name the tables literally. The inner joins drop any image whose report or slice
                // row is missing.
                string query = "SELECT ReportImage.idReportImage, Slices.vSlices,ReportImage.vComent,ReportImage.vImage,Slices.vImage AS vImageSlices,ReportImage.iStatus" +
                    " FROM " + Global.TABLE_REPORT_IMAGE + 
                    " INNER JOIN " + Global.TABLE_REPORT + " ON Report.idReport = ReportImage.idReport" +
                    " INNER JOIN " + Global.TABLE_SLICES + " ON Slices.idSlices = ReportImage.idSlices" +
                    " WHERE Report.idReport = "+ idReport.ToString()+";";

                using SQLiteCommand command = new SQLiteCommand(query, con);
                using SQLiteDataReader dr = command.ExecuteReader();
                while (dr.Read())
                {
                    lstReportImage.Add(new ReportImage(int.Parse(dr["idReportImage"].ToString()), dr["vSlices"].ToString(), dr["vComent"].ToString(), dr["vImage"].ToString(), dr["vImageSlices"].ToString(),int.Parse(dr["iStatus"].ToString())));
                }
                return lstReportImage;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "", MessageBoxButton.OK);
                return lstReportImage;
            }
        }

        public static bool save(int idReportImage, int idReport,int idSlices, string vImage, string vComent, int iStatus)
        {
            bool ret = false;
            using SQLiteConnection con = new SQLiteConnection("Data Source=" + Global.DATABASE + ";");
            con.Open();
            try
            {
                using SQLiteCommand command = con.CreateCommand();
                // An id above zero updates that row. Zero or a negative id inserts a new row with
                // a database-assigned id. The affected-row count is not checked, so an update that
                // matches nothing still returns true.
                if (idReportImage > 0)
                {
                    command.CommandText = " UPDATE " + Global.TABLE_REPORT_IMAGE +
                        " SET idReport = " + idReport.ToString() +
                        ", idSlices = " + idSlices.ToString() +
                        ", vImage = @vImage" +
                        ", vComent = @vComent" +
                        ", iStatus = " + iStatus.ToString()+
                        " WHERE idReportImage = " + idReportImage.ToString() + ";";
                }
                else
                {
                    command.CommandText = "INSERT INTO " + Global.TABLE_REPORT_IMAGE + " (idReport, idSlices,vImage,vComent,iStatus)" +
                        " VALUES(" + idReport.ToString() + ", "+idSlices.ToString()+", @vImage, @vComent, " + iStatus.ToString() + ");";
                }
                // Both statement forms use the same two parameter names, so one set serves either
                // branch. A null argument is stored as an empty string.
                command.Parameters.AddWithValue("@vImage", vImage ?? string.Empty);
                command.Parameters.AddWithValue("@vComent", vComent ?? string.Empty);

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
        public static bool deleteByIdReport(int idReport)
        {
            bool ret = false;
            using SQLiteConnection con = new SQLiteConnection("Data Source=" + Global.DATABASE + ";");
            con.Open();
            try
            {
                using SQLiteCommand command = con.CreateCommand();
                // Removes every image row of the report in one statement. The result is true
                // whenever the statement runs, including when no row matched.
                command.CommandText = "DELETE FROM " + Global.TABLE_REPORT_IMAGE + " WHERE idReport = "+ idReport.ToString()+";";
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
