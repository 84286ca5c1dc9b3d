/*
 * Identifies one sound core setting by a feature id and a parameter number, and derives per-index
 * keys for indexed settings such as band levels. Equality and hashing use only those two values,
 * so a key depends only on what it addresses, not on the name it was found under or how it was
 * made.
 */
using Talrerio.Platform.CoreAudio;
using System;

namespace Talrerio.Platform.Devices.Features.SoundCore
{
    public class SoundCoreDeviceRepositoryKey : IDeviceRepositoryKey
    {
        public int Index { get; private set; }
        public bool HasIndex { get; private set; }

        public VellaZa._etFeature SndCoreFeatureId { get; }
        public uint SndCoreParam { get; }

        public SoundCoreDeviceRepositoryKey(VellaZa._etFeature sndCoreFeatureId, uint sndCoreParam)
        {
            this.SndCoreFeatureId = sndCoreFeatureId;
            this.SndCoreParam = sndCoreParam;
        }

        public IDeviceRepositoryKey GenerateIndexedKey(int index)
        {
            // The index is added to the base parameter. A base key with parameter p and index 2
            // yields a new key with parameter p + 2, Index 2 and HasIndex true; the original key
            // is unchanged.
            return new SoundCoreDeviceRepositoryKey(SndCoreFeatureId, SndCoreParam + (uint)index) { Index = index, HasIndex = true };
        }

        public override bool Equals(object obj)
        {
            SoundCoreDeviceRepositoryKey key = obj as SoundCoreDeviceRepositoryKey;
            if (key == null)
            {
                return false;
            }

            // Index and HasIndex are ignored, so an indexed key equals a plain key whose parameter
            // is the same sum.
            return SndCoreFeatureId == key.SndCoreFeatureId && SndCoreParam == key.SndCoreParam;
        }

        public override int GetHashCode()
        {
            int hash = (int)SndCoreFeatureId * 31 + (int)SndCoreParam;
            return hash;
        }

        public override string ToString()
        {
            return string.Format("SoundCoreDeviceRepositoryKey({0}, {1})", SndCoreFeatureId, SndCoreParam);
        }
    }
}
