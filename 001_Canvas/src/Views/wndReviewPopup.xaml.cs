/*
 * Builds a review of the answers given so far on a form, with one review content control per sheet
 * whose conditions are met. When the window loads, it clears the items panel and walks the form's
 * default-type sections up to the current section index. For each such sheet it gathers the
 * response lists of the visible, condition-met entries, then turns them into review content.
 * Answers come from ResponseManager.CurrentResponse when it is set, otherwise from the
 * ResponseViewModel property. The form defaults to the shared user form when none is passed.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Canvas.BusinessLayer.Model;
using Canvas.Common.Enumeration;
using Canvas.UserControls;
using Canvas.Common;
using Canvas.BusinessLayer.Services;
using Canvas.Extensions;

namespace Canvas.Views
{
    /// <summary>
    /// Interaction logic for wndReviewPopup.xaml
    /// </summary>
    public partial class wndReviewPopup : Window
    {
        VMForm currentFormObject;
        /// <summary>
        /// Section and sheet indices that mark how far into the form the review reaches.
        /// </summary>
        int _currentSectionIndex = 0;
        int _currentSheetIndex = 0;

        public ResponseViewModel ResponseViewModel { get; set; }

        public wndReviewPopup(int currentSectionIndex, int currentSheetIndex, VMForm form = null, ResponseViewModel responseViewModel=null)
        {
            this.InitializeComponent();
            this.Loaded += new RoutedEventHandler(wndReviewPopup_Loaded);
            this._currentSectionIndex = currentSectionIndex;
            this._currentSheetIndex = currentSheetIndex;
            // A null form argument falls back to the shared FormManager.UserForm.
            currentFormObject = form != null ? form : CommonLibrary.FormManager.UserForm;
            this.ResponseViewModel =responseViewModel;
        }

        private void wndReviewPopup_Loaded(object sender, RoutedEventArgs e)
        {   
            // The panel is emptied first so that it only holds the controls built in this pass.
            items.Children.Clear();
            PopulateReviewContentObject();
        }

        private void PopulateReviewContentObject()
        {
            VMSheet vmSheet = null;
            List<List<ResponseDataViewModel>> entryResponses = null;
            foreach (var section in currentFormObject.SectionList)
            {
                // Only DEFAULT sections are reviewed. For example, with _currentSectionIndex 2,
                // sections 0, 1 and 2 are walked and section 3 is skipped.
                if (section.Type == Canvas.Common.Enumeration.SECTION_TYPE.DEFAULT && section.SecIndex <= _currentSectionIndex)
                {
                    foreach (var sheet in section.SheetList)
                    {
                        // The result is written back onto the sheet's IsConditionMet, so other
                        // code sharing this form object sees the updated value.
                        sheet.IsConditionMet = Canvas.BusinessLayer.Services.FormUtility.IsConditionsMet(sheet.ConditionList);

                        if (sheet.IsConditionMet)
                        {
                            // A fresh list for each sheet keeps one sheet's answers from carrying
                            // into the next.
                            entryResponses = new List<List<ResponseDataViewModel>>();
                            vmSheet = sheet;
                            // Sheets past the current sheet of the current section are still passed
                            // on, but with no answers; earlier sections show all their answers.
                            if (section.SecIndex < _currentSectionIndex || sheet.SheetIndex <= _currentSheetIndex)
                            {
                                foreach (VMEntry entry in sheet.EntryList)
                                {

                                    if (entry.IsVisible && Canvas.BusinessLayer.Services.FormUtility.IsConditionsMet(entry.ConditionList))
                                    {
                                        List<ResponseDataViewModel> responseList = null;
                                        // CurrentResponse takes priority over the
                                        // ResponseViewModel property; when both are null, no
                                        // answers are collected.
                                        if (ResponseManager.CurrentResponse != null)
                                        {
                                            responseList = ResponseManager.CurrentResponse.GetResponseValuesForEntryKeyValue(entry.ID);
                                        }
                                        else if (this.ResponseViewModel != null)
                                        {
                                            responseList = this.ResponseViewModel.GetResponseValuesForEntryKeyValue(entry.ID);
                                        }
                                        // Entries whose lookup returns null or an empty list are
                                        // left out of the sheet's answers.
                                        if (responseList != null && responseList.Count> 0)
                                        {
                                            entryResponses.Add(responseList);
                                        }
                                    }
                                }
                            }

                            // The sheet is passed even when it has no collected answers, and a
                            // control is added only when the builder returns a non-null list.
                            List<ReviewContentModel> reviewContentObject = UI_Common.CreateReviewContentObject(entryResponses, vmSheet);
                            if (reviewContentObject != null)
                            {
                                ucReviewContent review = new ucReviewContent(reviewContentObject, vmSheet,0,currentFormObject);
                                items.Children.Add(review);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets the field value to "Captured" when the current response holds data with a content
        /// GUID for the entry. The data is looked up by entry ID and the parent entry ID as text.
        /// Unlike the loop above, this method reads CurrentResponse without a null check, so a
        /// response must be set before it is called.
        /// </summary>
        private static void PopulatePictureContent(VMEntry vmEntry, ReviewContentModel oReviewContentModel)
        {
            ResponseDataViewModel respData = ResponseManager.CurrentResponse.GetResponseObjectForEntryID(vmEntry.ID, vmEntry.ParentEntryID.ToString());
            if (respData != null && !string.IsNullOrEmpty(respData.RespDataContentGUID))
            {
                oReviewContentModel.FieldValue = "Captured";
            }
        }

        private void btnClose_Click_1(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
