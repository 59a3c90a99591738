/*
 * View model for one step of a shipment trail, holding a status description and its time.
 * TransitStepInfoToViewModel copies both from a TransitStepInfo. Each setter raises
 * PropertyChanged only when the value changes. The getters return null as stored, with no
 * empty-string substitution. Sample values are set in the designer.
 */
using GalaSoft.MvvmLight;
using System.ComponentModel;
using API.Domain;

namespace TaoWP.ViewModel
{
    public class PanoramaPageStepInfoViewModel:ViewModelBase
    {
        #region 成员
        private string statusDesc;
        private string statusTime;
        #endregion

        #region 公开属性
        /// <summary>
        /// 物流状态
        /// </summary>
        public string StatusDesc {
            get {
                return statusDesc;
            }
            set {
                if (statusDesc == value)
                    return;
                statusDesc = value;
                RaisePropertyChanged("StatusDesc");
            }
        }
        /// <summary>
        /// 时间
        /// </summary>
        public string StatusTime {
            get {
                return statusTime;
            }
            set {
                if (statusTime == value)
                    return;
                statusTime = value;
                RaisePropertyChanged("StatusTime");
            }
        }
        #endregion

        #region 公共方法
        public PanoramaPageStepInfoViewModel()
        {
            if (DesignerProperties.IsInDesignTool)
            {
                StatusDesc = "北京朝阳区定福庄公司 发往 广州中转站";
                StatusTime = "2012-02-22 20:09:21";
            }
        }

        /// <summary>
        /// transitStepInfo must be non-null. PanoramaPageTraceViewModel.TraceToViewModel calls this
        /// once for each entry of a trace's list.
        /// </summary>
        public void TransitStepInfoToViewModel(TransitStepInfo transitStepInfo)
        {
            StatusDesc = transitStepInfo.StatusDesc;
            StatusTime = transitStepInfo.StatusTime;
        }
        #endregion
    }
}
