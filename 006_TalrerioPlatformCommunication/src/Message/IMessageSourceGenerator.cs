/*
 * Produces a new IMessageSource on each call to Generate.
 */
namespace Talrerio.Platform.Communication.Message
{
	public interface IMessageSourceGenerator
	{
		IMessageSource Generate();
	}
}
