namespace Talrerio.Platform.Devices.Render
{
    public enum RenderSampleType
    {
        /// <summary>
        /// Values are fixed and may map to native sample types.
        /// </summary>
        SampleTypeFloat = 0,            /// !< Sample value is a float type
        SampleType16BitPCM = 1,         /// !< Sample value is a 16-bit pcm signed value
    }
}
