using System;
using System.Collections.Generic;
using System.Linq;

namespace ZalnoBex.MB.Services
{
    public class AppUpdateStatusAlgo
    {
        /// <summary>
        /// Get the number of applications to update
        /// </summary>
        /// <param name="checks"></param>
        /// <returns></returns>
        public int GetNumAppsToUpdate(List<UpdateCheckInfo> checks)
        {
            if (checks == null)
            {
                return 0;
            }

            // Null entries are skipped rather than counted. A null list counts as zero.
            return checks.Count(c => c != null && c.Status == UpdateCheckStatus.UpdateIsAvailable);
        }

        /// <summary>
        /// Return the status of the collection of update checks
        /// If any one item return fail to check, return fail to check
        /// If any one item return there is update, return there is update
        /// </summary>
        /// <param name="checks"></param>
        /// <returns></returns>
        public UpdateCheckStatus ConsolidateUpdateCheckStatus(List<UpdateCheckInfo> checks)
        {
            if (checks == null)
            {
                return UpdateCheckStatus.NoUpdateIsAvailable;
            }

            // Failure outranks an available update, so {UpdateIsAvailable, FailToCheck} gives
            // FailToCheck. A null or empty list gives NoUpdateIsAvailable.
            if (checks.Exists(c => c != null && c.Status == UpdateCheckStatus.FailToCheck))
            {
                return UpdateCheckStatus.FailToCheck;
            }

            if (checks.Exists(c => c != null && c.Status == UpdateCheckStatus.UpdateIsAvailable))
            {
                return UpdateCheckStatus.UpdateIsAvailable;
            }

            return UpdateCheckStatus.NoUpdateIsAvailable;
        }

        /// <summary>
        /// Same precedence as the UpdateCheckInfo overload, applied to bare statuses.
        /// </summary>
        public UpdateCheckStatus ConsolidateUpdateCheckStatus(List<UpdateCheckStatus> checks)
        {
            if (checks == null)
            {
                return UpdateCheckStatus.NoUpdateIsAvailable;
            }

            if (checks.Exists(status => status == UpdateCheckStatus.FailToCheck))
            {
                return UpdateCheckStatus.FailToCheck;
            }

            if (checks.Exists(status => status == UpdateCheckStatus.UpdateIsAvailable))
            {
                return UpdateCheckStatus.UpdateIsAvailable;
            }

            return UpdateCheckStatus.NoUpdateIsAvailable;
        }
    }
}
