/*
 * View model for one shipment tracking step: a description and a time string, each raising
 * PropertyChanged when it changes. A caller fills it from a TransitStepInfo through
 * TransitStepInfoToViewModel. Inside the design tool the constructor sets sample text instead, so
 * the layout has something to show.
 */
using GalaSoft.MvvmLight;
using System.ComponentModel;
using API.Domain;

namespace TaoWP.ViewModel
{
    /// <summary>
    /// 用于显示一个物流信息
    /// </summary>
    public class MyOrderPivotPageTransitStepInfoViewModel : ViewModelBase
    {
        /// <summary>
        /// 描述
        /// </summary>
        private string statusDesc;

        public string StatusDesc
        {
            get
            {
                return statusDesc;
            }
            set
            {
                // Returning on equal values means a repeated assignment raises no PropertyChanged
                // event.
                if (statusDesc == value)
                {
                    return;
                }
                statusDesc = value;
                RaisePropertyChanged("StatusDesc");
            }
        }

        /// <summary>
        /// 时间
        /// </summary>
        private string statusTime;

        public string StatusTime
        {
            get
            {
                return statusTime;
            }
            set
            {
                if (statusTime == value)
                {
                    return;
                }
                statusTime = value;
                RaisePropertyChanged("StatusTime");
            }
        }

        public MyOrderPivotPageTransitStepInfoViewModel()
        {
            if (DesignerProperties.IsInDesignTool)
            {
                StatusDesc = "北京朝阳区定福庄公司 发往 广州中转站";
                StatusTime = "2012-02-22 20:09:21";
            }
        }

        /// <summary>
        /// Copies both values through the setters, so each changed value raises its own
        /// notification. A null transitStepInfo throws NullReferenceException.
        /// </summary>
        public void TransitStepInfoToViewModel(TransitStepInfo transitStepInfo)
        {
            this.StatusDesc = transitStepInfo.StatusDesc;
            this.StatusTime = transitStepInfo.StatusTime;
        }
    }
}
