/*
 * Declares internal enums with fixed integer values, grouped in one region. Two of them carry
 * [Flags], so their members are meant to be combined bitwise. The others number their members in
 * sequence from an explicit start.
 */
using System;

namespace Talrerio.Platform.Storage.Utils
{
    #region TrustWrapper Enums

    /// <summary>
    /// Numbering starts at 1, so default(UnionChoice) is 0, which has no name. File is 1, Catalog
    /// 2, and so on up to Cert at 5.
    /// </summary>
    enum UnionChoice
    {
        File = 1,
        Catalog,
        Blob,
        Signer,
        Cert
    }

    enum UiChoice
    {
        All = 1,
        NoUI,
        NoBad,
        NoGood
    }

    [Flags]
    enum RevocationCheckFlags
    {
        /// <summary>
        /// WholeChain takes the next implicit value, 1.
        /// </summary>
        None = 0,
        WholeChain
    }

    enum StateAction
    {
        Ignore = 0,
        Verify,
        Close,
        AutoCache,
        AutoCacheFlush
    }

    /// <summary>
    /// Each member is a distinct power of two, so values combine with the | operator. For example,
    /// RevocationCheckEndCert | HashOnly gives 0x220.
    /// </summary>
    [Flags]
    enum TrustProviderFlags
    {
        UseIE4Trust = 0x00000001,
        NoIE4Chain = 0x00000002,
        NoPolicyUsage = 0x00000004,
        RevocationCheckNone = 0x00000010,
        RevocationCheckEndCert = 0X00000020,
        RevocationCheckChain = 0X00000040,
        RecovationCheckChainExcludeRoot = 0X00000080,
        Safer = 0x00000100,
        HashOnly = 0x00000200,
        UseDefaultOSVerCheck = 0x00000400,
        LifetimeSigning = 0x00000800
    }

    enum UIContext
    {
        Execute = 0,
        Install = 1
    }

    /// <summary>
    /// HGlobal is 0 and CoTaskMem is 1 by implicit numbering.
    /// </summary>
    enum AllocMethod
    {
        HGlobal,
        CoTaskMem
    };
    #endregion
}
