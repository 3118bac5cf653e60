/*
 * Holds one library image's state for binding: file name, path, two image sources, check and
 * selection flags and two visibilities. Each raises PropertyChanged through BindableBase only when
 * its value changes. Setting LibraryChecked to a new value also calls the CheckedChanged delegate,
 * so a list can track which items are checked. GetImage loads a file into a frozen bitmap for
 * these sources.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Zenvitor.ZenneVex.ViewModels;

namespace Zenvitor.ZenneVex
{
    /// <summary>
    /// One image of a library list: its file, thumbnail, full-size preview and check state.
    /// </summary>
    public class ImageListboxModel : BindableBase
    {
        private string _ID;
        private string _ImagePath;
        private ImageSource _BackGroundSource;
        private ImageSource _BackGroundLocalSource;
        private bool _LibraryChecked;
        private Visibility _LibraryCheckedVisbiliy = Visibility.Collapsed;
        private Visibility _LibraryDownLoadVisibiliy = Visibility.Collapsed;
        private int _Index;
        private bool _IsSelected;

        /// <summary>
        /// Called after LibraryChecked changes.
        /// </summary>
        public Action<ImageListboxModel> CheckedChanged;

        /// <summary>
        /// The file name.
        /// </summary>
        public string ID { get { return _ID; } set { SetProperty(ref _ID, value); } }
        public string ImagePath { get { return _ImagePath; } set { SetProperty(ref _ImagePath, value); } }
        public ImageSource BackGroundSource { get { return _BackGroundSource; } set { SetProperty(ref _BackGroundSource, value); } }
        public ImageSource BackGroundLocalSource { get { return _BackGroundLocalSource; } set { SetProperty(ref _BackGroundLocalSource, value); } }
        public Visibility LibraryCheckedVisbiliy { get { return _LibraryCheckedVisbiliy; } set { SetProperty(ref _LibraryCheckedVisbiliy, value); } }
        public Visibility LibraryDownLoadVisibiliy { get { return _LibraryDownLoadVisibiliy; } set { SetProperty(ref _LibraryDownLoadVisibiliy, value); } }
        public int Index { get { return _Index; } set { SetProperty(ref _Index, value); } }
        public bool IsSelected { get { return _IsSelected; } set { SetProperty(ref _IsSelected, value); } }

        public bool LibraryChecked
        {
            get { return _LibraryChecked; }
            set
            {
                // SetProperty returns false for an unchanged value, so assigning the same check
                // state again does not call CheckedChanged.
                if (SetProperty(ref _LibraryChecked, value))
                {
                    CheckedChanged?.Invoke(this);
                }
            }
        }

        /// <summary>
        /// Reads the file into memory, so it may be deleted later, decoded at the given height and
        /// width; 0 keeps the full size. A missing file gives null.
        /// </summary>
        public static ImageSource GetImage(string path, int height, int width)
        {
            if (!File.Exists(path))
            {
                return null;
            }
            BitmapImage image = new BitmapImage();
            using (FileStream stream = File.OpenRead(path))
            {
                image.BeginInit();
                // OnLoad decodes the whole stream during EndInit, so the using block can close the
                // stream and the file is not left open.
                image.CacheOption = BitmapCacheOption.OnLoad;
                // When only one of height and width is set, the other follows the aspect ratio;
                // with both at 0 the image decodes at full size.
                image.DecodePixelHeight = height;
                image.DecodePixelWidth = width;
                image.StreamSource = stream;
                image.EndInit();
            }
            // Freezing makes the bitmap read-only, so threads other than the one that built it can
            // use it.
            image.Freeze();
            return image;
        }
    }
}
