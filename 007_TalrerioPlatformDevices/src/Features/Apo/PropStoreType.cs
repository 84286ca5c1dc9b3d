/*
 * Two integer constants, 0 and 1, that name the Ep and Fx property stores.
 */
namespace Talrerio.Platform.Devices.Features.Apo
{
    public static class PropStoreType
    {
        public const int PropstoreEp = 0;
        public const int PropstoreFx = 1;
    }
}
