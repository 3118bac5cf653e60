/*
 * Adds no state or commands of its own; the constructor calls an empty initialisation method, so
 * everything else it has comes from ViewModelBase.
 */
using Zenvitor.ZenneVex.Helpers;
using Zenvitor.ZenneVex.Models;
using Zenvitor.ZenneVex.Properties;
using Zenvitor.CommUtilities;
using Zenvitor.CommUtilities.Native;
using Zenvitor.Utils.Record;
using log4net;

namespace Zenvitor.ZenneVex.ViewModels
{
    public class LiveHelperViewModel : ViewModelBase
    {

        /// <summary>
        /// 构造函数
        /// </summary>
        public LiveHelperViewModel()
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
