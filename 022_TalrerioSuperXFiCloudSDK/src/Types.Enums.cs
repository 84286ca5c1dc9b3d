namespace Talrerio.SuperXFi.CloudSDK
{
    public enum SamplingRate
    {
        SamplingRate44k,
        SamplingRate48k,
        Unified,
    };

    public enum Channel
    {
        Channel_RR2Ch = 0,
        Channel_RR5_2_1Ch = 1,
        Channel_RR7_1Ch = 2,
        Channel_RR7_1GCh = 3,
        Channel_PCG_7_1 = 4,
        Channel_PCG_2_0 = 5,
        Channel_MSC_7_1 = 6,
        Channel_MSC_5_1_2 = 7,
        Channel_MSC_2_0 = 8,
        Channel_FPS_7_1 = 9,
        Channel_FPS_5_1_2 = 10,
    };
    /// <summary>
    /// Values are single bits so several types can be combined in a mask; a higher value ranks as a
    /// preferred type when searching.
    /// </summary>
    public enum EQGainType : uint
    {
        HCP3 = 16,
        HCP1 = 4,
        EQGainEx = 2,
        HCP2 = 8,
        EQGain = 1,
    };

    /// <summary>
    /// The numbers follow the common 1/-1 sort convention.
    /// </summary>
    public enum SortingOrder
    {
        Ascending = 1,
        Descending = -1
    };

    public enum Access
    {
        Facebook,
        Google,
        Talrerio
    };

    public enum QRLoginResult : uint
    {
        Success = 0,
        ConnectionClosed = 1,
        ConnectionCancelled = 2,
        ConnectionError = 3
    }
}
