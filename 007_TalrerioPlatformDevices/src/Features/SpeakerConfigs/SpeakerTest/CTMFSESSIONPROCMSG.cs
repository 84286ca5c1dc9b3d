namespace Talrerio.Platform.Devices.Features.SpeakerConfigs.SpeakerTest
{
    /// <summary>
    /// Session callback; both int arguments carry caller-defined data and the return type is int.
    /// </summary>
    public delegate int PFNCTMFSESSIONPROC(
            CTMFSESSIONPROCMSG msgCTMFSessionProc,
            int lParam,/*user defined value*/
            int lparamUserData/*user defined value*/
        );
    /**
    * @typedef  CTMFSESSIONPROCMSG
    * @brief    Types of customized media foundation session callback
    */
    public enum CTMFSESSIONPROCMSG : uint
    {
        /// <summary>
        /// Values 0 to 6 are contiguous and fixed, so they must match what the native session
        /// sends.
        /// </summary>
        CTMFSESSIONPROCMSG_MESessionStarted           = 0, ///< Media source started
        CTMFSESSIONPROCMSG_MESessionEnded             = 1, ///< Media source ended                        
        CTMFSESSIONPROCMSG_MESessionPaused            = 2, ///< Media source paused
        CTMFSESSIONPROCMSG_MESessionStopped           = 3, ///< Media source stopped
        CTMFSESSIONPROCMSG_MESessionClosed            = 4, ///< Media source closed

        /// <summary>
        /// Audio-session messages follow on directly from the session lifecycle messages.
        /// </summary>
        CTMFSESSIONPROCMSG_MEAudioSessionVolumeChanged= 5, ///< Volume changed
        CTMFSESSIONPROCMSG_MEAudioSessionDeviceRemoved= 6, ///< Device removed

        /// <summary>
        /// All bits set marks an unrecognised message; handlers should ignore it rather than treat
        /// it as an index.
        /// </summary>
        CTMFSESSIONPROCMSG_Unknown                    = 0xFFFFFFFF,
    }

}
