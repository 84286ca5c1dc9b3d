/*
 * Native status codes compared against results from the wrapped libraries.
 */
namespace Talrerio.App.Features.WFHCommsKit.Library
{
    public class CTError
    {
        public const uint ERROR_INVALID_PARAMETER = 87;
        public const uint STATUS_SUCCESS = 0;
    }
}
