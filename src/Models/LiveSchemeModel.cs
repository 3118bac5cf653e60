using System;
using System.Collections.Generic;
using System.Windows;
using Newtonsoft.Json;
using Zenvitor.ZenneVex.ViewModels;

namespace Zenvitor.ZenneVex.Models
{
    /// <summary>
    /// One saved live setup of a user: its name, cameras, background images and tile colours.
    /// </summary>
    public class LiveSchemeModel : BindableBase
    {
        private string _SchemeName;
        private string _SchemeDisplayName;
        private bool _LibraryChecked;
        private Visibility _LibraryCheckedVisbiliy = Visibility.Collapsed;

        public string ID { get; set; }
        public string UserID { get; set; }
        public string SchemeName { get { return _SchemeName; } set { SetProperty(ref _SchemeName, value); } }
        public bool SchemeEditState { get; set; }
        public DateTime CreateSchemeTime { get; set; }
        /// <summary>
        /// File names of the background images under the user's library folder.
        /// </summary>
        public List<string> SchemeLibrarys { get; set; } = new List<string>();
        public CameraModel FrontCameraModel { get; set; }
        public CameraModel BackCameraModel { get; set; }
        /// <summary>
        /// File name of the background in use.
        /// </summary>
        public string LiveBackgroundSource { get; set; }
        public string BackColor { get; set; }
        public string EllipseColor { get; set; }

        /// <summary>
        /// Raised when LibraryChecked changes.
        /// </summary>
        public event Action<LiveSchemeModel> CheckedChanged;

        [JsonIgnore]
        public bool LibraryChecked
        {
            get { return _LibraryChecked; }
            set
            {
                if (SetProperty(ref _LibraryChecked, value))
                {
                    CheckedChanged?.Invoke(this);
                }
            }
        }

        /// <summary>
        /// The name as the scheme list shows it; never saved.
        /// </summary>
        [JsonIgnore]
        public string SchemeDisplayName { get { return _SchemeDisplayName; } set { SetProperty(ref _SchemeDisplayName, value); } }

        [JsonIgnore]
        public Visibility LibraryCheckedVisbiliy { get { return _LibraryCheckedVisbiliy; } set { SetProperty(ref _LibraryCheckedVisbiliy, value); } }
    }
}
