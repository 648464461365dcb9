using System;
using System.Collections.Generic;
using System.Data;
using CanvasDAL;

namespace Canvas.BusinessLayer.Model
{
    /// <summary>
    /// A department a submission of a form can be sent to (one Department row).
    /// </summary>
    public class VMDepartment
    {
        public VMDepartment(long departmentID, string departmentName)
        {
            DepartmentID = departmentID;
            DepartmentName = departmentName;
        }

        public long DepartmentID { get; set; }

        public string DepartmentName { get; set; }

        /// <summary>
        /// The departments of one form, ordered by name.
        /// </summary>
        public static List<VMDepartment> FetchAll(long formID)
        {
            List<VMDepartment> departments = new List<VMDepartment>();
            foreach (DataRow row in TblDepartment.FetchByFormID(formID).Rows)
            {
                departments.Add(new VMDepartment(Convert.ToInt64(row["DeptID"]), Convert.ToString(row["DeptName"])));
            }
            return departments;
        }

        /// <summary>
        /// Writes the department row for the given form.
        /// </summary>
        public int Save(long formID)
        {
            return TblDepartment.SaveDepartment(formID, DepartmentID, DepartmentName);
        }

        public override string ToString()
        {
            return DepartmentName;
        }
    }
}
