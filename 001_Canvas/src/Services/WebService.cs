/*
 * Posts an XML sync payload to AppFunctions.WebServiceURL over TLS 1.2. A 200 OK response body is
 * saved to AppEnvironment.TemporaryFile, and only that case returns true. The current user's proxy
 * settings are applied when the proxy is enabled. Other statuses show a message box through
 * ShowRequestErrorMessage, and exceptions are caught and logged, so every outcome other than OK
 * returns false instead of throwing.
 */
using System;
using System.Text;
using System.Net;
using Canvas.MessageServices;
using System.IO;
using System.Windows;
using System.Windows.Threading;
using Canvas.CommonLibrary;
using Canvas.Common;
using static Canvas.Common.ApplicationEnums;

namespace Canvas.Services
{
		public class WebService
		{
				/// <summary>
				/// This function is to communicate with server.
				/// </summary>
				public static bool SendtoServer(string SyncData)
				{
						bool status = false;
						try
						{
								string stackTrace = string.Empty;
								// This sets the protocol for the whole process, so it affects
								// every later ServicePointManager connection, not just this
								// request.
								ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
								
								HttpWebRequest request = (HttpWebRequest)WebRequest.Create(AppFunctions.WebServiceURL);

								Logging.LogMessage("WebService", "SendtoServer", string.Format("Web URL:{0} SSL|TLS version:{1}", AppFunctions.WebServiceURL, ServicePointManager.SecurityProtocol.ToString()), LOG_LEVEL.INFO);

								if (AppEnvironment.IsProxyEnabled)
								{
										ApplyProxySettingToRequest(request);
								}

								// Only the logged copy has the password masked; the bytes that are
								// sent are encoded from the unmasked SyncData.
								string replacedString = SyncData.Replace("Password=\"" + AppEnvironment.User.Password + "\"", "Password=\"[REMOVED]\"");

								Logging.LogMessage("Sync", "SendtoServer", replacedString, LOG_LEVEL.DEBUG);
								byte[] requestBytes = Encoding.UTF8.GetBytes(SyncData);
								request.ContentType = "text/xml";
								// ContentLength must be the UTF-8 byte count rather than the
								// string length, because non-ASCII characters take more than one
								// byte.
								request.ContentLength = requestBytes.Length;
								// Set timeout in miliseconds
								request.Timeout = 100000;
								request.Method = "POST";

								// The body has to be fully written and the request stream closed
								// before GetResponse is called.
								using (Stream stream = request.GetRequestStream())
								{
										stream.Write(requestBytes, 0, requestBytes.Length);
										stream.Close();
								}
								HttpWebResponse response = null;

								try
								{
										// Send the request to the server and wait for the response
										response = (HttpWebResponse)request.GetResponse();
										Stream responseStream = response.GetResponseStream();
										Logging.LogMessage("WebServer", "SendtoServer", AppFunctions.WebServiceURL + " returned " + response.StatusCode.ToString(), LOG_LEVEL.WARN);
										switch (response.StatusCode)
										{
												case HttpStatusCode.OK:
														// Disposed also when reading or writing throws, so the
														// temporary file is not left open.
														using (StreamReader reader = new StreamReader(responseStream))
														using (StreamWriter writer = File.CreateText(AppEnvironment.TemporaryFile))
														{
																// Copies the body one character at a time until Read
																// returns -1 at the end of the stream.
																// File.CreateText overwrites whatever the temporary
																// file held before.
																int read = reader.Read();
																while (read >= 0)
																{
																		// A failed write of one character is logged and ends the
																		// copy, so the send reports failure.
																		try
																		{
																				writer.Write((char)read);
																		}
																		catch (Exception ex)
																		{
																				Logging.LogException("WebService", "SendtoServer", ex);
																				throw;
																		}
																		read = reader.Read();
																}
																writer.Close();
																reader.Close();
																writer.Close();
														}
														// Waits for an empty action queued at Background
														// priority, so dispatcher work queued earlier at a
														// higher priority runs first.
														Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate { }));
														status = true;
														break;
												case HttpStatusCode.MovedPermanently://301
														ShowRequestErrorMessage(string.Format("Unable to process request. URL has moved. StatusCode={0}.", response.StatusCode));
														break;
												case HttpStatusCode.Found://302
														ShowRequestErrorMessage(string.Format("Unable to process request. URL has moved. StatusCode={0}.", response.StatusCode));
														break;
												case HttpStatusCode.ProxyAuthenticationRequired://407
														ShowRequestErrorMessage(string.Format("Unable to process request. StatusCode={0}.", response.StatusCode));
														break;
												case HttpStatusCode.NotFound://404
														ShowRequestErrorMessage(string.Format("Unable to process request. URL not found. StatusCode={0}.", response.StatusCode));
														break;
												default:
														ShowRequestErrorMessage(string.Format("Unable to process request. StatusCode={0}.", response.StatusCode));
														break;
										}
								}
								catch (WebException ex)
								{
										// Timeouts, connection failures and HTTP error statuses
										// that GetResponse raises as WebException are logged here;
										// status stays false and no message box is shown.
										stackTrace = ex.StackTrace;
										Logging.LogMessage("In Response TRY", "SendtoServer", string.Format("Web service URL: {0}; Error Message: {1}", AppFunctions.WebServiceURL, ex.Message), LOG_LEVEL.ERROR);
								}
								catch (Exception ex)
								{
										stackTrace = ex.StackTrace;
										Logging.LogMessage("In Response TRY", "SendtoServer", string.Format("Web service URL: {0}; Error Message: {1}", AppFunctions.WebServiceURL, ex.Message), LOG_LEVEL.ERROR);
								}
								finally
								{
										// stackTrace holds the stack trace of an exception in the
										// response stage and is empty otherwise. It is logged in
										// every case.
										Logging.LogMessage("WebServer", "SendtoServer", stackTrace, LOG_LEVEL.INFO);
										if (response != null)
												response.Close();
								}
						}
						catch (Exception ex)
						{
								// Failures before the response stage, such as creating the request
								// or writing the body, are logged here, and the method returns
								// false.
								Logging.LogMessage("In Request TRY", "SendtoServer", string.Format("Web service URL: {0}; Error Message: {1}", AppFunctions.WebServiceURL, ex.Message), LOG_LEVEL.ERROR);
								Logging.LogMessage("In Request TRY", "SendtoServer", ex.StackTrace, LOG_LEVEL.ERROR);
						}
						return status;
				}

				/// <summary>
				/// This feature add proxy support.
				/// </summary>
				internal static void ApplyProxySettingToRequest(HttpWebRequest request)
				{
						//Apply Proxy Settings to request
						request.Proxy = WebRequest.DefaultWebProxy;
						// A blank ProxyURL keeps the system default proxy. Otherwise a WebProxy is
						// built, with a port when Parser.GetInt reads one as positive: port "8080"
						// gives WebProxy(url, 8080), while "" or "0" uses the URL alone.
						if (AppEnvironment.User.ProxyURL.Trim().Length > 0)
						{
								if (Parser.GetInt(AppEnvironment.User.ProxyPort) > 0)
										request.Proxy = new WebProxy(AppEnvironment.User.ProxyURL, Convert.ToInt32(AppEnvironment.User.ProxyPort));
								else
										request.Proxy = new WebProxy(AppEnvironment.User.ProxyURL);
						}

						// The credentials are set on whichever proxy was chosen, including the
						// system default proxy.
						request.Proxy.Credentials = new NetworkCredential(AppEnvironment.User.ProxyUserName, AppEnvironment.User.ProxyPasword);
				}

				private static void ShowRequestErrorMessage(string message)
				{
						MessageService.ShowMessage("Request Error", message);
				}
		}
}
