/*
 * Builds a FORMS request and then a USERFEEDBACK request, and hands both in that order to
 * Sync.SyncRequest in a single call, along with the caller's progress control ucSync.
 */
using System.Collections;
using Canvas.Common;
using Canvas.Common.Enumeration;
using static Canvas.CommonLibrary.AppFunctions;
using Canvas.DataTypes;
using Canvas.UserControls;

namespace Canvas.Extensions
{
    internal class FeedbackCapability : BaseNotifyPropertyChanged
    {
        public static void SubmitFeedbackCapability(ucSynchronizeProgress ucSync)
        {
            ArrayList alRequests = new ArrayList();
            alRequests.Add(Sync.CreateReq(REQUEST_TYPE.FORMS, null));
            alRequests.Add(Sync.CreateReq(REQUEST_TYPE.USERFEEDBACK, null));
            Sync.SyncRequest(alRequests, false, ucSync);
        }
    }
}
