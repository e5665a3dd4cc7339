/*
 * Administers slices through a WPF user control with a grid of saved slices, a detail panel for
 * adding or editing one, and a checklist of models to link to it. Full row data and model check
 * states live in listSlices and listObj. The grid and checklist are bound to reduced copies, so
 * handlers copy changes back by matching id or model name and then rebind. Saving copies a newly
 * picked image into the slice image folder next to the executable. It then stores the slice and
 * replaces its model relations.
 */
using QuaviVan.Common;
using QuaviVan.Models;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace QuaviVan.Controller
{
    /// <summary>
    /// Interaction logic for AdminSlices.xaml
    /// </summary>
    public partial class AdminSlices : UserControl
    {

        /// <summary>
        /// Full path of an image picked in this session; null when none was picked, so saving
        /// copies no file and keeps the stored name.
        /// </summary>
        public string pathImage;
        /// <summary>
        /// Image file name passed to Slice.save; on edit it holds the stored name, on a new pick
        /// the picked file's name.
        /// </summary>
        public string fileName;

        /// <summary>
        /// Check state for every model, including idModel; the checklist shows copies without the
        /// id, so this list is what btnSave reads.
        /// </summary>
        private IList<CheckModel> listObj = new List<CheckModel>();
        /// <summary>
        /// Full slice rows kept for lookup by id, because the grid is bound to copies that omit the
        /// type id, comment and image.
        /// </summary>
        private IList<SlicesList> listSlices = new List<SlicesList>();
        public AdminSlices()
        {
            InitializeComponent();
            loadControl();
        }

        private void title_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            loadControl();
        }

        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            refreshAdd();
        }
        /// <summary>
        /// Rebuilds the grid from all stored slices, resolving each type id to its display name,
        /// and resets the detail panel through cleanDetail.
        /// </summary>
        public void loadControl()
        {
            cleanDetail();
            dtSlices.ItemsSource = null;
            listSlices = new List<SlicesList>();
            foreach (Slice item in Slice.getAll())
            {
                string vTypeSlices = TypeSlices.getTypeSlicesById(item.idTypeSlices);
                SlicesList obj = new SlicesList();
                obj.idSlices = item.idSlices;
                obj.idTypeSlices = item.idTypeSlices;
                obj.vTypeSlices = vTypeSlices;
                obj.vSlices = item.vSlices;
                obj.vSerialNumber = item.vSerialNumber;
                obj.vComent = item.vComent;
                obj.vImage = item.vImage;
                obj.dtCreation = item.dtCreation;
                listSlices.Add(obj);
            }

            // The grid gets copies with only the shown columns; the selection handler reads the
            // other fields back from listSlices by idSlices.
            var listClone = new List<SlicesList>();
            foreach (SlicesList obj in listSlices)
            {
                listClone.Add(new SlicesList
                {
                    idSlices = obj.idSlices,
                    vTypeSlices = obj.vTypeSlices,
                    vSlices = obj.vSlices,
                    vSerialNumber = obj.vSerialNumber,
                    dtCreation = obj.dtCreation
                });
            }
            dtSlices.ItemsSource = listClone;
        }

        /// <summary>
        /// Resets the detail panel to a blank new-slice state and hides it; refreshAdd shows it
        /// again for adding.
        /// </summary>
        public void cleanDetail()
        {
            gUserDetail.Visibility = Visibility.Hidden;
            pathImage = null;
            vImageOld.Text = string.Empty;
            // "0" is the id passed to Slice.save for a slice that is not yet stored.
            idSlices.Text = "0";
            vSlices.Text = string.Empty;
            vSerialNumber.Text = string.Empty;
            vComent.Text = string.Empty;
            iTypeSave.Text = string.Empty;
            vError.Text = string.Empty;
            string destPath = GetDestinationPath(Global.IMAGE_DEFAULT, Global.PATH_IMAGE_MODEL);
            vImage.Source = (new BitmapImage(new Uri(destPath)));
            // Fills the type combo with every type name and selects the first; with no types the
            // selection is an empty string.
            int i = 0;
            string vTypeSlicesSelected = string.Empty;
            vTypeSlices.Items.Clear();
            foreach (TypeSlices item in TypeSlices.getAll())
            {
                if (i == 0)
                    vTypeSlicesSelected = item.Nombre;
                vTypeSlices.Items.Add(item.Nombre);
                i++;
            }
            vTypeSlices.SelectedValue = vTypeSlicesSelected;

            // Every model starts unchecked, so a new slice has no model links until boxes are
            // ticked.
            listObj = new List<CheckModel>();

            foreach (Model item in Model.getAll())
            {
                CheckModel modCheck = new CheckModel();
                modCheck.idModel = item.idModel;
                modCheck.vModel = item.vModel;
                modCheck.iStatus = false;
                listObj.Add(modCheck);
            }
            listModel.ItemsSource = null;
            var listClone = new List<CheckModel>();
            foreach (CheckModel obj in listObj)
            {
                listClone.Add(new CheckModel
                {
                    vModel = obj.vModel,
                    iStatus = obj.iStatus
                });
            }
            listModel.ItemsSource = listClone;

        }

        /// <summary>
        /// Opens a blank detail panel for a new slice; delete stays hidden because there is no
        /// stored slice yet.
        /// </summary>
        public void refreshAdd()
        {
            cleanDetail();
            gUserDetail.Visibility = Visibility.Visible;
            gBtnDelete.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Copies unticked states from the displayed copies into listObj, matching by model name
        /// since the copies carry no idModel. Only false is propagated here. Any listObj entry
        /// sharing a name with an unticked copy is cleared.
        /// </summary>
        private void chkitems_Unchecked(object sender, RoutedEventArgs e)
        {
            foreach (Object obj in listModel.ItemsSource)
            {
                CheckModel modCheck = (CheckModel)obj;
                if (!modCheck.iStatus)
                {
                    foreach (CheckModel item in listObj)
                        if (modCheck.vModel == item.vModel)
                            item.iStatus = false;
                }

            }
            // Rebinds the checklist to fresh copies of listObj so the display matches the state
            // btnSave will use.
            listModel.ItemsSource = null;
            var listClone = new List<CheckModel>();
            foreach (CheckModel obj in listObj)
            {
                listClone.Add(new CheckModel
                {
                    vModel = obj.vModel,
                    iStatus = obj.iStatus
                });
            }
            listModel.ItemsSource = listClone;

        }

        /// <summary>
        /// Mirror of chkitems_Unchecked: only ticked copies are propagated, setting true on every
        /// listObj entry with the same model name, then the checklist is rebuilt.
        /// </summary>
        private void chkitems_Checked(object sender, RoutedEventArgs e)
        {
            foreach (Object obj in listModel.ItemsSource)
            {
                CheckModel modCheck = (CheckModel)obj;
                if (modCheck.iStatus)
                {
                    foreach (CheckModel item in listObj)
                        if (modCheck.vModel == item.vModel)
                            item.iStatus = true;
                }

            }
            listModel.ItemsSource = null;
            var listClone = new List<CheckModel>();
            foreach (CheckModel obj in listObj)
            {
                listClone.Add(new CheckModel
                {
                    vModel = obj.vModel,
                    iStatus = obj.iStatus
                });
            }
            listModel.ItemsSource = listClone;
        }

        /// <summary>
        /// Builds a path under the executable's directory: with the executable in C:\App, folder
        /// "img" and file "a.png", the result is C:\App\img\a.png. An empty filename yields the
        /// folder path with a trailing backslash.
        /// </summary>
        private static string GetDestinationPath(string filename, string foldername)
        {
            string destPath = System.IO.Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName);
            destPath = string.Format(destPath + "\\{0}\\" + filename, foldername);
            return destPath;
        }
        /// <summary>
        /// Lets the user pick a JPEG or PNG and previews it. The state is cleared first, so a
        /// cancelled dialog leaves no image name and btnSave will refuse to save.
        /// </summary>
        private void btnCapture_Click(object sender, RoutedEventArgs e)
        {
            pathImage = string.Empty;
            fileName = string.Empty;
            vImageOld.Text = string.Empty;
            vError.Text = string.Empty;
            OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();
            openFileDialog.Title = Global.ERROR_IMAGE;
            openFileDialog.Filter = "All supported graphics|*.jpg;*.jpeg;*.png|" +
              "JPEG (*.jpg;*.jpeg)|*.jpg;*.jpeg|" +
              "Portable Network Graphic (*.png)|*.png";
            bool? result = openFileDialog.ShowDialog();
            if (result == true)
            {
                vImage.Source = (new BitmapImage(new Uri(openFileDialog.FileName)));
                pathImage = openFileDialog.FileName;
                fileName = openFileDialog.SafeFileName;
                // btnSave checks this text, not pathImage, to decide that an image is present.
                vImageOld.Text = Global.TEXT_NAME + openFileDialog.SafeFileName;
            }
            else
            {
                vError.Text = Global.ERROR_IMAGE;
            }
        }

        /// <summary>
        /// Validates name, serial number and image in that order, showing only the first missing
        /// one. It saves the slice, then replaces its model relations, and reloads the grid only if
        /// every step succeeded.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            bool flag = true;
            bool flagAux = true;
            int idTypeSlices = 0;
            int idRelationSlices = 0;
            int idSlicesRelation = 0;
            string date = DateTime.Now.ToString(Global.FORMAT_DD_MM_YYYY_HH_mm_ss);

            if (vSlices.Text == string.Empty)
            {
                vError.Text = Global.ERROR_NAME;
                flag = false;
            }
            else if (vSerialNumber.Text == string.Empty)
            {
                vError.Text = Global.ERROR_SERIAL_NUMBER;
                flag = false;
            }
            else if (vImageOld.Text == string.Empty)
            {
                vError.Text = Global.ERROR_IMAGE;
                flag = false;
            }
            if (flag)
            {
                // When several types share the selected name, the id of the last one is used.
                foreach (var item in TypeSlices.getTypeSlices(vTypeSlices.SelectedItem.ToString()))
                {
                    idTypeSlices = item.id;
                }
                // Only a newly picked image is copied, overwriting any file of the same name in
                // the slice image folder.
                if (pathImage != null)
                {
                    // crear folder images Slis
                    if (!System.IO.Directory.Exists(GetDestinationPath("", Global.PATH_IMAGE_SLICE)))
                        System.IO.Directory.CreateDirectory(GetDestinationPath("", Global.PATH_IMAGE_SLICE));
                    string file = System.IO.Path.GetFileName(pathImage);
                    string destFile = GetDestinationPath(file, Global.PATH_IMAGE_SLICE);
                    System.IO.File.Copy(pathImage, destFile, true);
                }
                flag = Slice.save(int.Parse(idSlices.Text), idTypeSlices, vSlices.Text, vComent.Text, vSerialNumber.Text, fileName, date);
                if (flag)
                {
                    // The slice id is looked up by serial number so a newly inserted slice gets
                    // its id; with several matches the last one wins.
                    foreach (var item in Slice.getBySerialNumber(vSerialNumber.Text))
                        idRelationSlices = item.idSlices;
                    // Existing relations are removed first so the saved set is exactly the ticked
                    // models; if that delete fails, no new relations are written.
                    if (RelationSlicesModel.exist(idRelationSlices))
                        flagAux = RelationSlicesModel.delete(idRelationSlices);
                    if (flagAux)
                    {
                        foreach (CheckModel obj in listObj)
                        {
                            if (obj.iStatus)
                                flag = RelationSlicesModel.save(idSlicesRelation, obj.idModel, idRelationSlices) && flag;
                        }
                    }
                    if (flag && flagAux)
                        loadControl();
                    else
                        vError.Text = Global.ERROR_SAVE;
                }
                else
                    vError.Text = Global.ERROR_SAVE;
            }
        }

        /// <summary>
        /// After confirmation, deletes the slice and then its model relations under the same id.
        /// The grid is reloaded only if both succeed; a failed slice delete shows no message.
        /// </summary>
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult mb = MessageBox.Show(@"¿" + Global.TEXT_ALERT_DELETE_SLICES + " " + vSlices.Text + "?", vSlices.Text, MessageBoxButton.YesNo);
            switch (mb)
            {
                case MessageBoxResult.Yes:
                    bool flag = true;

                    if (idSlices.Text != string.Empty)
                        flag = Slice.delete(int.Parse(idSlices.Text));

                    if (flag)
                        if (RelationSlicesModel.delete(int.Parse(idSlices.Text)))
                            loadControl();
                        else
                            vError.Text = Global.ERROR_SAVE;
                    break;
                case MessageBoxResult.No:
                    break;
            }
        }

        /// <summary>
        /// Loads the selected grid row into the detail panel by finding the full row in listSlices
        /// with the same idSlices. If the id is not there, the panel is hidden.
        /// </summary>
        private void dtSlices_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            bool flagEncontro = false;
            var grid = (DataGrid)sender;
            var row_selected = (SlicesList)grid.SelectedItem;

            // Marks the panel as editing before the row is resolved, even when no row is selected.
            iTypeSave.Text = Global.TYPE_SAVE_EDIT.ToString();
            vError.Text = string.Empty;
            if (row_selected != null)
            {
                foreach (SlicesList item in listSlices)
                {
                    if (item.idSlices == row_selected.idSlices)
                    {
                        flagEncontro = true;
                        idSlices.Text = item.idSlices.ToString();
                        vSlices.Text = item.vSlices;
                        vSerialNumber.Text = item.vSerialNumber;
                        vComent.Text = item.vComent;
                        vImageOld.Text = item.vImage;
                        // Keeps the stored image name and clears pathImage, so saving without a
                        // new pick keeps the image and copies nothing.
                        fileName = item.vImage;
                        pathImage = null;
                        string destPath = "";
                        // Slices saved without an image name show the default model image instead.
                        if (item.vImage != string.Empty)
                            destPath = GetDestinationPath(item.vImage, Global.PATH_IMAGE_SLICE);
                        else
                            destPath = GetDestinationPath(Global.IMAGE_DEFAULT, Global.PATH_IMAGE_MODEL);
                        vImage.Source = (new BitmapImage(new Uri(destPath)));

                        vTypeSlices.SelectedValue = TypeSlices.getTypeSlicesById(item.idTypeSlices);

                        // Rebuilds model check states from stored relations, querying once per
                        // model for this slice.
                        listObj = new List<CheckModel>();
                        foreach (Model obj in Model.getAll())
                        {
                            bool flagExist = RelationSlicesModel.existRelation(item.idSlices, obj.idModel);
                            CheckModel modCheck = new CheckModel();
                            modCheck.idModel = obj.idModel;
                            modCheck.vModel = obj.vModel;
                            modCheck.iStatus = flagExist;
                            listObj.Add(modCheck);
                        }
                        listModel.ItemsSource = null;
                        var listClone = new List<CheckModel>();
                        foreach (CheckModel obj in listObj)
                        {
                            listClone.Add(new CheckModel
                            {
                                vModel = obj.vModel,
                                iStatus = obj.iStatus
                            });
                        }
                        listModel.ItemsSource = listClone;
                    }
                }
                if (flagEncontro)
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

        private void vTypeSlices_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }
        /// <summary>
        /// Row shape for the slice grid and the lookup list; the creation date is kept as text.
        /// </summary>
        public class SlicesList
        {
            public int idSlices { get; set; }
            public int idTypeSlices { get; set; }
            public string vTypeSlices { get; set; }
            public string vSlices { get; set; }
            public string vSerialNumber { get; set; }
            public string vComent { get; set; }
            public string vImage { get; set; }
            public string dtCreation { get; set; }
        }
        /// <summary>
        /// One checklist entry: the model id, its display name, and whether it is linked to the
        /// slice being edited.
        /// </summary>
        internal class CheckModel
        {
            public int idModel { get; set; }
            public string vModel { get; set; }
            public bool iStatus { get; set; }
        }
    }
}
