/*
 * Makes the base error type's factory methods return this derived type, and adds a message-box
 * display of the error.
 */
using System;
using System.Xml.Linq;
using System.Windows;

namespace TaobaoAPI.Error
{
    /// <summary>
    /// 错误响应结果
    /// </summary>
    public class ErrorResponse : API.Error.ErrorResponse
    {
        /// <summary>
        /// Creates the derived instance first and lets the base parser fill it, so callers receive
        /// TaobaoAPI.Error.ErrorResponse with its DoDefault method.
        /// </summary>
        public static new ErrorResponse ParseXElement(XElement error)
        {
            ErrorResponse response = new ErrorResponse();

            return (ErrorResponse)API.Error.ErrorResponse.ParseXElement(response, error);
        }

        /// <summary>
        /// Same pattern for error codes: the base SetErrorResponse fills a derived instance from
        /// the code.
        /// </summary>
        public static new ErrorResponse GetErrorResponse(String code)
        {
            ErrorResponse error = new ErrorResponse();

            return (ErrorResponse)API.Error.ErrorResponse.SetErrorResponse(error, code);
        }

        /// <summary>
        /// 页面不自行处理的错误的默认处理：把错误信息（有子错误信息时连同子错误信息）告诉用户
        /// </summary>
        /// <param name="sender">出错的页面或事件参数</param>
        public void DoDefault(object sender)
        {
            // Shows Msg alone, or Msg and SubMsg joined by a full-width colon when SubMsg is not
            // null.
            MessageBox.Show(SubMsg != null ? Msg + "：" + SubMsg : Msg);
        }
    }
}
