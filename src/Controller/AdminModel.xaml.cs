/*
 * A WPF control for managing model records. loadControl reads every record from Models.Model,
 * looks up the creator and last-updater names through Models.User, and keeps the full records in
 * listModel while the dtModel grid shows reduced copies. Selecting a grid row finds the full
 * record by idModel and fills the detail panel, and Add clears that panel for a new record. Save
 * checks the required fields, copies any newly picked image into the image folder beside the
 * executable, calls Models.Model.save and reloads. The text of iTypeSave selects create or edit
 * mode, and pathImage and fileName carry the image choice from capture to save.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace QuaviVan.Controller
{
    /// <summary>
    /// Interaction logic for AdminModel.xaml
    /// </summary>
    public partial class AdminModel : UserControl
    {
        /// <summary>
        /// Full records, including user ids and the image name, which the grid copies leave out;
        /// the selection handler reads its details back from here by idModel.
        /// </summary>
        IList<ModelList> listModel = new List<ModelList>();
        /// <summary>
        /// Full path of a newly picked image, or null when none was picked since the last clear or
        /// row selection; save copies the file only when this is not null.
        /// </summary>
        public string pathImage;
        /// <summary>
        /// Image name passed to save: the picked file's name after capture, or the row's stored
        /// vImage after selection.
        /// </summary>
        public string fileName;
        /// <summary>
        /// Creator id of the selected row, sent again on edit so the record keeps its original
        /// creator.
        /// </summary>
        public int idUserCreation_old;
        public int idUserLastUpdate_old;

        public AdminModel()
        {
            // Must run before loadControl, which uses the named controls built here.
            InitializeComponent();
            loadControl();
        }
        public class ModelList
        {
            public int idModel { get; set; }
            public int idUserCreation { get; set; }
            public string vUserCreation { get; set; }
            public int idUserLastUpdate { get; set; }
            public string vUserLastUpdate { get; set; }
            public string vModel { get; set; }
            public string vModelSAP { get; set; }
            public string vGae { get; set; }
            public string vImage { get; set; }
            public string dtCreation { get; set; }
            public string dtLastUpdate { get; set; }
        }
        private void title_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Clicking the title reloads the list and hides the detail panel.
            loadControl();
        }
        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            refreshAdd();
        }

        public void loadControl()
        {
            // Hides and resets the detail panel so no stale record stays on screen after a reload.
            cleanDetail();
            dtModel.ItemsSource = null;
            listModel = new List<ModelList>();

            // Calls getUserById twice for each record, once for the creator and once for the last
            // updater.
            foreach (var item in Models.Model.getAll())
            {
                String userCreation = Models.User.getUserById(item.idUserCreation);
                String userLastUpdate = Models.User.getUserById(item.idUserLastUpdate);
                ModelList model = new ModelList
                {
                    idModel = item.idModel,
                    idUserCreation = item.idUserCreation,
                    vUserCreation = userCreation,
                    idUserLastUpdate = item.idUserLastUpdate,
                    vUserLastUpdate = userLastUpdate,
                    vModel = item.vModel,
                    vModelSAP = item.vModelSAP,
                    vGae = item.vGae,
                    vImage = item.vImage,
                    dtCreation = item.dtCreation,
                    dtLastUpdate = item.dtLastUpdate
                };
                listModel.Add(model);
            }
            // The grid gets copies without user ids or the image name; the selection handler
            // matches a copy to its full record through idModel.
            IList<ModelList> listClone = new List<ModelList>();
            foreach (var item in listModel)
            {
                listClone.Add(new ModelList
                {
                    idModel = item.idModel,
                    vModel = item.vModel,
                    vModelSAP = item.vModelSAP,
                    vGae = item.vGae,
                    vUserLastUpdate = item.vUserLastUpdate,
                    dtLastUpdate = item.dtLastUpdate,
                    vUserCreation = item.vUserCreation,
                    dtCreation = item.dtCreation
                });
            }
            dtModel.ItemsSource = listClone;
        }
        public void cleanDetail()
        {
            gUserDetail.Visibility = Visibility.Hidden;
            pathImage = null;
            vImageOld.Text = string.Empty;
            // "0" is the id that save receives for a record not chosen from the grid.
            idModel.Text = "0";
            vModel.Text = string.Empty;
            vModelSAP.Text = string.Empty;
            vGae.Text = string.Empty;
            dtCreation.Text = string.Empty;
            dtLastUpdate.Text = string.Empty;
            vError.Text = string.Empty;
            // Shows the default image from the model image folder until a row or file is chosen.
            string name_image = GetDestinationPath(Common.Global.IMAGE_DEFAULT, Common.Global.PATH_IMAGE_MODEL);
            vImage.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(name_image));
        }
        public void refreshAdd()
        {
            cleanDetail();
            // Shows the panel in create mode and hides Delete, since there is no saved record to
            // remove.
            gUserDetail.Visibility = Visibility.Visible;
            gBtnDelete.Visibility = Visibility.Hidden;
            iTypeSave.Text = Common.Global.TYPE_SAVE_CREATE.ToString();
        }
        static string GetDestinationPath(string filename, string foldername)
        {
            // Builds "<exe folder>\<foldername>\<filename>". For example, an exe in C:\App with
            // folder X and file a.png gives C:\App\X\a.png. An empty filename gives the folder
            // path ending in a backslash, which save uses to check and create the folder.
            string _path = Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName);
            _path = string.Format(_path + @"\{0}\" + filename, foldername);
            return _path;
        }
        private void btnCapture_Click(object sender, RoutedEventArgs e)
        {
            // Clears the previous choice first, so a cancelled dialog leaves no image selected.
            pathImage = string.Empty;
            fileName = string.Empty;
            vImageOld.Text = string.Empty;
            vError.Text = string.Empty;
            Microsoft.Win32.OpenFileDialog fileDialog = new Microsoft.Win32.OpenFileDialog();
            fileDialog.Title = Common.Global.ERROR_IMAGE;
            fileDialog.Filter = "All supported graphics|*.jpg;*.jpeg;*.png|" +
                "JPEG (*.jpg;*.jpeg)|*.jpg;*.jpeg|Portable Network Graphic (*.png)|*.png";
            bool? op = fileDialog.ShowDialog();
            if (op == true)
            {
                // Previews the picked file from its original location; it is copied only on save.
                vImage.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(fileDialog.FileName));
                pathImage = fileDialog.FileName;
                fileName = fileDialog.SafeFileName;
                // A non-empty vImageOld is what lets the image check in save pass.
                vImageOld.Text = Common.Global.TEXT_NAME + fileDialog.SafeFileName;
            }
            else
            {
                // vImageOld stays empty here, so save will refuse until an image is chosen.
                vError.Text = Common.Global.ERROR_IMAGE;
            }
        }
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            Boolean isValid = true;
            // Only the first empty field in this order is reported: model, SAP model, GAE, then
            // image.
            if (vModel.Text == string.Empty)
            {
                vError.Text = Common.Global.ERROR_MODEL;
                isValid = false;
            }
            else if (vModelSAP.Text == string.Empty)
            {
                vError.Text = Common.Global.ERROR_MODEL_SAP;
                isValid = false;
            }
            else if (vGae.Text == string.Empty)
            {
                vError.Text = Common.Global.ERROR_GAE;
                isValid = false;
            }
            else if (vImageOld.Text == string.Empty)
            {
                vError.Text = Common.Global.ERROR_IMAGE;
                isValid = false;
            }
            if (isValid)
            {
                // By default both the creation and update stamps use the current time and the
                // logged-in user.
                string dateCreation = DateTime.Now.ToString(Common.Global.FORMAT_DD_MM_YYYY_HH_mm_ss);
                int iUserCreation = Common.Global.ID_USER_LOGIN;
                string dateLastUpdate = DateTime.Now.ToString(Common.Global.FORMAT_DD_MM_YYYY_HH_mm_ss);
                int iUserLastUpdate = Common.Global.ID_USER_LOGIN;
                // In edit mode the creator and creation date come back from the selected record;
                // only the update fields change.
                if (iTypeSave.Text == Common.Global.TYPE_SAVE_EDIT.ToString())
                {
                    iUserCreation = idUserCreation_old;
                    dateCreation = dtCreation.Text;
                }
                //Image save 
                if (pathImage != null)
                {
                    // Creates the image folder on first use so the copy has a destination.
                    if (!Directory.Exists(GetDestinationPath("", Common.Global.PATH_IMAGE_MODEL))) Directory.CreateDirectory(GetDestinationPath("", Common.Global.PATH_IMAGE_MODEL));
                    String name_image = Path.GetFileName(pathImage);
                    String _path = GetDestinationPath(name_image, Common.Global.PATH_IMAGE_MODEL);
                    // Overwrites any file of the same name already in the folder, because the copy
                    // keeps the source file's name.
                    File.Copy(pathImage, _path, true);
                }
                // On an edit without a new capture, fileName still holds the row's stored image
                // name, so the record keeps its image.
                isValid = Models.Model.save(Int32.Parse(idModel.Text), iUserCreation, iUserLastUpdate, vModel.Text, vModelSAP.Text, vGae.Text,
                    fileName, dateCreation, dateLastUpdate);
                // On success the reload also clears and hides the detail panel.
                if (isValid) loadControl(); else vError.Text = Common.Global.ERROR_SAVE;
            }
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            // Asks for confirmation and uses the model name as the dialog title.
            MessageBoxResult result = MessageBox.Show("¿" + Common.Global.TEXT_ALERT_DELETE_MODEL + " " + vModel.Text + "?", vModel.Text, MessageBoxButton.YesNo);
            switch (result)
            {
                case MessageBoxResult.Yes:
                    Boolean _res = false;
                    // If idModel is empty, no delete is attempted and _res stays false, so the
                    // error text is shown.
                    if (idModel.Text != string.Empty) _res = Models.Model.delete(Int32.Parse(idModel.Text));
                    if (_res) loadControl(); else vError.Text = Common.Global.ERROR_SAVE;
                    break;
                case MessageBoxResult.No:
                    break;
            }
        }

        /// <summary>
        /// Switches to edit mode even when nothing is selected. A selected row fills the panel only
        /// if its id is still in listModel.
        /// </summary>
        private void dtModel_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            Boolean isFound = false;
            DataGrid grid = (DataGrid)sender;
            // The grid is bound to ModelList copies, so the selected item casts to that type.
            ModelList item = (ModelList)grid.SelectedItem;
            iTypeSave.Text = Common.Global.TYPE_SAVE_EDIT.ToString();
            vError.Text = string.Empty;
            if (item != null)
            {
                foreach (var row in listModel)
                {
                    if (row.idModel == item.idModel)
                    {
                        isFound = true;
                        idModel.Text = row.idModel.ToString();
                        vModel.Text = row.vModel;
                        vModelSAP.Text = row.vModelSAP;
                        vGae.Text = row.vGae;
                        dtCreation.Text = row.dtCreation;
                        dtLastUpdate.Text = row.dtLastUpdate;
                        vImageOld.Text = row.vImage;
                        fileName = row.vImage;
                        // Null means no new image, so save won't copy a file unless the user
                        // captures one after selecting.
                        pathImage = null;
                        idUserCreation_old = row.idUserCreation;
                        idUserLastUpdate_old = row.idUserLastUpdate;
                        string _path = string.Empty;
                        // Records with an empty image name show the default image.
                        if (row.vImage != string.Empty) _path = GetDestinationPath(row.vImage, Common.Global.PATH_IMAGE_MODEL); else _path = GetDestinationPath(Common.Global.IMAGE_DEFAULT, Common.Global.PATH_IMAGE_MODEL);
                        vImage.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(_path));
                    }
                }
                // The panel and Delete button appear only when the row matched a full record.
                if (isFound)
                {
                    gUserDetail.Visibility = Visibility.Visible;
                    gBtnDelete.Visibility = Visibility.Visible;
                }
                else
                {
                    gUserDetail.Visibility = Visibility.Hidden;
                    gBtnDelete.Visibility = Visibility.Hidden;
                }
            }
        }
    }
}
