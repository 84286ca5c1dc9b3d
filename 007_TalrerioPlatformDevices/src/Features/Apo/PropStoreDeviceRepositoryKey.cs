/*
 * Wraps a property-store PROPERTYKEY as a device repository key whose equality and hash depend
 * only on that PROPERTYKEY, so Index and HasIndex never affect lookups or comparisons.
 */
using Talrerio.Platform.CoreAudio.Externals;

namespace Talrerio.Platform.Devices.Features.Apo
{
	public class PropStoreDeviceRepositoryKey : IDeviceRepositoryKey
	{
		public int Index { get; private set; }
		public bool HasIndex { get; private set; }

		public PropStoreDeviceRepositoryKey(PROPERTYKEY propertyKey)
		{
			this.PropertyKey = propertyKey;
		}

		public PROPERTYKEY PropertyKey { get; }

		public IDeviceRepositoryKey GenerateIndexedKey(int index)
		{
			// An indexed key keeps the fmtid and offsets the pid. For example, pid 10 with index 3
			// gives pid 13 and Index 3.
			return new PropStoreDeviceRepositoryKey(new PROPERTYKEY(this.PropertyKey.fmtid, this.PropertyKey.pid + index)) { Index = index, HasIndex = true };

		}

		public override bool Equals(object obj)
		{
			PropStoreDeviceRepositoryKey other = obj as PropStoreDeviceRepositoryKey;
			// Null and keys of any other type compare unequal.
			if (other == null)
			{
				return false;
			}
			else
			{
				return this.PropertyKey.Equals(other.PropertyKey);
			}
		}

		public override int GetHashCode()
		{
			return this.PropertyKey.GetHashCode();
		}
	}
}
