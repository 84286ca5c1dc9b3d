/*
 * Reduces per-app update check results to a count of available updates or to one overall status.
 * Both consolidation overloads use the same precedence: any failure wins, then any available
 * update, else no update.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZalnoBex.UI.Framework.Services
{
    public class AppUpdateStatusAlgo
    {
        /// <summary>
        /// Null entries are skipped and a null list gives 0.
        /// </summary>
        public int GetNumAppsToUpdate(List<UpdateCheckInfo> checks)
        {
            if (checks == null)
                return 0;

            return checks.Count(c => { return c != null && c.Status == UpdateCheckStatus.UpdateIsAvailable; });

        }
        /// <summary>
        /// Null entries are ignored, so an empty or all-null list yields NoUpdateIsAvailable;
        /// {UpdateIsAvailable, FailToCheck} yields FailToCheck because failure is tested first.
        /// </summary>
        public UpdateCheckStatus ConsolidateUpdateCheckStatus(List<UpdateCheckInfo> checks)
        {
            if (checks == null)
                return UpdateCheckStatus.NoUpdateIsAvailable;
            //1 Fail
            if (checks.Exists(c => { return c != null && c.Status == UpdateCheckStatus.FailToCheck; }))
            {
                return UpdateCheckStatus.FailToCheck;
            }
            //2 Update
            if (checks.Exists(c => { return c != null && c.Status == UpdateCheckStatus.UpdateIsAvailable; }))
            {
                return UpdateCheckStatus.UpdateIsAvailable;
            }
            //3 NoUpdate
            return UpdateCheckStatus.NoUpdateIsAvailable;
        }

        /// <summary>
        /// Same precedence over bare statuses, which need no per-element null check.
        /// </summary>
        public UpdateCheckStatus ConsolidateUpdateCheckStatus(List<UpdateCheckStatus> checks)
        {
            if (checks == null)
                return UpdateCheckStatus.NoUpdateIsAvailable;
            //1 Fail
            if (checks.Exists(status => status == UpdateCheckStatus.FailToCheck))
            {
                return UpdateCheckStatus.FailToCheck;
            }
            //2 Update
            if (checks.Exists(status => status == UpdateCheckStatus.UpdateIsAvailable))
            {
                return UpdateCheckStatus.UpdateIsAvailable;
            }
            //3 NoUpdate
            return UpdateCheckStatus.NoUpdateIsAvailable;
        }

    }
}
