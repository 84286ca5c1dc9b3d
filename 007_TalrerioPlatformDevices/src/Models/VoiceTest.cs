using System;
using log4net;
using NAudio.CoreAudioApi;
using NAudio.Wave;

namespace Talrerio.Platform.Devices.Models
{
    /// <summary>
    /// Plays a microphone back on the default playback device: the endpoint is captured by its id
    /// and the captured blocks are buffered for a player that reads them.
    /// </summary>
    public class VoiceTest : IVoiceTest
    {
        private static readonly ILog Logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private WasapiCapture recorder;
        private WaveOut player;

        /// <summary>
        /// A running test is stopped first; a failure to open either side leaves nothing running.
        /// </summary>
        public void StartTest(IDeviceInformation microphone)
        {
            StopTest();
            if (microphone == null)
            {
                return;
            }

            try
            {
                using (var enumerator = new MMDeviceEnumerator())
                {
                    recorder = new WasapiCapture(enumerator.GetDevice(microphone.DeviceEndpointId));
                }
                // Blocks that arrive while the player lags are dropped instead of failing the capture.
                var buffer = new BufferedWaveProvider(recorder.WaveFormat) { DiscardOnBufferOverflow = true };
                recorder.DataAvailable += (sender, e) => buffer.AddSamples(e.Buffer, 0, e.BytesRecorded);

                player = new WaveOut();
                player.Init(buffer);

                recorder.StartRecording();
                player.Play();
            }
            catch (Exception ex)
            {
                Logger.Info($"StartTest {microphone.DeviceEndpointId} failed, {ex}");
                StopTest();
            }
        }

        /// <summary>
        /// Safe to call when nothing is running.
        /// </summary>
        public void StopTest()
        {
            player?.Stop();
            player?.Dispose();
            player = null;

            recorder?.StopRecording();
            recorder?.Dispose();
            recorder = null;
        }
    }
}
