/*
 * Converts property keys and property variants between the C++-side PolicyConfig structs and the
 * C# PROPERTYKEY and PROPVARIANT types, in both directions. Keys are rebuilt from their format id
 * and property id. Variants copy the vt tag and then, by a switch on vt, the one matching member
 * of Data.
 */
using System;
using System.Runtime.InteropServices;
using Talrerio.Platform.CoreAudio;
using Talrerio.Platform.Devices.PropStore;
using Talrerio.Platform.CoreAudio.Externals;
using Microsoft.Win32.SafeHandles;
using System.Runtime.InteropServices.ComTypes;

namespace Talrerio.Platform.Devices.Models
{
	public static class PolicyConfigPropUtils
	{
		// Convert local PROPERTYKEY in Visual Studio (C++) to PROPERTYKEY in C#
		public static PROPERTYKEY ConvertPkCppToCSharp(ref PolicyConfigPropertyKey pkCpp)
		{
			// Reads the C++-side key through its accessor methods, while the reverse direction
			// reads the public fmtid and pid fields directly.
			return new PROPERTYKEY(pkCpp.GetFmtid(), pkCpp.GetPid());
		}

		// Convert PROPERTYKEY (C#) to local PROPERTYKEY in Visual Studio (C++) 
		public static PolicyConfigPropertyKey ConvertPkCSharpToCpp(ref PROPERTYKEY pk)
		{
            return new PolicyConfigPropertyKey(pk.fmtid, pk.pid);
		}

		// PolicyConfigPropVariant (C++) to PROPVARIANT (C#)
		public static PROPVARIANT ConvertPvCppToCSharp(ref PolicyConfigPropVariant pvCpp)
		{
            // The vt tag is copied before the switch, so a type the switch does not list still
            // keeps its tag; only its Data stays as constructed.
            PROPVARIANT pvCSharp = new PROPVARIANT()
			{
				vt = pvCpp.vt,
			};

			// Eleven tags are handled: VT_EMPTY, the listed integer, float and bool types, and
			// VT_LPWSTR. Any other tag, for example VT_BLOB, falls through with no payload copied.
			switch ((VarEnum)pvCpp.vt)
			{
				case VarEnum.VT_EMPTY:
					break;

				case VarEnum.VT_I2:
                    pvCSharp.Data.AsShort = pvCpp.Data.AsShort;
					break;

				case VarEnum.VT_I4:
					pvCSharp.Data.AsLong = pvCpp.Data.AsLong;
					break;

				case VarEnum.VT_R4:
					pvCSharp.Data.AsFloat = pvCpp.Data.AsFloat;
					break;

				case VarEnum.VT_R8:
					pvCSharp.Data.AsDouble = pvCpp.Data.AsDouble;
					break;

				case VarEnum.VT_BOOL:
					pvCSharp.Data.AsBoolean = pvCpp.Data.AsBoolean;
					break;

				case VarEnum.VT_UI2:
					pvCSharp.Data.AsUShort = pvCpp.Data.AsUShort;
					break;

				case VarEnum.VT_UI4:
					pvCSharp.Data.AsULong = pvCpp.Data.AsULong;
					break;

				case VarEnum.VT_INT:
					pvCSharp.Data.AsInt = pvCpp.Data.AsInt;
					break;

				case VarEnum.VT_UINT:
					pvCSharp.Data.AsUInt32 = pvCpp.Data.AsUInt32;
					break;

				case VarEnum.VT_LPWSTR:
					// The pointer-named field is assigned as is; no string is read, allocated or
					// freed here.
					pvCSharp.Data.AsStringPtr = pvCpp.Data.AsStringPtr;
					break;
			}

			return pvCSharp;
		}

		// PROPVARIANT (C#) to PolicyConfigPropVariant(C++) 
		public static PolicyConfigPropVariant ConvertPkCSharpToCpp(ref PROPVARIANT pvCSharp)
		{
            // This overload of ConvertPkCSharpToCpp is chosen by its PROPVARIANT argument, and it
            // mirrors ConvertPvCppToCSharp case for case.
            PolicyConfigPropVariant pvCpp = new PolicyConfigPropVariant()
			{
				vt = pvCSharp.vt,
			};

			switch ((VarEnum)pvCSharp.vt)
			{
				case VarEnum.VT_EMPTY:
					break;

				case VarEnum.VT_I2:
					pvCpp.Data.AsShort = pvCSharp.Data.AsShort;
					break;

				case VarEnum.VT_I4:
					// Only the VT_I4 and VT_UI4 cases need explicit casts in this direction; the
					// other members assign directly.
					pvCpp.Data.AsLong = (int)pvCSharp.Data.AsLong;
					break;

				case VarEnum.VT_R4:
					pvCpp.Data.AsFloat = pvCSharp.Data.AsFloat;
					break;

				case VarEnum.VT_R8:
					pvCpp.Data.AsDouble = pvCSharp.Data.AsDouble;
					break;

				case VarEnum.VT_BOOL:
					pvCpp.Data.AsBoolean = pvCSharp.Data.AsBoolean;
					break;

				case VarEnum.VT_UI2:
					pvCpp.Data.AsUShort = pvCSharp.Data.AsUShort;
					break;

				case VarEnum.VT_UI4:
					pvCpp.Data.AsULong = (uint)pvCSharp.Data.AsULong;
					break;

				case VarEnum.VT_INT:
					pvCpp.Data.AsInt = pvCSharp.Data.AsInt;
					break;

				case VarEnum.VT_UINT:
					pvCpp.Data.AsUInt32 = pvCSharp.Data.AsUInt32;
					break;

				case VarEnum.VT_LPWSTR:
					pvCpp.Data.AsStringPtr = pvCSharp.Data.AsStringPtr;
					break;
			}

			return pvCpp;
		}
	}
}
