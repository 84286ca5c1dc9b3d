/*
 * Drives a native LED manager object loaded from CTLEDMgr.dll in the application's Platform
 * folder, giving device open and close, LED setting commands and construction of per-group colour
 * layouts. Open either takes an injected manager or creates one through AcquireLEDManager, opens
 * the device, allocates the unmanaged pLedInfo block and has the library Initialize it.
 * GetCTColourLayerForMutlipleLedGroups fills that same block, and Close cleans it up, frees it and
 * releases the manager. ledCount and groupCount are recorded during Open and reused by the
 * grouping and cleanup steps, so Open must succeed before those calls. Commands and LED info steps
 * go through ExecuteCommand and PrepareLedInfo, which marshal a parameter structure into a
 * temporary unmanaged buffer and back.
 */
using Talrerio.Platform.Lighting.Library;
using static Talrerio.Platform.Lighting.Library.CTLEDCommon;
using static Talrerio.Platform.Lighting.Library.CTLEDMgr;
using log4net;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;

namespace Talrerio.Platform.Lighting
{
    public class LEDManager
    {
        /// <summary>
        /// Subfolder of the application base directory from which AcquireLEDManager loads
        /// CTLEDMgr.dll.
        /// </summary>
        private const string PLATFORM_FOLDER = "Platform";

        /// <summary>
        /// Execute commands and share the data
        /// </summary>    
        private IntPtr ledmgrPtr;

        /// <summary>
        /// Op of LEDManager
        /// </summary>
        private ICTLEDMgr ICTLedMgr;

        /// <summary>
        /// LED info
        /// </summary>
        private IntPtr pLedInfo;
        /// <summary>
        /// LED count given to Open. It is divided among the groups when a layout is built and reset
        /// to zero by CleanupLedInfo.
        /// </summary>
        private uint ledCount;
        /// <summary>
        /// maxGroupCount from Open, which CleanupLedInfo hands back to the library. Layouts use the
        /// colour list's own group count instead.
        /// </summary>
        private uint groupCount;

        /// <summary>
        /// Implement for notification
        /// </summary>
        private PFNCTLEDMGRNOTIFYPROC pFnCTLEDMgrNotifyProc;

        /// <summary>
        /// Open CTLEDMgr object
        /// </summary>
        /// <returns> Open PASS/FAIL </returns>
        public virtual bool Open(ushort vendorId,
                                ushort productId,
                                CTLED_HardwareType hwType,
                                CTLED_ConnectionType connType,
                                ushort ledCount,
                                uint maxGroupCount,
                                uint maxLayerCount,
                                ICTLEDMgr ICTLEDMgr = null)
        {
            // An injected manager skips AcquireLEDManager, and with it the Initialize call made
            // there.
            ICTLedMgr = ICTLEDMgr;
            if (ICTLedMgr == null)
            {
                AcquireLEDManager();
            }

            // AcquireLEDManager leaves the field null when creation fails or throws, which is the
            // only failure signal it gives.
            if (ICTLedMgr == null)
            {
                return false;
            }

            int errorCode = 0;
            // A four-byte unmanaged slot the native Open can write its error code into. It is read
            // only on failure and freed in the finally block on every path.
            IntPtr ptrErrorCode = Marshal.AllocHGlobal(Marshal.SizeOf(errorCode));
            try
            {
                // CTLED_HardwareType is 8 bits and CTLED_ConnectionType is 8 bits
                ushort hwConnectType = (ushort)(((byte)hwType << 8) | (byte)connType);

                // hwConnectType carries the hardware type in the high byte and the connection type
                // in the low byte, so hardware 0x02 and connection 0x01 pack to 0x0201.
                if (HResult.SUCCEEDED(ICTLedMgr.Open(vendorId, productId, null, null,
                                    hwConnectType, ledCount, false, ptrErrorCode, 0)))
                {
                    // The slot the native Initialize, FillupAll and Cleanup steps work through; sized
                    // for the colour layer FillupAll leaves there. Freed in Close after CleanupLedInfo.
                    pLedInfo = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(CTColourLayerForMultipleLedGroups)));
                    // If this step fails, Open returns false with the device still open and
                    // pLedInfo allocated; Close undoes both.
                    return InitializeLedInfo(ledCount, maxGroupCount, maxLayerCount);
                }
                else
                {
                    errorCode = Marshal.ReadInt32(ptrErrorCode);
                    Logger.Error($"Unable to Open LED device, error is {errorCode}");
                    // The failure path shuts down and releases whichever manager is held,
                    // including one the caller passed in.
                    ReleaseLEDManager();
                    return false;
                }
            }
            catch (Exception e)
            {
                Logger.Error($"Unable to Open LED device, exception is {e}");
                ReleaseLEDManager();
                return false;
            }
            finally
            {
                Marshal.FreeHGlobal(ptrErrorCode);
            }
        }

        /// <summary>
        /// Close CTLEDMgr object
        /// </summary>
        public virtual void Close()
        {
            // ReleaseLEDManager clears the manager, so a later Close, or one made before Open,
            // returns here.
            if (ICTLedMgr == null)
            {
                return;
            }

            try
            {
                // Cleanup must run while pLedInfo is still allocated, since the library works
                // through that block. Freeing it first would hand the library released memory.
                CleanupLedInfo();
                Marshal.FreeHGlobal(pLedInfo);
                ICTLedMgr.Close(0);
                ReleaseLEDManager();
            }
            catch (Exception e)
            {
                Logger.Error($"Close Exception is {e}");
            }
        }

        /// <summary>
        /// Register notification callback function. This function will be
        /// called when events that LED manage accepts occur.
        /// </summary>
        public void RegisterNotification(PFNCTLEDMGRNOTIFYPROC pFnCTLEDMgrNotifyProc)
        {
            // Needs a manager from Open or AcquireLEDManager; with none, this throws
            // NullReferenceException.
            ICTLedMgr.RegisterNotificationCallback(pFnCTLEDMgrNotifyProc, IntPtr.Zero, 0);
        }

        /// <summary>
        /// Unregister notification callback function.
        /// </summary>
        public void UnregisterNotification()
        {
            ICTLedMgr.UnregisterNotificationCallback(0);
        }

        /// <summary>
        /// Set LED settings for device. This function will override the settings
        /// made in DB auto process. You should explicitly call RestoreLEDSettings
        /// if you want to restore to device default setting.
        /// </summary>
        public virtual bool SetLEDSettings(CTLEDMGRCMDPARAM_SetLedSettings ledSettings)
        {
            // The settings are marshalled in and, on success, this method's own copy is refreshed
            // from native memory. The caller's value is left as it was.
            return ExecuteCommand(CTLEDMGRCMD.CTLEDMGRCMD_SetLedSettings, ref ledSettings);
        }

        /// <summary>
        /// Restore device default settings without update registry.
        /// </summary>
        public virtual bool RestoreLEDSettings()
        {
            // Sends a command with no parameter block; ExecuteCommand passes IntPtr.Zero.
            return ExecuteCommand(CTLEDMGRCMD.CTLEDMGRCMD_RestoreDefaultLedSettings);
        }

        /// <summary>
        /// Builds one LED grouping for the whole strip: every group gets the same pattern and the
        /// colour layers of its matching ColorGroup. Returns null for a null or empty list, when a
        /// group has fewer colour layers than the first group, or when the native fill fails.
        /// </summary>
        public virtual CTColourLayerForMultipleLedGroups? GetCTColourLayerForMutlipleLedGroups(CTLED_Pattern pattern, List<ColorGroup> colorGroups)
        {
            CTLEDINFOCMDPARAM_FillupAll param = new CTLEDINFOCMDPARAM_FillupAll { };

            if ((colorGroups == null) || !colorGroups.Any())
            {
                return null;
            }

            // Only the first group's layer count is used below. Other groups may have more layers,
            // and their extras are dropped, but not fewer, which would index past their list.
            if (colorGroups.Any(g => g.ColorLayers.Count < colorGroups[0].ColorLayers.Count))
            {
                return null;
            }

            // The group count here is the list length, not the maxGroupCount given to Open.
            param.dwNumLedGroups = (uint)colorGroups.Count;

            // pPatternIndividualLedGroupArray1D
            int arraySize = (int)param.dwNumLedGroups;
            // Bytes for one pattern value per group, sized from the enum's underlying type.
            int countOfBytes = Marshal.SizeOf(typeof(CTLED_Pattern).GetEnumUnderlyingType()) * arraySize;

            CTLED_Pattern[] pattern1dArr = new CTLED_Pattern[arraySize];
            for (var i = 0; i < arraySize; i++)
            {
                pattern1dArr[i] = pattern;
            }

            IntPtr ptrPattern1D = Marshal.AllocHGlobal(countOfBytes);
            // Marshal.Copy has no overload for enum or uint arrays, so each pattern is cast to
            // int, keeping its bits.
            Marshal.Copy(
                    Array.ConvertAll(
                            pattern1dArr, value => (int)(uint)value
                        ),
                    0, ptrPattern1D, arraySize
                );
            param.pPatternIndividualLedGroupArray1D = ptrPattern1D;

            // pdwLedGroupingArray2D(CTLED Half TRUE)
            uint ledsPerCol = ledCount / param.dwNumLedGroups;
            uint extraCol = ledCount % param.dwNumLedGroups;

            // Each row is one group: column 0 holds its LED count and the rest hold its LED
            // indices. The last group also takes the remainder, so rows get ledsPerCol + extraCol
            // + 1 columns; 10 LEDs over 3 groups gives 3 + 1 + 1 = 5.
            param.dwNumColumnsOfLedGroupArray2D = ledsPerCol + extraCol + 1; //n Leds + 1 count

            uint[,] array2D = new uint[param.dwNumLedGroups, param.dwNumColumnsOfLedGroupArray2D];
            uint k = 0;
            // Places the evenly split LEDs in order, in columns 1 to ledsPerCol. With 10 LEDs and
            // 3 groups, k 0-2 go to row 0, 3-5 to row 1 and 6-8 to row 2.
            for (; k < ledCount - extraCol; k++)
            {
                array2D[(k / ledsPerCol), (k % ledsPerCol) + 1] = k;
            }

            // Appends the remainder to the last row after its even share; in the example, LED 9
            // lands in row 2, column 4. With more groups than LEDs, ledsPerCol is 0, the first
            // loop never runs and every LED goes here.
            for (uint ext = 0; ext < extraCol; ext++)
            {
                array2D[(param.dwNumLedGroups - 1), (ledsPerCol + ext + 1)] = k++;
            }

            for (int i = 0; i < param.dwNumLedGroups; i++)
            {
                // Column 0 gets each group's LED count only for patterns where
                // Pattern.ShouldProvideLEDCount is true, and 0 otherwise.
                array2D[i, 0] = Pattern.ShouldProvideLEDCount(pattern) ? ledsPerCol : 0;
            }

            // The last group's count includes the remainder: 3 + 1 = 4 in the example.
            array2D[param.dwNumLedGroups - 1, 0] = Pattern.ShouldProvideLEDCount(pattern) ? (ledsPerCol + extraCol) : 0;

            arraySize = (int)(param.dwNumLedGroups * param.dwNumColumnsOfLedGroupArray2D);
            countOfBytes = Marshal.SizeOf(typeof(int)) * arraySize;

            int[] array1D = new int[arraySize];
            // Buffer.BlockCopy flattens the rectangular array row by row, so group i starts at
            // element i times the column count. uint and int are both four bytes, so the byte
            // count fits both arrays.
            Buffer.BlockCopy(array2D, 0, array1D, 0, countOfBytes);

            IntPtr ptrArray2d = Marshal.AllocHGlobal(countOfBytes);
            Marshal.Copy(array1D, 0, ptrArray2d, arraySize);
            param.pdwLedGroupingArray2D = ptrArray2d;

            // pColourIndividualLedGroupArray2D(CTLED Half TRUE)
            param.dwNumColourLayers = (uint)colorGroups[0].ColorLayers.Count;
            param.dwNumColumnsOfColourIndividualLedGroupArray2D = param.dwNumColourLayers;
            CTColour[,] color2dArray = new CTColour[param.dwNumLedGroups, param.dwNumColourLayers];
            arraySize = (int)(param.dwNumLedGroups * param.dwNumColourLayers);
            countOfBytes = Marshal.SizeOf(typeof(CTColour)) * arraySize;
            CTColour[] color1dArray = new CTColour[arraySize];
            int arrayIndex = 0;
            // Row-major order again: all layers of group 0, then all layers of group 1, and so on.
            for (var i = 0; i < param.dwNumLedGroups; i++)
            {
                for (var j = 0; j < param.dwNumColourLayers; j++)
                {
                    color2dArray[i, j] = new CTColour(colorGroups[i].ColorLayers[j].Color);
                    color1dArray[arrayIndex++] = color2dArray[i, j];
                }
            }

            IntPtr ptrColour2d = Marshal.AllocHGlobal(countOfBytes);
            // Each CTColour is packed into one int by its ToInt32 before the copy.
            Marshal.Copy(Array.ConvertAll(
                            color1dArray, value => value.ToInt32()
                        ),
                        0, ptrColour2d, arraySize);
            param.pColourIndividualLedGroupArray2D = ptrColour2d;

            // FillupAll writes its result into the pLedInfo block that Open allocated and
            // Initialize prepared.
            param.pLedInfo = pLedInfo;

            var result = PrepareLedInfo(CTLEDINFOCMD.CTLEDINFOCMD_FillupAll, ref param);

            // The three temporary arrays are freed whatever FillupAll returned; only the pLedInfo
            // block outlives this call.
            Marshal.FreeHGlobal(ptrPattern1D);
            Marshal.FreeHGlobal(ptrArray2d);
            Marshal.FreeHGlobal(ptrColour2d);

            if (result)
            {
                // Marshals the structure FillupAll left in pLedInfo into a managed value for the
                // caller.
                return (CTColourLayerForMultipleLedGroups)Marshal.PtrToStructure(param.pLedInfo, typeof(CTColourLayerForMultipleLedGroups));
            }
            return null;
        }

        /// <summary>
        /// Query device attributes.
        /// </summary>
        public virtual string GetDeviceAttributes(CTLEDMGRCMDPARAM_DeviceAttributes deviceAttributes)
        {
            Logger.Debug($"GetDeviceAttributes");
            if (ExecuteCommand(CTLEDMGRCMD.CTLEDMGRCMD_GetDeviceAttributes, ref deviceAttributes))
            {
                Logger.Debug($"Success");
                // The device path points to native memory, and is read only when the command
                // returned a success code without throwing.
                return Marshal.PtrToStringUni(deviceAttributes.pwszDevicePath);
            }
            Logger.Debug($"Fail");
            return String.Empty;
        }

        /// <summary>
        /// Acquire LEDManager object
        /// </summary>
        public void AcquireLEDManager()
        {
            // Clears any earlier manager first, so a failed attempt leaves the field null, which
            // Open checks.
            ICTLedMgr = null;

            try
            {
                var IID_ICTLEDMGR = new Guid("3370DE2D-576E-421D-9D04-E01B84D0E3EA");
                var CLSID_ICTLEDMGR_PARAM = new Guid("1185BF2F-BEF2-4477-8B6F-A40D529D22EB");
                // The DLL path is built from the application's base directory, not the working
                // directory.
                var dllPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, PLATFORM_FOLDER, "CTLEDMgr.dll");

                ledmgrPtr = IntPtr.Zero;
                // A zero return means success. ledmgrPtr then holds the raw interface pointer that
                // ReleaseLEDManager later releases.
                if (CTIntrfuLibrary.CTCreateInstanceEx(ref IID_ICTLEDMGR, IntPtr.Zero, 0, ref CLSID_ICTLEDMGR_PARAM, default(string), default(string), dllPath, default(string), ref ledmgrPtr) == 0)
                {
                    // Wraps the raw pointer in a runtime-callable wrapper so its methods can be
                    // called through ICTLEDMgr.
                    ICTLedMgr = (ICTLEDMgr)Marshal.GetObjectForIUnknown(ledmgrPtr);
                    ICTLedMgr.Initialize(2, 0);
                }
                else
                {
                    Logger.Error("CTCreateInstanceEx CTLEDMgr fail!");
                }
            }
            catch (Exception e)
            {
                Logger.Error($"AcquireLEDManager Exception is {e}");
                ICTLedMgr = null;
                // After an exception no manager is kept, and CTFreeUnusedLibrariesEx is called as
                // on release.
                CTIntrfuLibrary.CTFreeUnusedLibrariesEx();
            }
        }

        /// <summary>
        /// Release LEDManager object
        /// </summary>
        private void ReleaseLEDManager()
        {
            if (ICTLedMgr != null)
            {
                try
                {
                    // Shutdown runs while the manager is still referenced. Marshal.Release then
                    // gives back the reference that CTCreateInstanceEx returned in ledmgrPtr.
                    ICTLedMgr.Shutdown(0);
                    ICTLedMgr = null;

                    Marshal.Release(ledmgrPtr);
                    ledmgrPtr = IntPtr.Zero;

                    CTIntrfuLibrary.CTFreeUnusedLibrariesEx();
                }
                catch(Exception e)
                {
                    Logger.Error($"ReleaseLEDManager Exception is {e}");
                }
            }
        }

        /// <summary>
        /// Initializes a CTLEDINFO structure.
        /// </summary>
        private bool InitializeLedInfo(uint numLeds, uint maxGroupCount, uint maxLayerCount)
        {
            // The counts are recorded before the native call, so they are set even if Initialize
            // fails.
            ledCount = numLeds;
            groupCount = maxGroupCount;

            CTLEDINFOCMDPARAM_Initialize param = new CTLEDINFOCMDPARAM_Initialize
            {
                dwMaxNumLedGroups = maxGroupCount
            };

            // Room per group matches the largest group the grouping code builds, the even share
            // plus the remainder: 10 LEDs over 3 groups gives 3 + 1 = 4. A maxGroupCount of zero
            // throws DivideByZeroException, which Open catches and turns into false.
            var ledsPerCol = numLeds / param.dwMaxNumLedGroups;
            var extraCol = numLeds % param.dwMaxNumLedGroups;
            param.dwMaxNumLedsInEachGroup = ledsPerCol + extraCol;

            param.dwMaxNumColourLayersInEachGroup = maxLayerCount;
            param.pLedInfo = pLedInfo;

            return PrepareLedInfo(CTLEDINFOCMD.CTLEDINFOCMD_Initialize, ref param);
        }

        /// <summary>
        /// Cleans up a CTLEDINFO structure
        /// </summary>
        private void CleanupLedInfo()
        {
            // Uses groupCount from Initialize, so it has to be read before the fields are reset
            // below.
            CTLEDINFOCMDPARAM_Cleanup param = new CTLEDINFOCMDPARAM_Cleanup
            {
                dwMaxNumLedGroups = groupCount,
                pLedInfo = pLedInfo
            };

            PrepareLedInfo(CTLEDINFOCMD.CTLEDINFOCMD_Cleanup, ref param);

            // With the counts zeroed, a grouping call made before the next Open sees zero LEDs.
            ledCount = 0;
            groupCount = 0;
        }

        private bool ExecuteCommand(CTLEDMGRCMD cmd)
        {
            try
            {
                // Each command blocks the calling thread for 100 ms before it is sent.
                Thread.Sleep(100);
                if (!HResult.SUCCEEDED(ICTLedMgr.ExecuteCommand(cmd, IntPtr.Zero, 0)))
                {
                    Logger.Error($"ExecuteCommand {cmd} failed");
                    return false;
                }
                return true;
            }
            catch (Exception e)
            {
                Logger.Error($"ExecuteCommand Exception is {e}");
                return false;
            }
        }

        private bool ExecuteCommand<T>(CTLEDMGRCMD cmd, ref T param)
        {
            // The parameter is copied into a fresh unmanaged buffer; fDeleteOld is false because
            // the buffer holds no earlier structure.
            IntPtr ptr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(T)));
            Marshal.StructureToPtr(param, ptr, false);

            try
            {
                Thread.Sleep(100);
                if (!HResult.SUCCEEDED(ICTLedMgr.ExecuteCommand(cmd, ptr, 0)))
                {
                    Logger.Error($"ExecuteCommand {cmd} failed");
                    return false;
                }
                // Only on success is param overwritten with what the native call left in the
                // buffer; on failure it keeps its input value. The buffer is freed in finally on
                // every path.
                param = (T)Marshal.PtrToStructure(ptr, typeof(T));
                return true;
            }
            catch (Exception e)
            {
                Logger.Error($"ExecuteCommand Exception is {e}");
                return false;
            }
            finally
            {
                Marshal.FreeHGlobal(ptr);
            }
        }

        /// <summary>
        /// Same marshalling as the generic ExecuteCommand, but for LED info steps and without the
        /// 100 ms delay.
        /// </summary>
        private bool PrepareLedInfo<T>(CTLEDINFOCMD cmd, ref T param)
        {
            IntPtr ptr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(T)));
            Marshal.StructureToPtr(param, ptr, false);

            try
            {
                if (!HResult.SUCCEEDED(ICTLedMgr.PrepareLedInfo(cmd, ptr, 0)))
                {
                    Logger.Error($"PrepareLedInfo {cmd} failed");
                    return false;
                }
                param = (T)Marshal.PtrToStructure(ptr, typeof(T));
                return true;
            }
            catch (Exception e)
            {
                Logger.Error($"PrepareLedInfo Exception is {e}");
                return false;
            }
            finally
            {
                Marshal.FreeHGlobal(ptr);
            }
        }

        /// <summary>
        /// log4net logger named after this class.
        /// </summary>
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
