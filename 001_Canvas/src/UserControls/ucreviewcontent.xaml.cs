/*
 * Lists a sheet's review rows in an items control, picking an item template by sheet type, and
 * builds nested review controls the first time a row's expander opens. The constructor must set
 * the sheet before choosing the template, since the array template reads the sheet's first entry.
 * On first expansion, the handler finds the sheet's multi-section in the form and gathers, for
 * each visible entry whose conditions hold for the row's first field response, that entry's
 * response values. It then adds one child control, a level deeper and sharing the form, per sheet
 * whose condition is met.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Canvas.BusinessLayer.Model;
using Canvas.BusinessLayer.Services;
using Canvas.Common.Enumeration;
using Canvas.CommonLibrary;

namespace Canvas.UserControls
{
    /// <summary>
    /// Interaction logic for ucReviewContent.xaml
    /// </summary>
    public partial class ucReviewContent : UserControl
    {
        # region Properties
        /// <summary>
        /// Backing field for CurrentSheet.
        /// </summary>
        VMSheet sheet = null;
        public List<ReviewContentModel> ReviewContentList { get; set; }
        public VMSheet CurrentSheet
        {
            set
            {
                sheet = value;
            }
            get
            {
                return sheet;
            }
        }
    
        #endregion
       /// <summary>
       /// Holds the most recently expanded expander; each expansion overwrites it.
       /// </summary>
       Expander exp;
       VMForm currentForm = null;
        #region Construtors
       /// <summary>
       /// Nesting depth: child controls get level + 1, and the value is also stored in Tag.
       /// </summary>
       int level = 0;
        public ucReviewContent()
        {
            InitializeComponent();
        }

        public ucReviewContent(List<ReviewContentModel> reviewContent, VMSheet currentSheet,int lvl, VMForm form = null)
        {
            InitializeComponent();
            level = lvl;
            CurrentSheet = currentSheet;
            // CurrentSheet is dereferenced here, so a null sheet throws before the null check
            // inside ApplyReleventDataTemplate is reached.
            tbSheetName.Text = CurrentSheet.Name;
            ReviewContentList = reviewContent;
            this.DataContext = ReviewContentList;
            icFields.ItemsSource = ReviewContentList;
          
            ApplyReleventDataTemplate(CurrentSheet.Type);
            this.Tag = level;

            // Without a form argument, this falls back to FormManager.UserForm; nested controls
            // pass their parent's form, so a whole tree resolves sections against the same form.
            currentForm = form != null ? form : FormManager.UserForm;
        }

      

        #endregion

        #region Datatempate operations

        private void ApplyReleventDataTemplate(SHEET_TYPE sheetType)
        {
            if (CurrentSheet != null)
            {
                DataTemplate dataTemplate;
                // Only ARRAY sheets use the loop template; every other sheet type uses the normal
                // one.
                switch (sheetType)
                {
                    case SHEET_TYPE.ARRAY:
                        dataTemplate = GetALDataTemplate();
                        break;
                    default:
                        dataTemplate = GetNormalSheetDataTemplate();
                        break;
                        
                }
                // If the resource is not a DataTemplate, the cast gives null and the current
                // ItemTemplate is kept.
                if (dataTemplate != null) { icFields.ItemTemplate = dataTemplate; }
            }

        }

        private DataTemplate GetNormalSheetDataTemplate()
        {
            DataTemplate dataTemplate = icFields.FindResource("dtNormalSheet") as DataTemplate;
            // Hidden keeps the label's layout space, unlike Collapsed.
            tbLoopFieldLabel.Visibility = System.Windows.Visibility.Hidden;
            return dataTemplate;
        }

        private DataTemplate GetALDataTemplate()
        {
            DataTemplate dataTemplate = icFields.FindResource("dtLoopSheet") as DataTemplate;
            tbLoopFieldLabel.Visibility = System.Windows.Visibility.Visible;
            //Set Matrix label.
            VMEntry loopSheetEntry = CurrentSheet.EntryList[0];

            // The loop label comes from the sheet's first entry, looked up again by its ID; an
            // empty EntryList throws here.
            tbLoopFieldLabel.Text = VMEntry.GetEntryByID(loopSheetEntry.ID).DisplayLabel;

            return dataTemplate;
        }

        #endregion


        #region Expander
        private void expControl_Expanded(object sender, RoutedEventArgs e)
        {
            StackPanel sp = new StackPanel();
            sp.Orientation = Orientation.Vertical;

            ReviewContentModel rc = (sender as FrameworkElement).DataContext as ReviewContentModel;
            exp = sender as Expander;
            // The null-content check means nested controls are built only once; later expansions
            // reuse the existing panel.
            if (exp != null && exp.Content == null)
            {
                VMSection multiSection = FormManager.GetSectionByID(currentForm, CurrentSheet.MultiSectionID);
                if (multiSection != null)
                {
                    foreach (VMSheet sheet in multiSection.SheetList)
                    {
                        if (sheet.IsConditionMet)
                        {
                            List<List<ResponseDataViewModel>> loopResponseData = new List<List<ResponseDataViewModel>>();
                            foreach (VMEntry loopEntry in sheet.EntryList)
                            {
                                // The row's first field response is the key value for both the
                                // condition check and the response lookup.
                                if (loopEntry.IsVisible && FormUtility.IsConditionsMet(loopEntry.ConditionList, rc.FieldResponseData[0]) == true)
                                {
                                    List<ResponseDataViewModel> rsdList = ResponseManager.CurrentResponse.GetResponseValuesForEntryKeyValue(loopEntry.ID, rc.FieldResponseData[0]);
                                    // Entries with no responses are skipped, so loopResponseData
                                    // can hold fewer lists than there are entries.
                                    if (rsdList != null && rsdList.Count > 0)
                                        loopResponseData.Add(rsdList);
                                }
                            }

                            var nestedContent = Canvas.Extensions.UI_Common.CreateReviewContentObject(loopResponseData, sheet);
                            var ctrl = new ucReviewContent(nestedContent,sheet,level+1,currentForm);
                            // The padding indents the child by 60 on both sides, and the -25 top
                            // margin pulls it up under the expander header.
                            ctrl.Padding = new Thickness(60, 0, 60, 20);
                            ctrl.Margin = new Thickness(0, -25, 0, 0);
                            sp.Children.Add(ctrl);
                        }
                    }
                }

                // The panel is assigned even when no multi-section is found, so an empty expander
                // is not rebuilt later.
                exp.Content = sp;
                // This stops the routed Expanded event from reaching expanders in the enclosing
                // controls, but only on the building pass.
                e.Handled=true;
            }
        }

        private void expControl_MouseLeftButtonUp_1(object sender, MouseButtonEventArgs e)
        {
            Expander exp = sender as Expander;
            if (exp != null)
            {
                // Opening the expander here raises Expanded, which runs the lazy build above.
                exp.IsExpanded = !exp.IsExpanded;
            }
            e.Handled = true;
        }
        #endregion
    }
}
