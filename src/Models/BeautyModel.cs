/*
 * Holds bindable descriptions of beauty and filter options and builds their default list.
 * BeautyModel carries the names, image paths, type tag and level of one option, and raises change
 * notifications through SetProperty. BeautyRelationModel adds loaded images, a checked flag and
 * select/unselect commands for the view. InitlizeBeautySource turns the names of the FUBeautyType
 * and FUFilterType enums into entries tagged "Beauty" or "Filter" and hands the whole list to
 * BeautyHelper.SaveBeautyDataToFile.
 */
using System;
using System.Collections.Generic;
using Zenvitor.ZenneVex.ViewModels;
using System.Windows;
using System.Windows.Media;
using Zenvitor.ZenneVex.Apis;
using Zenvitor.ZenneVex.Helpers;

namespace Zenvitor.ZenneVex.Models
{
    public class BeautyModel : BindableBase
    {
        #region 字段定义
        /// <summary>
        /// Position of the entry within its own enum. Beauty and filter entries both start counting
        /// at 0, so Index is unique only together with BeautyType.
        /// </summary>
        private int _Index;
        private string _SelectSource;
        private string _NomalSource;
        private string _EName;
        private string _CName;
        /// <summary>
        /// Set to "Beauty" or "Filter" for entries built by InitlizeBeautySource.
        /// </summary>
        private string _BeautyType;
        private int _Value;

        /// <summary>
        /// Gets or sets the index.
        /// </summary>
        /// <value>The index.</value>
        public int Index { get { return _Index; } set { SetProperty(ref _Index, value); } }
        /// <summary>
        /// 美颜选中状态照片
        /// </summary>
        public string SelectSource { get { return _SelectSource; } set { SetProperty(ref _SelectSource, value); } }
        /// <summary>
        /// 美颜状态照片
        /// </summary>
        public string NomalSource { get { return _NomalSource; } set { SetProperty(ref _NomalSource, value); } }
        /// <summary>
        /// 美颜英文名称
        /// </summary>
        public string EName { get { return _EName; } set { SetProperty(ref _EName, value); } }
        /// <summary>
        /// 美颜中文名称
        /// </summary>
        public string CName { get { return _CName; } set { SetProperty(ref _CName, value); } }
        /// <summary>
        /// 美颜类型
        /// </summary>
        public string BeautyType { get { return _BeautyType; } set { SetProperty(ref _BeautyType, value); } }
        /// <summary>
        /// 默认值
        /// </summary>
        public int Value { get { return _Value; } set { SetProperty(ref _Value, value); } }

        #endregion
    }

    public class BeautyRelationModel : BeautyModel
    {
        #region 字段定义
        private ImageSource _SelectImgSource;
        private ImageSource _NomalImgSource;
        private bool _IsChecked;

        public ImageSource SelectImgSource { get { return _SelectImgSource; } set { SetProperty(ref _SelectImgSource, value); } }
        public ImageSource NomalImgSource { get { return _NomalImgSource; } set { SetProperty(ref _NomalImgSource, value); } }
        public bool IsChecked { get { return _IsChecked; } set { SetProperty(ref _IsChecked, value); } }

        public System.Windows.Input.ICommand SelectedFairCommad { get; set; }
        public System.Windows.Input.ICommand UnSelectedFairCommad { get; set; }
        #endregion

        #region 方法定义
        public static void InitlizeBeautySource()
        {
            var beautyData = new List<BeautyRelationModel>();
            string[] beautyNames = Enum.GetNames(typeof(FUBeautyType));
            // Enum.GetNames returns names ordered by their underlying values. The loop takes every
            // name but the last, so an enum with 5 names yields entries with Index 0 to 3, each
            // with level 50 and an empty image path.
            for (int i = 0; i < beautyNames.Length - 1; i++)
            {
                var data = new BeautyRelationModel()
                {
                    Index = i,
                    EName = beautyNames[i],
                    CName = LangEx.Get(beautyNames[i]),
                    NomalSource = "",
                    Value = 50,
                    BeautyType = "Beauty"
                };
                beautyData.Add(data);
            }

            var filterNames = Enum.GetNames(typeof(FUFilterType));
            // Index starts again at 0 here, so filter entries reuse the index numbers of the
            // beauty entries.
            for (int i = 0; i < filterNames.Length - 1; i++)
            {
                var data = new BeautyRelationModel()
                {
                    Index = i,
                    EName = filterNames[i],
                    CName = LangEx.Get(filterNames[i]),
                    NomalSource = "",
                    Value = 50,
                    BeautyType = "Filter"
                };
                beautyData.Add(data);
            }

            // The combined list is written out as one batch after both loops; nothing is kept on
            // the model itself.
            BeautyHelper.SaveBeautyDataToFile(beautyData);
        }
        #endregion
    }
}
