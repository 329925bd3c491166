/*
 * Carries one request's outcome from ParseResponseData to the queue thread: its state, error text,
 * sent and received bytes, read payload and test flag.
 */
namespace Calvotro.ModuleConfigurator.Communicators.CommunicatorBase
{
    using System;
    using System.Text;

    public class ParseResult
    {
        public string ErrorMessage { get; set; }

        public byte[] RequestData { get; set; }

        public byte[] ResponseData { get; set; }

        public bool IsTestRequest { get; set; }

        public byte[] ReadData { get; set; }

        /// <summary>
        /// Defaults to IsSuccess, the enum's first member, until the parser sets it.
        /// </summary>
        public EParseResultState State { get; set; }

        public bool IsSuccess => State == EParseResultState.IsSuccess;

        public enum EParseResultState
        {
            IsSuccess,

            IsErrorAndRequiredRepeat
        }

        /// <summary>
        /// Builds the log and error text: "Successful!" or the error message, then the request and
        /// reply bytes as dash-separated hex. For example, the bytes 0x0A and 0xFF appear as 0A-FF.
        /// </summary>
        public override string ToString()
        {
            var result = new StringBuilder();

            switch (State)
            {
                case EParseResultState.IsSuccess:
                    result.Append("Successful!");
                    break;
                case EParseResultState.IsErrorAndRequiredRepeat:
                    result.Append(ErrorMessage);
                    break;
            }

            if (RequestData != null)
            {
                result.AppendLine();
                result.Append("   Request: " + BitConverter.ToString(RequestData));
            }

            if (ResponseData != null)
            {
                result.AppendLine();
                result.Append("   Response: " + BitConverter.ToString(ResponseData));
            }

            return result.ToString();
        }
    }
}
