/*
 * Shared UI helpers: a comparer that orders VMForm items by name and then version, a static
 * server-message list, relative and absolute time labels, sync launchers, app-list reloads and
 * review-content building. Each sync method clears AppEnvironment.FormList, builds an ArrayList of
 * requests with Sync.CreateReq and hands it to Sync.SyncReq with the given progress control.
 * ReloadApps and GetFolderApps read app lists from VMForm, and ReloadApps also rebuilds
 * AppEnvironment.AllForms. CreateReviewContentObject turns entry responses into heading and value
 * rows through AssignValueByEntry, and returns null when no response holds any data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Canvas.Common;
using System.Globalization;
using System.Collections.ObjectModel;
using Canvas.BusinessLayer.Model;
using Canvas.CommonLibrary;
using CanvasDAL;
using static Canvas.CommonLibrary.AppFunctions;
using Canvas.UserControls;
using System.Windows;
using Canvas.MessageServices;
using static Canvas.Common.ApplicationEnums;
using Canvas.Common.Enumeration;
using Canvas.Views;

namespace Canvas.Extensions
{
		/// <summary>
		/// Implements the non-generic IComparer, so an instance can be passed to ArrayList.Sort or
		/// Array.Sort over VMForm items.
		/// </summary>
		public class UI_Common : IComparer
		{
				public int Compare(Object x, Object y)
				{
						// Both arguments must be VMForm; any other object makes these casts throw
						// InvalidCastException.
						VMForm p1 = (VMForm)x;
						VMForm p2 = (VMForm)y;
						int result = 0;

						// Names are compared ignoring case, and the version only breaks ties by
						// its absolute value. Versions "-3" and "3" therefore tie and return 0,
						// while "Audit" with version 2 against "audit" with version 3 gives a
						// negative result.
						result = (new CaseInsensitiveComparer()).Compare(p1.Name, p2.Name);
						if (result == 0)
						{
								int p1Value = Math.Abs(Parser.GetInt(p1.Version));
								int p2Value = Math.Abs(Parser.GetInt(p2.Version));
								result = p1Value.CompareTo(p2Value);
						}
						return result;
				}

				/// <summary>
				/// Static, so one list is shared across the whole application; ServeMessage reads
				/// and replaces this same reference.
				/// </summary>
				private static List<string> _serverMessages;

				public static List<string> ServeMessage
				{
						get { return _serverMessages; }
						set { _serverMessages = value; }
				}

				/// <summary>
				/// The overloads fill in AppEnvironment.WhenFormat as the format and
				/// CultureInfo.CurrentCulture as the parsing culture when the caller leaves them
				/// out.
				/// </summary>
				public static string GetTimeLabel(string timeString)
				{
						return GetTimeLabel(timeString, AppEnvironment.WhenFormat);
				}
				public static string GetTimeLabel(string timeString, CultureInfo ci)
				{
						return GetTimeLabel(timeString, AppEnvironment.WhenFormat, ci);
				}

				public static string GetTimeLabel(string timeString, int format)
				{
						return GetTimeLabel(timeString, format, CultureInfo.CurrentCulture);
				}
				/// <summary>
				/// The string must match one of ci's standard date and time patterns exactly. If it
				/// does not, or if format is not 0, 1 or 2, the result is an empty string.
				/// </summary>
				public static string GetTimeLabel(string timeString, int format, CultureInfo ci)
				{
						DateTime t;

						StringBuilder sbValue = new StringBuilder();

						string[] formats = ci.DateTimeFormat.GetAllDateTimePatterns();

						if (DateTime.TryParseExact(timeString, formats, ci, DateTimeStyles.None, out t))
						{
								switch (format)
								{
										case 0:
												// Picks the largest non-zero unit: 0 days and 2
												// hours gives "2 hours ago", exactly 1 hour gives
												// "an hour ago", and less than a minute gives "just
												// now". The number of days comes from
												// GetDurationInDays rather than from this span.
												TimeSpan ts = Common.Helpers.GetDurationFromNow(timeString, ci);
												if (ts.Days > 0)
												{
														ts = Common.Helpers.GetDurationInDays(timeString, ci);
														sbValue.Append(ts.Days.ToString()).Append(" days ago");
												}
												else if (ts.Hours > 0)
												{
														sbValue.Append(ts.Hours == 1 ? "an hour ago" : ts.Hours.ToString() + " hours ago");
												}
												else if (ts.Minutes > 0)
												{
														if (ts.Minutes == 1)
																sbValue.Append("1 minute ago");
														else
																sbValue.Append(ts.Minutes.ToString()).Append(" minutes ago");
												}
												else
														sbValue.Append("just now");
												break;
										case 1:
												// The date order follows CurrentCulture's short date
												// pattern, not ci: a pattern starting with "d" gives
												// day first, one starting with "y" gives year first,
												// and anything else gives month first. The "/" and
												// ":" in these custom formats become the current
												// culture's separators. ToLocalTime treats a parsed
												// value whose Kind is Unspecified as UTC.
												if (CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern.StartsWith("d"))
														sbValue.Append(t.ToLocalTime().ToString("dd/MM/yyyy" + " " + "HH:mm"));
												else if (CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern.StartsWith("y"))
														sbValue.Append(t.ToLocalTime().ToString("yyyy-MM-dd" + " " + "HH:mm"));
												else
														sbValue.Append(t.ToLocalTime().ToString("MM/dd/yyyy" + " " + "HH:mm"));
												break;
										case 2:
												// Uses the same date order as format 1, but with a
												// 12-hour clock and an AM/PM designator. The
												// day-first and month-first results are upper-cased;
												// the year-first one is left as the culture writes
												// it.
												if (CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern.StartsWith("d"))
														sbValue.Append(t.ToLocalTime().ToString("dd/MM/yyyy" + " " + "hh:mm tt").ToUpper());
												else if (CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern.StartsWith("y"))
														sbValue.Append(t.ToLocalTime().ToString("yyyy-MM-dd" + " " + "hh:mm tt"));
												else
														sbValue.Append(t.ToLocalTime().ToString("MM/dd/yyyy" + " " + "hh:mm tt").ToUpper());
												break;
										default:
												break;
								}
						}
						return sbValue.ToString();
				}

				/// <summary>
				/// Holds the most recent request list built by SyncClient.
				/// </summary>
				private static ArrayList _syncRequests;
				/// <summary>
				/// Rebuilds the whole request list on every call. VERSION is always the first
				/// request and LOGS is added only when log files are waiting for upload, so the
				/// list has 12 entries with LOGS or 11 without it.
				/// </summary>
				public static void SyncClient(ucSynchronizeProgress ucSync)
				{
						ArrayList req = new ArrayList();
						// FormList is emptied before the requests are sent, in the same way as in
						// VerifySSO and UpdateIndividualPlan.
						AppEnvironment.FormList.Clear();

						req.Add(Sync.CreateReq(REQUEST_TYPE.VERSION, null));

						//Get Logs data
						if (Common.Logging.UploadFilesExist())
								req.Add(Sync.CreateReq(REQUEST_TYPE.LOGS, null));

						//Freemium features required sync
						req.Add(Sync.CreateReq(REQUEST_TYPE.ACCOUNT_INFO, null));
						req.Add(Sync.CreateReq(REQUEST_TYPE.SUBSCRIPTION_INFO, null));

						req.Add(Sync.CreateReq(REQUEST_TYPE.APP_LIST, null));
						req.Add(Sync.CreateReq(REQUEST_TYPE.DEFAULTCLASS, null));
						req.Add(Sync.CreateReq(REQUEST_TYPE.GET_USERNAMES, null));
						req.Add(Sync.CreateReq(REQUEST_TYPE.GET_SEQUENCEPATTERN, null));
						req.Add(Sync.CreateReq(REQUEST_TYPE.USAGE_INFO, null));
						req.Add(Sync.CreateReq(REQUEST_TYPE.ACTIVITY_COUNT, null));
						req.Add(Sync.CreateReq(REQUEST_TYPE.ALERT, null));
						req.Add(Sync.CreateReq(REQUEST_TYPE.DATA_SYNC, null));

						_syncRequests = req;
						Sync.SyncReq(req, false, ucSync);
				}

				/// <summary>
				/// Verify stored SSO key
				/// </summary>
				public static void VerifySSO(ucSynchronizeProgress ucSync)
				{
						// Sends the single VERIFY_SSO request through the same Sync.SyncReq path
						// that SyncClient uses.
						ArrayList req = new ArrayList();
						AppEnvironment.FormList.Clear();
						req.Add(Sync.CreateReq(REQUEST_TYPE.VERIFY_SSO, null));
						Sync.SyncReq(req, false, ucSync);
				}

				public static ObservableCollection<UI_AppListModel> ReloadApps()
				{
						ObservableCollection<UI_AppListModel> uiApps = VMForm.GetLocalAppList();
						// AllForms is emptied first so that each reload adds every ItemID again
						// from scratch. A folder's ItemID is its folder ID, which a form's ID may
						// equal, so folders (read from here by value alone) go under the negated ID.
						AppEnvironment.AllForms.Clear();
						foreach (UI_AppListModel app in uiApps)
								AppEnvironment.AllForms.Add(app.ItemType == ItemType.Folder ? -app.ItemID : app.ItemID, app);
						return uiApps;
				}

				/// <summary>
				/// Every returned app gets an image: its stored image when ImageID is positive,
				/// otherwise the default app icon, so an ImageID of 0 or below falls back to the
				/// default.
				/// </summary>
				internal static ObservableCollection<UI_AppListModel> GetFolderApps(string folderName)
				{
						ObservableCollection<UI_AppListModel> folderApps = VMForm.GetAppListByFolderName(folderName);
						foreach (UI_AppListModel app in folderApps)
						{
								if (app.ImageID > 0)
								{
										app.AppImage = Helper.GetImageSource(app.ImageID);
								}
								else
								{
										app.AppImage = AppEnvironment.AppDefaultIconSource;
								}
						}
						return folderApps;
				}

				/// <summary>
				/// For a child sheet, every response in every inner list becomes a row. For any
				/// other sheet only the first response of each list is used, so an empty inner list
				/// there throws.
				/// </summary>
				internal static List<ReviewContentModel> CreateReviewContentObject(List<List<ResponseDataViewModel>> entryResponses, VMSheet currentSheet)
				{
						List<ReviewContentModel> reviewContent = new List<ReviewContentModel>();
						bool hasData = false;
						if (currentSheet.Type == SHEET_TYPE.CHILDSHEET)
						{
								foreach (List<ResponseDataViewModel> rspList in entryResponses)
								{
										foreach (ResponseDataViewModel item in rspList)
										{
												// hasData is set whenever a response has a value or
												// a GUID, whether or not a row is produced. A photo
												// response with a value but no GUID sets hasData but
												// yields no row, so the method returns an empty list
												// rather than null.
												if (!hasData && !string.IsNullOrEmpty(item.RespDataValue) || !string.IsNullOrEmpty(item.RespDataContentGUID))
														hasData = true;
												ReviewContentModel reviewItem = AssignValueByEntry(item, currentSheet);
												if (reviewItem == null)
														continue;
												// Each row carries a one-item list holding the
												// response it was built from.
												reviewItem.FieldResponseData = new List<ResponseDataViewModel>();

												reviewItem.FieldResponseData.Add(item);
												reviewContent.Add(reviewItem);
										}
								}
						}
						else
						{
								foreach (List<ResponseDataViewModel> rsp in entryResponses)
								{
										if (!hasData && !string.IsNullOrEmpty(rsp[0].RespDataValue) || !string.IsNullOrEmpty(rsp[0].RespDataContentGUID))
												hasData = true;
										ReviewContentModel reviewItem = AssignValueByEntry(rsp[0], currentSheet);
										if (reviewItem != null)
										{
												reviewItem.FieldResponseData = new List<ResponseDataViewModel>();
												reviewItem.FieldResponseData.Add(rsp[0]);
												reviewContent.Add(reviewItem);
										}
								}
						}
						if (!hasData)
								reviewContent = null;

						return reviewContent;
				}
				/// <summary>
				/// Returns null for entries with nothing to show. Photo, switch and enhanced photo
				/// entries count as captured when they have a content GUID or the value "No
				/// Change". Signatures count as captured when they have a value. Every other type
				/// shows its raw value. The heading is the label of the sheet's entry that the
				/// response answers.
				/// </summary>
				private static ReviewContentModel AssignValueByEntry(ResponseDataViewModel item, VMSheet sheet)
				{
						ReviewContentModel r = new ReviewContentModel();
						r.FieldHeading = sheet.EntryList.Find(entry => entry.ID == item.RespDataEntryID).DisplayLabel;

						switch (item.RespDataEntryType)
						{
								case ENTRY_TYPE.PHOTO:
								case ENTRY_TYPE.SWITCH:
								case ENTRY_TYPE.ENHANCED_PHOTO:
										if (!string.IsNullOrEmpty(item.RespDataContentGUID) || item.RespDataValue == "No Change")
												r.FieldValue = "Captured";
										else
												r = null;
										break;
								case ENTRY_TYPE.SIGNATURE:
										if (!string.IsNullOrEmpty(item.RespDataValue))
												r.FieldValue = "Captured";
										else
												r = null;
										break;
								default:
										if (!string.IsNullOrEmpty(item.RespDataValue))
												r.FieldValue = item.RespDataValue;
										else
												r = null;
										break;
						}
						return r;
				}

				/// <summary>
				/// Clears FormList and sends only the UPDATE_INDIVIDUAL_PLAN request through
				/// Sync.SyncReq.
				/// </summary>
				public static void UpdateIndividualPlan(ucSynchronizeProgress ucSynchronize)
				{
						ArrayList req = new ArrayList();
						AppEnvironment.FormList.Clear();
						req.Add(Sync.CreateReq(REQUEST_TYPE.UPDATE_INDIVIDUAL_PLAN, null));
						Sync.SyncReq(req, false, ucSynchronize);
				}
		}
}
