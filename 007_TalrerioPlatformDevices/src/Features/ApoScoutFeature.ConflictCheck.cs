namespace Talrerio.Platform.Devices.Features
{
    public partial class ApoScoutFeature
    {
        /// <summary>
        /// True when the changed key belongs to a feature that cannot run with Scout mode and that
        /// feature is now on.
        /// </summary>
        protected bool IsConflictingFeatureEnabled(IDeviceRepositoryKey propertykey)
        {
            if (propertykey.Equals(MasterOnOff?.EnableKey) && MasterOnOff.IsEnabled())
            {
                return true;
            }
            if (propertykey.Equals(GraphicEqualizer?.EnableKey) && GraphicEqualizer.IsEnabled())
            {
                return true;
            }
            if (propertykey.Equals(EAXEnvironment?.EnableKey) && EAXEnvironment.IsEnabled())
            {
                return true;
            }
            return propertykey.Equals(GetKey(Constants.Reality3DFeatureId)) && GetFeatureEnable(GetKey(Constants.Reality3DFeatureId));
        }
    }
}
