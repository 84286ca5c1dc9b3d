/*
 * Allowed colour-section and predefined-colour counts, each enum value equal to the count it
 * names.
 */
using System.Windows;
using System.Runtime.CompilerServices;
using Talrerio.SBConnect2.AE9.Library;

namespace Talrerio.SBConnect2.AE9.ViewModels.Lighting
{
	public enum EColorSectionCount : uint
	{
		Zero = 0,
		One = 1,
		Five = 5,
		Seven = 7,
	}
	public enum EColorPredefinedCount : uint
	{
		Four = 4,
		Seven = 7,
	}

}
