/*
 * Starts the enrollment application in one of two ways: as a Windows Forms UI when there are no
 * arguments, or as a command-line processor when there are any. Main sets up registry settings, a
 * named mutex to detect a second instance, and the license and license checker, then either runs
 * the main form or hands the arguments to WorkWithCommandLine. WorkWithCommandLine joins the
 * arguments with spaces, splits them on commas, and dispatches on the first and second fields. The
 * branches are auto-processing, compliance checking, company setup, import, EDI creation, and
 * flag-driven export through the shared cmd field. The exit code is -1 when startup stopped or
 * errors were logged, otherwise 0.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using HIPAABase;
using HIPAABase.Common;
using HIPAABase.License;
using HIPAABase.Messages;
using HIPAAEnrollmentMaster.Classes;
using HIPAAUtilities;
using OfficeOpenXml;

namespace HIPAAEnrollmentMaster
{
	internal static class Program
	{
		public static ProgramLicense License;
		/// <summary>
		/// Shared between WorkWithCommandLine and the license checker's stop callback; it stays
		/// null until the command-line path creates it.
		/// </summary>
		private static Commands834 cmd;

		[STAThread]
		private static int Main(string[] args)
		{
			try
			{
				if (args.Length == 0)
				{
					RegistryMigrationWrapper.CheckIfRegistryUsingTopLevel();
					HandlingPBKDF2.MigrateIfNecessary();
				}

				// The checker below receives the negation of this flag, so it treats any
				// argument-driven run as command-line mode.
				LogUtil.FormIsVisible = args.Length == 0;
				bool ok;
				try
				{
					// Forces the registry wrapper to initialize early; a failure in its type
					// initializer surfaces here, its inner message is shown, and startup returns
					// -1.
					Registry834.GetRegistryWrapper();
				}
				catch (TypeInitializationException ex)
				{
					HIPAAMessageBox.ShowError(ex.InnerException.Message, ex.GetType().ToString());
					return -1;
				}
				ProgramUtil.SetDefaultAppSettings(Log834.GetLog());
				// With initiallyOwned true, ok is true only when this process created the mutex,
				// so false means another instance already holds the name.
				var mutex = new Mutex(true, "HIPAAEnrollmentMaster", out ok);
				License = ProgramLicenseCreator.License834(Log834.GetLog(), RegistryUtil.GetRegistryWrapper());

				var checker = new ProgramLicenseChecker(License, !LogUtil.FormIsVisible, Log834.GetLog(),
					() => EDI_Exchange.Classes.EdiExchange.StopProcess(cmd));

				DatabaseSettings.OracleIsSupported = true;
				DatabaseSettings.Db2IsSupported = true;
				if (args.Length == 0)
				{
					if (!ok)
					{
						HIPAAMessageBox.ShowWarning("Another instance of HIPAA Enrollment Master is already running.", "");
						return -1;
					}
					var mainForm = new Frm834Main();
					checker.MainForm = mainForm;
					if (checker.ShowLicenseOnStartIfNeeded())
					{
						return -1;
					}
					if (EDI_Exchange.Classes.EdiExchange.CheckMissingUpdates())
					{
						return -1;
					}

					HDPIWrapper.SetHDPI();
					Application.Run(mainForm);
				}
				else
				{
					Log834 log = Log834.GetLog();
					log.WithoutMessage = true;
					if (!License.CheckIncorrectLicenseInCmd(log))
					{
						WorkWithCommandLine(args, ok, log);
						checker.CheckLicenseValidationResultsForCommandLine();
					}
				}
				// Keeps the mutex reachable until this point so it is not collected, and the
				// instance name freed, while the form or command is still running.
				GC.KeepAlive(mutex);
			}
			catch (Exception e)
			{
				HIPAAMessageBox.ShowError(e.StackTrace, e.GetType().ToString());
			}
			// The return code depends only on whether errors were logged; an exception caught
			// above is shown in a message box and does not by itself change the result.
			if (LogUtil.ErrorsHappened)
			{
				return -1;

			}
			return 0;
		}

		private static void WorkWithCommandLine(IEnumerable<string> commandArgs, bool ok, ILogUtil log)
		{
			if (!ok)
			{
				log.ErrorMessage("Another instance of HIPAA Enrollment Master is running. Aborting at " + DateTime.Now.ToString());
				return;
			}
			string cmdStr = "";
			foreach (string s in commandArgs)
			{
				cmdStr += s + " ";
			}
			// Example: arguments "C:\in", ",", "AEX" become "C:\in , AEX", which splits into
			// "C:\in " and " AEX", so later branches trim each field before use.
			string[] args = cmdStr.Trim().Split(',');
			cmd = new Commands834();
			if (args.Length < 1)
			{
				log.ErrorMessage("Not enough parameters in command. Aborting at " + DateTime.Now.ToString());
				return;
			}

			try
			{
				if (args[0].ToLower() == "auto")
				{
					DatabaseSettings dbs = DatabaseSettings.GetCommonDatabaseSettings("");
					if (License.MainKeyIsRevoked)
					{
						return;
					}
					if (args.Length == 1)
					{
						EDI_Exchange.Classes.EdiExchange.AutoprocessInbox(dbs, cmd);
					}
					else
					{
						EDI_Exchange.Classes.EdiExchange.AutoprocessFile(cmd, args[1], "", false);
					}
				}
				else if (args.Length > 1 && args[1].Trim().ToLower().Contains("checkandsend"))
				{
					if (args.Length < 2)
					{
						log.ErrorMessage("Not enough parameters in command. Aborting at " + DateTime.Now.ToString());
						return;
					}

					// Strips trailing backslashes and spaces, then surrounding quotes, before
					// testing whether the path is a file or a directory.
					string path = args[0].TrimEnd('\\', ' ').Trim('"');
					List<string> files = new List<string>();

					if (File.Exists(path))
					{
						files.Add(path);
					}
					else if (Directory.Exists(path))
					{
						// Only files directly in the directory are taken, not files in
						// subdirectories.
						files.AddRange(Directory.GetFiles(path));
					}
					else
					{
						log.ErrorMessage("Invalid file/directory path specified. Aborting at " + DateTime.Now.ToString());
						return;
					}

					if (files.Count == 0)
					{
						log.ErrorMessage("No files found in the specified path. Aborting at " + DateTime.Now.ToString());
						return;
					}

					bool generate999 = false;
					bool sendTo751 = false;
					if (args.Length > 2 && args[2].Trim().ToLower() == "y")
					{
						generate999 = true;
					}

					log.LogEvent($"generate 999: {generate999}");

					if (args.Length > 3 && args[3].Trim().ToLower() == "y")
					{
						sendTo751 = true;
					}

					log.LogEvent($"Send to trading partner: {sendTo751}");

					log.LogEvent($"Processing {files.Count} Files.");
					foreach (string file in files)
					{
						log.LogEvent(string.Empty);
						log.LogEvent(string.Empty);
						log.LogEvent(string.Empty);
						log.LogEvent("Processing: " + file);
						
						using (EDI_Exchange.Classes.ComplianceCheck checker = new EDI_Exchange.Classes.ComplianceCheck())
						{
							try
							{
								// An exception here is logged and the loop moves on to the next
								// file.
								checker.JustCheckFileCMD(file, generate999, sendTo751);
							}
							catch (Exception ex)
							{
								log.ErrorMessage(ex);
							}

						}


					}
				}
				else if (args[0].ToLower().Contains("setcompany"))
				{
					// There is no comma in this form, so the first field is split again on spaces;
					// "setcompany 12" yields the ID "12".
					args = args[0].Split(' ');
					if (args.Length < 2)
					{
						log.ErrorMessage("Not enough parameters in command. Aborting at " + DateTime.Now.ToString());
						return;
					}
					log.LogEvent("Set default company with ID " + args[1]);
					CompanySetup.SetID(Registry834.GetRegistryWrapper(), Log834.GetLog(), args[1]);
					log.LogEvent("");
				}
				else
				{
					if (args.Length < 2)
					{
						log.ErrorMessage("Not enough parameters in command. Aborting at " + DateTime.Now.ToString());
						return;
					}
					string mode = args[1].Trim().ToUpper();
					if (mode.Equals("IM", StringComparison.OrdinalIgnoreCase))
					{
						Import834 import834 = new Import834();
						string file = args[0].Trim();
						bool needToImport = false;
						if (args.Length > 2)
						{
							// Convert.ToBoolean accepts "true" or "false" text; any other text
							// throws, and the outer catch logs it.
							needToImport = Convert.ToBoolean(args[2]);
						}
						bool needToValidate = false;
						if (args.Length > 3)
						{
							needToValidate = Convert.ToBoolean(args[3]);
						}
						string errorMessage;
						import834.ImportData(file, needToImport, needToValidate, false, true, out errorMessage);
					}
					else if (mode == "EDI")
					{
						if (args.Length < 2)
						{
							log.ErrorMessage("Not enough parameters in command. Aborting at " + DateTime.Now.ToString());
							return;
						}
						try
						{
							// EDI field layout: 0 is the input, 2 the output path, 3 the trading
							// partner, 4 the market code, and 5 the frequency; fields that are
							// absent become empty strings.
							string tradingPartnerID = args.Length < 4 ? "" : args[3].Trim();
							string marketCode = args.Length < 5 ? "" : args[4].Trim();
							string frequency = args.Length < 6 ? "" : args[5].Trim();
							string outputPath = args.Length < 3 ? "" : args[2].Trim();
							if (License.MainKeyIsRevoked)
							{
								return;
							}
							cmd.CreateEdiFile(args[0].Trim(), outputPath, tradingPartnerID, marketCode, frequency);
						}
						catch (Exception e)
						{
							log.ErrorMessage(e);
						}
					}
					else
					{
						// Any other mode is read as letter flags, so "AEX" turns on ASCII export,
						// Excel export, and database export, and the database export also records
						// a start time.
						cmd.Path = args[0].Trim('\"');
						if (mode.Contains("A"))
						{
							cmd.NeedToExportToAscii = true;
						}
						if (mode.Contains("E"))
						{
							cmd.NeedToExportToExcel = true;
						}
						if (mode.Contains("I"))
						{
							cmd.NeedToCreateImage = true;
						}
						if (mode.Contains("P"))
						{
							cmd.NeedToPrintForm = true;
						}
						if (mode.Contains("X"))
						{
							cmd._StartDateTime = DateTime.Now;
							cmd.NeedToExportToDb = true;
						}
						if (License.MainKeyIsRevoked)
						{
							return;
						}
						// Execute runs only when Initialize reports success.
						if (cmd.Initialize())
						{
							cmd.Execute();
						}
					}
				}
			}
			catch (Exception e)
			{
				log.ErrorMessage(e);
				log.ErrorMessage("Processing stopped at " + DateTime.Now.ToString() + Environment.NewLine);
			}
		}
	}
}
