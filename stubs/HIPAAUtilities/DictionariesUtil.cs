// Stand-in for the outside HIPAAUtilities code-set loader: reads the named X12 code sets of an
// HTML file (one <table id="SetName"> per set, rows of code and description cells) into a
// DataSet and hands them out as code -> description dictionaries and menu entries.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace HIPAAUtilities
{
    public class DictionariesUtil
    {
        private static readonly Regex TableRegex = new Regex("<table[^>]*\\bid=\"(?<name>[^\"]+)\"[^>]*>(?<body>.*?)</table>",
            RegexOptions.Singleline | RegexOptions.IgnoreCase);
        private static readonly Regex RowRegex = new Regex("<tr[^>]*>\\s*<td[^>]*>(?<code>.*?)</td>\\s*<td[^>]*>(?<text>.*?)</td>",
            RegexOptions.Singleline | RegexOptions.IgnoreCase);

        protected bool foundFile;
        protected List<ToolStripMenuItem> _menuItemsNames;
        protected DataSet ds;

        /// <summary>
        /// Loads the code sets of the file beside the program; a missing file is logged when
        /// logIfMissing is set.
        /// </summary>
        public DictionariesUtil(ILogUtil log, string htmlFile, bool logIfMissing)
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, htmlFile);
            foundFile = File.Exists(path);
            if (!foundFile)
            {
                if (logIfMissing)
                {
                    log.LogEvent("The code sets file " + path + " is missing; codes are shown without descriptions.");
                }
                return;
            }
            ds = new DataSet("CodeSets");
            foreach (Match table in TableRegex.Matches(File.ReadAllText(path)))
            {
                DataTable codes = ds.Tables.Add(table.Groups["name"].Value);
                codes.Columns.Add("Code");
                codes.Columns.Add("Description");
                foreach (Match row in RowRegex.Matches(table.Groups["body"].Value))
                {
                    codes.Rows.Add(CellText(row.Groups["code"].Value), CellText(row.Groups["text"].Value));
                }
            }
        }

        private static string CellText(string html)
        {
            return WebUtility.HtmlDecode(Regex.Replace(html, "<[^>]+>", "")).Trim();
        }

        /// <summary>
        /// The code set of that name (null when the file has none), recorded as a menu entry
        /// when menu entries are collected.
        /// </summary>
        protected Dictionary<string, string> LoadDictionaryWithMenuItem(string setName, string menuText = null)
        {
            if (ds == null || !ds.Tables.Contains(setName))
            {
                return null;
            }
            Dictionary<string, string> dict = new Dictionary<string, string>();
            foreach (DataRow row in ds.Tables[setName].Rows)
            {
                dict[(string)row["Code"]] = (string)row["Description"];
            }
            if (_menuItemsNames != null)
            {
                ToolStripMenuItem item = new ToolStripMenuItem(menuText ?? setName) { Tag = dict };
                item.Click += (sender, e) => ShowCodeSet(item.Text, (Dictionary<string, string>)item.Tag);
                _menuItemsNames.Add(item);
            }
            return dict;
        }

        /// <summary>
        /// Puts the recorded entries, in alphabetical order, under the parent menu item.
        /// </summary>
        protected void SetMenuItems(ToolStripMenuItem parent)
        {
            if (parent == null || _menuItemsNames == null)
            {
                return;
            }
            parent.DropDownItems.Clear();
            parent.DropDownItems.AddRange(_menuItemsNames.OrderBy(i => i.Text, StringComparer.OrdinalIgnoreCase).ToArray<ToolStripItem>());
        }

        private static void ShowCodeSet(string title, Dictionary<string, string> codes)
        {
            using (Form form = new Form { Text = title, Width = 600, Height = 500, StartPosition = FormStartPosition.CenterParent })
            {
                ListView list = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true };
                list.Columns.Add("Code", 100);
                list.Columns.Add("Description", 460);
                foreach (KeyValuePair<string, string> code in codes)
                {
                    list.Items.Add(new ListViewItem(new[] { code.Key, code.Value }));
                }
                form.Controls.Add(list);
                form.ShowDialog();
            }
        }
    }

    public static class DictionariesMethods
    {
        /// <summary>
        /// The description of the code, or "" for an empty or unknown code or a missing set.
        /// </summary>
        public static string RefLookUpInDict(Dictionary<string, string> dict, string code)
        {
            if (dict == null || string.IsNullOrEmpty(code))
            {
                return "";
            }
            return dict.TryGetValue(code.Trim(), out string text) ? text : "";
        }

        /// <summary>
        /// Adds the codes of the space-separated list as items "CODE description".
        /// </summary>
        public static void FillComboBox(ComboBox comboBox, Dictionary<string, string> codes, string allowedCodes)
        {
            foreach (string code in (allowedCodes ?? "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                comboBox.Items.Add((code + " " + RefLookUpInDict(codes, code)).Trim());
            }
        }

        /// <summary>
        /// Adds every code of the set as items "CODE description".
        /// </summary>
        public static void FillComboBox(ComboBox comboBox, Dictionary<string, string> codes)
        {
            if (codes == null)
            {
                return;
            }
            foreach (KeyValuePair<string, string> code in codes)
            {
                comboBox.Items.Add((code.Key + " " + code.Value).Trim());
            }
        }
    }
}
