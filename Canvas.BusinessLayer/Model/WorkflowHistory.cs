using System.Collections.Generic;
using System.Xml.Serialization;

namespace Canvas.BusinessLayer.Model
{
    /// <summary>
    /// One page of the workflow history the server returns for WORKFLOW_HISTORY, read with
    /// Helpers.ConvertXMLToObject:
    /// &lt;WorkflowHistory CurrentPage TotalPages&gt;&lt;Workflow …&gt;&lt;Handoffs&gt;&lt;Handoff …/&gt;&lt;/Handoffs&gt;&lt;/Workflow&gt;*&lt;/WorkflowHistory&gt;.
    /// </summary>
    [XmlRoot("WorkflowHistory")]
    public class WorkflowHistory
    {
        [XmlAttribute]
        public int CurrentPage { get; set; }

        [XmlAttribute]
        public int TotalPages { get; set; }

        [XmlElement("Workflow")]
        public List<Workflow> ListOfWorkflows { get; set; }
    }

    /// <summary>
    /// One submission travelling through a workflow, with the hand-offs it went through.
    /// Dates are unix timestamps; CompletedDate is empty while the workflow is open.
    /// </summary>
    public class Workflow
    {
        [XmlAttribute]
        public string GUID { get; set; }

        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public string Num { get; set; }

        [XmlAttribute]
        public long FormID { get; set; }

        [XmlAttribute]
        public string FormName { get; set; }

        [XmlAttribute]
        public string Version { get; set; }

        [XmlAttribute]
        public string StartedBy { get; set; }

        [XmlAttribute]
        public string StartedInitial { get; set; }

        [XmlAttribute]
        public string CompletedBy { get; set; }

        [XmlAttribute]
        public string CompletedDate { get; set; }

        [XmlAttribute]
        public string LastWorkflowUser { get; set; }

        [XmlArray("Handoffs")]
        [XmlArrayItem("Handoff")]
        public List<Handoff> Handoffs { get; set; }
    }

    /// <summary>
    /// One hand-off step of a workflow. Rejected holds "true" when the step was rejected.
    /// </summary>
    public class Handoff
    {
        [XmlAttribute]
        public string id { get; set; }

        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public string AssignedTo { get; set; }

        [XmlAttribute]
        public string AssignedToInitials { get; set; }

        [XmlAttribute]
        public double AssignedDate { get; set; }

        [XmlAttribute]
        public double SubmittedDate { get; set; }

        [XmlAttribute]
        public string Rejected { get; set; }

        [XmlAttribute]
        public string WorkflowRejectionNote { get; set; }
    }
}
