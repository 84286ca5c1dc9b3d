/*
 * Immutable pair of an event kind and an untyped payload, passed to a product view model's
 * DeviceViewModelEventOccurred.
 */
namespace ZalnoBex.UI.Framework.ViewModels
{
    public class ProductViewModelEvent
    {
        public ProductViewModelEventType EventType { get; }
        public object Parameters { get; }


        public ProductViewModelEvent(ProductViewModelEventType eventType, object parameters)
        {
            this.EventType = eventType;
            this.Parameters = parameters;
        }
    }
}
