/*
 * Holds one request's bytes to send and the reply lengths expected on success and on error.
 */
namespace Calvotro.ModuleConfigurator.PortControllers
{
    public abstract class PortControllerRequestBase
    {
        /// <summary>
        /// Controllers call this on a partly filled buffer whose unread tail is still zero.
        /// </summary>
        public abstract bool IsResponseError(byte[] response);
        protected PortControllerRequestBase(byte[] data, int successResponseSize, int errorResponseSize)
        {
            Data = data;
            SuccessResponseSize = successResponseSize;
            ErrorResponseSize = errorResponseSize;
        }

        public byte[] Data { get; }
        public int SuccessResponseSize { get;}
        public int ErrorResponseSize { get; }
    }
}
