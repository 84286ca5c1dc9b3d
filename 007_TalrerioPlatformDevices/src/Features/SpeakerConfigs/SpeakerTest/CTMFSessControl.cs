/*
 * Wraps a COM media session object so callers can play files on a chosen audio endpoint and get
 * plain Boolean results. CTMFSessInitialize creates the session object, initializes it and selects
 * the renderer; CTMFSessRelease shuts it down and releases it, after which initialization can run
 * again. Every playback, volume and video call checks the initialized flag first. Each returns
 * false when the flag is clear, when the COM call throws, or when the HRESULT is not
 * MalConst.S_OK, so to callers a failed call and an uninitialized session look the same.
 */
using System;

using System.Runtime.InteropServices;

namespace Talrerio.Platform.Devices.Features.SpeakerConfigs.SpeakerTest
{
    class CTMFSessControl
    {
        /// <summary>
        /// mfSMgr and mfSCtrl refer to the same COM object; a non-null mfSMgr means it was created,
        /// and mfsHasInitialize means Initialize succeeded.
        /// </summary>
        private CTMFSessLibrary.CTMFSessMgr mfSMgr;
        private CTMFSessLibrary.ICTMFSession mfSCtrl;
        private Boolean mfsHasInitialize;

        public CTMFSessControl()
        {
        }

        /// <summary>
        /// Returns false at once if a session object already exists. AHandle is passed as both the
        /// instance handle and the video window handle, with user data 0. The renderer is set even
        /// when Initialize failed, and that result does not affect the return value. If a step
        /// throws, mfSMgr stays set, so later calls return false until CTMFSessRelease runs.
        /// </summary>
        public Boolean CTMFSessInitialize(
            IntPtr AHandle,
            String AEndpointID,
            PFNCTMFSESSIONPROC APFNCTMFSESSIONPROC)
        {
            if (mfSMgr != null)
            {
                return false;
            }

            try
            {
                mfSMgr = new CTMFSessLibrary.CTMFSessMgr();
                mfSCtrl = (CTMFSessLibrary.ICTMFSession)this.mfSMgr;
                mfsHasInitialize = mfSCtrl.Initialize(AHandle, APFNCTMFSESSIONPROC, 0, AHandle) == MalConst.S_OK;
                mfSCtrl.SetAudioRenderer(AEndpointID);
                return mfsHasInitialize;
            }
            catch (Exception EMsg)
            {
                Util.PrintDebug("CTMFSess unexpected COM exception: " + EMsg.Message);
            }
            return false;
        }

        /// <summary>
        /// Shutdown is called only after a successful Initialize; a failed shutdown is logged but
        /// the object is still released and both flags cleared, so CTMFSessInitialize can create a
        /// new session.
        /// </summary>
        public void CTMFSessRelease()
        {
            if (mfSMgr != null)
            {
                if (mfsHasInitialize)
                {
                    if (mfSCtrl.Shutdown() != MalConst.S_OK)
                    {
                        Util.PrintDebug("CTMFSess shut down fail");
                    }
                    mfsHasInitialize = false;
                }
                Marshal.ReleaseComObject(this.mfSMgr);
                mfSMgr = null;
            }
        }

        /// <summary>
        /// Reflects only the last Initialize result, not whether the renderer was set.
        /// </summary>
        public Boolean CTMFHasInitialize()
        {
            return mfsHasInitialize;
        }

        /// <summary>
        /// Switches the renderer after initialization; unlike the call inside CTMFSessInitialize,
        /// its result is reported.
        /// </summary>
        public Boolean CTMFSetEndpointID(String AEndpointID)
        {
            Boolean ResultCode;

            if (mfsHasInitialize)
            {
                try
                {
                    ResultCode = (mfSCtrl.SetAudioRenderer(AEndpointID) == MalConst.S_OK);
                }
                catch
                {
                    ResultCode = false;
                }
            }
            else
            {
                return false;
            }

            return ResultCode;
        }

        /// <summary>
        /// The file name is passed unchanged to OpenURL.
        /// </summary>
        public Boolean CTMFPlayFile(String AFilename)
        {
            Boolean ResultCode;

            if (mfsHasInitialize)
            {
                try
                {
                    ResultCode = (mfSCtrl.OpenURL(AFilename) == MalConst.S_OK);
                }
                catch
                {
                    ResultCode = false;
                }
            }
            else
            {
                return false;
            }

            return ResultCode;
        }

        public Boolean CTMFPause()
        {
            Boolean ResultCode;

            if (mfsHasInitialize)
            {
                try
                {
                    ResultCode = (mfSCtrl.Pause() == MalConst.S_OK);
                }
                catch
                {
                    ResultCode = false;
                }
            }
            else
            {
                return false;
            }

            return ResultCode;
        }

        /// <summary>
        /// Resuming maps to the session's Play call.
        /// </summary>
        public Boolean CTMFResume()
        {
            Boolean ResultCode;

            if (mfsHasInitialize)
            {
                try
                {
                    ResultCode = (mfSCtrl.Play() == MalConst.S_OK);
                }
                catch
                {
                    ResultCode = false;
                }
            }
            else
            {
                return false;
            }

            return ResultCode;
        }

        public Boolean CTMFStop()
        {
            Boolean ResultCode;

            if (mfsHasInitialize)
            {
                try
                {
                    ResultCode = (mfSCtrl.Stop() == MalConst.S_OK);
                }
                catch
                {
                    ResultCode = false;
                }
            }
            else
            {
                return false;
            }

            return ResultCode;
        }

        /// <summary>
        /// When the session is not initialized the ref argument keeps the caller's value; the other
        /// getters behave the same way.
        /// </summary>
        public Boolean CTMFGetState(ref CTMFPLAYERSTATE ACTMFPlayerState)
        {
            Boolean ResultCode;

            if (mfsHasInitialize)
            {
                try
                {
                    ResultCode = (mfSCtrl.GetState(ref ACTMFPlayerState) == MalConst.S_OK);
                }
                catch
                {
                    ResultCode = false;
                }
            }
            else
            {
                return false;
            }

            return ResultCode;
        }

        public Boolean CTMFGetMute(ref Boolean pfMute)
        {
            Boolean ResultCode;

            if (mfsHasInitialize)
            {
                try
                {
                    ResultCode = (mfSCtrl.GetMute(ref pfMute) == MalConst.S_OK);
                }
                catch
                {
                    ResultCode = false;
                }
            }
            else
            {
                return false;
            }

            return ResultCode;
        }

        public Boolean CTMFSetMute(Boolean fMute)
        {
            Boolean ResultCode;

            if (mfsHasInitialize)
            {
                try
                {
                    ResultCode = (mfSCtrl.SetMute(fMute) == MalConst.S_OK);
                }
                catch
                {
                    ResultCode = false;
                }
            }
            else
            {
                return false;
            }

            return ResultCode;
        }

        public Boolean CTMFGetMasterVolume(ref Single pflLevel)
        {
            Boolean ResultCode;

            if (mfsHasInitialize)
            {
                try
                {
                    ResultCode = (mfSCtrl.GetMasterVolume(ref pflLevel) == MalConst.S_OK);
                }
                catch
                {
                    ResultCode = false;
                }
            }
            else
            {
                return false;
            }

            return ResultCode;
        }

        /// <summary>
        /// The level goes to the session unchanged; no range check is made here.
        /// </summary>
        public Boolean CTMFSetMasterVolume(Single flLevel)
        {
            Boolean ResultCode;

            if (mfsHasInitialize)
            {
                try
                {
                    ResultCode = (mfSCtrl.SetMasterVolume(flLevel) == MalConst.S_OK);
                }
                catch
                {
                    ResultCode = false;
                }
            }
            else
            {
                return false;
            }

            return ResultCode;
        }

        /// <summary>
        /// Stream volume is read and written through its own COM calls, apart from the master
        /// volume.
        /// </summary>
        public Boolean CTMFGetAudioStreamVolume(ref Single pflLevel)
        {
            Boolean ResultCode;

            if (mfsHasInitialize)
            {
                try
                {
                    ResultCode = (mfSCtrl.GetAudioStreamVolume(ref pflLevel) == MalConst.S_OK);
                }
                catch
                {
                    ResultCode = false;
                }
            }
            else
            {
                return false;
            }

            return ResultCode;
        }

        public Boolean CTMFSetAudioStreamVolume(Single flLevel)
        {
            Boolean ResultCode;

            if (mfsHasInitialize)
            {
                try
                {
                    ResultCode = (mfSCtrl.SetAudioStreamVolume(flLevel) == MalConst.S_OK);
                }
                catch
                {
                    ResultCode = false;
                }
            }
            else
            {
                return false;
            }

            return ResultCode;
        }

        public Boolean CTMFRepaintVideo()
        {
            Boolean ResultCode;

            if (mfsHasInitialize)
            {
                try
                {
                    ResultCode = (mfSCtrl.RepaintVideo() == MalConst.S_OK);
                }
                catch
                {
                    ResultCode = false;
                }
            }
            else
            {
                return false;
            }

            return ResultCode;
        }

        /// <summary>
        /// Width and height are narrowed to UInt16; in the default unchecked context 70000 becomes
        /// 4464 and -1 becomes 65535.
        /// </summary>
        public Boolean CTMFResizeVideo(Int32 AWidth, Int32 AHeight)
        {
            Boolean ResultCode;

            if (mfsHasInitialize)
            {
                try
                {
                    ResultCode = (mfSCtrl.ResizeVideo((UInt16)AWidth, (UInt16)AHeight) == MalConst.S_OK);
                }
                catch
                {
                    ResultCode = false;
                }
            }
            else
            {
                return false;
            }

            return ResultCode;
        }

        /// <summary>
        /// Returns the session's answer only when HasVideo succeeds; when uninitialized, on failure
        /// or on an exception it reports no video.
        /// </summary>
        public Boolean CTMFHasVideo()
        {
            if (mfsHasInitialize)
            {
                try
                {
                    Boolean HasVideo = false;
                    if (mfSCtrl.HasVideo(ref HasVideo) == MalConst.S_OK)
                    {
                        return HasVideo;
                    }
                }
                catch
                {
                }
            }
            return false;
        }
    }
}
