using CanvasDAL;

namespace Canvas.BusinessLayer.Model
{
    /// <summary>
    /// A recipient a workflow hand-off can be sent to (one WorkFlowHandOffEmail row).
    /// </summary>
    public class VMHandOffEmail
    {
        public VMHandOffEmail()
        {
        }

        /// <summary>
        /// Copies another recipient.
        /// </summary>
        public VMHandOffEmail(VMHandOffEmail email)
        {
            UserID = email.UserID;
            EmailAddress = email.EmailAddress;
            EmailName = email.EmailName;
        }

        public long UserID { get; set; }

        public string EmailAddress { get; set; }

        /// <summary>
        /// The name shown for the recipient
        /// </summary>
        public string EmailName { get; set; }

        /// <summary>
        /// Writes the recipient under the given hand-off and workflow.
        /// </summary>
        public int Save(long handOffID, long flowID, VMHandOffEmail email)
        {
            return TblWorkFlowHandOffEmail.SaveWorkFlowHandOffEmail(handOffID, flowID, email.UserID, email.EmailName, email.EmailAddress);
        }

        /// <summary>
        /// Removes the recipients of every hand-off of a workflow.
        /// </summary>
        public static int DeleteWorkFlowHandOffEmail(long flowID)
        {
            return TblWorkFlowHandOffEmail.DeleteWorkFlowHandOffEmail(flowID);
        }
    }
}
