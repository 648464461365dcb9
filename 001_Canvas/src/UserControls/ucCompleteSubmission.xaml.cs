/*
 * Builds the options panel shown when a form response is completed. It covers syncing, showing a
 * PDF, emailing a copy to the user, emailing copies to others, choosing the respondent department
 * and, when a handoff is passed in, choosing the handoff recipient. The constructor reads saved
 * preferences from AppEnvironment and form rules from FormManager.UserForm, decides which sections
 * are visible, and writes the effective choices into shared FormManager flags. The checkbox
 * handlers later update those flags and save each preference through VMSettings.Save under a named
 * key. Email addresses move from the response data into FormManager.EmailList and the multi-select
 * control, and GetEmailList reads them back for the caller.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Canvas.DataTypes;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Canvas.CommonLibrary;
using Common = Canvas.Common;
using Canvas.Common;
using Canvas.Common.Enumeration;
using Canvas.BusinessLayer.Model;
using Canvas.BusinessLayer;
using Canvas.BusinessLayer.Services;

namespace Canvas.UserControls
{	
	/// <summary>
	/// The Canvas Complete Submission control container.
	/// This is the container housing all the submission option
	/// such as Handoff to, Submit to and other optional settings
	/// </summary>
	public partial class ucCompleteSubmission : UserControl
	{
		/// <summary>
		/// Registers a bubbling routed event named "Click" owned by this control. btnSync_Click
		/// raises it, so a parent element can react to the sync button through the SyncClick
		/// wrapper below.
		/// </summary>
		public static RoutedEvent SyncClickEvent = EventManager.RegisterRoutedEvent(
			"Click", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ucCompleteSubmission));

		/// <summary>
		/// CLR event wrapper over SyncClickEvent, so handlers can be attached from code or XAML.
		/// </summary>
		public event RoutedEventHandler SyncClick
		{
			add { AddHandler(SyncClickEvent, value); }
			remove { RemoveHandler(SyncClickEvent, value); }
		}

		/// <summary>
		/// Set by WorkFlowHandOffSettings when the handoff email entry is not an HTML_SELECT.
		/// GetEmailList then returns the single address from txtEmailNonValueList instead of
		/// reading the multi-select control.
		/// </summary>
		private bool _isNonValueListBasedEmail;
		/// <summary>
		/// Stays null unless a handoff is passed to the constructor. A non-null value suppresses
		/// both the email-to-others section and the receive-copy section.
		/// </summary>
		private VMHandOff _currentHandOff;
		/// <summary>
		/// Backing collection assigned to emailListControl.SelectedList. UpdateEmailList clears and
		/// refills it from FormManager.EmailList.
		/// </summary>
		ObservableCollection<EmaiListData> m_SelectedData = new ObservableCollection<EmaiListData>();

		/// <summary>
		/// Gets whether this control was initialised with a handoff.
		/// </summary>
		public bool IsCompleteSubmissionInitialiseWithHandoff
		{
			get { return _currentHandOff != null; }
		}

		/// <summary>
		/// Constructor: Default Canvas Complete Submission control container
		/// </summary>
		public ucCompleteSubmission(VMHandOff handoff = null)
		{
			// Must run first, because every later step reads or changes elements declared in the
			// XAML.
			this.InitializeComponent();

            txtUnassigned.Visibility = Visibility.Collapsed;

			// Handoff setup runs before the email section, because that section checks
			// _currentHandOff to decide whether to show itself.
			if (handoff != null)
			{
                WorkFlowHandOffSettings(handoff);
			}

			//--------------------------------------
			//----- CHECK SYNC OPTION HERE
			//--------------------------------------
		    chkSync.IsChecked = AppEnvironment.SyncOnComplete;
            //If the App will be restarted, do NOT auto Sync. Issue will wipe out Forms on Restart
		    HideSyncOptionIfRestartApp();

			//--------------------------------------
			//----- SHOW PDF OPTION ONLY ON UPLOAD
			//--------------------------------------
			chkShowPDF.IsChecked = AppEnvironment.PDFOnComplete;
			// The optional sections all start collapsed, and later checks make each one visible
			// only when its conditions hold. Companion labels copy the checkbox visibility, so a
			// label and its checkbox always show or hide together.
			chkShowPDF.Visibility = Visibility.Collapsed;
			lbl3.Visibility = Visibility.Collapsed;
			txtShowPdf.Visibility = chkShowPDF.Visibility;

			//--------------------------------------
			//----- RECEIVE EMAIL COPY
			//--------------------------------------
			chkEmail.IsChecked = AppEnvironment.EmailMeOnComplete;
			chkEmail.Visibility = Visibility.Collapsed;
			spnlEmail.Visibility = Visibility.Collapsed;
			lbl2.Visibility = chkEmail.Visibility;
			txtEmail.Visibility = chkEmail.Visibility;


			//--------------------------------------
			//----- SEND EMAIL TO OTHER
			//--------------------------------------
			this.tbEmailCopyToOthers.Visibility = Visibility.Collapsed;
			this.emailListControl.Visibility = Visibility.Collapsed;

			// Email options appear only outside HIPAA mode and only when this control is not
			// handling a handoff.
			if (!AppEnvironment.HIPAA && _currentHandOff == null)
			{
				// With RESPONDENT_EMAIL the user may add other recipients. The available list is
				// left empty, so new entries come from typed text through the create delegate. The
				// selected list is pre-filled by UpdateEmailList from the email answers in the
				// response.
				if (FormManager.UserForm.EmailOption == FOR_EMAIL_OPTIONS.RESPONDENT_EMAIL)
				{
					this.tbEmailCopyToOthers.Visibility = Visibility.Visible;
					this.emailListControl.Visibility = Visibility.Visible;
					this.emailListControl.AvailableList = new ObservableCollection<EmaiListData>();
					this.emailListControl.SelectedList = m_SelectedData;
					this.emailListControl.m_createObjectDelegate += new MultiSelectTextBox.CreateObjectDelegate(
									emailListControl_m_createObjectDelegate);
					this.emailListControl.ItemCreated += new RoutedEventHandler(emailListControl_ItemCreated);
					UpdateEmailList();
				}

				//--------------------------------------
				//----- RECEIVE EMAIL COPY
				//--------------------------------------
				if (FormManager.UserForm.EmailOption != FOR_EMAIL_OPTIONS.NO_EMAIL)
				{
					// Any email option other than NO_EMAIL offers the checkbox for the user to
					// receive a copy.
					spnlEmail.Visibility = Visibility.Visible;
					chkEmail.Visibility = Visibility.Visible;
					lbl2.Visibility = chkEmail.Visibility;
					txtEmail.Visibility = chkEmail.Visibility;
				}
			}

			//--------------------------------------
			//----- SYNC SUBMISSION
			//--------------------------------------
			if ((bool)chkSync.IsChecked && AllowShowPDF() && !AppEnvironment.ReStartApp)
			{
				// The PDF option appears only when all three hold: sync is ticked, the form's
				// access allows upload (AllowShowPDF), and the app is not about to restart.
				this.chkShowPDF.Visibility = Visibility.Visible;
				this.txtShowPdf.Visibility = chkShowPDF.Visibility;
				lbl3.Visibility = Visibility.Visible;
			}

			//--------------------------------------
			//----- SYNC
			//--------------------------------------
			FormManager.IsShowPDF = (chkShowPDF.Visibility == Visibility.Visible ? (bool)chkShowPDF.IsChecked : false);
			// Each FormManager flag takes its checkbox value only while that checkbox's panel is
			// visible, so a hidden option always yields false. For example, a saved sync
			// preference of true with ReStartApp set collapses spnlSync and gives IsSyncSubmission
			// false.
			FormManager.IsSyncSubmission = (spnlSync.Visibility == Visibility.Visible ? (bool)chkSync.IsChecked : false);
			FormManager.IsEmailCopy = (spnlEmail.Visibility == Visibility.Visible && (bool)chkEmail.IsChecked);

			//--------------------------------------
			//----- RESPONDENT DEPARTMENT
			//--------------------------------------
			txtDepartment.Visibility = Visibility.Collapsed;
			cbDepartment.Visibility = Visibility.Collapsed;
			// The department section is built only when the form defines at least one department.
			if (FormManager.UserForm.DepartmentList != null && FormManager.UserForm.DepartmentList.Count > 0)
			{
				cbDepartment.ItemsSource = FormManager.UserForm.DepartmentList;
				// Index 0 is the default. The loop then moves the selection to the department
				// matching the response's saved ResponseDeptID: a saved ID of 7 found at position
				// 2 gives SelectedIndex 2, and no match leaves index 0.
				cbDepartment.SelectedIndex = 0;
                if (ResponseManager.CurrentResponse.ResponseDeptID > 0)
                {
                    foreach (VMDepartment dept in FormManager.UserForm.DepartmentList)
                    {
                        if (dept.DepartmentID == ResponseManager.CurrentResponse.ResponseDeptID)
                        {
                            cbDepartment.SelectedIndex = FormManager.UserForm.DepartmentList.IndexOf(dept);
                            break;
                        }
                    }
                }
				
				// The handler is attached only after the initial selection, so those assignments
				// do not trigger it. The next line writes the chosen department into the response
				// directly.
				cbDepartment.SelectionChanged += new SelectionChangedEventHandler(ddlDepartment_SelectionChanged);
				// Without a saved match, this stores the first department's ID in the response
				// even when the combo stays hidden.
				ResponseManager.CurrentResponse.ResponseDeptID = int.Parse(cbDepartment.SelectedValue.ToString());

				if (FormManager.UserForm.DepartmentList.Count < 2)
				{
					// With a single department, row 4 of grdMain is given zero height.
					grdMain.RowDefinitions[4].Height = new GridLength(0);
				}

				// The combo is shown only when there are two or more choices, the response has no
				// handoff ID, and the form is not being edited as admin. Otherwise the department
				// is set without asking the user.
				if (FormManager.UserForm.DepartmentList.Count > 1 && ResponseManager.CurrentResponse.ResponseHandOffID <= 0 && !Helper.IsAdminEdit())
				{
					txtDepartment.Visibility = Visibility.Visible;
					cbDepartment.Visibility = Visibility.Visible;
				}
			}
		}

        /// <summary>
        /// Once spnlSync is collapsed, the constructor's IsSyncSubmission calculation yields false
        /// whatever preference was saved.
        /// </summary>
        private void HideSyncOptionIfRestartApp()
        {
            if (AppEnvironment.ReStartApp)
            {
                spnlSync.Visibility = Visibility.Collapsed;
            }
        }

		/// <summary>
		/// Allows the show PDF option
		/// </summary>
		/// <returns></returns>
		private bool AllowShowPDF()
		{

			// True only for EditAndUpload or UploadOnly access. With any other access the PDF
			// option stays hidden.
			return (FormManager.UserForm.FormEditable == FormEditAccess.EditAndUpload) ||
				   (FormManager.UserForm.FormEditable == FormEditAccess.UploadOnly);
		}

		/// <summary>
		/// Updates the email list
		/// </summary>
		public void UpdateEmailList()
		{
			// Merges the response's displayed email answers into the shared FormManager.EmailList,
			// skipping addresses already present. It then rebuilds the selected list from the
			// merged result. For example, EmailList {a} merged with answers {a, b} becomes {a, b},
			// and both show as selected.
			ArrayList emailEntryValueList = GetResponseEmailList();

			foreach (string emailEntryValue in emailEntryValueList)
			{
				if (!FormManager.EmailList.Contains(emailEntryValue))
				{
					FormManager.EmailList.Add(emailEntryValue);
				}
			}

			if (emailListControl.SelectedList != null)
			{
				emailListControl.SelectedList.Clear();
				foreach (string email in FormManager.EmailList)
				{
					this.emailListControl.SelectedList.Add(new EmaiListData(email));
				}
			}
		}

		/// <summary>
		/// Get the list of email list to send to 
		/// </summary>
		/// <returns></returns>
		public ArrayList GetEmailList()
		{
			// The result depends on _isNonValueListBasedEmail. In the normal case it holds the
			// addresses from the multi-select control. In the free-text handoff case it holds the
			// single typed address.
			ArrayList selectedEmailList = new ArrayList();
			if (!_isNonValueListBasedEmail)
			{
				List<EmaiListData> ContactsList = new List<EmaiListData>();
				if (emailListControl.SelectedList != null && emailListControl.SelectedList.Count > 0)
				{
					foreach (EmaiListData item in this.emailListControl.SelectedList)
					{
						ContactsList.Add(item);
					}
				}

				// Text still in the search box that has not become an item is included if it
				// passes EmailValidationRule, and is dropped without notice otherwise. Because it
				// is added first, it heads the returned list.
				if (this.emailListControl.m_searchTextBox.Text.Trim().Length > 0 &&
					new EmailValidationRule().Validate(this.emailListControl.m_searchTextBox.Text.Trim(), System.Globalization.CultureInfo.InvariantCulture) == ValidationResult.ValidResult)
				{
					selectedEmailList.Add(this.emailListControl.m_searchTextBox.Text.Trim());
				}
				// The shared FormManager.EmailList is replaced with an empty list here. The
				// returned ArrayList is built separately from the copied contacts.
				FormManager.EmailList = new ArrayList();
				foreach (EmaiListData item in ContactsList)
				{
					selectedEmailList.Add(item.DisplayText);
				}
			}
			else
			{
				// Returns the trimmed contents of the text box. It also makes that address the
				// combo's only item, with index 0 and ActualValue "0", and selects it.
				selectedEmailList.Add(txtEmailNonValueList.Text.Trim());

				this.cbHandoffEmails.ValueListItemCollection = new ObservableCollection<Canvas.BusinessLayer.Services.ReferenceDataManager.IndexedDataValue>();
				this.cbHandoffEmails.ValueListItemCollection.Add(
                    new Canvas.BusinessLayer.Services.ReferenceDataManager.IndexedDataValue(0, txtEmailNonValueList.Text.Trim())
                { ActualValue = "0" });
				this.cbHandoffEmails.SelectedIndex = 0;
			}
			return selectedEmailList;
		}

		/// <summary>
		/// Gets the response email list.
		/// </summary>
		/// <returns></returns>
		private ArrayList GetResponseEmailList()
		{
			// Keeps only EMAIL entries with RespDataDisplayed equal to 1 and a non-empty value, in
			// the order of ResponseDataList.
			ArrayList responseEmailList = new ArrayList();

			foreach (ResponseDataViewModel response in ResponseManager.CurrentResponse.ResponseDataList)
			{
				if (response.RespDataEntryType == ENTRY_TYPE.EMAIL && response.RespDataDisplayed == 1)
				{
					if (response.RespDataValue.Length > 0)
					{
						responseEmailList.Add(response.RespDataValue);
					}
				}
			}
			return responseEmailList;
		}

		/// <summary>
		/// Workflows the hand off settings.
		/// </summary>
		/// <param name="handoff">The handoff.</param>
        private void WorkFlowHandOffSettings(VMHandOff handoff)
        {
            // Recipients come from the handoff's own ListOfEmails when it has any. Otherwise they
            // come from the response's answer to the handoff's email entry. When neither applies,
            // the combo stays visible with no items.
            _currentHandOff = handoff;
            tbHeading.Text = $"Handoff Submission: {_currentHandOff.StateName}";
            this.cbHandoffEmails.Visibility = Visibility.Visible;
            this.tbHandoffTo.Visibility = Visibility.Visible;

            if (_currentHandOff.ListOfEmails != null && _currentHandOff.ListOfEmails.Count > 0)
            {
                // An explicit handoff list is converted directly, and its first address is
                // preselected.
                cbHandoffEmails.ValueListItemCollection = GetEmailList(_currentHandOff.ListOfEmails);
                cbHandoffEmails.SelectedIndex = 0;
            }
            else if (_currentHandOff.EmailEntryID > 0 && ResponseManager.CurrentResponse != null)
            {
                // The candidate addresses are gathered in targetEmail first and then wrapped as
                // VMHandOffEmail, so both entry kinds share the display logic further down.
                List<VMHandOffEmail> emailList = new List<VMHandOffEmail>();
                List<string> targetEmail = new List<string>();

                VMEntry entry = FormManager.UserForm.GetEntryDefinition(_currentHandOff.EmailEntryID);

                // For a select entry every choice is a candidate: the entry's own value list when
                // ListID is 0 or less, otherwise the reference-data values with blank ones
                // skipped.
                if (entry.Type == ENTRY_TYPE.HTML_SELECT)
                {
                    if (entry.ListID <= 0)
                    {
                        foreach (VMEntryValue value in entry.ValueList)
                        {
                            targetEmail.Add(value.Value);
                        }
                    }
                    else
                    {
                        List<Canvas.BusinessLayer.Services.ReferenceDataManager.IndexedDataValue> listData = ReferenceDataManager.GetReferenceDataValues(entry, null, true, "");
                        foreach (var item in listData)
                        {
                            if (!string.IsNullOrEmpty(item.Value.Trim()))
                            {
                                targetEmail.Add(item.Value);
                            }
                        }
                    }

                }
                else
                {
                    // Any other entry type is treated as free text. The response's answer becomes
                    // the only candidate, and only if it passes EmailAddressCheck.
                    _isNonValueListBasedEmail = true;
                    var email = ResponseManager.CurrentResponse.GetResponseValueForEntryID(entry.ID, null, false);
                    if (Validations.EmailAddressCheck(email))
                    {
                        targetEmail.Add(email);
                    }
                }

                foreach (string address in targetEmail)
                {
                    // The address serves as both the email and the display name. UserID is not set
                    // here, so GetEmailList stores whatever value it holds as ActualValue.
                    emailList.Add(new VMHandOffEmail() { EmailAddress = address, EmailName = address });
                }

                if (_isNonValueListBasedEmail)
                {
                    // Free-text case: a valid address is shown in an editable text box in place of
                    // the combo. Without one, the unassigned notice appears and the "handoff to"
                    // label is hidden.
                    if (emailList != null && emailList.Count > 0 && !string.IsNullOrEmpty(emailList[0].EmailAddress))
                    {
                        txtUnassigned.Visibility = Visibility.Collapsed;
                        this.cbHandoffEmails.Visibility = Visibility.Collapsed;
                        txtEmailNonValueList.Text = emailList[0].EmailAddress;
                        txtEmailNonValueList.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        txtUnassigned.Visibility = Visibility.Visible;
                        this.cbHandoffEmails.Visibility = Visibility.Collapsed;
                        this.tbHandoffTo.Visibility = Visibility.Collapsed;
                    }
                }

                else
                {
                    txtEmailNonValueList.Visibility = Visibility.Collapsed;
                    // Select case: a non-empty candidate list fills the combo and preselects the
                    // first address, while an empty one shows the unassigned notice instead.
                    cbHandoffEmails.ValueListItemCollection = GetEmailList(emailList);
                    if (cbHandoffEmails.ValueListItemCollection.Count > 0)
                    {
                        this.cbHandoffEmails.Visibility = Visibility.Visible;
                        cbHandoffEmails.SelectedIndex = 0;
                        txtUnassigned.Visibility = Visibility.Collapsed;
                        this.tbHandoffTo.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        txtUnassigned.Visibility = Visibility.Visible;
                        this.cbHandoffEmails.Visibility = Visibility.Collapsed;
                        this.tbHandoffTo.Visibility = Visibility.Collapsed;
                    }
                }
            }
        }

		/// <summary>
		/// Gets the email list.
		/// Return the Workflow email settings to combo box as data source
		/// </summary>
		/// <param name="list">The list.</param>
		/// <returns></returns>
		private ObservableCollection<Canvas.BusinessLayer.Services.ReferenceDataManager.IndexedDataValue> GetEmailList(List<VMHandOffEmail> list)
		{
			// Converts handoff emails into combo items, with Value set to the address, the index
			// set to the position counted from 0, and ActualValue set to the UserID as a string.
			// For example, [x, y] becomes (0, x) and (1, y). A null list returns null, and an
			// empty list returns an empty collection.
			ObservableCollection<Canvas.BusinessLayer.Services.ReferenceDataManager.IndexedDataValue> dropDownItems = null;

			int index = 0;
			if (list != null)
			{
				Canvas.BusinessLayer.Services.ReferenceDataManager.IndexedDataValue indexedValue = null;
				dropDownItems = new ObservableCollection< Canvas.BusinessLayer.Services.ReferenceDataManager.IndexedDataValue>();
				foreach (var item in list)
				{
					indexedValue = new Canvas.BusinessLayer.Services.ReferenceDataManager.IndexedDataValue(index++, item.EmailAddress);
					indexedValue.ActualValue = item.UserID.ToString();
					dropDownItems.Add(indexedValue);
				}
			}
			return dropDownItems;
		}

		/// <summary>
		/// Handles the SelectionChanged event of the ddlDepartment control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.Windows.Controls.SelectionChangedEventArgs"/> instance containing the event data.</param>
		private void ddlDepartment_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Keeps the response's department ID in step with the user's choice in the combo.
			ResponseManager.CurrentResponse.ResponseDeptID = int.Parse(cbDepartment.SelectedValue.ToString());
		}

		/// <summary>
		/// Handles the ItemCreated event of the emailListControl control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
		void emailListControl_ItemCreated(object sender, RoutedEventArgs e)
		{
		}

		/// <summary>
		/// Creates a new email list item for the entered text.
		/// </summary>
		/// <param name="displayName">The entered text.</param>
		/// <returns></returns>
		private object emailListControl_m_createObjectDelegate(string displayName)
		{
			// Called by the multi-select control to turn typed text into a list item. No
			// validation happens at this point.
			return new EmaiListData(displayName);
		}

		/// <summary>
		/// Handles the Click event of the btnSync control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
		private void btnSync_Click(System.Object sender, System.Windows.RoutedEventArgs e)
		{
			// Raises SyncClickEvent from this control, so it bubbles up to any SyncClick handler
			// on an ancestor.
			this.RaiseEvent(new RoutedEventArgs(SyncClickEvent));
		}

		private void chkSync_Checked(object sender, System.Windows.RoutedEventArgs e)
		{
            // Updates the sync flag, then shows or hides the PDF option by the same rules as the
            // constructor, and finally saves the choice.
            FormManager.IsSyncSubmission = (bool)chkSync.IsChecked;

		    if (AllowShowPDF() && !AppEnvironment.ReStartApp)
		    {
		        if ((bool) chkSync.IsChecked)
		        {
		            if (this.txtShowPdf != null) this.txtShowPdf.Visibility = Visibility.Visible;
		            if (this.chkShowPDF != null) this.chkShowPDF.Visibility = Visibility.Visible;
		            lbl3.Visibility = Visibility.Visible;
		        }
		        else
		        {
		            if (this.txtShowPdf != null) this.txtShowPdf.Visibility = Visibility.Collapsed;
		            if (this.chkShowPDF != null) this.chkShowPDF.Visibility = Visibility.Collapsed;
		            lbl3.Visibility = Visibility.Collapsed;
		        }


		        // Recomputed so that hiding the PDF option clears the flag even if the checkbox is
		        // still ticked. Outside this branch IsShowPDF is left unchanged.
		        FormManager.IsShowPDF = (chkShowPDF.Visibility == Visibility.Visible &&
		                                (bool) chkShowPDF.IsChecked);
		    }

		    var setting = new VMSettings();
		    // The preference goes both to AppEnvironment for this session and through VMSettings
		    // under "COMPLETE_SYNC", so the constructor reads it back on the next use.
		    AppEnvironment.SyncOnComplete = FormManager.IsSyncSubmission;
		    var dictionarySettings = new System.Collections.Hashtable();
			dictionarySettings.Add("COMPLETE_SYNC", FormManager.IsSyncSubmission);
            setting.Save(dictionarySettings);            
        }

		private void chkEmail_Checked(object sender, System.Windows.RoutedEventArgs e)
		{
			// An indeterminate (null) IsChecked leaves both the flag and the saved setting
			// unchanged.
			if (chkEmail.IsChecked != null)
			{
				FormManager.IsEmailCopy = (bool)chkEmail.IsChecked;
				var setting = new VMSettings();
			    AppEnvironment.EmailMeOnComplete = FormManager.IsEmailCopy;
			    var dictionarySettings = new System.Collections.Hashtable();
				dictionarySettings.Add("COMPLETE_RECEIVE_COPY", FormManager.IsEmailCopy);
				setting.Save(dictionarySettings);
			}
		}

		private void chkShowPDF_Checked(object sender, System.Windows.RoutedEventArgs e)
		{
			// True only while the PDF checkbox is both visible and ticked. The value is then
			// stored in AppEnvironment and saved under "COMPLETE_SHOW_PDF".
			FormManager.IsShowPDF = (chkShowPDF.Visibility == Visibility.Visible &&
									(bool)chkShowPDF.IsChecked);

			var setting = new VMSettings();
		    AppEnvironment.PDFOnComplete = FormManager.IsShowPDF;
            var dictionarySettings = new System.Collections.Hashtable();
			dictionarySettings.Add("COMPLETE_SHOW_PDF", FormManager.IsShowPDF);
			setting.Save(dictionarySettings);
		}

		private void btnReview_Click(System.Object sender, System.Windows.RoutedEventArgs e)
		{

		}

		private void cbHandoffEmails_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Choosing a different handoff recipient empties the shared FormManager.EmailList,
			// creating it if it is null, so addresses collected earlier are discarded.
			if (FormManager.EmailList != null)
			{
				FormManager.EmailList.Clear();
			}
			else
			{
				FormManager.EmailList = new ArrayList();
			}
		}
	}
}
