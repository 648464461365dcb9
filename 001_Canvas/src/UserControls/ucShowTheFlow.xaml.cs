/*
 * Builds the list of rows for the flow view of a single workflow instance, found by its GUID.
 * Handoff rows are added first in the order the workflow holds them, and a row built from the
 * workflow's start details is appended last. The first row in the list is then marked as the end
 * entry. Depending on the workflow's state, that row shows completion data or who the workflow is
 * assigned to. The control binds to itself, so the XAML reads Name and ShowWorkFlowDataCollection
 * directly.
 */
using Canvas.BusinessLayer;
using Canvas.BusinessLayer.Model;
using Canvas.Extensions;
using Canvas.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Canvas.UserControls
{
    /// <summary>
    /// Interaction logic for ucShowTheFlow.xaml
    /// </summary>
    public partial class ucShowTheFlow : UserControl
    {
        Workflow workflow;
        public string Name { get; private set; }

        private List<VMWorkflowHistory> showWorkFlowDataCollection;

        public List<VMWorkflowHistory> ShowWorkFlowDataCollection
        {
            get { return showWorkFlowDataCollection; }
            set { showWorkFlowDataCollection = value; }
        }

        public ucShowTheFlow(string GUID)
        {
            // With a null or empty GUID the collection is never created and stays null.
            if (!string.IsNullOrEmpty(GUID))
            {
                ShowWorkFlowDataCollection = new List<VMWorkflowHistory>();
                CreateShowTheFlowItemSource(GUID);
            }
            // The data is built before DataContext is set and before InitializeComponent, so the
            // bindings find it filled on first load.
            DataContext = this;
            InitializeComponent();
        }

        /// <summary>
        /// Getting the details to cpmplete workflow.
        /// </summary>
        /// <param name="GUID">This will be the instance GUID</param>
        public void CreateShowTheFlowItemSource(string GUID)
        {
            // If no workflow matches, Name stays unset and the collection stays empty.
            workflow = UI_WorkflowHistory.GetWorkflowForGUID(GUID);
            if (workflow != null)
            {
                Name = workflow.Name;
                if (workflow.Handoffs != null && workflow.Handoffs.Count > 0)
                {
                    workflow.Handoffs.ForEach(handoff => AddToCollection(UI_WorkflowHistory.PrepareWorkflowViewData(handoff, workflow, true)));
                }

                // The start row is always appended after the handoffs, so the list is never empty
                // and First() below cannot throw. With no handoffs, the start row is also the end
                // entry.
                ShowWorkFlowDataCollection.Add(AddWorkFlowStartedDetails());
                CheckWorkflowCompleted();

                ShowWorkFlowDataCollection.First().IsShowTheFlowEndEntry = true;
                VMWorkflowHistory workflowVMDetail = ShowWorkFlowDataCollection.First();

                if (workflowVMDetail != null && !workflowVMDetail.IsRejected && !workflowVMDetail.IsCompleted && workflow.Handoffs != null && workflow.Handoffs.Count > 0)
                {
                    Handoff handoff = workflow.Handoffs.First();
                    // If the first handoff is assigned to the current user, the row reads "From:"
                    // with the workflow's last user. Otherwise it reads "Assigned to:" with that
                    // handoff's assignee.
                    workflowVMDetail.AssignedToORFromText = handoff.AssignedTo == UI_WorkflowHistory.UserName ? "From: " : "Assigned to: ";
                    workflowVMDetail.AssignedToORLastWorkflowUserValue = handoff.AssignedTo == UI_WorkflowHistory.UserName ? workflow.LastWorkflowUser : handoff.AssignedTo;
                }
            }
        }

        /// <summary>
        /// After adding first and last records we sould manipulate some properties manually.
        /// </summary>
        /// <param name="vmShowtheflow"></param>
        private void AddToCollection(VMWorkflowHistory vmShowtheflow)
        {
            vmShowtheflow.IsShowTheFlowHandoffData = true;

            // A rejected handoff is shown as rejected data instead of handoff data, never both.
            if (vmShowtheflow.IsRejected)
            {
                vmShowtheflow.IsShowTheFlowRejectedData = true;
                vmShowtheflow.IsShowTheFlowHandoffData = false;
            }
            ShowWorkFlowDataCollection.Add(vmShowtheflow);
        }

        /// <summary>
        /// Need to show completed data for last row if workflow is compented.
        /// </summary>
        private void CheckWorkflowCompleted()
        {
            // Any non-blank CompletedDate counts as completed. The first row then shows completion
            // data in place of its handoff data.
            if (!string.IsNullOrWhiteSpace(workflow.CompletedDate))
            {
                VMWorkflowHistory workflowVMDetail = ShowWorkFlowDataCollection.First();
                workflowVMDetail.IsShowTheFlowHandoffData = false;
                workflowVMDetail.IsShowTheFlowCompletedData = true;
            }
        }

        /// <summary>
        /// This function will add workflowdetails with Footer information like Assigned to, started by...
        /// </summary>
        /// <returns></returns>
        private VMWorkflowHistory AddWorkFlowStartedDetails()
        {
            VMWorkflowHistory vmWorkflowHistory = null;
            // The only caller runs after workflow was checked for null, so the null return is not
            // reached from there.
            if (workflow != null)
            {
                vmWorkflowHistory = new VMWorkflowHistory();
                vmWorkflowHistory.Version = workflow.Version;
                vmWorkflowHistory.AssignedToInitial = workflow.StartedInitial;
                vmWorkflowHistory.AppName = workflow.FormName;
                vmWorkflowHistory.StartedBy = workflow.StartedBy;
                vmWorkflowHistory.GUID = workflow.GUID;
                vmWorkflowHistory.IsShowTheFlowStartEntry = true;
            }
            return vmWorkflowHistory;
        }
    }
}
