using Zenvitor.ZenneVex.Execptions;
using Zenvitor.ZenneVex.Helpers;
using Zenvitor.ZenneVex.Helpers.FactoryHelper;
using Zenvitor.ZenneVex.Helpers.NativeHelper.HotKeyHelper;
using Zenvitor.ZenneVex.Helpers.NetHelper;
using Zenvitor.ZenneVex.Helpers.SystemHelpers;
using Zenvitor.ZenneVex.IService.ISiderbarView;
using Zenvitor.ZenneVex.ISearvice.ICastingoView;
using Zenvitor.ZenneVex.Models;
using Zenvitor.ZenneVex.Parse;
using Zenvitor.ZenneVex.PartialClass;
using Zenvitor.ZenneVex.Properties;
using Zenvitor.CommUtilities;
using Zenvitor.CommUtilities.Extension;
using Zenvitor.CommUtilities.Native;
using Zenvitor.UI.Prompts;
using Zenvitor.Utils.Record;
using log4net;

namespace Zenvitor.ZenneVex.ViewModels
{
    /// <summary>
    /// Holds no fields or commands of its own. Only the base class behaviour applies.
    /// </summary>
    public class LiveHelperViewModel : ViewModelBase
    {

        /// <summary>
        /// 构造函数
        /// </summary>
        public LiveHelperViewModel()
        {
            // Kept for the same construction pattern as the other view models.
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
