using System;
using System.Net.Sockets;

namespace GALVOVEL.Realtime
{
    /// <summary>
    /// 에러 정보 class
    /// </summary>
    public class ErrorInfo
    {
        /// <summary>
        /// 서버가 성공 응답한 경우 사용 됨
        /// </summary>
        public static readonly ErrorInfo Success = new ErrorInfo()
        {
            Category = ErrorCodeMatch.Success,
            Detail = ErrorCodeMatch.Success,
            SocketErrorCode = SocketError.Success,
            Reason = String.Empty,
        };

        /// <summary>
        /// 카테고리
        /// </summary>
        public ErrorCodeMatch Category { get; set; }

        /// <summary>
        /// 세분화된 카테고리
        /// </summary>
        public ErrorCodeMatch Detail { get; set; }

        /// <summary>
        /// SocketError 코드
        /// 참고링크 - https://docs.microsoft.com/ko-kr/dotnet/api/system.net.sockets.socketerror?view=netframework-4.7.2
        /// </summary>
        public SocketError SocketErrorCode { get; set; }

        /// <summary>
        /// 에러 유발 원인
        /// </summary>
        public string Reason { get; set; }

        /// <summary>
        /// Error Info Print
        /// </summary>
        /// <returns>스트링</returns>
        public override string ToString()
        {
            return string.Format("Category: {0}, Detail: {1}, SocketError: {2}, Reason: {3}",
                this.Category.ToString(),
                this.Detail.ToString(),
                this.SocketErrorCode.ToString(),
                this.Reason);
        }

        /// <summary>
        /// 카테고리(에러코드)로 ErrorInfo 인스턴스 생성
        /// </summary>
        /// <param name="category">카테고리(에러코드)</param>
        /// <returns>ErrorInfo</returns>
        public static ErrorInfo From(ErrorCodeMatch category)
        {
            return From(SocketError.Success, category, ErrorCodeMatch.Success, string.Empty);
        }

        /// <summary>
        /// 카테고리(에러코드)로 ErrorInfo 인스턴스 생성
        /// </summary>
        /// <param name="category">카테고리(에러코드)</param>
        /// <param name="reason">에러 원인</param>
        /// <returns>ErrorInfo</returns>
        public static ErrorInfo From(ErrorCodeMatch category, string reason)
        {
            return From(SocketError.Success, category, ErrorCodeMatch.Success, reason);
        }

        /// <summary>
        /// 카테고리(에러코드)와 자세한 카테고리(에러코드)로 ErrorInfo 인스턴스 생성
        /// </summary>
        /// <param name="category">카테고리(에러코드)</param>
        /// <param name="detail">자세한 카테고리</param>
        /// <returns>ErrorInfo</returns>
        public static ErrorInfo From(ErrorCodeMatch category, ErrorCodeMatch detail)
        {
            return From(SocketError.Success, category, detail, string.Empty);
        }

        /// <summary>
        /// 카테고리(에러코드)와 자세한 카테고리(에러코드)로 ErrorInfo 인스턴스 생성
        /// </summary>
        /// <param name="category">카테고리(에러코드)</param>
        /// <param name="detail">자세한 카테고리</param>
        /// <param name="reason">에러 원인</param>
        /// <returns>ErrorInfo</returns>
        public static ErrorInfo From(ErrorCodeMatch category, ErrorCodeMatch detail, string reason)
        {
            return From(SocketError.Success, category, detail, reason);
        }

        /// <summary>
        /// SocketError, 카테고리(에러코드)로 ErrorInfo 인스턴스 생성
        /// </summary>
        /// <param name="sockError">SocketError</param>
        /// <param name="category">카테고리(에러코드)</param>
        /// <param name="reason">에러 원인</param>
        /// <returns>ErrorInfo</returns>
        public static ErrorInfo From(SocketError sockError, ErrorCodeMatch category, string reason)
        {
            return From(sockError, category, ErrorCodeMatch.Success, reason);
        }

        /// <summary>
        /// SocketError, 카테고리(에러코드)와, 자세한 카테고리로 
        /// ErrorInfo 인스턴스 생성
        /// </summary>
        /// <param name="sockError">SocketError</param>
        /// <param name="category">카테고리(에러코드)</param>
        /// <param name="detail">자세한 카테고리</param>
        /// <param name="reason">에러 원인</param>
        /// <returns>ErrorInfo</returns>
        public static ErrorInfo From(SocketError sockError, ErrorCodeMatch category, ErrorCodeMatch detail, string reason)
        {
            ErrorInfo errInfo = new ErrorInfo()
            {
                SocketErrorCode = sockError,
                Category = category,
                Detail = detail,
                Reason = reason
            };

            return errInfo;
        }

        /// <summary>
        /// Exception 객체로 ErrorInfo 인스턴스 생성
        /// </summary>
        /// <param name="e">Exception</param>
        /// <returns>ErrorInfo</returns>
        public static ErrorInfo From(Exception e)
        {
            ErrorInfo errInfo = new ErrorInfo()
            {
                SocketErrorCode = SocketError.Success,
                Category = ErrorCodeMatch.Exception,
                Detail = ErrorCodeMatch.Exception,
                Reason = e.Message
            };

            return errInfo;
        }
    }
}
