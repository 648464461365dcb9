/*
 * Sets the main toolbar's workflow flag and its tab-bar buttons from the current sheet, the
 * handoff and ResponseManager's current response. The sheet type picks which button set is
 * applied, and that set is passed along with the sheet's editable flag.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using static Canvas.Common.ApplicationEnums;
using Canvas.Common.Enumeration;
using Canvas.BusinessLayer.Model;


namespace Canvas.CommonLibrary
{
    public class CanvasWindowExtendedClass
    {
        #region - PUBLIC METHODS -

        /// <summary>
        /// Updates window toolbar buttons
        /// </summary>
        /// <param name="sheet">Current Sheet</param>
        /// <param name="handoff">Current workflow handoff</param>
        /// <param name="ucToolBar">ToolBar User Control</param>
        public static void UpdateToolBar(VMSheet sheet, VMHandOff handoff, Canvas.UserControls.ucMainToolBar ucToolBar)
        {
            if (ucToolBar != null)
            {
                // When there is no sheet, or a handoff is in progress, the sheet is treated as
                // SHEET_TYPE.NULL, so only the None button set is applied.
                SHEET_TYPE type = sheet != null && handoff == null ? sheet.Type : SHEET_TYPE.NULL;
                // With no sheet the toolbar counts as editable. With a sheet but no current
                // response it does not. Otherwise the current response decides for that sheet ID.
                bool isEditable = sheet != null ? BusinessLayer.Services.ResponseManager.CurrentResponse != null ? BusinessLayer.Services.ResponseManager.CurrentResponse.SheetEditable(sheet.SheetID) : false : true;

                // Workflow is enabled when the current response has a handoff ID above zero or its
                // handoff-rejected flag equals 1.
                ucToolBar.IsWorkFlowEnabled = BusinessLayer.Services.ResponseManager.CurrentResponse != null &&
                    (BusinessLayer.Services.ResponseManager.CurrentResponse.ResponseHandOffID > 0 || BusinessLayer.Services.ResponseManager.CurrentResponse.ResponseHandOffRejected == 1);


                switch (type)
                {
                    case SHEET_TYPE.CALCULATION:
                    case SHEET_TYPE.INFORMATION:
                        ucToolBar.SetTabBarButtonVisibility(ToolBarButtonsVisibility.NextButton, isEditable);
                        break;
                    case SHEET_TYPE.LOOP:
                        ucToolBar.SetTabBarButtonVisibility(ToolBarButtonsVisibility.None, isEditable);
                        break;
                    // Gauge sheets, and any type not listed in this switch, leave the buttons
                    // unchanged.
                    case SHEET_TYPE.GAUGE:
                        break;
                    case SHEET_TYPE.NULL:
                        ucToolBar.SetTabBarButtonVisibility(ToolBarButtonsVisibility.None, isEditable);
                        break;
                }
            }
        }

        #endregion - PUBLIC METHODS -
    }
}
