namespace Talrerio.Platform.Devices.Features.SpeakerConfigs.SpeakerTest
{
    /**
        @typedef    CTMFPLAYERSTATE
        @brief      The State of CTMfPlayer.
    */
    public enum CTMFPLAYERSTATE
    {
        /// <summary>
        /// Numeric values are fixed and may be compared against states reported by the native
        /// player.
        /// </summary>
        CTMFPLAYERSTATE_Closed = 0,
        /**< The state is closed */
        CTMFPLAYERSTATE_Ready = 1,
        /**< The state is ready for open */
        CTMFPLAYERSTATE_OpenPending = 2,
        /**< The state is pending for preparing opened */
        CTMFPLAYERSTATE_Started = 3,
        /**< The state is playing */
        CTMFPLAYERSTATE_Paused = 4,
        /**< The state is paused */
        CTMFPLAYERSTATE_Stopped = 5,
        /**< The state is stopped */
        CTMFPLAYERSTATE_Closing = 6,
        /**< The state is pending for closing*/
    }
}
