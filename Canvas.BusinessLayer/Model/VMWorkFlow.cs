using System;
using System.Collections.Generic;
using System.Data;
using CanvasDAL;

namespace Canvas.BusinessLayer.Model
{
    /// <summary>
    /// A workflow definition: the form it runs on, its first state and its hand-offs (WorkFlow,
    /// WorkFlowHandOff and WorkFlowHandOffEmail rows).
    /// </summary>
    public class VMWorkFlow
    {
        public long FlowID { get; set; }

        public long FlowFormID { get; set; }

        public int FlowVersion { get; set; }

        public string FormInitialState { get; set; }

        public List<VMHandOff> ListOfHandoffs { get; set; }

        /// <summary>
        /// Writes the workflow row. A stored definition with the same id is removed first, so a
        /// new version from the server replaces it; the hand-offs are written by their own Save.
        /// </summary>
        public int Save()
        {
            DeleteWorkFlow(FlowID);
            return TblWorkFlow.SaveWorkFlow(FlowID, FlowFormID, FlowVersion, FormInitialState);
        }

        /// <summary>
        /// Removes a workflow with its hand-offs and their recipients.
        /// </summary>
        public static int DeleteWorkFlow(long flowID)
        {
            TblWorkFlowHandOffEmail.DeleteWorkFlowHandOffEmail(flowID);
            TblWorkFlowHandOff.DeleteWorkFlowHandOff(flowID);
            return TblWorkFlow.DeleteWorkFlow(flowID);
        }

        /// <summary>
        /// Reads a workflow with its hand-offs and their recipients; null when it is not stored.
        /// </summary>
        public static VMWorkFlow FetchWorkFlow(long flowID)
        {
            DataTable flows = TblWorkFlow.FetchWorkFlow(flowID);
            if (flows.Rows.Count == 0)
            {
                return null;
            }

            DataRow row = flows.Rows[0];
            VMWorkFlow workFlow = new VMWorkFlow()
            {
                FlowID = Convert.ToInt64(row["FlowID"]),
                FlowFormID = Convert.ToInt64(row["FlowFormID"]),
                FlowVersion = Convert.ToInt32(row["FlowVersion"]),
                FormInitialState = Convert.ToString(row["FlowInitialState"]),
                ListOfHandoffs = new List<VMHandOff>()
            };

            foreach (DataRow handOffRow in TblWorkFlowHandOff.FetchWorkFlowHandoffByWorkFlowID(flowID).Rows)
            {
                VMHandOff handOff = new VMHandOff()
                {
                    ID = Convert.ToInt64(handOffRow["HandOffID"]),
                    SheetID = Convert.ToInt64(handOffRow["HandOffSheetID"]),
                    StartSheetID = Convert.ToInt64(handOffRow["HandOffStartSheetID"]),
                    StateName = Convert.ToString(handOffRow["HandOffStateName"]),
                    CanEdit = Convert.ToInt32(handOffRow["HandOffCanEdit"]) != 0,
                    CanReject = Convert.ToInt32(handOffRow["HandOffCanReject"]) != 0,
                    EmailEntryID = handOffRow["HandOffEmailEntryID"] == DBNull.Value ? 0 : Convert.ToInt64(handOffRow["HandOffEmailEntryID"]),
                    ListOfEmails = new List<VMHandOffEmail>()
                };

                foreach (DataRow emailRow in TblWorkFlowHandOffEmail.FetchWorkFlowHandoffEmailsByHandoffID(handOff.ID).Rows)
                {
                    handOff.ListOfEmails.Add(new VMHandOffEmail()
                    {
                        UserID = Convert.ToInt64(emailRow["EmailUserID"]),
                        EmailName = Convert.ToString(emailRow["EmailDisplayText"]),
                        EmailAddress = Convert.ToString(emailRow["EmailAddress"])
                    });
                }
                workFlow.ListOfHandoffs.Add(handOff);
            }
            return workFlow;
        }

        /// <summary>
        /// The hand-off with the given id, or null.
        /// </summary>
        public VMHandOff GetHandoff(long handOffID)
        {
            return ListOfHandoffs == null ? null : ListOfHandoffs.Find(h => h.ID == handOffID);
        }
    }
}
