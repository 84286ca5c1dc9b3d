using System;
using System.Reflection;
using System.Threading.Tasks;
using log4net;
using Talrerio.Platform.Devices.Models.CDCDevices;
using Talrerio.Platform.Devices.Models.CDCDevices.CDCRawLibrary;

namespace Talrerio.Platform.Devices.Features.CDCDevices
{
    /// <summary>
    /// A key whose stored value type and its get/set value type are the same T.
    /// </summary>
    public class CDCRepositoryKey<T> : CDCRepositoryKey<T, T>
    {
        public CDCRepositoryKey(ICDCGetKey<T> getKey, ICDCSetKey<T> setKey) : base(getKey, setKey)
        {
        }

        /// <summary>
        /// Read-only key. There is no set half.
        /// </summary>
        public CDCRepositoryKey(ICDCGetKey<T> getKey) : base(getKey, null)
        {
        }

        /// <summary>
        /// Write-only key. There is no get half.
        /// </summary>
        public CDCRepositoryKey(ICDCSetKey<T> setKey) : base(null, setKey)
        {
        }
    }

    /// <summary>
    /// Wrapper call for the get key for a 32bit response
    /// </summary>
    public class CDCGetKey<T, C> : ICDCGetKey<T> where C : struct
    {
        public CTCDCLibrary.CTCDCCMD Cmd { get; }
        public Func<C, C> Prepare { get; }
        public Func<C, T> Field { get; }
        //the index to prepare with if this key is apart of a group of similiarly indexed gets
        public Func<C, int, C> PrepareIndex { get; set; }
        public Action<C> Cleanup { get; }

        // in the context of a CDCGetKeyGroup this value represents the starting index offset of the underlying
        // CDCGetKey within its array of CDCGetKeys in its group. This is set in GenerateIndexedKey
        private int indexOffset = 0;

        public CDCGetKey(
            CTCDCLibrary.CTCDCCMD cmd,
            Func<C, C> prepare,
            Func<C, T> field,
            Action<C> cleanup = null,
            Func<C, int, C> prepareIndex = null)
        {
            Cmd = cmd;
            Prepare = prepare;
            Field = field;
            PrepareIndex = prepareIndex;
            Cleanup = cleanup;
        }

        /// <summary>
        /// The clone shares this key's delegates and differs only in indexOffset. Keys without
        /// PrepareIndex cannot be indexed and throw here.
        /// </summary>
        public ICDCGetKey<T> GenerateIndexedKey(int index)
        {
            if (PrepareIndex != null)
            {
                var indexedGetKey = new CDCGetKey<T, C>(Cmd, Prepare, Field, Cleanup, PrepareIndex);
                indexedGetKey.indexOffset = index;
                return indexedGetKey;
            }
            else
            {
                throw new ArgumentNullException($"PrepareIndex was null. PrepareIndex needs to be defined for a CDCGetKey in order to set the index");
            }
        }

        public T GetValue(CDCConnection cdcConnection)
        {
            return cdcConnection.GetValue(Cmd, Prepare, PrepareIndex, indexOffset, Field);
        }

        public async Task<T> GetValueAsync(CDCConnection cdcConnection)
        {
            return await cdcConnection.GetValueAsync(Cmd, Prepare, PrepareIndex, indexOffset, Field);
        }

    }

    /// <summary>
    /// Wrapper call for the set key for a 32bit response
    /// </summary>
    public class CDCSetKey<T, C> : ICDCSetKey<T> where C : struct
    {
        public CTCDCLibrary.CTCDCCMD Cmd { get; }
        public Func<C, T, C> Prepare { get; }
        public Action<C> Cleanup { get; }
        //the index to prepare with if this key is apart of a group of similiarly indexed sets
        public Func<C, int, C> PrepareIndex { get; set; }

        // in the context of a CDCSetKeyGroup this value represents the starting index offset of the underlying 
        // CDCSetKey within its array of CDCSetKeys in its group. This is set in the GenerateIndexedKey method
        private int indexOffset = 0;
        public bool FireImmediateResponse { get; }

        public CDCSetKey(
            CTCDCLibrary.CTCDCCMD cmd,
            Func<C, T, C> prepare,
            Action<C> cleanup = null,
            Func<C, int, C> prepareIndex = null,
            bool fireImmediateResponse = false)
        {
            Cmd = cmd;
            Prepare = prepare;
            Cleanup = cleanup;
            PrepareIndex = prepareIndex;
            FireImmediateResponse = fireImmediateResponse;
        }


        /// <summary>
        /// The clone copies every setting, including FireImmediateResponse, and changes only
        /// indexOffset. Keys without PrepareIndex throw.
        /// </summary>
        public ICDCSetKey<T> GenerateIndexedKey(int index)
        {

            if (PrepareIndex != null)
            {
                var setKey = new CDCSetKey<T, C>(Cmd, Prepare, Cleanup, PrepareIndex, FireImmediateResponse);
                setKey.indexOffset = index;
                return setKey;
            }
            else
            {
                throw new ArgumentNullException($"PrepareIndex was null. PrepareIndex needs to be defined for a CDCSetKey in order to set the index");
            }
        }

        public void SetValue(CDCConnection cdcConnection, T value)
        {
            cdcConnection.SetValue(Cmd, Prepare, PrepareIndex, indexOffset, Cleanup, value);
        }

        public async Task SetValueAsync(CDCConnection cdcConnection, T value)
        {
            await cdcConnection.SetValueAsync(Cmd, Prepare, PrepareIndex, indexOffset, Cleanup, value);
        }
    }

    /// <summary>
    /// A get key that sends a RawCmd5A command and can mask bits out of the reply. Each call may
    /// replace Command.Data, so calls that share one instance also share that state.
    /// </summary>
    public class CDCRawGetKey<T, C, R> : ICDCGetKey<T>
    {
        private RawCmd5A<C> Command;
        private uint FeatureMask;
        // in the context of a CDCGetKeyGroup this value represents the starting index offset of the underlying
        // CDCGetKey within its array of CDCGetKeys in its group. This is set in GenerateIndexedKey
        public int IndexOffset { get; set; } = -1;
        public CDCRawGetKey(CDCRawCommand cmdId, C command, uint featureMask = 0xFFFFFFFF)
        {
            Command = new RawCmd5A<C>(cmdId, command);
            FeatureMask = featureMask;
        }

        public ICDCGetKey<T> GenerateIndexedKey(int index)
        {
            // The clone keeps CommandId, Data and FeatureMask, so indexed reads are masked the
            // same way as this key's replies.
            return new CDCRawGetKey<T, C, R>(Command.CommandId, Command.Data, FeatureMask) { IndexOffset = index };
        }

        public T GetValue(CDCConnection cDCConnection)
        {
            // IndexOffset of -1 means the key is not indexed. Otherwise Data is replaced on this
            // instance before each send, and the offset is cast to byte, so values above 255 wrap.
            if (IndexOffset >= 0)
                Command.Data = (C)(Command.Data as ISetCommand<byte>).GetInstance((byte)IndexOffset);

            T value = cDCConnection.RawGetValue<T, C, R>(Command);
            //adding handling for FeatureMask to RawGetKey. When seperating out an underlying enum from a response like Advanced_Mixer_Mode we need to make 
            //sure to mask off the correct bit(s). It comes as a 32 bit value, but actually only defines 1 bit of the feature
            if (FeatureMask != 0xFFFFFFFF)
            {
                var valueAsInt = Convert.ToUInt32(value);

                valueAsInt &= FeatureMask;

                value = (T)Convert.ChangeType(valueAsInt, typeof(T));
            }
            return value;
           
        }

        public async Task<T> GetValueAsync(CDCConnection cDCConnection)
        {
            if (IndexOffset >= 0)
                Command.Data = (C)(Command.Data as ISetCommand<byte>).GetInstance((byte)IndexOffset);

            T value = await cDCConnection.RawGetValueAsync<T, C, R>(Command);
            //adding handling for FeatureMask to RawGetKey. When seperating out an underlying enum from a response like Advanced_Mixer_Mode we need to make 
            //sure to mask off the correct bit(s). It comes as a 32 bit value, but actually only defines 1 bit of the feature
            if (FeatureMask != 0xFFFFFFFF)
            {
                var valueAsInt = Convert.ToUInt32(value);

                valueAsInt &= FeatureMask;

                value = (T)Convert.ChangeType(valueAsInt, typeof(T));
            }
            return value;
        }
    }

    /// <summary>
    /// A set key that builds the raw command's data from the value, plus the index when there is
    /// one, before each send.
    /// </summary>
    public class CDCRawSetKey<T, C> : ICDCSetKey<T>
    {
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private RawCmd5A<C> Command;

        // in the context of a CDCSetKeyGroup this value represents the starting index offset of the underlying 
        // CDCSetKey within its array of CDCSetKeys in its group. This is set in the GenerateIndexedKey method
        public int IndexOffset { get; set; } = -1;
        public bool FireImmediateResponse { get; }

        public CDCRawSetKey(CDCRawCommand cmdId, C command, bool fireImmediateResponse = false)
        {
            Command = new RawCmd5A<C>(cmdId, command);
            this.FireImmediateResponse = fireImmediateResponse;
        }

        public ICDCSetKey<T> GenerateIndexedKey(int index)
        {
            // The clone carries FireImmediateResponse, so indexed set keys behave like this key.
            return new CDCRawSetKey<T, C>(Command.CommandId, Command.Data, FireImmediateResponse) { IndexOffset = index };
        }

        public void SetValue(CDCConnection cDCConnection, T value)
        {
            // -1 selects the plain ISetCommand<T> form. Any other offset uses the indexed form,
            // cast to byte. If Data does not implement the chosen interface, the cast yields null
            // and GetInstance throws.
            if (IndexOffset == -1)
                Command.Data = (C)(Command.Data as ISetCommand<T>).GetInstance(value);
            else//need to factor around index
                Command.Data = (C)(Command.Data as ISetCommand<T, byte>).GetInstance(value, (byte)IndexOffset);

            cDCConnection.RawSetValue(Command);
        }

        public async Task SetValueAsync(CDCConnection cDCConnection, T value)
        {
            if (IndexOffset == -1)
                Command.Data = (C)(Command.Data as ISetCommand<T>).GetInstance(value);
            else
                Command.Data = (C)(Command.Data as ISetCommand<T, byte>).GetInstance(value, (byte)IndexOffset);

            await cDCConnection.RawSetValueAsync(Command);
        }
    }
}
