/*
 * Contract over an encoder library in which every call returns a CTAUDENDPOINTRESULT code and
 * names endpoints by string id. Getters report through ref parameters. Monitoring is started and
 * stopped for a pair of input and output endpoint ids plus a window handle. The device format of
 * an input endpoint can be read and written as sample rate, bit depth, channel count and channel
 * mask.
 */
using System;
using Encoders = Talrerio.Platform.Devices.Features.Encoders;

namespace Talrerio.Platform.Devices.Features.Encoders
{
    public interface IEncoderLibrary
    {
        /// <summary>
        /// The collection is passed by ref, so C# requires the caller to pass an assigned value,
        /// and the callee may overwrite it.
        /// </summary>
        EncoderLibrary.CTAUDENDPOINTRESULT GetAvailableAudioEncodersByEndpoint(string lpwszAudEndpointID, ref EncoderLibrary.CTAUDENCODERCOLLECTION pCTAudEncoderCollection);

        EncoderLibrary.CTAUDENDPOINTRESULT GetGlobalMonitorAudioInputEndpointStatusEx(
            string lpwszAudInputEndpointID, string lpwszAudOutputEndpointID, ref bool pfMonitoringInProgress,
            ref EncoderLibrary.CTAUDENCODING pAudEncoding, ref EncoderLibrary.CTAUDEFFECTCOLLECTION pCTAudEffectCollection);

        EncoderLibrary.CTAUDENDPOINTRESULT StopGlobalMonitorAudioInputEndpointEx(
                String lpwszAudInputEndpointID, String lpwszAudOutputEndpointID, IntPtr hwndContextMonitoring);

        /// <summary>
        /// Four ref outputs, with the same fields and order that
        /// SetWindowsAudioEngineDeviceFormatOfAudioInputEndpoint takes by value. A value read here
        /// can therefore be passed straight back.
        /// </summary>
        EncoderLibrary.CTAUDENDPOINTRESULT 
                GetWindowsAudioEngineDeviceFormatOfAudioInputEndpoint(
                    string lpwszAudEndpointID, 
                    ref uint pdwSamplesPerSec, 
                    ref ushort pwBitsPerSample, 
                    ref ushort pwChannels, 
                    ref uint pdwChannelMask);

        EncoderLibrary.CTAUDENDPOINTRESULT
                SetWindowsAudioEngineDeviceFormatOfAudioInputEndpoint(
                    string lpwszAudEndpointID,
                    uint dwSamplesPerSec,
                    ushort wBitsPerSample,
                    ushort wChannels,
                    uint dwChannelMask);

        /// <summary>
        /// Pairs with StopGlobalMonitorAudioInputEndpointEx, which takes the same input id, output
        /// id and window handle.
        /// </summary>
        EncoderLibrary.CTAUDENDPOINTRESULT StartGlobalMonitorAudioInputEndpointEx2(
            String lpwszAudInputEndpointID, String lpwszAudOutputEndpointID, uint dwPerBufferingLatencyInMilliseconds, uint dwNumBuffering,
            EncoderLibrary.CTAUDOUTPUTMONITORINGFLAG flagMonitoring,
            EncoderLibrary.CTAUDENCODING encodingAud,
            EncoderLibrary.CTAUDEFFECTCOLLECTION collectionAudEffect,
            IntPtr hwndContextMonitoring,
            float flOutputVolume);
    }
}
