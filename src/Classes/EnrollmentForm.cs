/*
 * Draws one member's enrollment record as a form of labelled boxes through the inherited oPrinter,
 * reading every value from a DynamicArray by field, value and subvalue number. PrintForm is the
 * entry point and returns false when the page fills before the record ends, so the same record
 * must be passed again on a later call to continue it. All draw helpers share one cursor,
 * _currentXPos and _currentYPos: box helpers move X right by their width, and NextRow, NextLine
 * and their table variants move Y down and reset X. The opening sections print once with no space
 * checks. Later sections test space with CheckForNewPage and keep completion flags and 1-based
 * resume positions in fields, which CleanFlags clears once the whole record is printed.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Windows;
using DynamicArrayNamespace;
using HIPAAUtilities;

namespace HIPAAEnrollmentMaster.Classes
{
	/// <summary>
	/// A single instance carries per-record resume state between PrintForm calls, so one record
	/// must finish (PrintForm returns true) before another is started on the same instance.
	/// </summary>
	public class EnrollmentForm : PrintForms
	{
		/// <summary>
		/// Built in Initialize: _headerFont draws the title and the big table line numbers,
		/// _headerFont2 the section labels, _labelFont the small caption at the top of each box and
		/// _dataFont the values.
		/// </summary>
		private Font _headerFont;
		private Font _headerFont2;
		private Font _labelFont;
		private Font _dataFont;
		private Brush _blackBrush;

		/// <summary>
		/// Shared drawing cursor. PrintForm sets it to the top-left of the page area on each call,
		/// and every Draw and Next method reads or moves it, so calls must come in layout order.
		/// </summary>
		private float _currentYPos;
		private float _currentXPos;

		/// <summary>
		/// A full box row is 7 high and a one-line box 4.5. Rows begin at x 13 and span 190, so the
		/// right edge is x 203. CheckForNewPage treats y 261 as the bottom of the page.
		/// </summary>
		private const float _rowHeight = 7;
		private const float _lineHeight = 4.5f;
		private const float _rowStart = 13;
		private const float _pageWidth = 190;
		private const float _pageHeight = 261;
		private const float _textOffset = 0.5f;

		/// <summary>
		/// Completion flags for the header block and the resumable sections. Each is set once its
		/// section is fully drawn, so a later PrintForm call for the same record skips it.
		/// </summary>
		private bool _headerPrinted;
		private bool _schoolPrinted;
		private bool _custodialPrinted;
		private bool _responsiblePrinted;
		private bool _dropOffPrinted;
		private bool coveragePrinted;
		private bool coverageHeaderPrinted;
		private bool providersPrinted;
		private bool cobPrinted;
		private bool reportingPrinted;

		/// <summary>
		/// 1-based index of the next school, coverage, provider, COB entry or reporting category to
		/// draw, so a section cut off by a page end restarts at the first undrawn entry.
		/// </summary>
		private int schoolPos = 1;
		private int currentCoverage = 1;
		private int curProvider = 1;
		private int currentCOB = 1;
		private int currentReporting = 1;

		/// <summary>
		/// Each constructor passes the shared registry wrapper and log to the base, differing only
		/// in the drawing surface, then builds the same fonts.
		/// </summary>
		public EnrollmentForm() : base(Registry834.GetRegistryWrapper(), Log834.GetLog())
		{
			Initialize();
		}

		public EnrollmentForm(Graphics gr) : base(gr, Registry834.GetRegistryWrapper(), Log834.GetLog())
		{
			Initialize();
		}

		public EnrollmentForm(PdfSharp.Drawing.XGraphics gr) : base(gr, Registry834.GetRegistryWrapper(), Log834.GetLog())
		{
			Initialize();
		}

		/// <summary>
		/// Fonts are created here and never disposed in this class; the brush is the shared system
		/// black brush.
		/// </summary>
		private void Initialize()
		{
			_dataFont = new Font("Arial", 8.5f, FontStyle.Bold);
			_headerFont = new Font("Arial", 18, FontStyle.Bold);
			_headerFont2 = new Font("Arial", 10f, FontStyle.Bold);
			_labelFont = new Font("Arial", 7.5f, FontStyle.Regular);
			_blackBrush = Brushes.Black;
		}

		/// <summary>
		/// Each call begins at y 18 on a fresh page. Header, member, mailing and employer print
		/// only on the first call for a record and have no page checks. Each later section returns
		/// false when the next piece would pass y 261, and the method then returns false at once,
		/// leaving that section's flags and positions set so the next call (on the next page)
		/// resumes there. Sections already completed return true immediately on a resumed call.
		/// </summary>
		public bool PrintForm(DynamicArray memberItem)
		{   // True - file is full printed, false - the page is full and file is not printed till the end yet

			_currentYPos = 18; 
			_currentXPos = _rowStart;

			if (!_headerPrinted)
			{
				PrintHeader(memberItem);
				PrintMember(memberItem);
				PrintMailing(memberItem);
				PrintEmployer(memberItem);
				_headerPrinted = true;
			}
			
			if (!PrintSchool(memberItem))
				return false;
			
			if (!PrintCustodialParent(memberItem))
				return false;
			
			if (!PrintResponsible(memberItem))
				return false;

			if (!Print_DropOffLocation(memberItem))
				return false;

			if (!PrintCoverage(memberItem))
				return false;

			if (!PrintReportingCategories(memberItem))
				return false;

			// Reached only when every section reported true, so the state is cleared for the next
			// record.
			CleanFlags();

			return true;
		}

		/// <summary>
		/// Restores every flag and position to its starting value. Forgetting a new flag here would
		/// make the next record skip or resume that section wrongly.
		/// </summary>
		private void CleanFlags()
		{
			//Flags for saving positions
			// Content Flags
			_headerPrinted = false;
			_schoolPrinted = false;
			_custodialPrinted = false;
			_responsiblePrinted = false;
			_dropOffPrinted = false;
			// Int Flags
			schoolPos = 1;
			currentCoverage = 1;
			// Table Flags
			coveragePrinted = false;
			coverageHeaderPrinted = false;
			providersPrinted = false;
			curProvider = 1;
			currentCOB = 1;
			cobPrinted = false;
			currentReporting = 1;
			reportingPrinted = false;
		}
		// Item Draw Methods
		// Draw label when heading would be outside a single box
		private void DrawHeaderLabel(string headerText)
		{
			// Writes the section label at the left margin and moves Y down 4. The page checks
			// below add 4 for this label.
			oPrinter.DrawString(headerText, _headerFont2, PaintBrush, _rowStart, _currentYPos);
			_currentYPos += 4;
		}

		// Draw a rectangle at the given location
		private void DrawBox(float width, float height)
		{
			// Draws at the cursor without moving it; callers advance X or Y themselves.
			oPrinter.DrawRectangle(DrawPen, _currentXPos, _currentYPos, width, height);
		}

		// Draw header on top of box
		private void DrawHeader(string text, float textPosX, float textPosY)
		{
			oPrinter.DrawString(text, _labelFont, PaintBrush, textPosX, textPosY);
		}

		// Draw text in specific location
		private void DrawText(string text, float textPosX, float textPosY)
		{
			oPrinter.DrawString(text, _dataFont, _blackBrush, textPosX, textPosY);
		}

		/// <summary>
		/// Draws a box 7 high, or 14 when singleLine is false, with the caption at the top edge and
		/// the value 3 below it. In the two-line case a value longer than 21 characters is split at
		/// character 21, with the remainder 4 lower; a 30-character value prints 21 and then 9
		/// characters. Y is not changed, only X.
		/// </summary>
		private void DrawBoxWithHeaderOnTop(float width, string headerText, string information, bool singleLine = true)
		{
			DrawBox(width, singleLine ? _rowHeight : _rowHeight * 2);

			var textPos = _currentXPos + _textOffset;

			DrawHeader(headerText, textPos, _currentYPos);

			// The Length test also means a two-line box with a short value still draws a 14-high
			// frame holding one line of text.
			if (singleLine || information.Length <= 21)
				DrawText(information, textPos, _currentYPos + 3);
			else
			{
				DrawText(information.Substring(0, 21), textPos, _currentYPos + 3);
				DrawText(information.Substring(21), textPos, _currentYPos + 3 + 4);
			}

			_currentXPos += width;
		}

		private void DrawEmptyBox(float width)
		{
			DrawBox(width, _rowHeight);
			_currentXPos += width;
		}

		/// <summary>
		/// Two caption and value pairs stacked in one 7-high box, the second 3.5 lower. The value's
		/// X offset is textOffset when positive, otherwise 1.68 per caption character; "Coverage
		/// Level" (14 characters) gives 23.52.
		/// </summary>
		private void DrawBoxWith2Headers(float width, float textOffset, string headerText, string headerText2, string information, string information2)
		{
			DrawBox(width, _rowHeight);

			var textPos = _currentXPos + _textOffset;

			float offset = textOffset <= 0 ? headerText.Length * 1.68f : textOffset;
			var infoPos = _currentXPos + offset;

			DrawHeader(headerText, textPos, _currentYPos);
			DrawText(information, infoPos, _currentYPos);
			var rowPos = _currentYPos + _rowHeight/2;

			offset = textOffset <= 0 ? headerText2.Length * 1.68f : textOffset;
			infoPos = _currentXPos + offset;

			DrawHeader(headerText2, textPos, rowPos);
			DrawText(information2, infoPos, rowPos);

			_currentXPos += width;
		}

		/// <summary>
		/// A 4.5-high box with caption and value on one line, nudged down 0.5. The value starts at
		/// infoOffset or, when that is 0 or less, 1.68 per caption character, so "Address" places
		/// it 11.76 in. A null or empty value draws the caption only.
		/// </summary>
		private void DrawBoxWith1Line(float width, float infoOffset, string headerText, string information)
		{
			DrawBox(width, _lineHeight);

			var textPos = _currentXPos + _textOffset;

			float offset = infoOffset <= 0 ? headerText.Length * 1.68f : infoOffset;
			var infoPos = _currentXPos + offset;
			var linePos = _currentYPos + _textOffset;

			DrawHeader(headerText, textPos, linePos);
			if (!string.IsNullOrEmpty(information))
				DrawText(information, infoPos, linePos);
			
			_currentXPos += width;
		}

		// Start a new line on the page
		private void NextRow()
		{
			_currentYPos += _rowHeight;
			_currentXPos = _rowStart;
		}

		// Table line structure
		private void NextTableRow(float start)
		{
			_currentYPos += _rowHeight;
			_currentXPos = start;
		}

		// Start a new line on the page
		private void NextLine()
		{
			_currentYPos += _lineHeight;
			_currentXPos = _rowStart;
		}

		// Table line structure
		private void NextTableLine(float start)
		{
			_currentYPos += _lineHeight;
			_currentXPos = start;
		}

		// Start a new line on the page with extra height
		private void LastRow()
		{
			NextRow();
			_currentYPos += 2;
		}

		// Start a new line on the page with extra height
		private void LastLine()
		{
			NextLine();
			_currentYPos += 2;
		}

		// Common methods
		private string GetID(string IDCode)
		{
			string label = DictionariesMethods.RefLookUpInDict(Dictionaries834.IDCode, IDCode);
			if (label.Length > 34)
				label = label.Substring(0, 34);
			if (label == "")
				return "ID";
			
			return label;
		}

		// Print Sections
		private void PrintHeader(DynamicArray memberItem)
		{
			// The title sits at a fixed point, and the +2 moves the first row to y 20.
			oPrinter.DrawString("Enrollment Record", _headerFont, _blackBrush, 85, _rowStart);
			_currentYPos += 2;

			// Transaction ID
			string data = DictionariesMethods.RefLookUpInDict(Dictionaries834.Purpose, memberItem.Field(20).StringValue);
			DrawBoxWithHeaderOnTop(32, "Transaction Purpose", data);

			DrawBoxWithHeaderOnTop(108, "Transaction ID", memberItem.Field(21).StringValue);
			DrawBoxWithHeaderOnTop(25, "Date", memberItem.Oconv("D4/", 22));
			DrawBoxWithHeaderOnTop(25, "Time", memberItem.Oconv("MTS", 23) + " " + memberItem.Field(24).StringValue);

			NextRow();

			DrawBoxWithHeaderOnTop(108, "Ref.Transaction ID", memberItem.Field(25).StringValue);

			// Codes 2, 4 and RX are shown as words; any other code is shown unchanged.
			data = memberItem.Field(26).StringValue;
			switch(data)
			{
				case "2":
					data = "Update";
					break;
				case "4":
					data = "Verify";
					break;
				case "RX":
					data = "Replace";
					break;
			}

			DrawBoxWithHeaderOnTop(18, "Action Code", data);

			DrawBoxWithHeaderOnTop(39, "Policy Number", memberItem.Field(27).StringValue);

			int pos;
			// Finds "007" among the date qualifiers in field 28 and formats the date at the same
			// position in field 29. When it is absent the box stays empty.
			data = memberItem.Field(28).Locate("007", out pos, "AL") ? memberItem.Oconv("D4/", 29, pos) : "";

			DrawBoxWithHeaderOnTop(25, "Effective Date", data);

			NextRow();

			DrawBoxWithHeaderOnTop(136, "Sponsor", memberItem.Field(2).StringValue);
			DrawBoxWithHeaderOnTop(54, "Sponsor " + GetID(memberItem.Field(3).StringValue), memberItem.Field(4).StringValue);

			NextRow();

			DrawBoxWithHeaderOnTop(136, "Payer", memberItem.Field(5).StringValue);
			DrawBoxWithHeaderOnTop(54, "Payer " + GetID(memberItem.Field(6).StringValue), memberItem.Field(7).StringValue);

			// One row per entity in field 8: name 106, ID 30 and account 54. One account fills the
			// box; more than one shows the first two subvalues stacked in a single box.
			int quantity = memberItem.Field(8).count;
			if (quantity > 0)
			{
				for (int i = 1; i <= quantity; i++)
				{
					NextRow();

					DrawBoxWithHeaderOnTop(106, DictionariesMethods.RefLookUpInDict(Dictionaries834.EntityIdentifierCode, memberItem.Value(11, i).StringValue),	memberItem.Value(8, i).StringValue);
					DrawBoxWithHeaderOnTop(30, DictionariesMethods.RefLookUpInDict(Dictionaries834.IDCode, memberItem.Value(9, i).StringValue), memberItem.Value(10, i).StringValue);

					var width = 54;

					if (memberItem.Value(19, i).count <= 1)
						DrawBoxWithHeaderOnTop(width, "Account Number", memberItem.Value(19, i).StringValue);
					else
						DrawBoxWith2Headers(width, 20, "Account No.1", "Account No.2", memberItem.SubValue(19, i, 1).StringValue, memberItem.SubValue(19, i, 2).StringValue);
				}
			}

			// All totals share one row, each 190 / count wide; three totals give boxes about 63.33
			// wide. Known codes become words and others print as given.
			quantity = memberItem.Field(30).count;
			if (quantity > 0)
			{
				NextRow();
				for (int i = 1; i <= quantity; i++)
				{
					string label;
					switch (memberItem.Value(30, i).StringValue)
					{
						case "DT":
							label = "Dependent Total";
							break;
						case "ET":
							label = "Employee Total";
							break;
						case "TO":
							label = "Members Total";
							break;
						default:
							label = memberItem.Value(30, i).StringValue;
							break;
					}

					DrawBoxWithHeaderOnTop(_pageWidth / quantity, label, memberItem.Value(31, i).StringValue);
				}
			}

			LastRow();
		}

		/// <summary>
		/// Moves to the next slot and starts a new row once the slot passes quantInRow. With 6 per
		/// row, drawing slot 6 returns 1 after a NextRow.
		/// </summary>
		private int IncreasePosInRow(int posInRow, int quantInRow)
		{
			posInRow++;
			if (posInRow > quantInRow)
			{
				NextRow();
				posInRow = 1;
			}
			return posInRow;
		}

		/// <summary>
		/// When field 35 is "N" the subscriber's name and ID from field 60 print first. The
		/// member's own block then prints from field 61 with role "Subscriber", "Dependent" or the
		/// raw code.
		/// </summary>
		private void PrintMember(DynamicArray memberItem)
		{
			// Get Members Role, If dependent - print subscriber also
			string memberRole = (memberItem.Field(35).StringValue);
			bool dependent = false;
			string name;
			string idName;

			if (memberRole == "Y")
				memberRole = "Subscriber";
			else if (memberRole == "N")
			{
				memberRole = "Dependent";
				dependent = true;
			}

			if (dependent) // Print Subscriber
			{
				DrawHeaderLabel("Subscriber Information");

				// The parts are joined with ", " and spaces, then leading and trailing commas and
				// spaces are trimmed, so an empty name gives an empty box rather than a lone
				// comma. Gaps inside the name are kept.
				name = (memberItem.Value(60, 3).StringValue + ", " + memberItem.Value(60, 6).StringValue + " " +  memberItem.Value(60, 4).StringValue + " " +  memberItem.Value(60, 5).StringValue + " " +  
					memberItem.Value(60, 7).StringValue).Trim(new char[] {',',' '});
				DrawBoxWithHeaderOnTop(160, "Subscriber Name", name);

				idName = DictionariesMethods.RefLookUpInDict(Dictionaries834.IDCode, memberItem.Value(60, 8).StringValue);
				// Only when the looked-up qualifier name is exactly "SSN" is the number run
				// through StringFunc.SSN; other IDs print raw.
				DrawBoxWithHeaderOnTop(30, idName, (idName == "SSN") ? StringFunc.SSN(memberItem.Value(60, 9).StringValue) : memberItem.Value(60, 9).StringValue);

				NextRow();
				_currentYPos++;
			}

			DrawHeaderLabel(memberRole + " Information");

			// Widths 20 + 50 + 30 + 50 + 18 + 22 = 190.
			DrawBoxWithHeaderOnTop(20, "Sub/Dep", memberRole);

			string data = DictionariesMethods.RefLookUpInDict(Dictionaries834.RelationshipCode, memberItem.Field(36).StringValue);
			DrawBoxWithHeaderOnTop(50, "Relationship", data);

			data = DictionariesMethods.RefLookUpInDict(Dictionaries834.MaintenanceTypeCode, memberItem.Field(37).StringValue);
			DrawBoxWithHeaderOnTop(30, "Maint. Type", data);
			data = DictionariesMethods.RefLookUpInDict(Dictionaries834.MaintenanceReasonCode, memberItem.Field(38).StringValue);
			DrawBoxWithHeaderOnTop(50, "Maint. Reason", data);

			data = DictionariesMethods.RefLookUpInDict(Dictionaries834.BenefitStatusCode, memberItem.Field(39).StringValue);
			DrawBoxWithHeaderOnTop(18, "Ben. Status", data);

			data = memberItem.Field(57).StringValue;
			if (data == "R")
				data = "Restricted";
			else if (data == "U")
				data = "Unrestricted";

			DrawBoxWithHeaderOnTop(22, "Access", data);

			NextRow();

			data = DictionariesMethods.RefLookUpInDict(Dictionaries834.YesNo, memberItem.Field(44).StringValue);
			DrawBoxWithHeaderOnTop(15, "Handicap", data);

			data = DictionariesMethods.RefLookUpInDict(Dictionaries834.MedicarePlanCode, memberItem.Value(40, 1).StringValue);
			DrawBoxWithHeaderOnTop(30, "Medicare Plan Code", data);

			data = DictionariesMethods.RefLookUpInDict(Dictionaries834.MedicareEligReason, memberItem.Value(40, 2).StringValue);
			DrawBoxWithHeaderOnTop(30, "Medicare Elig.Reason", data);

			data = DictionariesMethods.RefLookUpInDict(Dictionaries834.CobraEvent, memberItem.Field(41).StringValue);
			DrawBoxWithHeaderOnTop(55, "COBRA Qualifying Event", data);

			data = DictionariesMethods.RefLookUpInDict(Dictionaries834.EmployeeStatusCode, memberItem.Field(42).StringValue);
			DrawBoxWithHeaderOnTop(40, "Employment Status", data);

			data = DictionariesMethods.RefLookUpInDict(Dictionaries834.StudentStatusCode, memberItem.Field(43).StringValue);
			DrawBoxWithHeaderOnTop(20, "Student Status", data);

			NextRow();

			// Six boxes of about 31.67 per row. Two are drawn before the loop, so counting starts
			// at slot 3.
			int boxesPerRow = 6;
			var boxWidth = _pageWidth / boxesPerRow;
			DrawBoxWithHeaderOnTop(boxWidth, "Subscriber Number", memberItem.Field(48).StringValue);
			DrawBoxWithHeaderOnTop(boxWidth, "Member Policy Number", memberItem.Field(49).StringValue);

			var quantity = memberItem.Field(50).count;
			var currentBox = 3;

			for (int i = 1; i <= quantity; i++)
			{
				DrawBoxWithHeaderOnTop(boxWidth, DictionariesMethods.RefLookUpInDict(Dictionaries834.REFCode, memberItem.Value(50, i).StringValue), 
					memberItem.Value(51, i).StringValue);
				currentBox = IncreasePosInRow(currentBox, boxesPerRow);
			}

			quantity = memberItem.Field(52).count;
			for (int i = 1; i <= quantity; i++)
			{
				DrawBoxWithHeaderOnTop(boxWidth, DictionariesMethods.RefLookUpInDict(Dictionaries834.DTPCode, memberItem.Value(52, i).StringValue), 
					memberItem.Oconv("D4/", 53, i));
				currentBox = IncreasePosInRow(currentBox, boxesPerRow);
			}
			if (memberItem.Field(56).StringValue != "")
			{
				DrawBoxWithHeaderOnTop(boxWidth, "Prior Months Cov.", memberItem.Field(56).StringValue);
				currentBox = IncreasePosInRow(currentBox, boxesPerRow);
			}

			// Pads a partly filled row with empty boxes to the right edge. With no REF, date or
			// prior-months boxes, slots 3 to 6 become four blank boxes.
			if (currentBox != 1)
			{
				for (; currentBox <= boxesPerRow; currentBox++)
					DrawBoxWithHeaderOnTop(boxWidth, "", "");
				NextRow();
			}

			name = (memberItem.Value(61, 3).StringValue + ", " + memberItem.Value(61, 6).StringValue + " " + memberItem.Value(61, 4).StringValue + " " + memberItem.Value(61, 5).StringValue + " " + 
				memberItem.Value(61, 7).StringValue).Trim(new char[] { ',', ' '});
			DrawBoxWithHeaderOnTop(160, memberRole + " Name", name);
			idName = DictionariesMethods.RefLookUpInDict(Dictionaries834.IDCode, memberItem.Value(61, 8).StringValue);
			DrawBoxWithHeaderOnTop(30, idName, (idName == "SSN") ? StringFunc.SSN(memberItem.Value(61, 9).StringValue) : memberItem.Value(61, 9).StringValue);
			NextRow();

			// Contact
			if (memberItem.Field(67).count > 0)
			{
				for (int i = 1; i <= 3; i++)
				{
					DrawBoxWithHeaderOnTop(_pageWidth / 3, DictionariesMethods.RefLookUpInDict(Dictionaries834.ContactCode, memberItem.Value(67, i).StringValue),
					StringFunc.Phone(memberItem.Value(68, i).StringValue));
				}
				NextRow();
			}

			// Address
			DrawBoxWithHeaderOnTop(_pageWidth, "Address", memberItem.Field(69).StringValue.Replace(Unidata.VM, " "));
			NextRow();

			DrawBoxWithHeaderOnTop(70, "City", memberItem.Field(70).StringValue);
			DrawBoxWithHeaderOnTop(20, "State", memberItem.Field(71).StringValue);
			DrawBoxWithHeaderOnTop(20, "Zip", StringFunc.Zip(memberItem.Value(72, 1).StringValue));
			DrawBoxWithHeaderOnTop(25, "Country", memberItem.Value(72, 2).StringValue);

			data = DictionariesMethods.RefLookUpInDict(Dictionaries834.LocationQualifier, memberItem.Value(72, 3).StringValue);
			DrawBoxWithHeaderOnTop(30, data, memberItem.Value(72, 4).StringValue);
			DrawBoxWithHeaderOnTop(25, "Subdivision", memberItem.Value(72, 5).StringValue);
			NextRow();

			DrawBoxWithHeaderOnTop(25, "Birth Date", memberItem.Oconv("D4/", 73));
			DrawBoxWithHeaderOnTop(20, "Birth Order", memberItem.Field(46).StringValue);
			DrawBoxWithHeaderOnTop(25, "Death Date", memberItem.Oconv("D4/", 45));
			DrawBoxWithHeaderOnTop(10, "Sex", memberItem.Field(74).StringValue);
			data = DictionariesMethods.RefLookUpInDict(Dictionaries834.MaritalStatusCode, memberItem.Field(75).StringValue);
			DrawBoxWithHeaderOnTop(35, "Marital Status", data);

			data = DictionariesMethods.RefLookUpInDict(Dictionaries834.CitizenShipStatusCode, memberItem.Value(77, 1).StringValue);
			DrawBoxWithHeaderOnTop(40, "Citizenship", data);

			DrawBoxWithHeaderOnTop(35, "Race or Ethnicity Collection", memberItem.Value(77, 2).StringValue);

			NextRow();

			// Races and Language
			var topPos = _currentYPos;

			var textPos = _currentXPos + _textOffset;

			DrawHeader("Ethnicity or Race", textPos, _currentYPos);

			quantity = memberItem.Field(76).count;

			for (int i = 1; i <= quantity; i++)
			{
				data = DictionariesMethods.RefLookUpInDict(Dictionaries834.RaceCode, memberItem.SubValue(76, i, 1).StringValue);
				if (String.IsNullOrEmpty(data))
					data = DictionariesMethods.RefLookUpInDict(Dictionaries834.RaceOrEthnicity, memberItem.SubValue(76, i, 3).StringValue);

				// Each entry is 3.5 below the one before, under the caption.
				_currentYPos += 3.5f;

				DrawText(data, textPos, _currentYPos);
			}
			// Height runs from the column top to 4 below the last entry. Two races give 2 × 3.5 +
			// 4 = 11, and no races give 4.
			var height = _currentYPos + 4 - topPos;
			_currentYPos = topPos;

			// Languages
			_currentXPos += _pageWidth / 2;

			quantity = memberItem.Field(82).count;
			textPos = _currentXPos + _textOffset;

			DrawHeader("Language", textPos, _currentYPos);

			for (int i = 1; i <= quantity; i++)
			{
				var languageCodeQualifier = memberItem.Value(81, i).StringValue;
				// "LD" and "LE" choose which language table to search, and an empty lookup falls
				// back to the raw code. Each line gets the language-use name after two spaces.
				if (languageCodeQualifier == "LD")
					data = DictionariesMethods.RefLookUpInDict(Dictionaries834.LanguageCodesNISO, memberItem.Value(82, i).StringValue);
				else if (languageCodeQualifier == "LE")
					data = DictionariesMethods.RefLookUpInDict(Dictionaries834.LanguageCodesISO, memberItem.Value(82, i).StringValue);

				if (data == "")
					data = memberItem.Value(82, i).StringValue;

				data = data + "  " + DictionariesMethods.RefLookUpInDict(Dictionaries834.LanguageUse, memberItem.Value(83, i).StringValue);

				_currentYPos += 3.5f;

				DrawText(data, textPos, _currentYPos);
			}
			
			// Takes the taller of the two columns so both frames share one height.
			if(height < _currentYPos + 4 - topPos)
				height = _currentYPos + 4 - topPos;
			_currentYPos = topPos;

			var width = _pageWidth/2;

			_currentXPos = _rowStart;
			DrawBox(width, height);
			_currentXPos += width;
			DrawBox(width, height);

			// The cursor returns to the margin just below both frames.
			_currentYPos = topPos + height;
			_currentXPos = _rowStart;

			DrawBoxWithHeaderOnTop(10, "Height", memberItem.Field(85).StringValue);
			DrawBoxWithHeaderOnTop(11, "Weight", memberItem.Field(86).StringValue);

			data = DictionariesMethods.RefLookUpInDict(Dictionaries834.HealthRelatedCauses, memberItem.Field(84).StringValue);
			DrawBoxWithHeaderOnTop(59, "Health related Code", data);

			// Disability
			data = DictionariesMethods.RefLookUpInDict(Dictionaries834.DisabilityTypeCode, memberItem.Value(180, 1).StringValue);
			DrawBoxWithHeaderOnTop(40, "Disability Type", data);

			// "ZZ" in field 181 labels the code as ICD-10; any other value labels it ICD-9.
			data = (memberItem.Field(181).StringValue == "ZZ") ? "Disability ICD-10 Code" : "Disability ICD-9 Code";
			DrawBoxWithHeaderOnTop(30, data, memberItem.Field(182).StringValue);
			DrawBoxWithHeaderOnTop(20, "Disability From", memberItem.Oconv("D4/", 184));
			DrawBoxWithHeaderOnTop(20, "Disability To", memberItem.Oconv("D4/", 185));
			NextRow();

			// Ins Employee Data
			if (memberItem.Field(78).StringValue != "")
			{
				DrawBoxWithHeaderOnTop(30, "Member Income", memberItem.Value(78, 2).StringValue);

				data = DictionariesMethods.RefLookUpInDict(Dictionaries834.FrequencyCode, memberItem.Value(78, 1).StringValue);
				DrawBoxWithHeaderOnTop(40, "Income Frequency", data);
				DrawBoxWithHeaderOnTop(30, "Hours Worked", memberItem.Value(78, 3).StringValue);
				DrawBoxWithHeaderOnTop(60, "Department", memberItem.Value(78, 4).StringValue);
				DrawBoxWithHeaderOnTop(30, "Salary Grade", memberItem.Value(78, 5).StringValue);
				NextRow();
			}

			// Monetary Amounts
			var amountWidth = _pageWidth / 7;

			DrawAmt(memberItem, amountWidth, "P3", "Premium Amount");
			DrawAmt(memberItem, amountWidth, "D2", "Deductible Amount");
			DrawAmt(memberItem, amountWidth, "C1", "Co-Payment Amount");
			DrawAmt(memberItem, amountWidth, "B9", "Co-Insurance - Actual");
			DrawAmt(memberItem, amountWidth, "EBA", "Expected Expenditure");
			DrawAmt(memberItem, amountWidth, "FK", "Other Unlisted Amt.");
			DrawAmt(memberItem, amountWidth, "R", "Spend Down");

			LastRow();
		}

		/// <summary>
		/// Finds the amount qualifier in field 79 and formats the amount at the same position in
		/// field 80 with MR2. A missing qualifier leaves an empty box.
		/// </summary>
		private void DrawAmt(DynamicArray memberItem, float boxWidth, string code, string description)
		{						
			string amount;
			int pos;
			amount = memberItem.Field(79).Locate(code, out pos, "AL") ? memberItem.Oconv("MR2", 80, pos) : "";
			DrawBoxWithHeaderOnTop(boxWidth, description, amount);
		}

		private void PrintMailing(DynamicArray memberItem)
		{
			// Skipped entirely when there is no mailing address line.
			if (memberItem.Field(94).StringValue == "")
				return;

			DrawHeaderLabel("Mailing Address Information");

			// Address
			DrawBoxWith1Line(_pageWidth, 0, "Address", memberItem.Field(94).StringValue.Replace(Unidata.VM, " "));
			NextLine();

			DrawBoxWith1Line(125, 0, "City", memberItem.Field(95).StringValue);
			DrawBoxWith1Line(25, 0, "State", memberItem.Field(96).StringValue);
			DrawBoxWith1Line(40, 0, "Zip", StringFunc.Zip(memberItem.Value(97, 1).StringValue));

			LastLine();
		}

		/// <summary>
		/// Uses one-line boxes, so the block is two lines of 4.5, 9 in total. The widths are 190,
		/// then 125 + 25 + 40. The page checks count this block as 9.
		/// </summary>
		private void DrawAddress(string address, string city, string state, string zip)
		{
			DrawBoxWith1Line(_pageWidth, 0, "Address", address);
			NextLine();

			DrawBoxWith1Line(125, 0, "City", city);
			DrawBoxWith1Line(25, 0, "State", state);
			DrawBoxWith1Line(40, 0, "Zip", StringFunc.Zip(zip));

			NextLine();
		}

		/// <summary>
		/// Each employer in field 101 gets a name and ID row, an optional contact row, two address
		/// lines and a gap of 2, with no page check.
		/// </summary>
		private void PrintEmployer(DynamicArray memberItem)
		{
			// Employer 
			var quantity = memberItem.Field(101).count;
			if (quantity == 0)
				return;

			DrawHeaderLabel("Employer Information");

			for (int i = 1; i <= quantity; i++)
			{
				DrawBoxWithHeaderOnTop(136, "Employer Name", memberItem.Value(101, i).StringValue.Replace(Unidata.SVM, " "));
				DrawBoxWithHeaderOnTop(54, "Employer " + GetID(memberItem.Value(102, i).StringValue), memberItem.Value(103, i).StringValue);

				NextRow();
				DrawPERwithContact(memberItem, memberItem.Value(110, i).StringValue, 108, 109, i);
				DrawAddress(memberItem.Value(104, i).StringValue.Replace(Unidata.SVM, " "), memberItem.Value(105, i).StringValue,
					memberItem.Value(106, i).StringValue, memberItem.SubValue(107, i, 1).StringValue);
				_currentYPos += 2;
			}
		}

		/// <summary>
		/// Draws nothing when the qualifier value is empty. When "EM" sits in one of the first
		/// three slots, a 130-wide box holds name and email and that slot is left out of the loop,
		/// so the two remaining phone boxes give 130 + 2 × 30 = 190.
		/// </summary>
		private void DrawPERwithContact(DynamicArray memberItem, string contactName, int commQual, int commCode, int entityCount)
		{
			if (memberItem.Value(commQual, entityCount).StringValue == "")
				return;

			float width;
			int emailPos;
			if (memberItem.Value(commQual, entityCount).Locate("EM", out emailPos, "AL"))
			{
				DrawBoxWith2Headers(130, 20, "Contact name", "Email", contactName, memberItem.SubValue(commCode, entityCount, emailPos).StringValue);
				width = 30;
			}
			else
			{
				emailPos = 0;
				DrawBoxWithHeaderOnTop(100, "Contact name", contactName);
				width = 30;
			}

			// Without an email, emailPos is 0, so all three slots are drawn: 100 + 3*30 = 190.
			for (int i = 1; i <= 3; i++)
			{
				if (i != emailPos)
					DrawBoxWithHeaderOnTop(width, DictionariesMethods.RefLookUpInDict(Dictionaries834.ContactCode, memberItem.SubValue(commQual, entityCount, i).StringValue),
					StringFunc.Phone(memberItem.SubValue(commCode, entityCount, i).StringValue));
			}

			NextRow();
		}

		/// <summary>
		/// True when the needed height would pass y 261. At y 240 a need of 27 reaches 267, so the
		/// caller returns false and waits for the next page.
		/// </summary>
		private bool CheckForNewPage(float needSpace)
		{
			return _currentYPos + needSpace > _pageHeight;
		}

		/// <summary>
		/// Resumable over schools using schoolPos. A school that does not fit ends the page, and
		/// the next call picks up at that school without repeating the label.
		/// </summary>
		private bool PrintSchool(DynamicArray memberItem)
		{
			if (_schoolPrinted)
				return true;

			int quantity = memberItem.Field(120).count;

			if (quantity < schoolPos)
			{
				_schoolPrinted = true;
				return true;
			}

			// The first-page check is the label (4) plus one school of 16, plus 7 when the first
			// school has a contact row.
			float heightToFit = 20;

			if (memberItem.Value(121, 1).StringValue != "")
				heightToFit += _rowHeight;

			if (schoolPos == 1 && CheckForNewPage(heightToFit))
				return false;

			if (schoolPos == 1)
				DrawHeaderLabel("School Information");

			for (int i = schoolPos; i <= quantity; i++)
			{
				// A school is a name row (7) plus two address lines (2 × 4.5 = 9), and a contact
				// row adds 7.
				heightToFit = 16;
				if (memberItem.Value(121, i).StringValue != "")
					heightToFit += _rowHeight;

				if (CheckForNewPage(heightToFit))
					return false;

				DrawBoxWithHeaderOnTop(_pageWidth, "School Name", memberItem.Value(120, i).StringValue);
				NextRow();

				//PER
				DrawPERwithContact(memberItem, memberItem.Value(127, i).StringValue, 121, 122, i);
				DrawAddress(memberItem.Value(123, i).StringValue.Replace(Unidata.SVM, " "), memberItem.Value(124, i).StringValue,
						memberItem.Value(125, i).StringValue, memberItem.SubValue(126, i, 1).StringValue);
				_currentYPos += 2;
				// Advanced only after a school is fully drawn, so a page break never skips or
				// repeats one.
				schoolPos++;
			}
			_schoolPrinted = true;
			return true;
		}
		
		/// <summary>
		/// All or nothing: the whole block is moved to the next page when it does not fit. 20
		/// covers the label (4), name row (7) and address lines (9), plus 7 for contacts.
		/// </summary>
		private bool PrintCustodialParent(DynamicArray memberItem)
		{
			if (_custodialPrinted)
				return true;

			if (memberItem.Field(136).StringValue == "")
			{
				_custodialPrinted = true;
				return true;
			}

			float heightToFit = 20;

			if (memberItem.Field(139).StringValue != "")
				heightToFit += _rowHeight;

			if (CheckForNewPage(heightToFit))
				return false;

			DrawHeaderLabel("Custodial Parent Information");

			var name = (memberItem.Value(136, 1).StringValue + ", " + memberItem.Value(136, 4).StringValue + " " + memberItem.Value(136, 2).StringValue + " " +
				memberItem.Value(136, 3).StringValue + " " + memberItem.Value(136, 5).StringValue).Trim(new char[] { ',', ' ' });

			DrawBoxWithHeaderOnTop(160, "Custodial Parent Name", name);
			// Qualifier "34" triggers SSN formatting here, tested on the raw code rather than the
			// looked-up name.
			DrawBoxWithHeaderOnTop(30, DictionariesMethods.RefLookUpInDict(Dictionaries834.IDCode, memberItem.Field(137).StringValue), 
				memberItem.Field(137).StringValue == "34" ? StringFunc.SSN(memberItem.Field(138).StringValue) : memberItem.Field(138).StringValue);
			NextRow();

			if (memberItem.Field(139).StringValue != "")
			{
				var width = _pageWidth / 3;
				for (int i = 1; i <= 3; i++)
				{
					DrawBoxWithHeaderOnTop(width, DictionariesMethods.RefLookUpInDict(Dictionaries834.ContactCode, memberItem.Value(139, i).StringValue),
						StringFunc.Phone(memberItem.Value(140, i).StringValue));
				}
				NextRow();
			}

			DrawAddress(memberItem.Field(141).StringValue.Replace(Unidata.VM, " "), memberItem.Field(142).StringValue,
					memberItem.Field(143).StringValue, memberItem.Value(144, 1).StringValue);

			_currentYPos += 2;

			_custodialPrinted = true;
			return true;
		}

		/// <summary>
		/// Shown only when field 158 is not empty, although the names come from field 157. 27
		/// counts the label, two 7-high rows and the 9 of address lines.
		/// </summary>
		private bool PrintResponsible(DynamicArray memberItem)
		{
			if (_responsiblePrinted)
				return true;

			if(memberItem.Field(158).StringValue == "")
			{
				_responsiblePrinted = true;
				return true;
			}

			float heightToFit = 27;

			if (CheckForNewPage(heightToFit))
				return false;

			DrawHeaderLabel("Responsible Party's Information");

			DrawBoxWithHeaderOnTop(85, "Responsible Person", memberItem.Value(157, 3).StringValue);
			DrawBoxWithHeaderOnTop(50, "First Name", memberItem.Value(157, 4).StringValue);
			DrawBoxWithHeaderOnTop(25, "Middle", memberItem.Value(157, 5).StringValue);

			string idName = DictionariesMethods.RefLookUpInDict(Dictionaries834.IDCode, memberItem.Value(157, 8).StringValue);
			DrawBoxWithHeaderOnTop(30, idName, (memberItem.Value(157, 8).StringValue == "34") ? StringFunc.SSN(memberItem.Value(157, 9).StringValue) : memberItem.Value(157, 9).StringValue);

			NextRow();

			DrawBoxWithHeaderOnTop(40, "Responsible Person's Type", DictionariesMethods.RefLookUpInDict(Dictionaries834.EntityIdentifierCode, memberItem.Value(157, 1).StringValue));

			// Five contact slots of 30 after a 40-wide type box. An "EM" slot is three times as
			// wide and cuts the loop by 2, keeping the row at 190: EM in slot 2 gives 40 + 30 + 90
			// + 30 = 190.
			int quantity = 5;
			for (int i = 1; i <= quantity; i++)
			{
				float boxWidth = 30;
				if (memberItem.Value(163, i).StringValue == "EM")
				{ 
					boxWidth *= 3;
					quantity -= 2;
				}

				DrawBoxWithHeaderOnTop(boxWidth, DictionariesMethods.RefLookUpInDict(Dictionaries834.ContactCode, memberItem.Value(163, i).StringValue), 
					StringFunc.Phone(memberItem.Value(164, i).StringValue));
			}

			NextRow();

			DrawAddress(memberItem.Field(165).StringValue.Replace(Unidata.VM, " "), memberItem.Field(166).StringValue,
					memberItem.Field(167).StringValue, memberItem.Value(168, 1).StringValue);

			_currentYPos += 2;

			_responsiblePrinted = true;
			return true;
		}

		/// <summary>
		/// All or nothing like the custodial block. Name row widths are 85 + 50 + 25 + 15 + 15 =
		/// 190.
		/// </summary>
		private bool Print_DropOffLocation(DynamicArray memberItem)
		{
			if (_dropOffPrinted)
				return true;

			if (memberItem.Field(169).StringValue == "")
			{
				_dropOffPrinted = true;
				return true;
			}

			float heightToFit = 20;

			if (CheckForNewPage(heightToFit))
				return false;


			DrawHeaderLabel("Drop-Off Location Information");

			DrawBoxWithHeaderOnTop(85, "Person's Name", memberItem.Value(169, 1).StringValue);
			DrawBoxWithHeaderOnTop(50, "First Name", memberItem.Value(169, 2).StringValue);
			DrawBoxWithHeaderOnTop(25, "Middle", memberItem.Value(169, 3).StringValue);
			DrawBoxWithHeaderOnTop(15, "Prefix", memberItem.Value(169, 4).StringValue);
			DrawBoxWithHeaderOnTop(15, "Suffix", memberItem.Value(169, 5).StringValue);
			NextRow();
			
			DrawAddress(memberItem.Field(170).StringValue.Replace(Unidata.VM, " "), memberItem.Field(171).StringValue,
					memberItem.Field(172).StringValue, memberItem.Value(173, 1).StringValue);

			// DrawAddress has already moved past the address, so LastRow adds a further 7 + 2 of
			// space after the section.
			LastRow();

			_dropOffPrinted = true;
			return true;
		}

		/// <summary>
		/// Draws each coverage as a numbered table line starting at x 22, beside a 9-wide number
		/// column from x 13, across 181 units. A line may span pages. The header part is drawn
		/// once, coverageHeaderPrinted stops it being redrawn, and providers and COB entries resume
		/// from curProvider and currentCOB.
		/// </summary>
		private bool PrintCoverage(DynamicArray memberItem)
		{
			if (coveragePrinted)
				return true;

			int quantity = memberItem.Field(195).count;
			if (quantity < currentCoverage)
			{
				coveragePrinted = true;
				return true;
			}

			// Before the label, checks room for the label (4) and the first coverage's header, so
			// the label never ends a page alone.
			if (currentCoverage == 1 && !coverageHeaderPrinted)
			{
				if (CheckForNewPage(4 + CountHeightInCoverageHeader(memberItem, 1)))
					return false;

				DrawHeaderLabel("Coverage Information:");
			}

			float tableWidth = 181;
			int boxesPerRow = 5;
			// Five boxes of 36.2 per row under the 30 + 40 + 111 = 181 first row.
			float boxWidth = tableWidth / boxesPerRow;
			float tableStart = 22;

			for (int i = currentCoverage; i <= quantity; i++)
			{
				// topPos is taken on the current page, so a line continued on a new page gets its
				// own number and frame there.
				float topPos = _currentYPos;

				if (!coverageHeaderPrinted)
				{
					if (CheckForNewPage(CountHeightInCoverageHeader(memberItem, i)))
						return false;

					_currentXPos = tableStart;
					DrawBoxWithHeaderOnTop(30, "Maintenance Type", DictionariesMethods.RefLookUpInDict(Dictionaries834.MaintenanceTypeCode, memberItem.Value(195, i).StringValue));
					DrawBoxWithHeaderOnTop(40, "Insurance Line", DictionariesMethods.RefLookUpInDict(Dictionaries834.InsuranceLineCode, memberItem.Value(196, i).StringValue));
					DrawBoxWith2Headers(111, 0, "Coverage Level", "Description", DictionariesMethods.RefLookUpInDict(Dictionaries834.CoverageLevelCode, memberItem.Value(198, i).StringValue),
						memberItem.Value(197, i).StringValue);
					NextTableRow(tableStart);

					int currentBox = 1;

					for (int j = 1; j <= memberItem.Value(199, i).count; j++)
					{
						DrawBoxWithHeaderOnTop(boxWidth, DictionariesMethods.RefLookUpInDict(Dictionaries834.DTPCode, memberItem.SubValue(199, i, j).StringValue),
							memberItem.SubValue(200, i, j).StringValue);
						CheckForNewRow(ref currentBox, boxesPerRow, tableStart);
					}

					string priorMonths = memberItem.Value(205, i).StringValue;
					if (priorMonths != "")
					{
						DrawBoxWithHeaderOnTop(boxWidth, "Prior Months Cov.", priorMonths);
						CheckForNewRow(ref currentBox, boxesPerRow, tableStart);
					}

					for (int j = 1; j <= memberItem.Value(201, i).count; j++)
					{
						DrawBoxWithHeaderOnTop(boxWidth, DictionariesMethods.RefLookUpInDict(Dictionaries834.AmountQualifierCode, memberItem.SubValue(201, i, j).StringValue),
							StringFunc.FormatC(memberItem.Oconv("MR2", 202, i, j)));
						CheckForNewRow(ref currentBox, boxesPerRow, tableStart);
					}

					for (int j = 1; j <= memberItem.Value(203, i).count; j++)
					{
						DrawBoxWithHeaderOnTop(boxWidth, DictionariesMethods.RefLookUpInDict(Dictionaries834.REFCode, memberItem.SubValue(203, i, j).StringValue),
							memberItem.SubValue(204, i, j).StringValue);
						CheckForNewRow(ref currentBox, boxesPerRow, tableStart);
					}

					if (currentBox != 1)
					{
						for (int j = currentBox; j <= boxesPerRow; j++)
							DrawEmptyBox(boxWidth);
						NextTableRow(tableStart);
					}

					DrawIDC(memberItem, i, tableStart);
					coverageHeaderPrinted = true;
				}

				// On a page break the part drawn on this page is framed and numbered before
				// returning. The coverage keeps its index and header flag, so the next page
				// continues with its providers or COB entries.
				if (!DrawProvidersLine(memberItem, i, tableStart))
				{
					FinishTableLine(i, topPos, 9);
					return false;
				}

				if (!DrawCOBLine(memberItem, i, tableStart))
				{
					FinishTableLine(i, topPos, 9);
					return false;
				}

				FinishTableLine(i, topPos, 9);
				// Clears the per-coverage state so the next coverage starts with its header and
				// first provider and COB entry.
				currentCoverage++;
				coverageHeaderPrinted = false;
				providersPrinted = false;
				cobPrinted = false;
				curProvider = 1;
				currentCOB = 1;
			}

			_currentYPos += 2;
			coveragePrinted = true;
			return true;
		}

		// Move to the next box, start a new table row when the row is full
		private void CheckForNewRow(ref int currentBox, int quantityInRow, float start)
		{
			if (currentBox == quantityInRow)
			{
				currentBox = 1;
				NextTableRow(start);
				return;
			}
			currentBox++;
		}

		/// <summary>
		/// Header height = the first row of three fixed boxes and ceil(boxes / 5) rows of 7, plus
		/// 4.5 per identification card. Seven boxes and one card give 3*7 + 4.5 = 25.5.
		/// </summary>
		private static float CountHeightInCoverageHeader(DynamicArray memberItem, int X)
		{
			// Counts the same boxes PrintCoverage draws: dates, optional prior months, amounts and
			// references. Exactly 5 boxes give one row because CheckForNewRow wraps with no
			// partial row left, and 0 boxes give only the fixed first row.
			int boxes = memberItem.Value(199, X).count + memberItem.Value(201, X).count + memberItem.Value(203, X).count;
			if (memberItem.Value(205, X).StringValue != "")
				boxes++;

			int rows = 1 + (int)Math.Ceiling(boxes / 5d);
			return _rowHeight * rows + memberItem.Value(206, X).count * _lineHeight;
		}

		// Draw the number and the frame of the first column of a table line
		private void FinishTableLine(int X, float topPos, float firstColHeight)
		{
			oPrinter.DrawString(X.ToString(StringFunc.EngCulture), _headerFont, _blackBrush, _rowStart, topPos + (_currentYPos - topPos) / 2 - 4);
			oPrinter.DrawRectangle(DrawPen, _rowStart, topPos, firstColHeight, _currentYPos - topPos);
		}

		// Identification cards
		private void DrawIDC(DynamicArray memberItem, int X, float startPos)
		{
			if (memberItem.Value(206, X).StringValue == "")
				return;

			for (int i = 1; i <= memberItem.Value(206, X).count; i++)
			{
				DrawBoxWith1Line(25, 0, "Identification Cards", "");
				DrawBoxWith1Line(71, 15, "Description:", memberItem.SubValue(206, X, i).StringValue);
				DrawBoxWith1Line(40, 0, "Type:", DictionariesMethods.RefLookUpInDict(Dictionaries834.CardType, memberItem.SubValue(207, X, i).StringValue));
				DrawBoxWith1Line(20, 12, "Quantity:", memberItem.SubValue(208, X, i).StringValue);
				DrawBoxWith1Line(25, 0, "Action:", DictionariesMethods.RefLookUpInDict(Dictionaries834.CardAction, memberItem.SubValue(209, X, i).StringValue));
				NextTableLine(startPos);
			}
		}

		/// <summary>
		/// Providers are indented 7 past the table start (x 29, width 174), each marked by a letter
		/// in a 7-wide frame. Each provider is placed whole using CountProviderHeight, and
		/// curProvider lets a later page continue with the next one.
		/// </summary>
		private bool DrawProvidersLine(DynamicArray memberItem, int X, float startPos)
		{
			if (providersPrinted)
				return true;

			if (memberItem.Value(225, X).StringValue == "")
			{
				providersPrinted = true;
				return true;
			}

			float rowStart = startPos + _rowHeight;

			for (int i = curProvider; i <= memberItem.Value(225, X).count; i++)
			{
				if (CheckForNewPage(CountProviderHeight(memberItem, X, i)))
					return false;

				float topPos = _currentYPos;
				_currentXPos = rowStart;

				DrawBoxWithHeaderOnTop(90, DictionariesMethods.RefLookUpInDict(Dictionaries834.EntityIdentifierCode, memberItem.SubValue(225, X, i).StringValue),
					memberItem.SubValue(226, X, i).StringValue.Replace(Unidata.TM, " "));
				DrawBoxWithHeaderOnTop(45, DictionariesMethods.RefLookUpInDict(Dictionaries834.IDCode, memberItem.SubValue(227, X, i).StringValue),
					memberItem.SubValue(228, X, i).StringValue);
				DrawBoxWithHeaderOnTop(39, "Rel.", DictionariesMethods.RefLookUpInDict(Dictionaries834.ProviderRelationship, memberItem.SubValue(229, X, i).StringValue));
				NextTableRow(rowStart);

				if (memberItem.SubValue(230, X, i).StringValue != "")
				{
					DrawBoxWithHeaderOnTop(174, "Address", memberItem.SubValue(230, X, i).StringValue.Replace(Unidata.TM, " "));
					NextTableRow(rowStart);
				}

				if (memberItem.SubValue(231, X, i).StringValue != "")
				{
					DrawBoxWithHeaderOnTop(60, "City", memberItem.SubValue(231, X, i).StringValue);
					DrawBoxWithHeaderOnTop(12, "State", memberItem.SubValue(232, X, i).StringValue);
					DrawBoxWithHeaderOnTop(25, "Zip", memberItem.SubValue(233, X, i).StringValue);
					DrawBoxWithHeaderOnTop(50, DictionariesMethods.RefLookUpInDict(Dictionaries834.LocationQualifier, memberItem.SubValue(237, X, i).StringValue),
						memberItem.SubValue(238, X, i).StringValue);
					DrawBoxWithHeaderOnTop(12, "Country", memberItem.SubValue(236, X, i).StringValue);
					DrawBoxWithHeaderOnTop(15, "Subdivision", memberItem.SubValue(239, X, i).StringValue);
					NextTableRow(rowStart);
				}

				if (memberItem.SubValue(234, X, i).StringValue != "")
				{
					for (int j = 1; j <= 3; j++)
					{
						// Contact codes and numbers are one level below subvalues. "EM" values
						// print unchanged, others are formatted as phone numbers.
						string contactCode = memberItem.TextValue(234, X, i, j).StringValue;
						DrawBoxWithHeaderOnTop(58, DictionariesMethods.RefLookUpInDict(Dictionaries834.ContactCode, contactCode),
							contactCode != "EM" ? StringFunc.Phone(memberItem.TextValue(235, X, i, j).StringValue) : memberItem.TextValue(235, X, i, j).StringValue);
					}
					NextTableRow(rowStart);
				}

				if (memberItem.SubValue(242, X, i).StringValue != "")
				{
					DrawBoxWith1Line(136, 29, "PCP Change Reason:", DictionariesMethods.RefLookUpInDict(Dictionaries834.MaintenanceReasonCode, memberItem.SubValue(242, X, i).StringValue));
					DrawBoxWith1Line(38, 19, "Effective Date:", memberItem.Oconv("D4/", 241, X, i));
					NextTableLine(rowStart);
				}

				// 64 + i turns provider 1 into "A" and 2 into "B" as ASCII letters.
				oPrinter.DrawString(Convert.ToChar(64 + i).ToString(StringFunc.EngCulture), _headerFont, _blackBrush, startPos, topPos + (_currentYPos - topPos) / 2 - 4);
				oPrinter.DrawRectangle(DrawPen, startPos, topPos, _rowHeight, _currentYPos - topPos);
				curProvider++;
			}

			providersPrinted = true;
			return true;
		}

		/// <summary>
		/// Must match what DrawProvidersLine draws: the 7 first row, 7 each for address, city and
		/// contact rows when present, and 4.5 for the change-reason line. Address, city and reason
		/// give 7 + 7 + 7 + 4.5 = 25.5.
		/// </summary>
		private float CountProviderHeight(DynamicArray memberItem, int X, int Y)
		{
			float height = _rowHeight;

			if (memberItem.SubValue(230, X, Y).StringValue != "")
				height += _rowHeight;

			if (memberItem.SubValue(231, X, Y).StringValue != "")
				height += _rowHeight;

			if (memberItem.SubValue(234, X, Y).StringValue != "")
				height += _rowHeight;

			if (memberItem.SubValue(242, X, Y).StringValue != "")
				height += _lineHeight;

			return height;
		}

		// Coordination of benefits
		private bool DrawCOBLine(DynamicArray memberItem, int X, float startPos)
		{
			if (cobPrinted)
				return true;

			if (memberItem.Value(251, X).StringValue == "")
			{
				cobPrinted = true;
				return true;
			}

			float rowStart = startPos + _rowHeight;

			for (int i = currentCOB; i <= memberItem.Value(251, X).count; i++)
			{
				if (memberItem.SubValue(251, X, i).StringValue != "")
				{
					int refCount = memberItem.SubValue(265, X, i).count;
					int entityCount = memberItem.SubValue(270, X, i).count;
					// The estimate is one main row, one more when there are over two references,
					// and three rows per entity (name, address or contact, city). Three references
					// and two entities give 8 rows, 56 high.
					int rows = 1 + (refCount > 2 ? 1 : 0) + entityCount * 3;

					if (CheckForNewPage(_rowHeight * rows))
						return false;

					float topPos = _currentYPos;
					_currentXPos = rowStart;

					// First row widths are 18 + 30 + 15 + 2 × 35.5 + 20 + 20 = 174, filling the
					// indented table width.
					DrawBoxWithHeaderOnTop(18, "COB Type", DictionariesMethods.RefLookUpInDict(Dictionaries834.PayerSequenceCode, memberItem.SubValue(251, X, i).StringValue));
					DrawBoxWithHeaderOnTop(30, "Policy Number", memberItem.SubValue(252, X, i).StringValue);
					DrawBoxWithHeaderOnTop(15, "COB Code", DictionariesMethods.RefLookUpInDict(Dictionaries834.CoordinationBenefitsCode, memberItem.SubValue(253, X, i).StringValue));

					for (int j = 1; j <= 2; j++)
					{
						DrawBoxWithHeaderOnTop(35.5f, DictionariesMethods.RefLookUpInDict(Dictionaries834.REFCode, memberItem.TextValue(265, X, i, j).StringValue),
							memberItem.TextValue(266, X, i, j).StringValue);
					}

					DrawBoxWithHeaderOnTop(20, "COB Begin", memberItem.Oconv("D4/", 272, X, i));
					DrawBoxWithHeaderOnTop(20, "COB End", memberItem.Oconv("D4/", 273, X, i));
					NextTableRow(rowStart);

					// References 3 and 4 take a second row at 87 each; any past the fourth are not
					// shown.
					if (refCount > 2)
					{
						for (int j = 3; j <= 4; j++)
						{
							DrawBoxWithHeaderOnTop(87, DictionariesMethods.RefLookUpInDict(Dictionaries834.REFCode, memberItem.TextValue(265, X, i, j).StringValue),
								memberItem.TextValue(266, X, i, j).StringValue);
						}
						NextTableRow(rowStart);
					}

					for (int j = 1; j <= entityCount; j++)
					{
						DrawBoxWithHeaderOnTop(120, DictionariesMethods.RefLookUpInDict(Dictionaries834.EntityIdentifierCode, memberItem.TextValue(270, X, i, j).StringValue) + " Name",
							memberItem.TextValue(267, X, i, j).StringValue);
						DrawBoxWithHeaderOnTop(54, DictionariesMethods.RefLookUpInDict(Dictionaries834.IDCode, memberItem.TextValue(268, X, i, j).StringValue),
							memberItem.TextValue(269, X, i, j).StringValue);
						NextTableRow(rowStart);

						bool rowDrawn = false;
						string contactCode = memberItem.TextValue(288, X, i, j).StringValue;

						if (memberItem.TextValue(280, X, i, j).StringValue != "")
						{
							// With no contact the address spans all 174. With a contact it takes
							// 116 and the 58-wide contact box fills the rest.
							int addressWidth = contactCode == "" ? 174 : 116;
							DrawBoxWithHeaderOnTop(addressWidth, "Address", memberItem.TextValue(280, X, i, j).StringValue + " " + memberItem.TextValue(281, X, i, j).StringValue);
							rowDrawn = true;
						}

						if (contactCode != "")
						{
							DrawBoxWithHeaderOnTop(58, DictionariesMethods.RefLookUpInDict(Dictionaries834.ContactCode, contactCode),
								contactCode != "EM" ? StringFunc.Phone(memberItem.TextValue(289, X, i, j).StringValue) : memberItem.TextValue(289, X, i, j).StringValue);
							// A contact without an address gets a blank 116 box after it, so the
							// row still reaches 174 and the next row starts clean.
							if (!rowDrawn)
								DrawBoxWithHeaderOnTop(116, "", "");
							rowDrawn = true;
						}

						if (rowDrawn)
							NextTableRow(rowStart);

						if (memberItem.TextValue(282, X, i, j).StringValue != "")
						{
							DrawBoxWithHeaderOnTop(70, "City", memberItem.TextValue(282, X, i, j).StringValue);
							DrawBoxWithHeaderOnTop(22, "State", memberItem.TextValue(283, X, i, j).StringValue);
							DrawBoxWithHeaderOnTop(35, "Zip", memberItem.TextValue(284, X, i, j).StringValue);
							DrawBoxWithHeaderOnTop(22, "Country", memberItem.TextValue(285, X, i, j).StringValue);
							DrawBoxWithHeaderOnTop(25, "Subdivision", memberItem.TextValue(286, X, i, j).StringValue);
							NextTableRow(rowStart);
						}
					}

					// 96 + i turns entry 1 into "a" as an ASCII letter.
					oPrinter.DrawString(Convert.ToChar(96 + i).ToString(StringFunc.EngCulture), _headerFont, _blackBrush, startPos, topPos + (_currentYPos - topPos) / 2 - 4);
					oPrinter.DrawRectangle(DrawPen, startPos, topPos, _rowHeight, _currentYPos - topPos);
				}
				currentCOB++;
			}

			cobPrinted = true;
			return true;
		}

		/// <summary>
		/// Each category is a numbered table line at x 22: name, dates and first reference on one
		/// row, then further references four per row at 45.25 wide. Categories print whole,
		/// resuming at currentReporting.
		/// </summary>
		private bool PrintReportingCategories(DynamicArray memberItem)
		{
			if (reportingPrinted)
				return true;

			int quantity = memberItem.Field(186).count;
			if (quantity < currentReporting)
			{
				reportingPrinted = true;
				return true;
			}

			if (currentReporting == 1)
			{
				// The first check covers the 4-high label plus the rows of the first entry, one
				// row for one reference and a row more for each further four.
				int firstRefCount = memberItem.Value(187, 1).count;
				if (CheckForNewPage(4 + _rowHeight * (1 + (int)Math.Ceiling((firstRefCount - 1) / 4f))))
					return false;

				DrawHeaderLabel("Reporting Categories Information");
			}

			float tableStart = 22;
			int boxesPerRow = 4;
			float boxWidth = 181f / boxesPerRow;

			for (int i = currentReporting; i <= quantity; i++)
			{
				int refCount = memberItem.Value(187, i).count;
				// The first reference shares the top row and the rest fill rows of four: 1
				// reference gives 1 row, 5 give 2 and 6 give 3.
				int rows = 1 + (int)Math.Ceiling((refCount - 1) / 4f);

				if (CheckForNewPage(_rowHeight * rows))
					return false;

				float topPos = _currentYPos;
				_currentXPos = tableStart;

				// Whether the first row is one or two lines high is set by the first reference
				// value alone: over 21 characters makes every box in that row 14 high, wrapping at
				// character 21.
				bool singleLine = memberItem.SubValue(188, i, 1).StringValue.Length <= 21;

				DrawBoxWithHeaderOnTop(95.75f, "Reporting Category Name", (string)memberItem.Value(186, i), singleLine);
				DrawBoxWithHeaderOnTop(40, "Effective Date(s)", StringFunc.DateFormat(memberItem.Value(190, i).StringValue, memberItem.Value(189, i).StringValue), singleLine);
				DrawBoxWithHeaderOnTop(boxWidth, DictionariesMethods.RefLookUpInDict(Dictionaries834.REFCode, memberItem.SubValue(187, i, 1).StringValue),
					memberItem.SubValue(188, i, 1).StringValue, singleLine);

				// The extra 7 keeps the next row below the 14-high boxes.
				if (memberItem.SubValue(188, i, 1).StringValue.Length > 21)
					_currentYPos += _rowHeight;

				NextTableRow(tableStart);

				int currentBox = 1;
				if (refCount > 1)
				{
					for (int j = 2; j <= refCount; j++)
					{
						DrawBoxWithHeaderOnTop(boxWidth, DictionariesMethods.RefLookUpInDict(Dictionaries834.REFCode, memberItem.SubValue(187, i, j).StringValue),
							memberItem.SubValue(188, i, j).StringValue, singleLine);
						CheckForNewRow(ref currentBox, boxesPerRow, tableStart);
					}
				}

				if (currentBox > 1)
				{
					for (int j = currentBox; j <= boxesPerRow; j++)
						DrawEmptyBox(boxWidth);
					NextTableRow(tableStart);
				}

				// The number is drawn at x 14 in a 9-wide frame from x 13, centred on the
				// category's height like FinishTableLine.
				oPrinter.DrawString(i.ToString(StringFunc.EngCulture), _headerFont, _blackBrush, 14, topPos + (_currentYPos - topPos) / 2 - 4);
				oPrinter.DrawRectangle(DrawPen, _rowStart, topPos, 9, _currentYPos - topPos);
				// Incremented only after a category is fully drawn, so the next page starts with
				// the one that did not fit.
				currentReporting++;
			}

			reportingPrinted = true;
			return true;
		}
	}
}
