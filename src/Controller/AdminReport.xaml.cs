/*
 * Shows report records in a grid, with a colour, a status label and a running total for each
 * status, plus a detail panel for the selected record showing its model image and slice entries.
 * Either loadControl (all records, run at construction and on a title click) or the calendar
 * handler (records for one date) rebuilds the shared listObj with full records. It then binds a
 * reduced copy of each record to dgReport and calls cleanDetail to empty the panel. The two
 * selection handlers look up the chosen Id in listObj, so they only find data after one of those
 * loaders has run. They then fill the header fields, query ReportImage.getByReport and bind slice
 * rows whose image names are turned into absolute paths.
 */
using System;
using System.IO;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Windows.Media.Imaging;
using System.Windows.Input;
using QuaviVan.Models;
using QuaviVan.Common;
using System.Diagnostics;

namespace QuaviVan.Controller
{
    /// <summary>
    /// Interaction logic for AdminReport.xaml
    /// </summary>
    public partial class AdminReport : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Colour names stored in Reportes.ColorReport and Slices.vColor by the loaders and
        /// selection handlers, one per status class.
        /// </summary>
        public string colorRed = "Red";
        public string colorGreen = "Green";
        public string colorOrange = "Orange";

        /// <summary>
        /// Status labels written into Reportes.vStatus, matched to the same status classes as the
        /// colours above.
        /// </summary>
        public string vStatusRelease = "Liberado";
        public string vStatusNotRelease = "No liberado";
        public string vStatusStandBy = "En pausa";

        /// <summary>
        /// Full records from the last load, including fields the grid copy omits (creator, updater,
        /// image, status). The selection handlers read the detail panel from here, so this must
        /// hold the rows currently shown in dgReport.
        /// </summary>
        IList<Reportes> listObj = new List<Reportes>();
        /// <summary>
        /// Slice rows for the currently selected report, rebuilt from scratch on every selection.
        /// </summary>
        IList<Slices> listObjSlices = new List<Slices>();

        public AdminReport()
        {
            InitializeComponent();
            // Fills the grid and resets the detail panel as soon as the controls exist, so
            // InitializeComponent must come first.
            loadControl();
        }

        #region Events
        private void title_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Clicking the title discards any date filter and reloads every record.
            loadControl();
        }
        #endregion

        #region Methods
        /// <summary>
        /// Rebuilds listObj from Report.getAll() and classifies each record by Estatus.
        /// STATUS_ERROR becomes red with the not-released label, STATUS_STANDBY becomes orange with
        /// the paused label, and every other value becomes green with the released label. Each
        /// record adds one to the matching counter. For example, statuses error, standby, success
        /// and success give totals of 2 released, 1 not released and 1 paused.
        /// </summary>
        public void loadControl()
        {
            string user = String.Empty;
            string color = String.Empty;
            string myStatus = String.Empty;
            int totalReleases = 0;
            int totalNotReleases = 0;
            int totalStandBy = 0;

            // The grid is unbound before listObj is replaced, so it never shows rows built from
            // the previous list.
            dgReport.ItemsSource = null;
            listObj = new List<Reportes>();

            foreach (var item in Report.getAll())
            {
                // The Actualizado value shown later is the string User.getById returns for the
                // stored value, resolved once per record here.
                user = User.getById(item.Actualizado);

                if (item.Estatus == Global.STATUS_ERROR)
                {
                    color = colorRed;
                    myStatus = vStatusNotRelease;
                    totalNotReleases++;
                }
                else if (item.Estatus == Global.STATUS_STANDBY)
                {
                    color = colorOrange;
                    myStatus = vStatusStandBy;
                    totalStandBy++;
                }
                else
                {
                    color = colorGreen;
                    myStatus = vStatusRelease;
                    totalReleases++;
                }

                var myReportes = new Reportes();

                myReportes.Id = item.id;
                myReportes.Modelos = item.Modelo;
                myReportes.No_Serie = item.No_Serie;
                myReportes.Creado = item.Creado;
                myReportes.Actualizado = user;
                myReportes.Fecha = item.Fecha;
                myReportes.Fecha_Actualizacion = item.Fecha_Actualizacion;
                myReportes.Estatus = item.Estatus;
                myReportes.ColorReport = color;
                myReportes.ImagenModelo = item.Imagen;
                myReportes.vStatus = myStatus;

                listObj.Add(myReportes);
            }

            // The grid receives new objects carrying only the columns it needs. Their
            // Fecha_Actualizacion takes the record's Fecha, while the detail panel later reads
            // Fecha_Actualizacion from the full copy in listObj.
            var data = new List<Reportes>();
            foreach (var item in listObj)
            {
                data.Add(new Reportes()
                {
                    Id = item.Id,
                    vStatus = item.vStatus,
                    Modelos = item.Modelos,
                    No_Serie = item.No_Serie,
                    Fecha_Actualizacion = item.Fecha,
                    ColorReport = item.ColorReport
                });
            }
            dgReport.ItemsSource = data;

            // Each summary text is a Global prefix followed by its count. An empty result shows 0
            // for all three.
            vRelease.Text = Global.TEXT_RELEASES + totalReleases.ToString();
            vNotRelease.Text = Global.TEXT_NOT_RELEASES + totalNotReleases.ToString();
            vStandBy.Text = Global.TEXT_STANDBY + totalStandBy.ToString();

            // Clears any detail left from a previous selection, because its record may no longer
            // be in the grid.
            cleanDetail();
        }

        /// <summary>
        /// Puts the detail panel back to its empty state: the default model image, blank header
        /// fields, no slice list bound, and the slice section hidden. It does not reset the header
        /// foreground colours; the next selection overwrites them.
        /// </summary>
        public void cleanDetail()
        {
            var path = GetDestinationPath(Global.IMAGE_DEFAULT, Global.PATH_IMAGE_MODEL);
            // The absolute file path from GetDestinationPath is accepted by Uri as a file URI, so
            // the image loads from disk next to the executable.
            vImageModel.Source = new BitmapImage(new Uri(path));

            vModel.Text = string.Empty;
            idReport.Text = string.Empty;
            vSerialNumber.Text = string.Empty;
            dtCreation.Text = string.Empty;
            vUser.Text = string.Empty;

            listReportDetail.ItemsSource = null;
            gReportDetail.Visibility = System.Windows.Visibility.Hidden;
        }

        /// <summary>
        /// Builds an absolute path to a file in a subfolder of the running executable's directory.
        /// For example, an executable at C:\App\Q.exe with folder "img" and file "a.png" gives
        /// C:\App\img\a.png. A null filename concatenates as empty, which leaves a path ending in
        /// the folder separator.
        /// </summary>
        private static string GetDestinationPath(string filename, string foldername)
        {
            #region Gets the path relative to the application
            string destinationPath = Path.GetDirectoryName(
                   Process.GetCurrentProcess().MainModule.FileName);
            // The filename is concatenated into the format string itself, and only the folder name
            // fills the {0} placeholder.
            destinationPath = string.Format(destinationPath + "\\{0}\\" + filename, foldername);
            #endregion

            return destinationPath;
        }

        /// <summary>
        /// Does the same work as loadControl, restricted to one date. Without a selected date, for
        /// example when the selection is cleared, nothing changes and the grid keeps its previous
        /// rows.
        /// </summary>
        private void vCalendar_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            if (vCalendar.SelectedDate.HasValue)
            {
                // The date string passed to Report.getByDate uses Global.FORMAT_MM_DD_YYYY, so it
                // must match how dates are stored for the query to find records.
                string date = vCalendar.SelectedDate.Value.ToString(Global.FORMAT_MM_DD_YYYY);
                string user = String.Empty;
                string color = colorGreen;
                string myStatus = String.Empty;
                int totalReleases = 0;
                int totalNotReleases = 0;
                int totalStandBy = 0;

                // listObj is replaced so that later selections look up records from this date
                // only.
                listObj = new List<Reportes>();

                foreach (var item in Report.getByDate(date))
                {
                    user = User.getById(item.Actualizado);

                    if (item.Estatus == Global.STATUS_ERROR)
                    {
                        color = colorRed;
                        myStatus = vStatusNotRelease;
                        totalNotReleases++;
                    }
                    else if (item.Estatus == Global.STATUS_STANDBY)
                    {
                        color = colorOrange;
                        myStatus = vStatusStandBy;
                        totalStandBy++;
                    }
                    else
                    {
                        color = colorGreen;
                        myStatus = vStatusRelease;
                        totalReleases++;
                    }

                    var myReportes = new Reportes();

                    myReportes.Id = item.id;
                    myReportes.Modelos = item.Modelo;
                    myReportes.No_Serie = item.No_Serie;
                    myReportes.Creado = item.Creado;
                    myReportes.Actualizado = user;
                    myReportes.Fecha = item.Fecha;
                    myReportes.Fecha_Actualizacion = item.Fecha_Actualizacion;
                    myReportes.Estatus = item.Estatus;
                    myReportes.ColorReport = color;
                    myReportes.ImagenModelo = item.Imagen;
                    myReportes.vStatus = myStatus;

                    listObj.Add(myReportes);
                }

                // The grid's selection can clear when its source changes. The null checks in the
                // selection handlers make that case a no-op.
                dgReport.ItemsSource = null;

                var data = new List<Reportes>();
                foreach (var item in listObj)
                {
                    data.Add(new Reportes()
                    {
                        Id = item.Id,
                        vStatus = item.vStatus,
                        Modelos = item.Modelos,
                        No_Serie = item.No_Serie,
                        Fecha_Actualizacion = item.Fecha,
                        ColorReport = item.ColorReport
                    });
                }
                dgReport.ItemsSource = data;

                vRelease.Text = Global.TEXT_RELEASES + totalReleases.ToString();
                vNotRelease.Text = Global.TEXT_NOT_RELEASES + totalNotReleases.ToString();
                vStandBy.Text = Global.TEXT_STANDBY + totalStandBy.ToString();

                cleanDetail();
            }
        }
        #endregion

        #region Class

        /// <summary>
        /// Row model used two ways: a full copy in listObj holding the resolved updater name and
        /// image, and a reduced copy bound to dgReport. Id is the only link between the two copies.
        /// </summary>
        public class Reportes
        {
            public int Id { get; set; }
            public string Modelos { get; set; }
            public string No_Serie { get; set; }
            public string Creado { get; set; }
            public string Actualizado { get; set; }
            public string Fecha { get; set; }
            public string Fecha_Actualizacion { get; set; }
            public int Estatus { get; set; }
            public string ColorReport { get; set; }
            public string ImagenModelo { get; set; }
            public string vStatus { get; set; }
        }

        /// <summary>
        /// Slice row model. listObjSlices keeps the raw file names, while the bound copies hold
        /// absolute image paths plus the text and colour columns only.
        /// </summary>
        public class Slices
        {
            public int Id { get; set; }
            public int idTypeSlices { get; set; }
            public string vTypeSlices { get; set; }
            public string vSlices { get; set; }
            public string No_Serie { get; set; }
            public string vComent { get; set; }
            public string vImage { get; set; }
            public string vImageSlices { get; set; }
            public int iStatus { get; set; }
            public string vColor { get; set; }
            public string vStatus { get; set; }
        }
        #endregion

        #region Events
        /// <summary>
        /// Fills the detail panel when a list box selection changes. It works the same way as
        /// dgReport_SelectedCellsChanged and expects the selected item to be a Reportes.
        /// </summary>
        private void listReport_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Boolean haveSlices = false;
            string color = String.Empty;

            // The direct casts assume the sender is a ListBox whose items are Reportes objects;
            // any other item type throws InvalidCastException here.
            ListBox mylistBox = (ListBox)sender;
            Reportes mySelectedItem = (Reportes)mylistBox.SelectedItem;
            string myPath = String.Empty;

            if (mySelectedItem != null)
            {
                listObjSlices = new List<Slices>();

                // Only the Id of the selected copy is used; the full record comes from listObj. If
                // two records shared an Id, the last one would fill the header and the slices
                // would be appended once per match.
                foreach (var item in listObj)
                {
                    if (item.Id == mySelectedItem.Id)
                    {
                        // A record without an image name falls back to the default model image in
                        // the same folder.
                        if (item.ImagenModelo != null) myPath = GetDestinationPath(item.ImagenModelo, Global.PATH_IMAGE_MODEL);
                        else myPath = GetDestinationPath(Global.IMAGE_DEFAULT, Global.PATH_IMAGE_MODEL);

                        vImageModel.Source = new BitmapImage(new Uri(myPath));
                        vModel.Text = item.Modelos;
                        idReport.Text = item.Id.ToString();
                        vSerialNumber.Text = item.No_Serie;
                        dtCreation.Text = item.Fecha_Actualizacion;
                        vUser.Text = item.Actualizado;

                        // This branch tests STATUS_SUCCESS first, whereas the grid tests
                        // STATUS_ERROR first. Any status other than success or standby shows red
                        // here, while the grid shows it green.
                        if (item.Estatus == Global.STATUS_SUCCESS)
                        {
                            vModel.Foreground = System.Windows.Media.Brushes.Green;
                            idReport.Foreground = System.Windows.Media.Brushes.Green;
                            vSerialNumber.Foreground = System.Windows.Media.Brushes.Green;
                            dtCreation.Foreground = System.Windows.Media.Brushes.Green;
                            vUser.Foreground = System.Windows.Media.Brushes.Green;
                        }
                        else if (item.Estatus == Global.STATUS_STANDBY)
                        {
                            vModel.Foreground = System.Windows.Media.Brushes.Orange;
                            idReport.Foreground = System.Windows.Media.Brushes.Orange;
                            vSerialNumber.Foreground = System.Windows.Media.Brushes.Orange;
                            dtCreation.Foreground = System.Windows.Media.Brushes.Orange;
                            vUser.Foreground = System.Windows.Media.Brushes.Orange;
                        }
                        else
                        {
                            vModel.Foreground = System.Windows.Media.Brushes.Red;
                            idReport.Foreground = System.Windows.Media.Brushes.Red;
                            vSerialNumber.Foreground = System.Windows.Media.Brushes.Red;
                            dtCreation.Foreground = System.Windows.Media.Brushes.Red;
                            vUser.Foreground = System.Windows.Media.Brushes.Red;
                        }

                        // Slices are queried by report Id. Each slice is red only for STATUS_ERROR
                        // and green for any other status.
                        foreach (var slice in ReportImage.getByReport(mySelectedItem.Id))
                        {
                            if (slice.iStatus == Global.STATUS_ERROR) color = colorRed;
                            else color = colorGreen;

                            var mySlice = new Slices();

                            mySlice.Id = slice.id;
                            mySlice.vSlices = slice.vSlices;
                            mySlice.vComent = slice.vComent;
                            mySlice.vImage = slice.vImage;
                            mySlice.vImageSlices = slice.vImageSlices;
                            mySlice.iStatus = slice.iStatus;
                            mySlice.vColor = color;

                            listObjSlices.Add(mySlice);

                            // Records whether at least one slice exists, which decides whether the
                            // slice section is shown.
                            haveSlices = true;
                        }
                    }
                }

                listReportDetail.ItemsSource = null;

                var data = new List<Slices>();
                foreach (var item in listObjSlices)
                {
                    // Stored slice file names become absolute paths under separate report and
                    // slice image folders before binding.
                    string _vImage = GetDestinationPath(item.vImage, Global.PATH_IMAGE_REPORT);
                    string _vImageSlices = GetDestinationPath(item.vImageSlices, Global.PATH_IMAGE_SLICE);

                    data.Add(new Slices()
                    {
                        vSlices = item.vSlices,
                        vComent = item.vComent,
                        vImage = _vImage,
                        vImageSlices = _vImageSlices,
                        vColor = item.vColor
                    });
                }
                listReportDetail.ItemsSource = data;

                // The slice section stays hidden when the report has no slices, or when no listObj
                // entry matched the selected Id.
                if (haveSlices) gReportDetail.Visibility = System.Windows.Visibility.Visible;
                else gReportDetail.Visibility = System.Windows.Visibility.Hidden;
            }
        }

        /// <summary>
        /// Fills the detail panel for the grid row the user selects. It resolves the row to its
        /// full listObj record by Id, colours the header fields by status, then loads that report's
        /// slices with absolute image paths.
        /// </summary>
        private void dgReport_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            Boolean haveSlices = false;
            string color = String.Empty;

            DataGrid myDataGrid = (DataGrid)sender;
            // SelectedItem is null while nothing is selected, for example after the grid is
            // rebound. In that case the panel is left untouched.
            Reportes mySelectedItem = (Reportes)myDataGrid.SelectedItem;
            string myPath = String.Empty;

            if (mySelectedItem != null)
            {
                // Resetting the shared slice list here means slices never accumulate across
                // selections.
                listObjSlices = new List<Slices>();

                foreach (var item in listObj)
                {
                    if (item.Id == mySelectedItem.Id)
                    {
                        // Images are resolved relative to the executable's directory, so a missing
                        // file fails when the BitmapImage loads it rather than when the path is
                        // built.
                        if (item.ImagenModelo != null) myPath = GetDestinationPath(item.ImagenModelo, Global.PATH_IMAGE_MODEL);
                        else myPath = GetDestinationPath(Global.IMAGE_DEFAULT, Global.PATH_IMAGE_MODEL);

                        vImageModel.Source = new BitmapImage(new Uri(myPath));
                        vModel.Text = item.Modelos;
                        idReport.Text = item.Id.ToString();
                        vSerialNumber.Text = item.No_Serie;
                        // The creation field shows the full record's Fecha_Actualizacion, not the
                        // Fecha value the grid copy displays.
                        dtCreation.Text = item.Fecha_Actualizacion;
                        vUser.Text = item.Actualizado;

                        if (item.Estatus == Global.STATUS_SUCCESS)
                        {
                            vModel.Foreground = System.Windows.Media.Brushes.Green;
                            idReport.Foreground = System.Windows.Media.Brushes.Green;
                            vSerialNumber.Foreground = System.Windows.Media.Brushes.Green;
                            dtCreation.Foreground = System.Windows.Media.Brushes.Green;
                            vUser.Foreground = System.Windows.Media.Brushes.Green;
                        }
                        else if (item.Estatus == Global.STATUS_STANDBY)
                        {
                            vModel.Foreground = System.Windows.Media.Brushes.Orange;
                            idReport.Foreground = System.Windows.Media.Brushes.Orange;
                            vSerialNumber.Foreground = System.Windows.Media.Brushes.Orange;
                            dtCreation.Foreground = System.Windows.Media.Brushes.Orange;
                            vUser.Foreground = System.Windows.Media.Brushes.Orange;
                        }
                        else
                        {
                            vModel.Foreground = System.Windows.Media.Brushes.Red;
                            idReport.Foreground = System.Windows.Media.Brushes.Red;
                            vSerialNumber.Foreground = System.Windows.Media.Brushes.Red;
                            dtCreation.Foreground = System.Windows.Media.Brushes.Red;
                            vUser.Foreground = System.Windows.Media.Brushes.Red;
                        }

                        foreach (var slice in ReportImage.getByReport(mySelectedItem.Id))
                        {
                            // Slice colour uses only two classes: STATUS_ERROR gives red and
                            // everything else gives green, so standby slices appear green.
                            if (slice.iStatus == Global.STATUS_ERROR) color = colorRed;
                            else color = colorGreen;

                            var mySlice = new Slices();

                            mySlice.Id = slice.id;
                            mySlice.vSlices = slice.vSlices;
                            mySlice.vComent = slice.vComent;
                            mySlice.vImage = slice.vImage;
                            mySlice.vImageSlices = slice.vImageSlices;
                            mySlice.iStatus = slice.iStatus;
                            mySlice.vColor = color;

                            listObjSlices.Add(mySlice);

                            haveSlices = true;
                        }
                    }
                }

                // Unbinding first ensures the detail list shows only the slices built for this
                // selection.
                listReportDetail.ItemsSource = null;

                var data = new List<Slices>();
                foreach (var item in listObjSlices)
                {
                    string _vImage = GetDestinationPath(item.vImage, Global.PATH_IMAGE_REPORT);
                    string _vImageSlices = GetDestinationPath(item.vImageSlices, Global.PATH_IMAGE_SLICE);

                    data.Add(new Slices()
                    {
                        vSlices = item.vSlices,
                        vComent = item.vComent,
                        vImage = _vImage,
                        vImageSlices = _vImageSlices,
                        vColor = item.vColor
                    });
                }
                listReportDetail.ItemsSource = data;
                // Shows the slice section only when at least one slice was found for the matched
                // record.
                if (haveSlices) gReportDetail.Visibility = System.Windows.Visibility.Visible;
                else gReportDetail.Visibility = System.Windows.Visibility.Hidden;
            }
        }
        #endregion
    }
}
