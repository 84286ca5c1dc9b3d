/*
 * Hands out one IPresetService per device name and section id, creating it on the first request
 * and reusing it afterwards. GetPresetService checks a two-level cache and on a miss asks
 * ChoosePresetService to build and store the service. The ResetPresetService overloads remove
 * cached entries, so the next GetPresetService call builds a fresh service. All callers share this
 * cache through the single Instance.
 */
using System;
using System.Collections.Generic;
using Talrerio.Platform.Devices.Models;

namespace Talrerio.Platform.Storage.Preset
{
    public class PresetServicePool
    {
        private static PresetServicePool instance;

        /// <summary>
        /// Creates the pool on first access; because the constructor is private, this is the only
        /// way to obtain one.
        /// </summary>
        public static PresetServicePool Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new PresetServicePool();
                }
                return instance;
            }
        }

        /// <summary>
        /// The outer key is Device.DeviceName and the inner key is the section id, so two Device
        /// objects with the same name share the same entries.
        /// </summary>
        Dictionary<string, Dictionary<string, IPresetService>> productSectionCodeToPresetServiceDict = new Dictionary<string, Dictionary<string, IPresetService>>();

        private PresetServicePool()
        {

        }

        /// <summary>
        /// Returns null for a null device without touching the cache. Otherwise later calls for the
        /// same name and section return the first service built, even if they pass a different
        /// folderLocator.
        /// </summary>
        public IPresetService GetPresetService(Device device, string sectionId, IProductFolderLocator folderLocator = null)
        {
            if (null == device)
            {
                return null;
            }
            if (null == folderLocator)
            {
                // Of the cases in ChoosePresetService, only SpeakerEq2 receives the locator, but
                // the default is resolved on every call, including cache hits.
                folderLocator = ProductFolderLocatorFactory.GetFolderLocator();
            }

            if (productSectionCodeToPresetServiceDict.ContainsKey(device.DeviceName))
            {
                Dictionary<string, IPresetService> sectionService = productSectionCodeToPresetServiceDict[device.DeviceName];
                if (sectionService.ContainsKey(sectionId))
                {
                    return sectionService[sectionId];
                }
                else
                {
                    // A section id that matches no case yields null, and that null is cached and
                    // returned on later calls like any built service.
                    IPresetService service = ChoosePresetService(device, sectionId, folderLocator);
                    sectionService.Add(sectionId, service);
                    return service;
                }
            }
            else
            {
                IPresetService service = ChoosePresetService(device, sectionId, folderLocator);
                Dictionary<string, IPresetService> sectionService = new Dictionary<string, IPresetService>();
                sectionService.Add(sectionId, service);
                productSectionCodeToPresetServiceDict.Add(device.DeviceName, sectionService);
                return service;
            }


        }

        /// <summary>
        /// The switch matches section ids exactly and case-sensitively: "VoiceFx" builds the common
        /// PresetService with "VoiceFxEffectParameterId", while "voicefx" matches nothing and
        /// yields null.
        /// </summary>
        protected IPresetService ChoosePresetService(Device device, string sectionId, IProductFolderLocator folderLocator)
        {
            IPresetService presetService = null;
            switch (sectionId)
            {
                case "SpeakerEq":
                    presetService = new Storage.Preset.Eq.EqPresetService(device, sectionId);
                    break;
                case "SpeakerEq2":
                    presetService = new Storage.Preset.Eq.EqPresetService2(device, folderLocator);
                    break;
                
                case "VoiceEq":
                    presetService = new Storage.Preset.Eq.MicEqPresetService(device, sectionId);
                    break;
                case "VoiceFx":
                    presetService = new Storage.Preset.Common.PresetService(device, "VoiceFx", "VoiceFxEffectParameterId");
                    break;
                case "Eax3":
                    presetService = new Storage.Preset.Eax.Eax3PresetService(device, sectionId);
                    break;
            }
            return presetService;
        }

        public void ResetPresetService(Device device, string sectionId)
        {
            if (null == device)
            {
                return;
            }
            if (productSectionCodeToPresetServiceDict.ContainsKey(device.DeviceName))
            {
                Dictionary<string, IPresetService> sectionService = productSectionCodeToPresetServiceDict[device.DeviceName];
                if (sectionService.ContainsKey(sectionId))
                {
                    // Removing only this section keeps the device's other cached services.
                    sectionService.Remove(sectionId);
                }
                // remove it if the device do not have seciton preset service instance.
                if (0 == sectionService.Count)
                {
                    // Dropping the emptied inner dictionary sends a later GetPresetService for
                    // this device down the new-device branch.
                    productSectionCodeToPresetServiceDict.Remove(device.DeviceName);
                }
            }
        }

        /// <summary>
        /// Removes every cached section service for this device name in one step.
        /// </summary>
        public void ResetPresetService(Device device)
        {
            if (null == device)
            {
                return;
            }

            if (productSectionCodeToPresetServiceDict.ContainsKey(device.DeviceName))
            {
                productSectionCodeToPresetServiceDict.Remove(device.DeviceName);
            }
        }
    }
}
