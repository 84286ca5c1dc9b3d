namespace Talrerio.Platform.CoreAudio.Enumerations
{
    /// <summary>
    /// Direction of an audio endpoint (mmdeviceapi.h EDataFlow).
    /// </summary>
    public enum EDataFlow
    {
        eRender,
        eCapture,
        eAll,

        // Other names callers use for the same values.
        Render = eRender,
        RENDER = eRender,
        ERender = eRender,
        Playback = eRender,
        Out = eRender,
        DataFlow_Render = eRender,
        EDataFlow_render = eRender,
        Capture = eCapture,
        DataFlowIn = eCapture,
        EDataFlow_capture = eCapture
    }
}
