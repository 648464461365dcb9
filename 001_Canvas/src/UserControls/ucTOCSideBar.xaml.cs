/*
 * Shows a form's sheets as a side list and keeps SelectedSheetIndex in step with the list's
 * selected index, where -1 means no selection. A user selection raises SelectedSheetChanged with
 * the sheet's section index and its 1-based position, then closes the TOC screen. A mouse-up
 * anywhere in the list except on scroll bar parts also closes the screen. Selections made from
 * code write SelectedSheetIndex first, so the selection handler sees no change and raises nothing.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using Canvas.CommonLibrary;
using Canvas.BusinessLayer.Model;
using Canvas.BusinessLayer.Services;
using Canvas.Common;
using Canvas.MessageServices;
using Canvas.ViewModel;

namespace Canvas.UserControls
{
    public partial class ucTOCSideBar : UserControl
    {
        public ObservableCollection<VMSheet> SheetList { get; set; }
        public int SelectedSheetIndex { get; set; }
        public event EventHandler SelectedSheetChanged;
        public ucTOCSideBar()
        {
            InitializeComponent();
            lstTOC.ItemsSource = null;
            lstTOC.SelectionChanged += lstTOC_SelectionChanged;
            lstTOC.PreviewMouseLeftButtonUp += lstTOC_PreviewMouseLeftButtonUp;
            SelectedSheetIndex = -1;
        }

        private void lstTOC_PreviewMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            object ctrl = e.OriginalSource;
            if (ctrl != null && IsOutsideScrollBar(ctrl) && AppEnvironment.GetMainWindow.IsTOCScreenOpen())
            {
                AppEnvironment.GetMainWindow.SetScreenForTOCOpen(false);
            }

        }

        private bool IsOutsideScrollBar(object clickTarget)
        {
            // The runtime types are compared exactly, so clicks on a scroll bar Thumb or
            // RepeatButton keep the TOC screen open.
            return (clickTarget.GetType() != typeof(System.Windows.Controls.Primitives.Thumb) &&
                clickTarget.GetType() != typeof(System.Windows.Controls.Primitives.RepeatButton));

        }

        void lstTOC_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // The index test skips clearing to -1 and skips selections made from code, because
            // those set SelectedSheetIndex to the new index beforehand.
            if (lstTOC.SelectedIndex >= 0 && lstTOC.SelectedIndex != SelectedSheetIndex)
            {
                VMSheet selectedSheet = lstTOC.SelectedItem as VMSheet;
                SelectedSheetIndex = lstTOC.SelectedIndex;
                // The position sent is 1-based: the third row gives SelectedIndex 2 and the value
                // 3.
                Canvas.Common.List list = new Common.List(selectedSheet.SectionIndex, lstTOC.SelectedIndex + 1);
                OnSelectedSheetChange(list);
                AppEnvironment.GetMainWindow.SetScreenForTOCOpen(false);
            }
        }

        /// <summary>
        /// Selection falls back to index 0 when currentSheet is not in the list. The list must not
        /// be empty, since the last line indexes it.
        /// </summary>
        public void UpdateList(ObservableCollection<VMSheet> list, VMSheet currentSheet)
        {
            SheetList = list;
            lstTOC.ItemsSource = SheetList;
            lstTOC.DataContext = SheetList;
            
            // SelectedSheetIndex is set before lstTOC.SelectedIndex, so the SelectionChanged this
            // causes raises no event.
            SelectedSheetIndex = 0;
            lstTOC.SelectedIndex = 0;
            int counter = -1;
            foreach (VMSheet sheet in list)
            {
                counter++;
                if (sheet == currentSheet)
                {
                    SelectedSheetIndex = counter;
                    lstTOC.SelectedIndex = counter;
                    break;
                }
            }
            // When currentSheet is absent, counter ends at Count - 1, so the last sheet is
            // scrolled to while row 0 stays selected.
            lstTOC.ScrollIntoView(list[counter]);
        }

        public void ValidateSheetConditions()
        {
            if (SelectedSheetIndex >= 0)
            {
                // Conditions are evaluated again only from the selected sheet to the end; earlier
                // sheets keep their IsConditionMet value.
                for (int index = SelectedSheetIndex; index < SheetList.Count; index++)
                {
                    var item = SheetList[index];
                    item.IsConditionMet = FormUtility.IsConditionsMet(item.ConditionList, null);
                }
            }
        }


        protected virtual void OnSelectedSheetChange(Canvas.Common.List e)
        {
            if (SelectedSheetChanged != null)
            {
                SelectedSheetChanged(this, e);
            }
        }

        internal void ResetSheetSelection()
        {
            // -1 means no selection, which makes ValidateSheetConditions and ValidateCurrentSheet
            // do nothing. SheetList must not be empty here.
            SelectedSheetIndex = -1;
            lstTOC.SelectedIndex = -1;
            lstTOC.ScrollIntoView(SheetList[0]);
        }

        internal void ValidateCurrentSheet(VMForm form)
        {
            if (SelectedSheetIndex >= 0 && SheetList.Count > SelectedSheetIndex)
            {
                VMSheet curSheet = SheetList[SelectedSheetIndex];
                string msgs = FormUtility.ValidateSheet(curSheet, form,true);
                // An empty message string means the sheet passed, and no box is shown.
                if (msgs.Length > 0)
                {
                    MessageService.ShowMessage("Validation", msgs, ExMsgStyling.Default, null, MessageBoxSize.Medium, null);
                }
            }
        }

        public void UpdateSelectedSheet(long sheetID)
        {
            // The loop does not stop at a match, so with duplicate IDs the last matching sheet is
            // selected; with no match the selection stays as it was.
            for (int i = 0; i < SheetList.Count; i++)
            {
                if (SheetList[i].SheetID == sheetID)
                {
                    SelectedSheetIndex = i;
                    lstTOC.SelectedIndex = i;
                    lstTOC.ScrollIntoView(SheetList[i]);
                }
            }
        }
    }
}
