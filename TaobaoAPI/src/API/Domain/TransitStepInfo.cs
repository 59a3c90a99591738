/*
 * Turns a trace_list element into TransitStepInfo objects in document order, one per child.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace API.Domain
{
    /// <summary>
    /// 物流的一个流转步骤
    /// </summary>
    public class TransitStepInfo : TopObject
    {
        /// <summary>
        /// 描述
        /// </summary>
        public string StatusDesc { get; set; }

        /// <summary>
        /// 时间
        /// </summary>
        public string StatusTime { get; set; }

        /// <summary>
        /// trace_list元素下的各个transit_step_info
        /// </summary>
        public static List<TransitStepInfo> ParseXElementToList(XElement traceList)
        {
            // A null traceList gives an empty list. Each child is read whatever its name, and an
            // absent description or time becomes "N/A".
            return XElementsToList(traceList).Select(x => new TransitStepInfo()
            {
                StatusDesc = GetValue(x, "status_desc"),
                StatusTime = GetValue(x, "status_time")
            }).ToList();
        }
    }
}
