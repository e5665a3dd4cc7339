/*
 * Runs an inspection screen. The operator enters a serial number twice plus a slices model code;
 * valProgressBar compares them, and valGae looks up the model. btnNext then calls loadSlices,
 * which fills listObj with the slices released for that serial prefix, and the operator steps
 * through them one at a time, checking each and capturing a webcam image. A camera started on
 * Loaded feeds Cam_NewFrame, which keeps the newest frame in latestFrame for btnCapture_Click to
 * save as a JPEG. The three closing buttons write a report plus one image row per slice from
 * listObj, copy captured images to the report folder and reset the form.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Threading;


//aforge capture web cam
using AForge.Video.DirectShow;
using AForge.Video;

// bitmapImage
using System.Drawing.Imaging;
using System.Drawing;
using MessageBox = System.Windows.MessageBox;
using QuaviVan.Common;
using QuaviVan.Models;

namespace QuaviVan.Controller
{
    public partial class CaptureProcess : UserControl
    {
        public string vPathImageWebCam = "";
        /// <summary>
        /// Prefix of the serial number (its first three characters) set by valProgressBar and used
        /// to look up slices and the model.
        /// </summary>
        public string vGae = "";

        public string colorRed = "Red";
        public string colorGreen = "Green";
        public string fontWeightLight = "Light";
        public string fontWeightBold = "Bold";
        /// <summary>
        /// Model id found by valGae for the current serial prefix; passed to Report.save when the
        /// inspection is closed.
        /// </summary>
        public int idModel = 0;
        /// <summary>
        /// One-based position of the slice now on screen; matches CheckListItem.NoItem and stays
        /// within 1..contItems because the Prev/Next buttons are disabled at the ends.
        /// </summary>
        public int iItemIndex = 1;
        /// <summary>
        /// Number of slices loaded by loadSlices; bounds the Next navigation.
        /// </summary>
        public int contItems = 0;
        /// <summary>
        /// Same count as contItems; the save button is enabled only when the number of selected
        /// slices equals it.
        /// </summary>
        public int totalItems = 0;
        /// <summary>
        /// Moment loadSlices ran, sent to Report.save as the start time of the inspection.
        /// </summary>
        public string vStartDateTime = "";


        #region webCam
        // capture image varaible in progress
        // to pass the latest image cpature to the btncapture event
        // thus we can save the latest image only
        // bit map image hit by aforge.
        private BitmapImage latestFrame;
        private Action<BitmapImage> captureImage;

        // local device
        private VideoCaptureDevice LocalWebCam;
        // local connected WEb CAM collection
        public FilterInfoCollection LocalWebCamsCollection;
        #endregion
        /// <summary>
        /// Master list of slices for the current inspection; the list shown in listSlices is a
        /// separate copy rebuilt from it.
        /// </summary>
        private IList<CheckListItem> listObj = new List<CheckListItem>();
        /// <summary>
        /// One slice of the inspection; plain auto-properties with no change notification, so the
        /// UI only shows new values after listSlices.ItemsSource is replaced.
        /// </summary>
        public class CheckListItem
        {
            public int idSlice { get; set; }
            public string checkvSlice { get; set; }
            public bool IsSelected { get; set; }
            public string Color { get; set; }
            /// <summary>
            /// Reference image file name, looked up in the slice image folder.
            /// </summary>
            public string Imagen { get; set; }
            /// <summary>
            /// File name of the image captured for this slice in the temp folder; empty until
            /// btnCapture_Click stores one.
            /// </summary>
            public string ImagenSlice { get; set; }
            /// <summary>
            /// Comment that comes with the slice data, shown read-only beside the reference image.
            /// </summary>
            public string Comentario { get; set; }
            /// <summary>
            /// Comment typed by the operator, copied from vComentSlice by loadComent before
            /// navigation or saving.
            /// </summary>
            public string ComentarioSlice { get; set; }
            /// <summary>
            /// One-based position assigned in loadSlices; the key that iItemIndex is compared
            /// against.
            /// </summary>
            public int NoItem { get; set; }
            public string Font { get; set; }
        }


        public CaptureProcess()
        {
            InitializeComponent();
            // Runs after InitializeComponent because it writes to the named controls that
            // InitializeComponent creates.
            loadControl();
        }

        private void title_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Clicking the title restarts the form from a blank serial number.
            loadControl();
        }

        /// <summary>
        /// Returns the form to its starting state. Next stays hidden until valProgressBar reaches
        /// 100, and focus goes to the first serial box so input can start at once.
        /// </summary>
        public void loadControl()
        {
            vModel.Content = "";
            vSerialNumber.Text = string.Empty;
            vSerialNumber2.Text = string.Empty;
            vSlicesModel.Text = string.Empty;
            iProgressBarModel.Value = 0;
            btnNext.Visibility = Visibility.Hidden;
            btnNext.IsEnabled = true;
            vSerialNumber.Focus();

            string path = GetDestinationPath(Global.IMAGE_DEFAULT, Global.PATH_IMAGE_MODEL);
            vImage.Source = new BitmapImage(new Uri(path));

            // Also hides the slice panels, so a new serial number starts without a previous
            // inspection on screen.
            cleanSlices();
        }

        /// <summary>
        /// Clears the per-slice panel: both images fall back to the default model image, and text,
        /// check box, navigation and save buttons are reset.
        /// </summary>
        public void cleanSlices()
        {
            //set default image
            string pathDefaultIniSlices = GetDestinationPath(Global.IMAGE_DEFAULT, Global.PATH_IMAGE_MODEL);
            vImageSlices.Source = new BitmapImage(new Uri(pathDefaultIniSlices));
            vImageReport.Source = new BitmapImage(new Uri(pathDefaultIniSlices));

            checkBoxSlice.Content = string.Empty;
            vComent.Text = string.Empty;
            vComentSlice.Text = string.Empty;
            checkBoxSlice.IsChecked = false;
            btnPrevSlice.IsEnabled = false;
            btnNextSlice.IsEnabled = false;
            btnSaveSlices.IsEnabled = false;
            listSlices.ItemsSource = null;
            gProcess.Visibility = Visibility.Hidden;
            gSlices.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Shows the slice whose NoItem equals item: its reference image, its text and comments,
        /// and either its captured image from the temp folder or the default image when nothing has
        /// been captured yet. If no item matches, the controls keep their previous content.
        /// </summary>
        public void showSlices(int item)
        {
            this.iItemIndex = item;
            foreach (CheckListItem obj in listObj)
            {
                if (iItemIndex == obj.NoItem)
                {
                    string pathModelImageSlice = GetDestinationPath(obj.Imagen, Global.PATH_IMAGE_SLICE);
                    string pathMiniImageSlice = "";
                    if (obj.ImagenSlice != "")
                    {
                        pathMiniImageSlice = GetDestinationPath(obj.ImagenSlice, Global.PATH_IMAGE_TEMP);
                    }
                    else
                    {
                        pathMiniImageSlice = GetDestinationPath(Global.IMAGE_DEFAULT, Global.PATH_IMAGE_MODEL);
                    }

                    vImageSlices.Source = new BitmapImage(new Uri(pathModelImageSlice));
                    checkBoxSlice.Content = obj.checkvSlice;
                    vComent.Text = obj.Comentario;
                    vComentSlice.Text = obj.ComentarioSlice;
                    // Changing IsChecked raises the check box's Checked or Unchecked event when
                    // the value differs; iItemIndex is already updated, so a handler that marks
                    // the current slice writes back the state the slice already has.
                    checkBoxSlice.IsChecked = obj.IsSelected;
                    vImageReport.Source = new BitmapImage(new Uri(pathMiniImageSlice));
                }
            }
        }

        /// <summary>
        /// Starts a new inspection: numbers the slices released for vGae from 1 upward, all
        /// unselected, red and light, with no captured image. It binds a display copy to listSlices
        /// and shows the first slice, or hides the slice panels when there are none.
        /// </summary>
        public void loadSlices()
        {
            listSlices.Items.Clear();
            iItemIndex = 1;
            contItems = 0;
            totalItems = 0;
            listObj = new List<CheckListItem>();
            // Start time of the inspection, later sent to Report.save.
            vStartDateTime = DateTime.Now.ToString(Global.FORMAT_MM_DD_YYYY_HH_mm_ss);

            foreach (var vSlices in Slice.getReleaseByGae(vGae))
            {
                contItems++;
                totalItems++;
                CheckListItem chList = new CheckListItem();
                chList.idSlice= vSlices.idSlices;
                chList.checkvSlice = vSlices.vSlices;
                chList.IsSelected = false; 
                chList.Color = this.colorRed;
                chList.Imagen = vSlices.vImage;
                chList.ImagenSlice = "";
                chList.Comentario = vSlices.vComent;
                chList.NoItem = contItems;
                chList.Font = this.fontWeightLight;
                chList.ComentarioSlice = "";

                listObj.Add(chList);
            }

            listSlices.ItemsSource = null;
            // The bound copies carry only text, selection, color and font; the check list handlers
            // match them back to listObj by slice text.
            List<CheckListItem> listObj_ = new List<CheckListItem>();
            foreach (CheckListItem item in listObj)
            {
                listObj_.Add(new CheckListItem()
                {
                    checkvSlice = item.checkvSlice,
                    IsSelected = item.IsSelected,
                    Color = item.Color,
                    Font = item.Font
                });
            }
            listSlices.ItemsSource = listObj_;

            if (contItems > 0)
            {
                // With a single slice there is nothing to step to, so Next stays disabled.
                btnNextSlice.IsEnabled = contItems > 1;
                // Disabled so the serial entry cannot start a second load while the slices are
                // open.
                btnNext.IsEnabled = false;
                gProcess.Visibility = Visibility.Visible;
                gSlices.Visibility = Visibility.Visible;
                showSlices(iItemIndex);
            }
            else
            {
                btnNextSlice.IsEnabled = false;
                gProcess.Visibility = Visibility.Hidden;
                gSlices.Visibility = Visibility.Hidden;
                cleanSlices();
            }
        }
        /// <summary>
        /// Stores the text in vComentSlice on the slice at iItemIndex. It must run before
        /// iItemIndex changes, or the comment would be written to the wrong slice.
        /// </summary>
        private void loadComent()
        {
            foreach (CheckListItem obj in listObj)
            {
                if (iItemIndex == obj.NoItem)
                {
                    obj.ComentarioSlice = vComentSlice.Text;
                }
            }
        }

        private void vSerialNumber_TextChanged(object sender, TextChangedEventArgs e)
        {
            valProgressBar();
        }

        /// <summary>
        /// Recomputes the progress bar from the three inputs. One serial filled gives 33, two
        /// matching serials give 66, and two matching serials plus a slices model code that valGae
        /// accepts give 100 (green bar, Next shown). A model code that valGae rejects resets the
        /// image, shows an error and leaves the bar at 66. The bar goes back to the red brush at
        /// the start of every call.
        /// </summary>
        public void valProgressBar()
        {
            vError.Text = string.Empty;
            btnNext.Visibility = Visibility.Hidden;
            iProgressBarModel.Foreground = (SolidColorBrush)new BrushConverter().ConvertFromString("#FF901821");
            bool vSerialNumber_ = false;
            bool vSerialNumber2_ = false;
            bool vSlicesModel_ = false;
            if (vSerialNumber.Text != "")
                vSerialNumber_ = true;
            if (vSerialNumber2.Text != "")
                vSerialNumber2_ = true;
            if (vSlicesModel.Text != "")
                vSlicesModel_ = true;

            if (!vSerialNumber_ && !vSerialNumber2_)
                iProgressBarModel.Value = 0;

            if (vSerialNumber_ && !vSerialNumber2_)
                iProgressBarModel.Value = 33;

            if (!vSerialNumber_ && vSerialNumber2_)
                iProgressBarModel.Value = 33;

            if (vSerialNumber_ && vSerialNumber2_ && vSerialNumber.Text != vSerialNumber2.Text && !vSlicesModel_)
            {
                iProgressBarModel.Value = 33;
            }

            if (vSerialNumber_ && vSerialNumber2_ && vSerialNumber.Text == vSerialNumber2.Text && !vSlicesModel_)
            {
                iProgressBarModel.Value = 66;
            }

            if (vSerialNumber_ && vSerialNumber2_ && vSerialNumber.Text == vSerialNumber2.Text && vSlicesModel_)
            {
                // Example: "ABC123" gives "ABC"; a serial shorter than three characters, such as
                // "AB", is used whole.
                vGae = vSerialNumber.Text.Length >= 3 ? vSerialNumber.Text.Substring(0, 3) : vSerialNumber.Text;
                if (valGae(vGae))
                {
                    iProgressBarModel.Value = 100;
                    iProgressBarModel.Foreground = new SolidColorBrush(Colors.Green);
                    btnNext.Visibility = Visibility.Visible;
                }
                else
                {
                    string path = GetDestinationPath(Global.IMAGE_DEFAULT, Global.PATH_IMAGE_MODEL);
                    vImage.Source = new BitmapImage(new Uri(path));

                    iProgressBarModel.Value = 66;
                    vError.Text = Global.ERROR_SCAN_MATCH_NUMBER_SERIE;
                }
            }
        }

        /// <summary>
        /// True when at least one slice matches the prefix and the slices model text. Only then
        /// does it load the model: with several model rows, the last one sets the label, idModel
        /// and image. val stays true even if no model row is found.
        /// </summary>
        public bool valGae(string vGae)
        {
            bool val = false;
            foreach (var slice in Slice.getSliceByGae(vGae, vSlicesModel.Text))
            {
                val = true;
            }

            if (val)
            {
                foreach (var model in Model.getByGae(vGae))
                {
                    val = true;
                    vModel.Content = model.vModel;
                    idModel = model.idModel;

                    string path = GetDestinationPath(model.vImage, Global.PATH_IMAGE_MODEL);
                    vImage.Source = new BitmapImage(new Uri(path));
                }
            }

            return val;
        }

        private void vSerialNumber2_TextChanged(object sender, TextChangedEventArgs e)
        {
            valProgressBar();
        }

        private void vSlicesModel_TextChanged(object sender, TextChangedEventArgs e)
        {
            valProgressBar();
        }
        /// <summary>
        /// Builds a path under the folder of the running executable. Example: executable in C:\App,
        /// folder "Temp", file "a.jpg" gives C:\App\Temp\a.jpg; an empty file name gives the folder
        /// path with a trailing backslash, which btnCapture_Click uses to test and create folders.
        /// </summary>
        private static string GetDestinationPath(string filename, String foldername)
        {
            string path = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName);
            path = string.Format(path + "\\{0}\\" + filename, foldername);
            return path;
        }


        #region CheckList
        /// <summary>
        /// Walks the displayed copies; every copy that is unselected marks each master item with
        /// the same slice text as unselected, red and light. The list is then rebuilt because the
        /// items do not notify the view of the change.
        /// </summary>
        private void chkitems_Unchecked(object sender, RoutedEventArgs e)
        {
            foreach (object item in listSlices.ItemsSource)
            {
                CheckListItem obj = (CheckListItem)item;
                if (!obj.IsSelected)
                {
                    foreach (CheckListItem objOriginal in listObj)
                    {
                        if (obj.checkvSlice == objOriginal.checkvSlice)
                        {
                            objOriginal.IsSelected = false;
                            objOriginal.Color = this.colorRed;
                            objOriginal.Font = this.fontWeightLight;
                        }
                    }
                }
            }

            listSlices.ItemsSource = null;
            List<CheckListItem> listObj_ = new List<CheckListItem>();
            foreach (CheckListItem item in listObj)
            {
                listObj_.Add(new CheckListItem()
                {
                    checkvSlice = item.checkvSlice,
                    IsSelected = item.IsSelected,
                    Color = item.Color,
                    Font = item.Font
                });
            }
            listSlices.ItemsSource = listObj_;

        }

        /// <summary>
        /// Mirror of chkitems_Unchecked for selected copies: matching master items become selected,
        /// green and bold. Matching is by slice text, so two slices with the same text change
        /// together.
        /// </summary>
        private void chkitems_Checked(object sender, RoutedEventArgs e)
        {
            foreach (object item in listSlices.ItemsSource)
            {
                CheckListItem obj = (CheckListItem)item;
                if (obj.IsSelected)
                {
                    foreach (CheckListItem objOriginal in listObj)
                    {
                        if (obj.checkvSlice == objOriginal.checkvSlice)
                        {
                            objOriginal.IsSelected = true;
                            objOriginal.Color = this.colorGreen;
                            objOriginal.Font = this.fontWeightBold;
                        }
                    }
                }
            }

            listSlices.ItemsSource = null;
            List<CheckListItem> listObj_ = new List<CheckListItem>();
            foreach (CheckListItem item in listObj)
            {
                listObj_.Add(new CheckListItem()
                {
                    checkvSlice = item.checkvSlice,
                    IsSelected = item.IsSelected,
                    Color = item.Color,
                    Font = item.Font
                });
            }
            listSlices.ItemsSource = listObj_;
        }

        /// <summary>
        /// Marks the slice on screen as selected, rebuilds the list and counts the selected slices.
        /// The save button is enabled only when that count equals totalItems; for example, with
        /// three slices it enables after the third is checked.
        /// </summary>
        private void checkBoxSlice_Checked(object sender, RoutedEventArgs e)
        {
            int contItemsSlice = 0;
            if (checkBoxSlice.IsChecked.Value)
            {
                foreach (CheckListItem obj in listObj)
                {
                    if (iItemIndex == obj.NoItem)
                    {
                        obj.IsSelected = true;
                        obj.Color = this.colorGreen;
                        obj.Font = this.fontWeightBold;
                    }
                }

                listSlices.ItemsSource = null;
                List<CheckListItem> listObj_ = new List<CheckListItem>();
                foreach (CheckListItem item in listObj)
                {
                    listObj_.Add(new CheckListItem()
                    {
                        checkvSlice = item.checkvSlice,
                        IsSelected = item.IsSelected,
                        Color = item.Color,
                        Font = item.Font
                    });

                    if (item.IsSelected)
                    {
                        contItemsSlice++;
                    }
                }
                listSlices.ItemsSource = listObj_;

            }
            // The count is taken over listObj as a whole, so the save button reflects all slices
            // and not just the one on screen.
            if (contItemsSlice == totalItems)
                btnSaveSlices.IsEnabled = true;

            else
                btnSaveSlices.IsEnabled = false;
        }

        /// <summary>
        /// Marks the slice on screen as unselected, red and light, rebuilds the list and recounts
        /// the selected slices to decide the save button.
        /// </summary>
        private void checkBoxSlice_Unchecked(object sender, RoutedEventArgs e)
        {
            int contItemsSlice = 0;
            if (!checkBoxSlice.IsChecked.Value)
            {
                foreach (CheckListItem obj in listObj)
                {
                    if (iItemIndex == obj.NoItem)
                    {
                        obj.IsSelected = false;
                        obj.Color = this.colorRed;
                        obj.Font = this.fontWeightLight;
                    }
                }

                listSlices.ItemsSource = null;
                List<CheckListItem> listObj_ = new List<CheckListItem>();
                foreach (CheckListItem item in listObj)
                {
                    listObj_.Add(new CheckListItem()
                    {
                        checkvSlice = item.checkvSlice,
                        IsSelected = item.IsSelected,
                        Color = item.Color,
                        Font = item.Font
                    });
                    if (item.IsSelected)
                    {
                        contItemsSlice++;
                    }
                }
                listSlices.ItemsSource = listObj_;

            }
            if (contItemsSlice == totalItems)
                btnSaveSlices.IsEnabled = true;

            else
                btnSaveSlices.IsEnabled = false;
        }
        #endregion

        #region Controls
        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            loadSlices();
        }

        /// <summary>
        /// Saves the current camera frame as a JPEG named from the serial number and the current
        /// time, shows it as the slice's captured image and records the file name on the slice at
        /// iItemIndex. Nothing happens without a serial number or before the first frame arrives.
        /// </summary>
        private void btnCapture_Click(object sender, RoutedEventArgs e)
        {
            string vSysDateTime = DateTime.Now.ToString(Global.FORMAT_MM_DD_YYYY_HH_mm_ss);
            // Each slash in the time is dropped and spaces and colons become underscores, so the
            // name holds no path or drive separators; for serial SN1 the name is SN1_ followed by
            // the converted time and .jpg.
            string vNameFile = vSerialNumber.Text + "_" + vSysDateTime.Replace("/", "").Replace(" ", "_").Replace(":", "_") + ".jpg";
            string path = GetDestinationPath(vNameFile, Global.PATH_IMAGE_TEMP);

            if (vSerialNumber.Text != "" && latestFrame != null)
            {
                // Both folders are created here because the image is written to temp now and
                // copied to report when the inspection is closed.
                if (!Directory.Exists(GetDestinationPath("", Global.PATH_IMAGE_TEMP)))
                    Directory.CreateDirectory(GetDestinationPath("", Global.PATH_IMAGE_TEMP));

                if (!Directory.Exists(GetDestinationPath("", Global.PATH_IMAGE_REPORT)))
                    Directory.CreateDirectory(GetDestinationPath("", Global.PATH_IMAGE_REPORT));

                if (captureImage != null)
                    captureImage(latestFrame);

                // The conversion returns a bitmap the caller owns, so it is disposed once the JPEG
                // is written.
                using var image = BitmapImageToBitmap(latestFrame);
                image.Save(path, ImageFormat.Jpeg);

                vImageReport.Source = new BitmapImage(new Uri(path));
                foreach (CheckListItem obj in listObj)
                {
                    if (iItemIndex == obj.NoItem)
                    {
                        // A second capture for the same slice replaces the stored file name, so
                        // only the latest capture goes into the report.
                        obj.ImagenSlice = vNameFile;
                    }
                }

            }
        }

        /// <summary>
        /// Stores the current comment, moves one slice back and sets both buttons for the new
        /// position: Prev is disabled at 1 and Next at contItems.
        /// </summary>
        private void btnPrevSlice_Click(object sender, RoutedEventArgs e)
        {
            loadComent();
            iItemIndex--;
            if (iItemIndex == 1)
                btnPrevSlice.IsEnabled = false;
            else
                btnPrevSlice.IsEnabled = true;

            if (iItemIndex == contItems)
                btnNextSlice.IsEnabled = false;
            else
                btnNextSlice.IsEnabled = true;

            showSlices(iItemIndex);
        }

        /// <summary>
        /// Same as btnPrevSlice_Click in the other direction; Next is disabled when the last slice,
        /// contItems, is reached.
        /// </summary>
        private void btnNextSlice_Click(object sender, RoutedEventArgs e)
        {
            loadComent();
            iItemIndex++;
            if(iItemIndex == contItems)
            {
                btnNextSlice.IsEnabled = false;
            }
            else
            {
                btnNextSlice.IsEnabled = true;
            }

            if (iItemIndex == 1)
            {
                btnPrevSlice.IsEnabled = false;
            }
            else
            {
                btnPrevSlice.IsEnabled = true;
            }

            showSlices(iItemIndex);
        }

        /// <summary>
        /// After confirmation, closes the inspection with report status error. btnSaveSlices_Click
        /// and btnStandBySlices_Click repeat the same steps and differ only in the prompt text and
        /// the report status.
        /// </summary>
        private void btnNotSaveSlices_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult result = MessageBox.Show("¿" + Global.TEXT_ALERT_NOT_RELEASES + " " + vSerialNumber.Text + "?", vModel.Content.ToString(), MessageBoxButton.YesNo);
            switch (result)
            {
                case MessageBoxResult.Yes:

                    // Brings the comment of the slice on screen into listObj before anything is
                    // saved.
                    loadComent();
                    int _idReportImage = 0;
                    string vStartDateTime_ = vStartDateTime;
                    string vEndDateTime = DateTime.Now.ToString(Global.FORMAT_MM_DD_YYYY_HH_mm_ss);

                    // Passes the id found for this serial number into Report.save, so the save
                    // receives any existing report id for the serial.
                    int idReport = Report.getIdBySerialNumber(vSerialNumber.Text);
                    int _idReport= Report.save(idReport, idModel, Global.ID_USER_LOGIN, Global.ID_USER_LOGIN, vSerialNumber.Text, vStartDateTime_, vEndDateTime, Global.STATUS_ERROR);
                    if (_idReport > 0)
                    {
                        // Previous image rows of the report are removed before one row per slice
                        // is written again, so the report ends with exactly the slices of this
                        // inspection.
                        ReportImage.deleteByIdReport(_idReport);

                        foreach (CheckListItem obj in listObj)
                        {
                            if (obj.ImagenSlice!="")
                            {
                                // Reduces the stored name to its file-name part before building
                                // the report path.
                                string vNameFile_ = Path.GetFileName(Global.PATH_IMAGE_TEMP + obj.ImagenSlice);
                                string pathToBD_ = GetDestinationPath(vNameFile_, Global.PATH_IMAGE_REPORT);
                                // Overwrite is allowed, so closing the same inspection again
                                // replaces earlier copies.
                                File.Copy(GetDestinationPath(obj.ImagenSlice, Global.PATH_IMAGE_TEMP), pathToBD_, true);
                            }
                            
                            // Each slice is recorded with success when checked and error when not,
                            // whatever status the report itself gets.
                            if (obj.IsSelected)
                            {
                                ReportImage.save(_idReportImage, _idReport, obj.idSlice, obj.ImagenSlice, obj.ComentarioSlice, Global.STATUS_SUCCESS);
                            }
                            else
                            {
                                ReportImage.save(_idReportImage, _idReport, obj.idSlice, obj.ImagenSlice, obj.ComentarioSlice, Global.STATUS_ERROR);
                            }
                        }
                        // Only a positive report id leads to the image rows and the reset;
                        // otherwise the form stays as it is.
                        loadControl();
                    }
                    break;

                case MessageBoxResult.No:
                    break;
            }
        }

        /// <summary>
        /// After confirmation, closes the inspection with report status success; it can only be
        /// reached once every slice is checked, because the button is enabled only then.
        /// </summary>
        private void btnSaveSlices_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult result = MessageBox.Show("¿" + Global.TEXT_ALERT_RELEASES + " " + vSerialNumber.Text + "?", vModel.Content.ToString(), MessageBoxButton.YesNo);
            switch (result)
            {
                case MessageBoxResult.Yes:

                    loadComent();
                    int _idReportImage = 0;
                    string vStartDateTime_ = vStartDateTime;
                    string vEndDateTime = DateTime.Now.ToString(Global.FORMAT_MM_DD_YYYY_HH_mm_ss);

                    int idReport = Report.getIdBySerialNumber(vSerialNumber.Text);
                    int _idReport = Report.save(idReport, idModel, Global.ID_USER_LOGIN, Global.ID_USER_LOGIN, vSerialNumber.Text, vStartDateTime_, vEndDateTime, Global.STATUS_SUCCESS);
                    if (_idReport > 0)
                    {
                        ReportImage.deleteByIdReport(_idReport);

                        foreach (CheckListItem obj in listObj)
                        {
                            if (obj.ImagenSlice != "")
                            {
                                string vNameFile_ = Path.GetFileName(Global.PATH_IMAGE_TEMP + obj.ImagenSlice);
                                string pathToBD_ = GetDestinationPath(vNameFile_, Global.PATH_IMAGE_REPORT);
                                File.Copy(GetDestinationPath(obj.ImagenSlice, Global.PATH_IMAGE_TEMP), pathToBD_, true);
                            }

                            if (obj.IsSelected)
                            {
                                ReportImage.save(_idReportImage, _idReport, obj.idSlice, obj.ImagenSlice, obj.ComentarioSlice, Global.STATUS_SUCCESS);
                            }
                            else
                            {
                                ReportImage.save(_idReportImage, _idReport, obj.idSlice, obj.ImagenSlice, obj.ComentarioSlice, Global.STATUS_ERROR);
                            }
                        }
                        loadControl();
                    }
                    break;

                case MessageBoxResult.No:
                    break;
            }
        }

        /// <summary>
        /// After confirmation, closes the inspection with report status standby, saving slice rows,
        /// comments and images the same way as the other closing buttons.
        /// </summary>
        private void btnStandBySlices_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult result = MessageBox.Show("¿" + Global.TEXT_ALERT_STANDBY + " " + vSerialNumber.Text + "?", vModel.Content.ToString(), MessageBoxButton.YesNo);
            switch (result)
            {
                case MessageBoxResult.Yes:

                    loadComent();
                    int _idReportImage = 0;
                    string vStartDateTime_ = vStartDateTime;
                    string vEndDateTime = DateTime.Now.ToString(Global.FORMAT_MM_DD_YYYY_HH_mm_ss);

                    int idReport = Report.getIdBySerialNumber(vSerialNumber.Text);
                    int _idReport = Report.save(idReport, idModel, Global.ID_USER_LOGIN, Global.ID_USER_LOGIN, vSerialNumber.Text, vStartDateTime_, vEndDateTime, Global.STATUS_STANDBY);
                    if (_idReport > 0)
                    {
                        ReportImage.deleteByIdReport(_idReport);

                        foreach (CheckListItem obj in listObj)
                        {
                            if (obj.ImagenSlice != "")
                            {
                                string vNameFile_ = Path.GetFileName(Global.PATH_IMAGE_TEMP + obj.ImagenSlice);
                                string pathToBD_ = GetDestinationPath(vNameFile_, Global.PATH_IMAGE_REPORT);
                                File.Copy(GetDestinationPath(obj.ImagenSlice, Global.PATH_IMAGE_TEMP), pathToBD_, true);
                            }

                            if (obj.IsSelected)
                            {
                                ReportImage.save(_idReportImage, _idReport, obj.idSlice, obj.ImagenSlice, obj.ComentarioSlice, Global.STATUS_SUCCESS);
                            }
                            else
                            {
                                ReportImage.save(_idReportImage, _idReport, obj.idSlice, obj.ImagenSlice, obj.ComentarioSlice, Global.STATUS_ERROR);
                            }
                        }
                        loadControl();
                    }
                    break;

                case MessageBoxResult.No:
                    break;
            }
        }
        #endregion

        #region Cam
        /// <summary>
        /// Starts the first video input device found and sends its frames to Cam_NewFrame. With no
        /// device, the capture image area is hidden.
        /// </summary>
        private void CaptureProcess_Loaded(object sender, RoutedEventArgs e)
        {
            LocalWebCamsCollection = new FilterInfoCollection(FilterCategory.VideoInputDevice);
            //if at least one camera
            if (LocalWebCamsCollection.Count > 0)
            {
                contImageReport.Visibility = Visibility.Visible;
                LocalWebCam = new VideoCaptureDevice(LocalWebCamsCollection[0].MonikerString);
                LocalWebCam.NewFrame += new NewFrameEventHandler(Cam_NewFrame);
                LocalWebCam.Start();
            }
            else
            {
                contImageReport.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// SignalToStop asks the capture thread to end and WaitForStop blocks until it has, so no
        /// frame handler runs after the control is gone.
        /// </summary>
        private void CaptureProcess_Unloaded(object sender, RoutedEventArgs e)
        {
            if (LocalWebCam != null)
            {
                LocalWebCam.SignalToStop();
                LocalWebCam.WaitForStop();
            }
        }

        /*
        * aforge Local Webcam new Frame Event Handle NewFrameEventArgs
        */
        private void Cam_NewFrame(object sender, NewFrameEventArgs eventArgs)
        {
            // Runs on the camera's capture thread, not the UI thread. The frame is cloned because
            // the device reuses its bitmap after the handler returns. BitmapCacheOption.OnLoad
            // decodes the image at once so the memory stream can be disposed, and Freeze makes the
            // BitmapImage usable from other threads. The UI update is queued with BeginInvoke,
            // because controls can only be changed on their own thread.
            try
            {
                // stream event
                // First Clone the bitmap
                using System.Drawing.Image img = (Bitmap)eventArgs.Frame.Clone();
                // create a memory stream of image
                using MemoryStream ms = new MemoryStream();
                // save the clone to memory stream as BMP format
                img.Save(ms, System.Drawing.Imaging.ImageFormat.Bmp);

                // turn the stream back to memory at start point
                ms.Seek(0, SeekOrigin.Begin);

                // buil BitmapImage
                BitmapImage bi = new BitmapImage();
                bi.BeginInit();
                // decode now, so that the stream can be released
                bi.CacheOption = BitmapCacheOption.OnLoad;
                bi.StreamSource = ms;
                bi.EndInit();
                bi.Freeze();
                // save to the latestFrame bitmapImage;
                latestFrame = bi;

                this.Dispatcher.BeginInvoke
                    (new ThreadStart(() =>
                    {
                        vImageReportVideo.Source = bi;
                        vPathImageWebCam = bi.ToString();
                    }));
            }
            catch (Exception ee)
            {
                // An error while converting a frame is reported in a message box and that frame is
                // dropped.
                MessageBox.Show(ee.Message);
            }
        }
        // BitmapImage To Bitmap
        private System.Drawing.Bitmap BitmapImageToBitmap(BitmapImage bitmapImage)
        {
            // convert source of BitmapImage to IO Stream.
            using (MemoryStream outStream = new MemoryStream())
            {
                // Encodes the WPF image as BMP into a memory stream and reads it back as a GDI+
                // bitmap. The copy returned on the final line does not depend on the stream, so it
                // stays valid after the stream is disposed; the caller owns and disposes it.
                BitmapEncoder enc = new BmpBitmapEncoder();
                enc.Frames.Add(BitmapFrame.Create(bitmapImage));
                enc.Save(outStream);
                // convert IO Stream to Drawign Bitap / 
                using System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(outStream);

                return new System.Drawing.Bitmap(bitmap);
            }
        }
        #endregion
    }
}
