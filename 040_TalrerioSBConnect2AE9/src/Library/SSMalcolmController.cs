using System;

namespace Talrerio.SBConnect2.AE9.Library
{
    /// <summary>
    /// Notify the change of active Playback Endpoint, to let the device or UI page being shown reflect it.
    /// </summary>
    public delegate void ActivePlaybackEndpointChangedNotify();

    /// <summary>
    /// Receives one raw sound-core event with no endpoint ID. SoundCoreCallbackHandler adds the
    /// endpoint.
    /// </summary>
    public delegate void EventCallbackHandler(VellaZa._stEventInfo eventInfo);

    /// <summary>
    /// AID names the control that changed. AParam holds the new or related value as a UInt32, and
    /// AEndpointID names the audio endpoint it applies to.
    /// </summary>
    public delegate void MalcolmCallbackHandler(VellaZa._etEventMask AEventMask, MalcolmControlID AID, UInt32 AParam, String AEndpointID);

    public delegate void MalcolmPageChangedNotify();

    public delegate void SoundCoreCallbackHandler(String AEndpintID, VellaZa._stEventInfo AEventInfo);
}
