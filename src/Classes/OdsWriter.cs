using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Xml;
using HIPAAEnrollmentMaster.Classes;

namespace HIPAAEnrollmentMasterODSWriterDLL.Code
{
    public enum CellFormat
    {
        Header,
        Subheader,
        Row
    }

    /// <summary>
    /// Writes an OpenDocument spreadsheet: one table, or three (enrollment, benefit, category).
    /// Rows are kept in memory and written as one .ods package (mimetype, META-INF/manifest.xml,
    /// content.xml) by SaveOdsFile.
    /// </summary>
    public class OdsWriter
    {
        private const string MimeType = "application/vnd.oasis.opendocument.spreadsheet";
        /// <summary>
        /// The CRC-32 of the MimeType text.
        /// </summary>
        private const uint MimeTypeCrc = 0x8a396c85;
        private const string OfficeNs = "urn:oasis:names:tc:opendocument:xmlns:office:1.0";
        private const string StyleNs = "urn:oasis:names:tc:opendocument:xmlns:style:1.0";
        private const string TextNs = "urn:oasis:names:tc:opendocument:xmlns:text:1.0";
        private const string TableNs = "urn:oasis:names:tc:opendocument:xmlns:table:1.0";
        private const string FoNs = "urn:oasis:names:tc:opendocument:xmlns:xsl-fo-compatible:1.0";
        private const string ManifestNs = "urn:oasis:names:tc:opendocument:xmlns:manifest:1.0";

        /// <summary>
        /// The sheet names of the multi-sheet layout, in the order enrollment, benefit, category.
        /// </summary>
        private static readonly string[] SheetNames = { "Enrollment", "BenefitsClaim", "ReportingCategories" };

        private List<Table> _tables;
        private readonly List<float> _columnWidths = new List<float>();

        /// <summary>
        /// Starts a new document: one table, or three when isMultiSheet is true.
        /// </summary>
        public void OpenOdsFile(bool isMultiSheet)
        {
            _tables = new List<Table>();
            int count = isMultiSheet ? SheetNames.Length : 1;
            for (int i = 0; i < count; i++)
            {
                _tables.Add(new Table(SheetNames[i]));
            }
            _columnWidths.Clear();
        }

        /// <summary>
        /// Appends a row of cells to the table chosen by the flags (the first table when the
        /// document has one table, isMultiSheet is false or no flag is set). Each cell takes its
        /// text from Value (null gives an empty cell) and spans Cells columns when Cells is more
        /// than 1. The cells are copied, so the caller may reuse the array. The format sets the
        /// look of the cells; headerRow adds nothing to it.
        /// </summary>
        public void SaveRow(RowValue[] cells, bool headerRow, CellFormat format, bool isMultiSheet = false, bool enrollment = false,
            bool benefit = false, bool reporting = false)
        {
            TableFor(isMultiSheet, enrollment, benefit, reporting).Rows.Add(new Row(format, cells.ToArray()));
        }

        /// <summary>
        /// Appends an empty row to the table chosen as in SaveRow.
        /// </summary>
        public void AddBlankRow(bool isMultiSheet, bool enrollment, bool benefit, bool reporting)
        {
            TableFor(isMultiSheet, enrollment, benefit, reporting).Rows.Add(new Row(CellFormat.Row, new RowValue[0]));
        }

        /// <summary>
        /// Puts the file name into every cell saved with IsCellFileName and the record count into
        /// every cell saved with IsCellRecordCount.
        /// </summary>
        public void SaveFileNameAndRecordCount(string shortFileName, string recordCount)
        {
            foreach (Row row in _tables.SelectMany(t => t.Rows))
            {
                for (int i = 0; i < row.Cells.Length; i++)
                {
                    if (row.Cells[i].IsCellFileName)
                    {
                        row.Cells[i].Value = shortFileName;
                    }
                    if (row.Cells[i].IsCellRecordCount)
                    {
                        row.Cells[i].Value = recordCount;
                    }
                }
            }
        }

        /// <summary>
        /// Writes the document to path, replacing the file when it exists. Any failure is thrown.
        /// </summary>
        public void SaveOdsFile(string path)
        {
            using (FileStream file = new FileStream(path, FileMode.Create, FileAccess.ReadWrite))
            {
                WriteMimetypeEntry(file);
                file.Position = 0;
                using (ZipArchive zip = new ZipArchive(file, ZipArchiveMode.Update))
                {
                    WriteEntry(zip, "META-INF/manifest.xml", WriteManifest);
                    WriteEntry(zip, "content.xml", WriteContent);
                }
            }
        }

        /// <summary>
        /// The width, in inches, of the next column of the first table (the first call sets the
        /// first column).
        /// </summary>
        public void SetColumnWidth(float width)
        {
            _columnWidths.Add(width);
        }

        private Table TableFor(bool isMultiSheet, bool enrollment, bool benefit, bool reporting)
        {
            if (isMultiSheet && _tables.Count > 1)
            {
                if (benefit)
                {
                    return _tables[1];
                }
                if (reporting)
                {
                    return _tables[2];
                }
            }
            return _tables[0];
        }

        /// <summary>
        /// Starts the package as a zip file whose only entry is the mimetype, first, stored
        /// uncompressed and without an extra field, as OpenDocument asks. ZipArchive always
        /// compresses what it writes, but in update mode it copies an entry it has not opened as
        /// it is, so this entry is written here by hand and ZipArchive adds the others.
        /// </summary>
        private static void WriteMimetypeEntry(Stream stream)
        {
            byte[] name = Encoding.ASCII.GetBytes("mimetype");
            byte[] data = Encoding.ASCII.GetBytes(MimeType);
            DateTime now = DateTime.Now;
            ushort time = (ushort)((now.Hour << 11) | (now.Minute << 5) | (now.Second / 2));
            ushort date = (ushort)(((now.Year - 1980) << 9) | (now.Month << 5) | now.Day);
            BinaryWriter writer = new BinaryWriter(stream);
            // Local header: signature, version 1.0, no flags, stored, time, date, CRC-32, sizes,
            // name length, no extra field; then the name and the data.
            writer.Write(0x04034b50u);
            writer.Write((ushort)10);
            writer.Write((ushort)0);
            writer.Write((ushort)0);
            writer.Write(time);
            writer.Write(date);
            writer.Write(MimeTypeCrc);
            writer.Write(data.Length);
            writer.Write(data.Length);
            writer.Write((ushort)name.Length);
            writer.Write((ushort)0);
            writer.Write(name);
            writer.Write(data);
            // Central directory entry: the same facts, plus made by version 2.0, no comment,
            // disk 0, no attributes, local header at offset 0.
            long directory = stream.Position;
            writer.Write(0x02014b50u);
            writer.Write((ushort)20);
            writer.Write((ushort)10);
            writer.Write((ushort)0);
            writer.Write((ushort)0);
            writer.Write(time);
            writer.Write(date);
            writer.Write(MimeTypeCrc);
            writer.Write(data.Length);
            writer.Write(data.Length);
            writer.Write((ushort)name.Length);
            writer.Write((ushort)0);
            writer.Write((ushort)0);
            writer.Write((ushort)0);
            writer.Write((ushort)0);
            writer.Write(0u);
            writer.Write(0u);
            writer.Write(name);
            // End of the central directory: one entry on disk 0, its size and offset, no comment.
            long end = stream.Position;
            writer.Write(0x06054b50u);
            writer.Write((ushort)0);
            writer.Write((ushort)0);
            writer.Write((ushort)1);
            writer.Write((ushort)1);
            writer.Write((uint)(end - directory));
            writer.Write((uint)directory);
            writer.Write((ushort)0);
            writer.Flush();
        }

        private static void WriteEntry(ZipArchive zip, string name, Action<Stream> write)
        {
            using (Stream stream = zip.CreateEntry(name, CompressionLevel.Optimal).Open())
            {
                write(stream);
            }
        }

        private static XmlWriter CreateXml(Stream stream)
        {
            return XmlWriter.Create(stream, new XmlWriterSettings { Encoding = new UTF8Encoding(false) });
        }

        private static void WriteManifest(Stream stream)
        {
            using (XmlWriter xml = CreateXml(stream))
            {
                xml.WriteStartDocument();
                xml.WriteStartElement("manifest", "manifest", ManifestNs);
                xml.WriteAttributeString("manifest", "version", ManifestNs, "1.2");
                foreach (string[] entry in new[] { new[] { "/", MimeType }, new[] { "content.xml", "text/xml" } })
                {
                    xml.WriteStartElement("manifest", "file-entry", ManifestNs);
                    xml.WriteAttributeString("manifest", "full-path", ManifestNs, entry[0]);
                    if (entry[0] == "/")
                    {
                        xml.WriteAttributeString("manifest", "version", ManifestNs, "1.2");
                    }
                    xml.WriteAttributeString("manifest", "media-type", ManifestNs, entry[1]);
                    xml.WriteEndElement();
                }
                xml.WriteEndElement();
            }
        }

        private void WriteContent(Stream stream)
        {
            using (XmlWriter xml = CreateXml(stream))
            {
                xml.WriteStartDocument();
                xml.WriteStartElement("office", "document-content", OfficeNs);
                xml.WriteAttributeString("xmlns", "style", null, StyleNs);
                xml.WriteAttributeString("xmlns", "text", null, TextNs);
                xml.WriteAttributeString("xmlns", "table", null, TableNs);
                xml.WriteAttributeString("xmlns", "fo", null, FoNs);
                xml.WriteAttributeString("office", "version", OfficeNs, "1.2");
                WriteStyles(xml);
                xml.WriteStartElement("office", "body", OfficeNs);
                xml.WriteStartElement("office", "spreadsheet", OfficeNs);
                for (int i = 0; i < _tables.Count; i++)
                {
                    WriteTable(xml, _tables[i], i == 0 ? _columnWidths : new List<float>());
                }
                xml.WriteEndElement();
                xml.WriteEndElement();
                xml.WriteEndElement();
            }
        }

        /// <summary>
        /// The cell styles of the three formats and one column style per set width.
        /// </summary>
        private void WriteStyles(XmlWriter xml)
        {
            xml.WriteStartElement("office", "automatic-styles", OfficeNs);
            for (int i = 0; i < _columnWidths.Count; i++)
            {
                xml.WriteStartElement("style", "style", StyleNs);
                xml.WriteAttributeString("style", "name", StyleNs, "co" + (i + 1));
                xml.WriteAttributeString("style", "family", StyleNs, "table-column");
                xml.WriteStartElement("style", "table-column-properties", StyleNs);
                xml.WriteAttributeString("style", "column-width", StyleNs, _columnWidths[i].ToString("0.###", CultureInfo.InvariantCulture) + "in");
                xml.WriteEndElement();
                xml.WriteEndElement();
            }
            foreach (CellFormat format in new[] { CellFormat.Header, CellFormat.Subheader, CellFormat.Row })
            {
                xml.WriteStartElement("style", "style", StyleNs);
                xml.WriteAttributeString("style", "name", StyleNs, format.ToString());
                xml.WriteAttributeString("style", "family", StyleNs, "table-cell");
                xml.WriteStartElement("style", "table-cell-properties", StyleNs);
                xml.WriteAttributeString("fo", "border", FoNs, "0.5pt solid #000000");
                xml.WriteAttributeString("fo", "wrap-option", FoNs, "wrap");
                xml.WriteAttributeString("style", "vertical-align", StyleNs, format == CellFormat.Row ? "top" : "middle");
                xml.WriteEndElement();
                if (format != CellFormat.Row)
                {
                    xml.WriteStartElement("style", "paragraph-properties", StyleNs);
                    xml.WriteAttributeString("fo", "text-align", FoNs, "center");
                    xml.WriteEndElement();
                }
                xml.WriteStartElement("style", "text-properties", StyleNs);
                xml.WriteAttributeString("fo", "font-family", FoNs, "Arial");
                xml.WriteAttributeString("fo", "font-size", FoNs, format == CellFormat.Subheader ? "8pt" : "10pt");
                if (format != CellFormat.Row)
                {
                    xml.WriteAttributeString("fo", "font-weight", FoNs, "bold");
                }
                xml.WriteEndElement();
                xml.WriteEndElement();
            }
            xml.WriteEndElement();
        }

        private static void WriteTable(XmlWriter xml, Table table, List<float> widths)
        {
            xml.WriteStartElement("table", "table", TableNs);
            xml.WriteAttributeString("table", "name", TableNs, table.Name);
            int columns = Math.Max(1, table.Rows.Select(r => r.Cells.Sum(c => Math.Max(1, c.Cells))).DefaultIfEmpty(0).Max());
            for (int i = 0; i < widths.Count; i++)
            {
                xml.WriteStartElement("table", "table-column", TableNs);
                xml.WriteAttributeString("table", "style-name", TableNs, "co" + (i + 1));
                xml.WriteEndElement();
            }
            if (columns > widths.Count)
            {
                xml.WriteStartElement("table", "table-column", TableNs);
                xml.WriteAttributeString("table", "number-columns-repeated", TableNs, (columns - widths.Count).ToString(CultureInfo.InvariantCulture));
                xml.WriteEndElement();
            }
            foreach (Row row in table.Rows)
            {
                xml.WriteStartElement("table", "table-row", TableNs);
                if (row.Cells.Length == 0)
                {
                    xml.WriteStartElement("table", "table-cell", TableNs);
                    xml.WriteEndElement();
                }
                foreach (RowValue cell in row.Cells)
                {
                    WriteCell(xml, cell, row.Format);
                }
                xml.WriteEndElement();
            }
            xml.WriteEndElement();
        }

        private static void WriteCell(XmlWriter xml, RowValue cell, CellFormat format)
        {
            xml.WriteStartElement("table", "table-cell", TableNs);
            xml.WriteAttributeString("table", "style-name", TableNs, format.ToString());
            if (cell.Cells > 1)
            {
                xml.WriteAttributeString("table", "number-columns-spanned", TableNs, cell.Cells.ToString(CultureInfo.InvariantCulture));
            }
            if (!string.IsNullOrEmpty(cell.Value))
            {
                xml.WriteAttributeString("office", "value-type", OfficeNs, "string");
                // Each line of the text is a paragraph of its own.
                foreach (string line in cell.Value.Replace("\r\n", "\n").Split('\n'))
                {
                    xml.WriteElementString("text", "p", TextNs, line);
                }
            }
            xml.WriteEndElement();
            for (int i = 1; i < cell.Cells; i++)
            {
                xml.WriteStartElement("table", "covered-table-cell", TableNs);
                xml.WriteEndElement();
            }
        }

        private class Table
        {
            public readonly string Name;
            public readonly List<Row> Rows = new List<Row>();

            public Table(string name)
            {
                Name = name;
            }
        }

        private class Row
        {
            public readonly CellFormat Format;
            public readonly RowValue[] Cells;

            public Row(CellFormat format, RowValue[] cells)
            {
                Format = format;
                Cells = cells;
            }
        }
    }
}
