using System.Collections.Generic;

namespace API.Domain
{
    /// <summary>
    /// 物流流转信息
    /// </summary>
    public class Trace : TopObject
    {
        /// <summary>
        /// 交易编号
        /// </summary>
        public long Tid { get; set; }

        /// <summary>
        /// 物流公司名称
        /// </summary>
        public string CompanyName { get; set; }

        /// <summary>
        /// 运单号
        /// </summary>
        public string OutSid { get; set; }

        /// <summary>
        /// 物流状态
        /// </summary>
        public string Status { get; set; }

        /// <summary>
        /// 流转步骤，按时间先后
        /// </summary>
        public List<TransitStepInfo> TraceList { get; set; }
    }
}
