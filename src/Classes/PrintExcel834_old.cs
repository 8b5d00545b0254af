/*
 * Exports enrollment members to an .xls file one record at a time, using the same Initialize,
 * Print, Finish order as the newer exporter but with fixed settings. Field lists come from the
 * ExcelHeaderFields and ExcelTableFields registry entries, and the extension is always xls. A
 * Template.xls file must be in the application's startup folder. Print passes each member with its
 * record number and transaction type to the writer. Finish saves the result and may open it, or
 * only closes it after a stop.
 */
using System;
using System.Windows.Forms;
using HIPAAUtilities;
using System.IO;
using DynamicArrayNamespace;
using HIPAAEnrollmentMaster.Classes.HIPAAEnrollmentMaster.Classes;

namespace  HIPAAEnrollmentMaster.Classes
{
	public class PrintExcel834_old : PrintVariant834
	{
		/// <summary>
		/// Writer created by Initialize; it is null before that and after Finish.
		/// </summary>
		private Spreadsheet834_old _spreadsheetFile = null;
		private string _excelFileName = null;
		public bool AskToOpenExcelFile = false;

		public PrintExcel834_old()
		{
		}

		public Spreadsheet834_old SpreadsheetFile
		{
			get{return _spreadsheetFile;}
		}

		public override bool Initialize()
		{
			StopFlag = false;
			Registry834 reg = Registry834.GetRegistryWrapper();
			Log834 log = Log834.GetLog();
			if (reg["ExcelFiles"] != null)
				_outputDir = (string)reg["ExcelFiles"];
			if (string.IsNullOrEmpty (_outputDir))
			{
				log.ErrorMessage ("You need to determine the directory where the Spreadsheet file will be saved!");
				return false;
			}
			DynamicArray excelFields = reg.GetFieldInArray ("ExcelHeaderFields");
			DynamicArray excelTableFields = reg.GetFieldInArray("ExcelTableFields");
			// Fails only when both the header and the table field lists are null or empty.
			if ((excelFields == null)||(excelFields.Count()==0))
			{
				if ((excelTableFields == null)||(excelTableFields.Count()==0))
				{ 
					log.ErrorMessage("You need to set up fields to be saved in the Spreadsheet file (menu item Setup -> Excel Setup) !");
					return false;
				}
			}
			string ext = "xls";

			if(this.StopFlag)
				return false;

			try
			{
				Cursor.Current = Cursors.WaitCursor;
				if (this._outputDir.EndsWith("\\"))
					this._outputDir = this._outputDir.Substring(0,this._outputDir.Length-1);
				if (!Directory.Exists (this._outputDir))
					Directory.CreateDirectory (this._outputDir);
				this._outputDir += "\\";
				string name = _shortFileName;
				int i = name.LastIndexOf('.');
				if (i > 0)
				{
					name = name.Substring(0,i);
				}
				int suffix = 1;
				string fileName = name;
				// Adds _1, _2 and so on to the base name until the target .xls name is free.
				while (File.Exists (_outputDir+name+"."+ext))
				{
					name = fileName + "_" + suffix;
					suffix++;
				}
				if (name == string.Empty)
				{
					log.ErrorMessage ("Spreadsheet File Name is not set!");
					return false;
				}
				// Setup stops here if the template is absent from the folder the application
				// started from, so no writer is created.
				if ((ext == "xls")&&(!File.Exists(Application.StartupPath + "\\Template.xls")))
				{
					log.ErrorMessage("Application can not find template for export to Excel");
					return false;
				}
				name = StringFunc.MakeValidFileName(name);
				name = name + "." + ext;

				_spreadsheetFile = new Excel834_old(ext);
				_excelFileName = _outputDir + name;
			}
			catch(Exception error)
			{
				log.ErrorMessage(error);
				return false;
			}
			finally
			{
				Cursor.Current = Cursors.Default;
			}

			return true;
		}

		/// <summary>
		/// Writes one member per call. After a stop it returns true without writing. If writing
		/// throws, it closes the writer, logs the error and returns false.
		/// </summary>
		public override bool Print(DynamicArray memberItem, string imageFileName, int recordNumber, string transactionType)
		{
			try
			{
				if(this.StopFlag)
					return true;
				if (_spreadsheetFile != null)
					_spreadsheetFile.WriteLine(memberItem, recordNumber, transactionType);
			}
			catch(Exception error)
			{
				if (_spreadsheetFile != null)
					_spreadsheetFile.Close();
				Log834.GetLog().ErrorMessage (error);
				return false;
			}
			return true;
		}

		public override void Finish()
		{
			Log834 log = Log834.GetLog();
			try
			{
				if(this.StopFlag)
				{
					if (this._spreadsheetFile != null)
                        this._spreadsheetFile.Close();
					return;
				}

				// Saving happens only when a writer exists and no stop was requested. The writer
				// is cleared afterwards whether or not Save succeeded.
				if ((_spreadsheetFile != null)&&(_spreadsheetFile.Save(this._shortFileName,_excelFileName)))
				{
					log.LogEvent("\tThe file '" + _excelFileName + "' has been created" );
					if ((LogUtil.FormIsVisible) && (!this.StopFlag))
					{
						_spreadsheetFile.Open(this._excelFileName);
					}
				}
				_spreadsheetFile = null;
			}
			catch(Exception error)
			{
				log.ErrorMessage (error);
			}
		}
	}
}
