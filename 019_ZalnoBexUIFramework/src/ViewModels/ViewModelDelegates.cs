/*
 * Callbacks that page and product view models raise, and the event type they carry.
 * ProductPageViewModelEventType has only two distinct values, FEATURE_AVAILABLE as 0 and
 * FEATURE_UNAVAILABLE as 1, and every other member is an alias of one of them.
 */
using System;

namespace ZalnoBex.UI.Framework.ViewModels
{
    public delegate void AppDetectItemViewRemoveDelegate(string id);

    public delegate void ProductPageViewModelDelegate(object sender, ProductPageViewModelEvent viewModelEvent);

    public enum ProductPageViewModelEventType
    {
        FEATURE_AVAILABLE = 0,
        FEATURE_UNAVAILABLE,
        // Names the page view models use for the same two events: the page (or its feature)
        // became available, or unavailable.
        Visible = FEATURE_AVAILABLE, Invisible = FEATURE_UNAVAILABLE,
        PageAvailable = FEATURE_AVAILABLE, PageUnavailable = FEATURE_UNAVAILABLE,
        PageEnabled = FEATURE_AVAILABLE, PageDisabled = FEATURE_UNAVAILABLE,
        Added = FEATURE_AVAILABLE, Removed = FEATURE_UNAVAILABLE,
        ProductPageEventFeatureAvailable = FEATURE_AVAILABLE, ProductPageEventFeatureUnavailable = FEATURE_UNAVAILABLE,
        AVAILABLE = FEATURE_AVAILABLE, PAGE_AVAILABLE = FEATURE_AVAILABLE, PAGE_UNAVAILABLE = FEATURE_UNAVAILABLE,
        /// <summary>
        /// Because aliases share values, a handler cannot tell ThirdpartyProduct from
        /// ServiceNotSupported, or NewBoundarySet from Visible. It sees only 0 or 1, and a switch
        /// may name each value just once.
        /// </summary>
        TalrerioProduct = FEATURE_AVAILABLE, ThirdpartyProduct = FEATURE_UNAVAILABLE,
        PageAdded = FEATURE_AVAILABLE, Available = FEATURE_AVAILABLE, ProductPageViewModelEnableEvent = FEATURE_AVAILABLE, NewBoundarySet = FEATURE_AVAILABLE,
        PageRemoved = FEATURE_UNAVAILABLE, UnAvailable = FEATURE_UNAVAILABLE, PAGE_NOT_AVAILABLE = FEATURE_UNAVAILABLE, PageNotAvailable = FEATURE_UNAVAILABLE,
        ProductPageViewModelDisableEvent = FEATURE_UNAVAILABLE, ServiceNotSupported = FEATURE_UNAVAILABLE,
    }

    public delegate void ProductViewModelDelegate(ProductViewModelEvent viewModelEvent, object sender, EventArgs eventArgs);
}
