/*
 * Fills an ErrorResponse either from a response's error_response element or from one of the app's
 * own TaoWP codes. Each path has a fill-in overload that writes into an existing object, including
 * one of a derived type, and a shorthand that creates a new one.
 */
using System;
using System.Xml.Linq;

namespace API.Error
{
    /// <summary>
    /// 错误响应：淘宝返回的error_response，或TaoWP自己的错误
    /// </summary>
    public class ErrorResponse
    {
        public string Code { get; set; }

        public string Msg { get; set; }

        public string SubCode { get; set; }

        public string SubMsg { get; set; }

        public static ErrorResponse ParseXElement(XElement error)
        {
            return ParseXElement(new ErrorResponse(), error);
        }

        /// <summary>
        /// 用error_response元素填充response
        /// </summary>
        public static ErrorResponse ParseXElement(ErrorResponse response, XElement error)
        {
            // The string casts give null for an absent element, unlike TopObject.GetValue, which
            // gives "N/A".
            response.Code = (string)error.Element("code");
            response.Msg = (string)error.Element("msg");
            response.SubCode = (string)error.Element("sub_code");
            response.SubMsg = (string)error.Element("sub_msg");
            return response;
        }

        public static ErrorResponse GetErrorResponse(String code)
        {
            return SetErrorResponse(new ErrorResponse(), code);
        }

        /// <summary>
        /// 填充TaoWP自己的错误：TaoWP01 物流信息不完整，TaoWP02 交易列表为空，TaoWP03 网络不可用或返回无法解析
        /// </summary>
        public static ErrorResponse SetErrorResponse(ErrorResponse error, String code)
        {
            error.Code = code;
            // An unlisted code sets only Code and leaves Msg as it was, which is null on a new
            // object; SubCode and SubMsg are not touched here.
            switch (code)
            {
                case "TaoWP01":
                    error.Msg = "物流信息不完整";
                    break;
                case "TaoWP02":
                    error.Msg = "交易列表为空";
                    break;
                case "TaoWP03":
                    error.Msg = "网络不可用或返回的数据无法解析，请稍后重试";
                    break;
            }
            return error;
        }
    }
}
