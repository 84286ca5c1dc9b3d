/*
 * Finds a device's wake-up capture endpoint and S/PDIF render endpoint, then drives an encoder
 * library that routes one into the other through a chosen encoder. GetSupportedEncoders discovers
 * and caches both endpoint ids, first from the mixer endpoints and then from devices with disabled
 * endpoints. GetCurrentEncoder, SetCurrentEncoder and GetEncoder rely on those cached ids, so
 * discovery has to run first. Switching encoders stops any running monitor, forces the capture
 * endpoint's engine format to a preferred layout, then starts monitoring with the new encoding and
 * raises EncoderChangedHandler.
 */
using System.Collections.Generic;
using System.Linq;
using Talrerio.Platform.CoreAudio.Enumerations;
using Talrerio.Platform.Devices.Features.Encoders;
using Talrerio.Platform.Devices.Models;

namespace Talrerio.Platform.Devices.Selections
{
    public class AggregatedEncoderFeature : IAggregatedEncoderFeature
    {
        /// <summary>
        /// The preferred engine format for the capture endpoint is 48000 Hz, 24-bit, 6 channels,
        /// with a mask of front left/right, centre, LFE and side left/right. The second bit depth,
        /// 16, is used only if setting the 24-bit format fails.
        /// </summary>
        private readonly uint PREFERRED_SAMPLERATE = 48000;
        private readonly ushort PREFERRED_BITSPERSAMPLE = 24;
        private readonly ushort PREFERRED_BITSPERSAMPLE2 = 16;
        private readonly ushort PREFERRED_CHANNEL = 6;
        private readonly uint PREFERRED_CHANNELMASK = (uint)(EndpointChannelMask.FR | EndpointChannelMask.FL | EndpointChannelMask.C | EndpointChannelMask.LFE | EndpointChannelMask.SL | EndpointChannelMask.SR);

        private static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// These stay null with the parameterless constructor, which also leaves both library
        /// properties unset.
        /// </summary>
        private Device device;
        /// <summary>
        /// The two endpoint ids are filled in only by GetSupportedEncoders and persist across
        /// calls. Every other operation treats a null or empty id as "no encoding path".
        /// </summary>
        private string spdifOutEndpointId;
        private string wuhEndpointId;

        /// <summary>
        /// Settable so another library or endpoint source can be substituted. The parameterized
        /// constructor defaults them to EncoderLibrary and DeviceManager.Instance.
        /// </summary>
        public IEncoderLibrary IEncoderLibrary { get; set; }
        public IMixerEndpointProvider MixerEndpointProvider { get; set; }

        public AggregatedEncoderFeature()
        {
        }

        public AggregatedEncoderFeature(Device device)
        {
            this.device = device;
            IEncoderLibrary = new EncoderLibrary();
            MixerEndpointProvider = DeviceManager.Instance;
        }

        public List<Encoder> GetSupportedEncoders()
        {
            var encoders = new List<Encoder>();
            // In this first pass, a later matching endpoint overwrites an id found earlier in the
            // same loop.
            var endpoints = MixerEndpointProvider.GetMixerDeviceEndpoints(device);
            if (endpoints != null)
            {
                foreach (var endpoint in endpoints)
                {
                    if (endpoint.DataFlow == EDataFlow.eCapture &&
                        endpoint.EndpointFormFactor == EndpointFormFactor.CircularBufferSideDataPath)
                    {
                        wuhEndpointId = endpoint.DeviceEndpointId;
                    }
                    if (endpoint.DataFlow == EDataFlow.eRender &&
                        endpoint.EndpointFormFactor == EndpointFormFactor.SPDIF)
                    {
                        spdifOutEndpointId = endpoint.DeviceEndpointId;
                    }
                }
            }

            // Falls back to the disabled-endpoint list, matched by DeviceName, only when either id
            // is still missing. Ids already found are kept, because each assignment below is
            // guarded by IsNullOrEmpty.
            if (string.IsNullOrEmpty(wuhEndpointId) || string.IsNullOrEmpty(spdifOutEndpointId))
            {
                if (DeviceManager.Instance.DevicesWDisabledEndpoints != null && DeviceManager.Instance.DevicesWDisabledEndpoints.Count > 0)
                {
                    var ldevice = DeviceManager.Instance.DevicesWDisabledEndpoints.Find(d => d.DeviceName == device.DeviceName);

                    endpoints = ldevice?.DeviceEndpoints;

                    if (endpoints != null)
                    {
                        foreach (var endpoint in endpoints)
                        {
                            if (string.IsNullOrEmpty(wuhEndpointId) && endpoint.DataFlow == EDataFlow.eCapture &&
                                endpoint.EndpointFormFactor == EndpointFormFactor.CircularBufferSideDataPath)
                            {
                                wuhEndpointId = endpoint.DeviceEndpointId;
                            }
                            if (string.IsNullOrEmpty(spdifOutEndpointId) && endpoint.DataFlow == EDataFlow.eRender &&
                                endpoint.EndpointFormFactor == EndpointFormFactor.SPDIF)
                            {
                                spdifOutEndpointId = endpoint.DeviceEndpointId;
                            }
                        }
                    }
                }
            }


            // Queries the library only when both ends of the path exist. Otherwise the result is
            // an empty list.
            if (!string.IsNullOrEmpty(wuhEndpointId) && !string.IsNullOrEmpty(spdifOutEndpointId))
            {
                var ctAudEncoderCollection = new EncoderLibrary.CTAUDENCODERCOLLECTION();
                var result = IEncoderLibrary.GetAvailableAudioEncodersByEndpoint(wuhEndpointId, ref ctAudEncoderCollection);
                if (result != EncoderLibrary.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success)
                {
                    Logger.Error("GetAvailableAudioEncodersByEndpoint returns error.", new EncoderLibraryErrorException(result));
                }
                else
                {
                    // Only the first dwCount entries of the returned GUID array are read. GUIDs
                    // matching neither known encoding are skipped.
                    for (var i = 0; i < ctAudEncoderCollection.dwCount; i++)
                    {
                        if (EncoderLibrary.Guid_CTAUDENCODING_FentetiaDigitalLive == ctAudEncoderCollection.guidCTAudEncoderArray[i])
                        {
                            encoders.Add(Encoder.Encoder_FentetiaDigitalLive);
                        }
                        else if (EncoderLibrary.Guid_CTAUDENCODING_DTSInteractive == ctAudEncoderCollection.guidCTAudEncoderArray[i])
                        {
                            encoders.Add(Encoder.Encoder_DTSInteractive);
                        }
                    }
                    // Encoder_None is prepended only when at least one encoder was recognised. So
                    // an empty list means no encoding is available, and a non-empty list always
                    // starts with None, e.g. [None, DTSInteractive].
                    if (encoders.Any())
                    {
                        encoders.Insert(0, Encoder.Encoder_None);
                    }
                }
            }
            return encoders;
        }

        /// <summary>
        /// Returns None if discovery has not found both ids, if the status query fails (which is
        /// logged), if the monitor is not running, or if the running encoding is unrecognised.
        /// </summary>
        public Encoder GetCurrentEncoder()
        {
            var encoder = Encoder.Encoder_None;

            if (string.IsNullOrEmpty(wuhEndpointId) || string.IsNullOrEmpty(spdifOutEndpointId))
            {
                return encoder;
            }

            var ctaudEncoding = new EncoderLibrary.CTAUDENCODING();
            var ctaudEffectCollection = new EncoderLibrary.CTAUDEFFECTCOLLECTION();
            var isRunning = false;
            var result = IEncoderLibrary.GetGlobalMonitorAudioInputEndpointStatusEx(wuhEndpointId, spdifOutEndpointId,
                ref isRunning,
                ref ctaudEncoding,
                ref ctaudEffectCollection);
            if (result != EncoderLibrary.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success)
            {
                Logger.Error("GetGlobalMonitorAudioInputEndpointStatusEx returns error.", new EncoderLibraryErrorException(result));
            }
            else
            {
                if (isRunning)
                {
                    if (EncoderLibrary.Guid_CTAUDENCODING_FentetiaDigitalLive == ctaudEncoding.guidCTAudEncoding)
                    {
                        encoder = Encoder.Encoder_FentetiaDigitalLive;
                    }
                    else if (EncoderLibrary.Guid_CTAUDENCODING_DTSInteractive == ctaudEncoding.guidCTAudEncoding)
                    {
                        encoder = Encoder.Encoder_DTSInteractive;
                    }
                }
            }
            return encoder;
        }

        public EncoderLibrary.CTAUDENDPOINTRESULT SetCurrentEncoder(Encoder encoder)
        {
            // Returns Success at once when the requested encoder is already current. This includes
            // None->None even before both ids are known.
            var oldEncoder = GetCurrentEncoder();
            if (oldEncoder == encoder)
            {
                return EncoderLibrary.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success;
            }
            else
            {
                // A real change needs both endpoint ids. Without them BadParam is returned and no
                // event is raised.
                if (string.IsNullOrEmpty(wuhEndpointId) || string.IsNullOrEmpty(spdifOutEndpointId))
                {
                    return EncoderLibrary.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_BadParam;
                }

                // An active encoder is stopped before anything else. If the target is None, the
                // switch ends here, the handler is told None, and Success is returned.
                if (oldEncoder != Encoder.Encoder_None)
                {
                    var stopResult = IEncoderLibrary.StopGlobalMonitorAudioInputEndpointEx(wuhEndpointId, spdifOutEndpointId, System.IntPtr.Zero);
                    if (encoder == Encoder.Encoder_None)
                    {
                        EncoderChangedHandler?.Invoke(Encoder.Encoder_None);
                        return EncoderLibrary.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success;
                    }
                }
                // Starting is attempted only after the input format is set to the preferred
                // layout. If that fails, its result is returned and the handler is not invoked.
                var setFormatResult = SetAudioEngineDeviceFormatOfInputEndpointForEncoding(wuhEndpointId);
                if (setFormatResult == EncoderLibrary.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success)
                {
                    EncoderLibrary.CTAUDEFFECTCOLLECTION ctaudEffectCollection = new EncoderLibrary.CTAUDEFFECTCOLLECTION();
                    ctaudEffectCollection.dwCount = 0;
                    var monitorGain = 1.0f;

                    var inputEndpointId = wuhEndpointId;
                    var outputEndpointId = spdifOutEndpointId;

                    // Starts monitoring with an empty effect collection and unity gain. The
                    // encoding struct comes from GetAudEncoding.
                    var result = IEncoderLibrary.StartGlobalMonitorAudioInputEndpointEx2(wuhEndpointId, spdifOutEndpointId,
                        0xFFFFFFFF, 2, EncoderLibrary.CTAUDOUTPUTMONITORINGFLAG.CTAUDOUTPUTMONITORINGFLAG_ReturnErrorEvenThoughFailureMayBeRecoverable,
                        GetAudEncoding(encoder), ctaudEffectCollection, System.IntPtr.Zero, monitorGain);
                    // Handlers are notified with the requested encoder before the start result is
                    // returned, whatever that result is.
                    EncoderChangedHandler?.Invoke(encoder);

                    return result;
                }
                else
                {
                    return setFormatResult;
                }
            }
        }

        /// <summary>
        /// Switching to None stops any active encoder. The returned status is discarded.
        /// </summary>
        public void Restore()
        {
            SetCurrentEncoder(Encoder.Encoder_None);
        }

        /// <summary>
        /// Builds the encoding descriptor for the library. dwSize is taken from the marshalled size
        /// of each struct, and the channel mask is set to 0. For any encoder other than the two
        /// known ones, only the outer dwSize is filled in.
        /// </summary>
        private EncoderLibrary.CTAUDENCODING GetAudEncoding(Encoder encoder)
        {
            EncoderLibrary.CTAUDENCODING rlt = new EncoderLibrary.CTAUDENCODING();
            rlt.dwSize = (uint)System.Runtime.InteropServices.Marshal.SizeOf(rlt);
            if (encoder == Encoder.Encoder_FentetiaDigitalLive)
            {
                rlt.guidCTAudEncoding = EncoderLibrary.Guid_CTAUDENCODING_FentetiaDigitalLive;

                rlt.guidEncoding.encodingFentetiaDigitalLive = new EncoderLibrary.CTDOLBYDIGITALLIVEENCODING();
                rlt.guidEncoding.encodingFentetiaDigitalLive.dwSize =
                    (uint)System.Runtime.InteropServices.Marshal.SizeOf(rlt.guidEncoding.encodingFentetiaDigitalLive);
                rlt.guidEncoding.encodingFentetiaDigitalLive.dwChannelMask = 0;
            }
            else if (encoder == Encoder.Encoder_DTSInteractive)
            {
                rlt.guidCTAudEncoding = EncoderLibrary.Guid_CTAUDENCODING_DTSInteractive;

                rlt.guidEncoding.encodingDTSInteractive = new EncoderLibrary.CTDTSINTERACTIVEENCODING();
                rlt.guidEncoding.encodingDTSInteractive.dwSize =
                    (uint)System.Runtime.InteropServices.Marshal.SizeOf(rlt.guidEncoding.encodingDTSInteractive);
                rlt.guidEncoding.encodingDTSInteractive.dwChannelMask = 0;
            }
            return rlt;
        }

        /// <summary>
        /// Reads the endpoint's current engine format and rewrites it only if any of the four
        /// values differs from the preferred ones. If the read fails, that error is logged and
        /// returned unchanged. If the format already matches, the read's Success is returned.
        /// Example: a device at 44100/16/2 is set to 48000/24/6; if that fails, it is retried as
        /// 48000/16/6, and the retry's result is returned.
        /// </summary>
        private EncoderLibrary.CTAUDENDPOINTRESULT SetAudioEngineDeviceFormatOfInputEndpointForEncoding(string endpointId)
        {
            // The locals are seeded with the preferred values and passed by ref, so a successful
            // read overwrites them with the actual format.
            var samplerate = PREFERRED_SAMPLERATE;
            var bitspersample = PREFERRED_BITSPERSAMPLE;
            var channel = PREFERRED_CHANNEL;
            var channelmask = PREFERRED_CHANNELMASK;

            var result = IEncoderLibrary.GetWindowsAudioEngineDeviceFormatOfAudioInputEndpoint(endpointId,
                ref samplerate, ref bitspersample, ref channel, ref channelmask);
            if (result != EncoderLibrary.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success)
            {
                Logger.Error("GetWindowsAudioEngineDeviceFormatOfAudioInputEndpoint returns error.", new EncoderLibraryErrorException(result));
            }
            else if (!(samplerate == PREFERRED_SAMPLERATE &&
                bitspersample == PREFERRED_BITSPERSAMPLE &&
                channel == PREFERRED_CHANNEL &&
                channelmask == PREFERRED_CHANNELMASK))
            {
                result = IEncoderLibrary.SetWindowsAudioEngineDeviceFormatOfAudioInputEndpoint(endpointId,
                   PREFERRED_SAMPLERATE, PREFERRED_BITSPERSAMPLE, PREFERRED_CHANNEL, PREFERRED_CHANNELMASK);

                if (result != EncoderLibrary.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success)
                {
                    Logger.Error("SetWindowsAudioEngineDeviceFormatOfAudioInputEndpoint returns error.", new EncoderLibraryErrorException(result));
                    // The 16-bit retry is not logged; its result becomes the method's return
                    // value.
                    result = IEncoderLibrary.SetWindowsAudioEngineDeviceFormatOfAudioInputEndpoint(endpointId,
                       PREFERRED_SAMPLERATE, PREFERRED_BITSPERSAMPLE2, PREFERRED_CHANNEL, PREFERRED_CHANNELMASK);
                }
            }
            return result; 
        }

        /// <summary>
        /// Returns only the status code of the monitor query. The running flag and encoding are
        /// thrown away. It uses the cached ids, so it depends on GetSupportedEncoders having run.
        /// </summary>
        public EncoderLibrary.CTAUDENDPOINTRESULT GetEncoder()
        {
            var ctAudEncoding = new EncoderLibrary.CTAUDENCODING();
            var ctAudEffectCollection = new EncoderLibrary.CTAUDEFFECTCOLLECTION();
            bool isRunning = false;
            return IEncoderLibrary.GetGlobalMonitorAudioInputEndpointStatusEx(wuhEndpointId, spdifOutEndpointId,
                        ref isRunning,
                        ref ctAudEncoding,
                        ref ctAudEffectCollection);
        }

        /// <summary>
        /// Raised from SetCurrentEncoder with the encoder that was switched to, including None when
        /// an encoder is stopped.
        /// </summary>
        public event EncoderChangedDelegate EncoderChangedHandler;
    }
}
