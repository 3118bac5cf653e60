/*
 * Runs a control that shows a scheme's set of background images (LibrarySource) and a picker
 * (allLibrary) listing the PNG and JPG files in the user's temp folder. In edit mode each image in
 * the set gets a checkbox, and the checked images can be deleted or replaced. The picker opens in
 * add or replace mode, stored in operaterState, and btnAdd_Click either appends the picked images
 * or swaps them in for the checked ones. Checks are tracked through each model's CheckedChanged
 * callback: OnCheckedChanged fills SelectedSchemeSource, and OnLibraryCheckedChanged fills
 * SelectedSource. After a change the control keeps SelectedImageModel pointing at an image in the
 * set and sets the main view model's SchemeEditState.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Linq;
using System.Threading.Tasks;
using System.IO;
using System.Collections.ObjectModel;

namespace Zenvitor.ZenneVex.Controls {
    /// <summary>
    /// Interaction logic for BackLibraryCtrl.xaml
    /// </summary>
    public partial class BackLibraryCtrl : System.Windows.Controls.UserControl
    {
        public BackLibraryCtrl() {
            this.InitializeComponent();
        }

        /// <summary>
        /// ID of the fallback image used when the set becomes empty; OnLibrarySourceChanged treats
        /// a selection with this ID as a placeholder and swaps it for the first real image.
        /// </summary>
        private string defaultImageName = "defaultBackground.png";
        /// <summary>
        /// True when the picker was opened by Add and false when opened by Replace; it decides
        /// btnAdd's label and whether btnAdd_Click appends images or swaps out the checked ones.
        /// </summary>
        private bool operaterState = true;
        /// <summary>
        /// All image sources
        /// </summary>
        private ObservableCollection<ImageListboxModel> AllLibrarySource { get; set; }

        /// <summary>
        /// Multi-selection source of the picture library
        /// </summary>
        private List<ImageListboxModel> SelectedSource { get; set; }

        /// <summary>
        /// Picture library multi-selection source, delete replacement
        /// </summary>
        private List<ImageListboxModel> SelectedSchemeSource { get; set; }
        public ImageListboxModel SelectedImageModel
        {
            get { return (ImageListboxModel) GetValue(SelectedImageModelProperty); }
            set { SetValue(SelectedImageModelProperty, value); }
        }

        /// <summary>
        /// Binds two-way by default, so choosing a fallback or first image here also updates the
        /// bound source.
        /// </summary>
        public static readonly DependencyProperty SelectedImageModelProperty =
            DependencyProperty.Register("SelectedImageModel", typeof (ImageListboxModel), typeof (BackLibraryCtrl),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public ObservableCollection<ImageListboxModel> LibrarySource
        {
            get { return (ObservableCollection<ImageListboxModel>)GetValue(LibrarySourceProperty); }
            set { SetValue(LibrarySourceProperty, value); }
        }
        public static readonly DependencyProperty LibrarySourceProperty =
            DependencyProperty.Register("LibrarySource", typeof(ObservableCollection<ImageListboxModel>), typeof(BackLibraryCtrl),
           new FrameworkPropertyMetadata(null, OnLibrarySourcePropertyChanged));



        /// <summary>
        /// Runs only when a different collection is assigned, not when items are added to or
        /// removed from the current one. For that reason the delete and add handlers update the
        /// panel themselves. A null collection is ignored, and any exception from the refresh is
        /// discarded.
        /// </summary>
        private static void OnLibrarySourcePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue != null)
            {
                try
                {
                    if (e.NewValue != null && e.NewValue is ObservableCollection<ImageListboxModel>)
                    {
                        if (!(e.NewValue is ObservableCollection<ImageListboxModel>))
                        {
                            return;
                        }
                        ((BackLibraryCtrl)d).OnLibrarySourceChanged();
                    }
                }
                catch (Exception) { }
            }
        }
        private void btnAddLibrary_Click(object sender, RoutedEventArgs e) {
            schemeLibrary.Visibility = Visibility.Hidden;
            allLibrary.Visibility = Visibility.Visible;
            operaterState = true;
            // The load is posted to the UI dispatcher from a pool task, so it runs after this
            // click handler returns instead of inside it.
            Task.Factory.StartNew(() => {
                Application.Current.Dispatcher.BeginInvoke(new Action(() => { this.LoadAllLibrary(); }));

            });
        }

        /// <summary>
        /// Leaves edit mode: it hides and clears every checkbox, drops the checked list, resets the
        /// button labels and enables adding again.
        /// </summary>
        private void tbComplated_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            foreach (var librarySource in LibrarySource)
            {
                librarySource.LibraryCheckedVisbiliy = Visibility.Collapsed;
                librarySource.LibraryChecked = false;
            }
            tbEdit.Visibility = Visibility.Visible;
            tbComplated.Visibility = Visibility.Hidden;
            imgAddLibrary.IsEnabled = true;
            SelectedSchemeSource?.Clear();
            btnschemeReplace.Content = LangEx.Get("Replace");
            btnschemeDelete.Content = LangEx.Get("Delete");
        }

        /// <summary>
        /// Edit mode needs at least one image; adding is disabled while checkboxes are shown.
        /// </summary>
        private void tbEdit_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (LibrarySource.Count <= 0)
            {
                return;
            }
            foreach (var librarySource in LibrarySource)
            {
                librarySource.LibraryCheckedVisbiliy = Visibility.Visible;
            }
            tbEdit.Visibility = Visibility.Hidden;
            tbComplated.Visibility = Visibility.Visible;
            imgAddLibrary.IsEnabled = false;
        }

        /// <summary>
        /// Opens the same picker as Add, but with operaterState false, so btnAdd_Click swaps out
        /// the checked images instead of appending.
        /// </summary>
        private void btnschemeReplace_Click(object sender, RoutedEventArgs e) {

            schemeLibrary.Visibility = Visibility.Hidden;
            allLibrary.Visibility = Visibility.Visible;
            operaterState = false;
            Task.Factory.StartNew(() => {
                Application.Current.Dispatcher.BeginInvoke(new Action(() => {
                    this.LoadAllLibrary();
                }));
            });
        }

        /// <summary>
        /// Removing items does not raise OnLibrarySourcePropertyChanged, so this method resets the
        /// buttons and the selection itself.
        /// </summary>
        private void btnschemeDelete_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            foreach (var imageModel in SelectedSchemeSource)
            {
                LibrarySource.Remove(imageModel);
            }
            SelectedSchemeSource.Clear();
            btnschemeReplace.Content = LangEx.Get("Replace");
            btnschemeDelete.Content = LangEx.Get("Delete");
            btnschemeReplace.IsEnabled = btnschemeDelete.IsEnabled = false;
            ViewModels.MainViewModel.MainInstance.SchemeEditState = true;
            // An empty set selects the default background from the Library folder under the
            // startup path, loaded with 0, 0 as GetImage's size arguments, and switches to the
            // empty view.
            if (LibrarySource.Count <= 0)
            {
                string backGroundFile = App.StartupPath + @"Library\" + defaultImageName;
                SelectedImageModel = new ImageListboxModel { ID = defaultImageName, ImagePath = backGroundFile, BackGroundSource = ImageListboxModel.GetImage(backGroundFile, 0, 0) };
                tbEdit.Visibility = spLibrary.Visibility = Visibility.Visible;
                tbComplated.Visibility = gridLibrary.Visibility = Visibility.Hidden;
                imgAddLibrary.IsEnabled = true;
            }
            else
            {
                // If the selected image was deleted, the first remaining one is selected. For
                // example, with [A, B, C] and B selected, deleting B selects A.
                if (SelectedImageModel == null || !LibrarySource.ToList().Exists((item) => item.ID == SelectedImageModel.ID))
                {
                    LibrarySource[0].IsSelected = true;
                    SelectedImageModel = LibrarySource[0];
                }
            }
        }

        /// <summary>
        /// Updates the panel after images were added, replaced or deleted
        /// </summary>
        private void OnLibrarySourceChanged() {
            // With images present, the grid and the Edit link are shown and the empty-state panel
            // is hidden.
            if (LibrarySource.Count > 0) {
                tbEdit.Visibility = Visibility.Visible;
                tbComplated.Visibility = Visibility.Hidden;
                spLibrary.Visibility = Visibility.Hidden;
                gridLibrary.Visibility = Visibility.Visible;
                
                foreach (ImageListboxModel model in LibrarySource) {
                    // Removing the handler before adding it means each model holds it once,
                    // however often this method runs.
                    model.CheckedChanged -= this.OnCheckedChanged;
                    model.CheckedChanged += this.OnCheckedChanged;
                }
                // The first image replaces a missing selection, one with no path, or the default
                // placeholder, so a real image is selected once the set has images.
                if (SelectedImageModel == null || string.IsNullOrEmpty(SelectedImageModel.ImagePath) || SelectedImageModel.ID == (this.defaultImageName)) {
                    LibrarySource[0].IsSelected = true;
                    SelectedImageModel = this.LibrarySource[0];
                }
            }
            else {
                // In the empty view, Edit and the empty panel are shown and the picker is hidden.
                spLibrary.Visibility = tbEdit.Visibility = Visibility.Visible;
                tbComplated.Visibility = gridLibrary.Visibility = 
                    allLibrary.Visibility =Visibility.Hidden;
                imgAddLibrary.IsEnabled = true;
                
            }               
        }

        /// <summary>
        /// Picture selection changes, deletion list record
        /// </summary>
        private void OnCheckedChanged(ImageListboxModel model) {
            // Maintains the checked images of the scheme set for Delete and Replace, and shows
            // their count on both buttons.
            if (model == null)
            {
                return;
            }
            if (SelectedSchemeSource == null)
            {
                SelectedSchemeSource = new List<ImageListboxModel>();
            }

            // Entries are matched as items, not by ID, so two copies of one image in the set are
            // listed and counted each on its own, and checking the same item again never lists it
            // twice.
            if (!this.SelectedSchemeSource.Contains(model) && model.LibraryChecked) {
                SelectedSchemeSource.Add(model);
            }
            if (this.SelectedSchemeSource.Contains(model) && !model.LibraryChecked) {
                SelectedSchemeSource.Remove(model);
            }
            // Delete and Replace are usable only while at least one image is checked.
            if (SelectedSchemeSource.Count > 0) {
                btnschemeReplace.IsEnabled = btnschemeDelete.IsEnabled = true;
            }
            else {
                btnschemeReplace.IsEnabled = btnschemeDelete.IsEnabled = false;
            }
            // For example, with two images checked the labels read Replace(2) and Delete(2).
            btnschemeReplace.Content = this.SelectedSchemeSource.Count > 0 ? LangEx.Get("Replace") + "(" + this.SelectedSchemeSource.Count.ToString() + ")" : LangEx.Get("Replace");
            btnschemeDelete.Content = this.SelectedSchemeSource.Count > 0 ? LangEx.Get("Delete") + "(" + this.SelectedSchemeSource.Count.ToString() + ")" : LangEx.Get("Delete");
        }

        /// <summary>
        /// Click to close the picture library
        /// </summary>
        private void imgCloseLibrary_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Same reset as btnFinish_Click: it clears both checked lists, unchecks and hides
            // every checkbox in the set and the picker, then rebuilds the scheme view through
            // OnLibrarySourceChanged.
            SelectedSource?.Clear();
            SelectedSchemeSource?.Clear();
            this.schemeLibrary.Visibility = Visibility.Visible;
            this.allLibrary.Visibility = Visibility.Hidden;
            foreach (ImageListboxModel model in this.LibrarySource) {
                model.LibraryChecked = false;
                model.LibraryCheckedVisbiliy = Visibility.Collapsed;
            }
            foreach (ImageListboxModel model in this.AllLibrarySource) {
                model.LibraryChecked = false;
                model.LibraryCheckedVisbiliy = Visibility.Collapsed;
            }
            this.OnLibrarySourceChanged();
        }

        /// <summary>
        /// Closes the picker once images have been added or replaced; it does exactly what closing
        /// does.
        /// </summary>
        private void btnFinish_Click(object sender, RoutedEventArgs e) {
            SelectedSource?.Clear();
            SelectedSchemeSource?.Clear();
            this.schemeLibrary.Visibility = Visibility.Visible;
            this.allLibrary.Visibility = Visibility.Hidden;
            foreach (ImageListboxModel model in this.LibrarySource) {
                model.LibraryChecked = false;
                model.LibraryCheckedVisbiliy = Visibility.Collapsed;
            }
            foreach (ImageListboxModel model in this.AllLibrarySource) {
                model.LibraryChecked = false;
                model.LibraryCheckedVisbiliy = Visibility.Collapsed;
            }
            this.OnLibrarySourceChanged();
        }

        /// <summary>
        /// Picture library checks to prompt for quantity, adding to the list or removing from the list
        /// </summary>
        private void OnLibraryCheckedChanged(ImageListboxModel model) {
            // Maintains the picker's checked images; an image is added only if no entry with the
            // same ID is already listed.
            if (model == null)
            {
                return;
            }
            if (SelectedSource == null)
            {
                SelectedSource = new List<ImageListboxModel>();
            }

            if (!this.SelectedSource.Where((item) => item.ID == model.ID).ToList().Exists((item) => item.ID == model.ID) && model.LibraryChecked) {
                SelectedSource.Add(model);
            }
            if (this.SelectedSource.Where((item) => item.ID == model.ID).ToList().Exists((item) => item.ID == model.ID) && !model.LibraryChecked) {
                SelectedSource.Remove(model);
            }
            // Add is usable only while at least one picker image is checked, and its cursor
            // changes with it.
            btnAdd.IsEnabled = SelectedSource.Count > 0 ? true : false;
            btnAdd.Cursor = SelectedSource.Count>0?System.Windows.Input.Cursors.Hand:System.Windows.Input.Cursors.Arrow;
            // The label follows the picker's mode, for example Add(3) when opened by Add or
            // Replace(3) when opened by Replace.
            if (operaterState)
            {
                btnAdd.Content = this.SelectedSource.Count > 0 ? LangEx.Get("Add") + "(" + this.SelectedSource.Count.ToString() + ")" : LangEx.Get("Add");
            }
            else
            {
                btnAdd.Content = this.SelectedSource.Count > 0 ? LangEx.Get("Replace") + "(" + this.SelectedSource.Count.ToString() + ")" : LangEx.Get("Replace");
            }
        }

        /// <summary>
        /// Adding all picture library selected images to the picture library
        /// </summary>
        private void btnAdd_Click(object sender, RoutedEventArgs e) {
            // In add mode, each picked image is appended as a new model with a 75x100 thumbnail;
            // the numbers counted in j are overwritten by the renumbering below. These new models
            // get no CheckedChanged here; OnLibrarySourceChanged attaches it the next time it
            // runs, as after Finish or close.
            int index;
            if (operaterState)
            {
                int j = 0;
                foreach (ImageListboxModel model in this.SelectedSource) {
                    this.LibrarySource.Add(new ImageListboxModel {
                        ID = model.ID,
                        ImagePath = model.ImagePath,
                        LibraryChecked = false,
                        LibraryCheckedVisbiliy = Visibility.Collapsed,
                        BackGroundSource = ImageListboxModel.GetImage(model.ImagePath, 75, 100),
                        Index = ++j,
                    });
                }
                SelectedSource.Clear();
            }
            else
            {
                // In replace mode the checked images are removed first, then copies of the picked
                // ones are appended, reusing their thumbnails and wired to OnCheckedChanged.
                foreach (ImageListboxModel model in SelectedSchemeSource)
                {
                    this.LibrarySource.Remove(model);
                }
                
                foreach (ImageListboxModel model in SelectedSource) {
                    ImageListboxModel newModel = new ImageListboxModel() {
                        ID = model.ID,
                        BackGroundSource = model.BackGroundSource,
                        ImagePath = model.ImagePath,
                        Index = model.Index,
                        LibraryChecked = false,
                        CheckedChanged = this.OnCheckedChanged,
                        LibraryCheckedVisbiliy = Visibility.Collapsed,
                        LibraryDownLoadVisibiliy = Visibility.Collapsed
                    };
                    this.LibrarySource.Add(newModel);
                }
                SelectedSchemeSource.Clear();
                // As after a delete, a selected image that was replaced gives way to the first one.
                if (SelectedImageModel == null || !LibrarySource.ToList().Exists((item) => item.ID == SelectedImageModel.ID))
                {
                    LibrarySource[0].IsSelected = true;
                    SelectedImageModel = LibrarySource[0];
                }
            }
            
            // Renumbers the set 1..n in its current order. For example, [1, 2, 3] with 2 replaced
            // by X becomes [1, 3, X], numbered 1, 2, 3.
            index = 0;
            foreach (ImageListboxModel model in this.LibrarySource) {
                model.Index = ++index;
            }
            // Unchecks the picker's images; their checkboxes stay visible until Finish or close
            // hides them.
            foreach (ImageListboxModel model in this.AllLibrarySource) {
                model.LibraryChecked = false;
            }
            imgAddLibrary.IsEnabled = true;
            btnschemeReplace.Content = LangEx.Get("Replace");
            btnschemeDelete.Content = LangEx.Get("Delete");
            // Tells the main view model that the scheme was edited, as deletion does.
            ViewModels.MainViewModel.MainInstance.SchemeEditState = true;
        }
        
        /// <summary>
        /// Loads all images of the user's library
        /// </summary>
        private void LoadAllLibrary() {
            // Creates the picker list on first use; later calls reuse it.
            if (AllLibrarySource == null)
            {
                AllLibrarySource = new ObservableCollection<ImageListboxModel>();
            }
            // Lists files only from the top level of the user's temp folder.
            DirectoryInfo dir = new DirectoryInfo(Account.UserTempPath);
            // Extensions are compared ignoring case, so ".PNG" is listed but ".jpeg" is not.
            List<FileInfo> pics = dir.GetFiles().Where((file) => file.Extension.Equals(".png", StringComparison.OrdinalIgnoreCase) || file.Extension.Equals(".jpg", StringComparison.OrdinalIgnoreCase)).ToList();
            // The list is rebuilt only when it is empty or when the files changed: another count,
            // or a file that the list doesn't hold.
            if (AllLibrarySource.Count <= 0 || AllLibrarySource.Count != pics.Count || !pics.All((pic) => AllLibrarySource.Any((item) => item.ID == pic.Name)))
            {
                // A rebuild creates new models, clearing all checks and renumbering from 1 in
                // file-listing order.
                int i = 0;
                        AllLibrarySource.Clear();
                        foreach (FileInfo pic in pics)
                        {
                            AllLibrarySource.Add(new ImageListboxModel {
                                ID = pic.Name,
                                ImagePath = pic.FullName,
                                LibraryCheckedVisbiliy = Visibility.Visible,
                                BackGroundSource = ImageListboxModel.GetImage(pic.FullName, 75, 100),
                                CheckedChanged = this.OnLibraryCheckedChanged,
                                Index = ++i,
                                IsSelected = false
                            });
                        }
                // The list is the picker's data context, so added models appear in it.
                listImageLibrary.DataContext = AllLibrarySource;
            }
            else
            {
                // With the same files, only the checkboxes hidden by Finish or close are shown
                // again.
                foreach (var librarySource in AllLibrarySource)
                {
                    librarySource.LibraryCheckedVisbiliy =  Visibility.Visible;
                }
            }
        }
    }
}
