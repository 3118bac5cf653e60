using Zenvitor.ZenneVex.Helpers;
using Zenvitor.ZenneVex.Models;
using Zenvitor.ZenneVex.Properties;
using Zenvitor.CommUtilities;
using Zenvitor.Utils.Record;
using System;
using System.Windows;

namespace Zenvitor.ZenneVex.ViewModels
{
    public class LiveAboutViewModel : ViewModelBase
    {
        /// <summary>
        /// Read once at construction, so a later change to App.Version does not reach this
        /// property.
        /// </summary>
        private string version = App.Version;
        /// <summary>
        /// 版本号
        /// </summary>
        public string Version
        {
            get { return version; }
            set { SetProperty(ref version, value); }
        }



        private string copyRight = App.Copyright;
        /// <summary>
        /// 版权
        /// </summary>
        public string CopyRight
        {
            get { return copyRight; }
            set { SetProperty(ref copyRight, value); }
        }



        /// <summary>
		/// 构造函数
		/// </summary>
		public LiveAboutViewModel()
        {
            InitlizeView();
        }

        /// <summary>
        /// 初始化视图
        /// </summary>
        private void InitlizeView()
        {

        }
    }
}
