using System.Collections.Generic;
using CanvasDAL;

namespace Canvas.BusinessLayer.Model
{
    /// <summary>
    /// One hand-off of a workflow: after sheet SheetID the submission passes to the next user, who
    /// resumes after StartSheetID (one WorkFlowHandOff row, with its recipients).
    /// </summary>
    public class VMHandOff
    {
        public VMHandOff()
        {
        }

        /// <summary>
        /// Copies another hand-off; the recipient list is shared.
        /// </summary>
        public VMHandOff(VMHandOff handOff)
        {
            ID = handOff.ID;
            SheetID = handOff.SheetID;
            StartSheetID = handOff.StartSheetID;
            CanEdit = handOff.CanEdit;
            CanReject = handOff.CanReject;
            StateName = handOff.StateName;
            EmailEntryID = handOff.EmailEntryID;
            ListOfEmails = handOff.ListOfEmails;
        }

        public long ID { get; set; }

        public long SheetID { get; set; }

        public long StartSheetID { get; set; }

        public bool CanEdit { get; set; }

        public bool CanReject { get; set; }

        public string StateName { get; set; }

        /// <summary>
        /// The entry whose value names the recipient when no recipients are listed
        /// </summary>
        public long EmailEntryID { get; set; }

        public List<VMHandOffEmail> ListOfEmails { get; set; }

        /// <summary>
        /// Writes the hand-off under the given workflow.
        /// </summary>
        public int Save(long flowID, VMHandOff handOff)
        {
            return TblWorkFlowHandOff.SaveWorkFlowHandOff(handOff.ID, flowID, handOff.SheetID, handOff.StartSheetID, handOff.StateName,
                handOff.CanEdit ? 1 : 0, handOff.CanReject ? 1 : 0, handOff.EmailEntryID);
        }
    }
}
