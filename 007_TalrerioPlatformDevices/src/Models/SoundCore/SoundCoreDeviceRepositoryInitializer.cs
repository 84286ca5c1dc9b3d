/*
 * Decides whether an endpoint is served by a sound core engine and, if so, attaches a sound core
 * repository to it. The endpoint's hardware info must name a known model. The engine's CLSID is
 * then read from the property store, the engine is created through CreateSoundCore and bound to
 * the endpoint id, and any failure there marks the endpoint unsupported. Its features are
 * enumerated by index until the engine throws, and the list feeds the repository's feature
 * checker. The repository becomes the endpoint's default, replacing any earlier one, and the
 * endpoint is registered for the engine's event callbacks.
 */
using Talrerio.Platform.CoreAudio.Externals;
using Talrerio.Platform.Devices;
using Talrerio.Platform.Devices.Features;
using Talrerio.Platform.Devices.Features.SoundCore;
using Talrerio.Platform.Devices.PropStore;
using VellaZa;
using System;
using System.ComponentModel;
using System.Reflection;

namespace Talrerio.Platform.Devices.Models.SoundCore
{
    class SoundCoreDeviceRepositoryInitializer: IDeviceRepositoryInitializer
    {
        private static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);


        /// <summary>
        /// Creates the sound core object of a CLSID over COM; settable so another engine can be
        /// supplied in place of the COM one.
        /// </summary>
        internal Func<Guid, object> CreateSoundCore { get; set; } = clsid => Activator.CreateInstance(Type.GetTypeFromCLSID(clsid));

        public bool Initialize(DeviceEndpoint deviceEndpoint, IPropertyStore propertyStore)
        {
            // Hardware not listed in SupportedModels is rejected before any engine is created.
            if (SupportedModels.HWInfoToProductCodeName.ContainsKey(deviceEndpoint.HardwareInfo.Info) )
            {
                ISoundCore soundCore = QueryDeviceEndpointSoundcoreInfo(deviceEndpoint, propertyStore);
                if (soundCore != null)
                {
                    Logger.Info($"Device end point {deviceEndpoint.DeviceEndpointFriendlyName} is sound core end point.");
                    InitializeSoundCoreEndpoint(deviceEndpoint, soundCore);
                    // The property store decides between the sub-endpoint type and the plain sound
                    // core type.
                    deviceEndpoint.DeviceEndpointType = PropStoreHelper.IsMalcolmSubEndpoint(propertyStore) ? DeviceEndpointType.SoundCoreSub : DeviceEndpointType.SoundCore;
                    return true;
                }
                else
                {
                    Logger.Info($"Device end point {deviceEndpoint.DeviceEndpointFriendlyName} is not sound core end point.");
                }
            }
            else
            {
                Logger.Info($"Device end point {deviceEndpoint.DeviceEndpointFriendlyName} is not a supported sound core end point.");
            }

            return false;
        }

        /// <summary>
        /// Found the devices that enumerated by setrender, make a query in order to understand who owns it
        /// </summary>
        public ISoundCore QueryDeviceEndpointSoundcoreInfo(DeviceEndpoint deviceEndpoint, IPropertyStore propStore)
        {
            ISoundCore soundCore;
            try
            {
                string clsid = PropStoreHelper.GetMalcolmCLSID(propStore);

                Console.WriteLine("Sound core CLSID is " + clsid);

                GuidConverter gc = new GuidConverter();
                // A malformed CLSID string throws here and ends in the catch below, giving null.
                Guid guid = (Guid)gc.ConvertFromString(clsid);

                soundCore = (ISoundCore)CreateSoundCore(guid);


                _stHardwareInfo hardwareInfo = new _stHardwareInfo();
                hardwareInfo.infoType = _etHardwareInfoType.eHardwareInfoType_EndpointId;
                hardwareInfo.info = new _utInfo();
                // Fixed 260-element buffer; unused elements stay zero.
                hardwareInfo.info.endpointId = new ushort[260];


                char[] endpointIdChars = deviceEndpoint.DeviceEndpointId.ToCharArray();
                // Copies the id's UTF-16 chars byte for byte, so each char fills one ushort; e.g.
                // a 10-char id copies 20 bytes into elements 0 to 9, and the zero after it ends
                // the string. An id over 260 chars makes BlockCopy throw, which the catch turns
                // into null.
                Buffer.BlockCopy(endpointIdChars, 0, hardwareInfo.info.endpointId, 0, Buffer.ByteLength(endpointIdChars));
                Logger.Info("BindHardware Start");
                soundCore.BindHardware(ref hardwareInfo);
                Logger.Info("BindHardware End");

                return soundCore;
            }
            catch (Exception)
            {
                return null;
            }
        }

        private void InitializeSoundCoreEndpoint(DeviceEndpoint deviceEndpoint,ISoundCore soundCore)
        {
            // One context is fetched and shared by feature enumeration and the repository.
            soundCore.GetContext(out var context);

            System.Collections.Generic.List<_etFeature> supportedFeatures = new System.Collections.Generic.List<_etFeature>();
            uint i = 0;

            while (true)
            {
                try
                {
                    _stFeatureInfo featureInfo;
                    // The loop ends only on a COMException; other exception types leave the
                    // method. E.g. with three features, indexes 0 to 2 succeed, index 3 throws,
                    // and the log reports 3.
                    soundCore.EnumFeatures(context, i, out featureInfo);
                    supportedFeatures.Add(featureInfo.featureId);
                }
                catch (System.Runtime.InteropServices.COMException)
                {
                    Logger.Info($"Feature query stopped at {i}th feature");
                    break;
                }
                i++;
            }

            SoundCoreRepository soundCoreRepository = new SoundCoreRepository(soundCore, context, new SoundCoreFeatureChecker(supportedFeatures));

            // The lookup cannot miss here, since Initialize checked the key first. For the iRoarGo
            // model, the generic repository built above is replaced by a model-specific one over
            // the same engine, context and feature list.
            if (SupportedModels.HWInfoToProductCodeName[deviceEndpoint.HardwareInfo.Info] == "iRoarGo")
            {
                soundCoreRepository = new Features.SoundCoreiRoarGo.SoundCoreiRoarGoRepository(soundCore, context, new Features.SoundCoreiRoarGo.SoundCoreiRoarGoFeatureChecker(supportedFeatures));
            }

            deviceEndpoint.AddDeviceRepository(DeviceRepositoryType.SoundCore, soundCoreRepository);
            // This overrides any default set by an earlier initializer.
            deviceEndpoint.DefaultDeviceRepository = soundCoreRepository;

            IEventNotify eventNotify = (IEventNotify)soundCore;

            // The engine object is cast to its event interface and the endpoint is registered as
            // the callback receiver, with 0xFF passed as the first argument.
            eventNotify.RegisterEventCallback(0xFF , deviceEndpoint);
        }


    }
}
