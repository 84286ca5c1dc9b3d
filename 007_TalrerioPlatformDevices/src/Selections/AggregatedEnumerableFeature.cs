/*
 * Reads and writes an index-based selection on the first selected endpoint. Each method uses the
 * IFeatureEnumerable feature named by its own featureId argument, not the id given to the
 * constructor. A FeatureCallFailedException from the feature is logged at Info level and turned
 * into a fallback value, while other exceptions reach the caller.
 */
using log4net;
using System.Collections.Generic;
using Talrerio.Platform.Devices.Features;
using Talrerio.Platform.Devices.Models;

namespace Talrerio.Platform.Devices.Selections
{
    public class AggregatedEnumerableFeature
        : AggregatedFeature, IAggregatedEnumerableFeature
    {
        /// <summary>
        /// One logger is shared by all instances and is named after this declaring type.
        /// </summary>
        protected static readonly ILog Logger = LogManager.GetLogger(
            System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public AggregatedEnumerableFeature(List<DeviceEndpoint> selecteDeviceEndpoints, string featureId)
            : base(selecteDeviceEndpoints, featureId)
        { }

        public List<EnumerableData<T>> EnumerateList<T>(string featureId)
        {
            try
            {
                var feature = SelecteDeviceEndpoints[0].GetFeature(featureId)
                    as IFeatureEnumerable;

                // A missing feature yields null, whereas a failed call yields an empty list, so
                // the caller can tell the two cases apart.
                return feature == null ? null : feature.EnumerateList<T>();
            }
            catch (FeatureCallFailedException ex)
            {
                Logger.Info(string.Format("EnumerateList exception {0}", ex));

                return new List<EnumerableData<T>>();
            }
        }

        public uint GetIndex(string featureId)
        {
            try
            {
                var feature = SelecteDeviceEndpoints[0].GetFeature(featureId) 
                    as IFeatureEnumerable;

                return feature == null ? 0 : feature.GetIndex();
            }
            catch (FeatureCallFailedException ex)
            {
                Logger.Info(string.Format("GetIndex exception {0}", ex));

                // 0 is returned both for a missing feature and for a failed call, so it cannot be
                // told apart from a real index of 0.
                return 0;
            }
        }

        public void SetIndex(string featureId, uint index)
        {
            try
            {
                var feature = SelecteDeviceEndpoints[0].GetFeature(featureId) 
                    as IFeatureEnumerable;
                if (feature != null)
                {
                    feature.SetIndex(index);
                }
            }
            catch (FeatureCallFailedException ex)
            {
                Logger.Info(string.Format("SetIndex exception {0}", ex));
            }
        }
    }
}
