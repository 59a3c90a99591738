/*
 * Bindable view model for the logistics trace panel of the order page. TraceToViewModel copies the
 * company, waybill number and status from a Trace and builds a new step list in reverse order.
 * Each setter raises a change notification only when the value differs.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Microsoft.Phone.Controls;
using API;

namespace TaoWP.ViewModel
{
    public class MyOrderPivotPageTraceViewModel : ViewModelBase
    {
        private string companyName;
        public string CompanyName
        {
            // The getter puts a label in front of the stored value, so stored X reads back as
            // 物流公司：X, and a null value reads as the label alone. The setter stores the raw value,
            // so writing a value that was read back in would add the label twice.
            get
            {
                return "物流公司：" + companyName;
            }
            set
            {
                if (companyName == value)
                {
                    return;
                }
                companyName = value;
                RaisePropertyChanged("CompanyName");
            }
        }

        private string outSid;
        public string OutSid
        {
            get
            {
                return "运单号码：" + outSid;
            }
            set
            {
                if (outSid == value)
                {
                    return;
                }
                outSid = value;
                RaisePropertyChanged("OutSid");
            }
        }

        private string status;
        public string Status
        {
            get
            {
                return "物流状态：" + status;
            }
            set
            {
                if (status == value)
                {
                    return;
                }
                status = value;
                RaisePropertyChanged("Status");
            }
        }

        private string tid;
        public string Tid
        {
            get
            {
                // Tid and SellerNick are returned without a label, and TraceToViewModel does not
                // set them.
                return tid;
            }
            set
            {
                if (tid == value)
                {
                    return;
                }
                tid = value;
                RaisePropertyChanged("Tid");
            }
        }

        private string sellerNick;
        public string SellerNick
        {
            get
            {
                return sellerNick;
            }
            set
            {
                if (sellerNick == value)
                {
                    return;
                }
                sellerNick = value;
                RaisePropertyChanged("SellerNick");
            }
        }

        private MyOrderPivotPageTransitStepInfos traceList;
        public MyOrderPivotPageTransitStepInfos TraceList
        {
            get
            {
                return traceList;
            }
            set
            {
                if (traceList == value)
                {
                    return;
                }
                traceList = value;
                RaisePropertyChanged("TraceList");
            }
        }
        public MyOrderPivotPageTraceViewModel()
        {
            // Sample values fill the properties only in the design tool; at run time they all stay
            // empty until TraceToViewModel is called.
            if (DesignerProperties.IsInDesignTool)
            {
                CompanyName = "韵达快运";
                OutSid = "1900120970006";
                Status = "卖家已发货";
                SellerNick = "sample_seller01";
                TraceList = new MyOrderPivotPageTransitStepInfos();
            }
        }

        public void TraceToViewModel(API.Domain.Trace trace)
        {
            CompanyName = trace.CompanyName;
            OutSid = trace.OutSid;
            Status = trace.Status;

            // This local shadows the property of the same name; the property is assigned once at
            // the end, so bindings see one change for the whole list.
            MyOrderPivotPageTransitStepInfos TraceList = new MyOrderPivotPageTransitStepInfos();

            //倒序排列，便于显示
            for (int k = trace.TraceList.Count - 1; k >= 0; k--)
            {
                // Walking from the last index down reverses the steps, so a source of [a, b, c]
                // becomes [c, b, a].
                MyOrderPivotPageTransitStepInfoViewModel VMTransitStepInfo = new MyOrderPivotPageTransitStepInfoViewModel();
                VMTransitStepInfo.TransitStepInfoToViewModel(trace.TraceList[k]);
                TraceList.Add(VMTransitStepInfo);
            }

            // A new collection is assigned on each call, so the reference check in the setter
            // always passes and TraceList is raised.
            this.TraceList = TraceList;
        }
    }
}
