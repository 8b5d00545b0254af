// Stand-in for the outside HIPAAUtilities TIFF writer: one page per bitmap, appended to a
// multi-page TIFF file.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace HIPAAUtilities
{
    /// <summary>
    /// Writes multi-page TIFF files: each page is a Letter-size bitmap at 200 dpi, stored as 8-bit
    /// grey with PackBits compression (baseline TIFF). libgdiplus cannot add frames to a TIFF
    /// (Image.SaveAdd is not implemented there), so the file is written here.
    /// </summary>
    public class TiffUtil
    {
        private const int Dpi = 200;
        // Letter, 8.5 x 11 inches: the form's 13 + 190 mm by 261 mm fit on it.
        private const int PageWidth = Dpi * 17 / 2;
        private const int PageHeight = Dpi * 11;

        private const ushort TypeShort = 3;
        private const ushort TypeLong = 4;
        private const ushort TypeRational = 5;

        private string _path;
        private FileStream _file;
        // Where the offset of the next page's directory goes: in the header, or at the end of the
        // last page's directory.
        private long _nextDirectoryPointer;

        public TiffUtil(RegistryUtil reg)
        {
        }

        /// <summary>
        /// Starts afresh: a file still open from an earlier run is closed.
        /// </summary>
        public void Initialize()
        {
            CloseFileTiff();
        }

        /// <summary>
        /// A white Letter page to draw on.
        /// </summary>
        public Bitmap NewImage()
        {
            Bitmap page = new Bitmap(PageWidth, PageHeight, PixelFormat.Format24bppRgb);
            page.SetResolution(Dpi, Dpi);
            using (Graphics g = Graphics.FromImage(page))
            {
                g.Clear(Color.White);
            }
            return page;
        }

        /// <summary>
        /// Opens the file that the following pages go to. With newFile the file is made anew.
        /// Without it, a path that is open already stays open as it is, an existing file gets the
        /// pages after its own, and a missing one is made.
        /// </summary>
        public bool OpenFileTiff(string fullPath, bool newFile, LogUtil log)
        {
            try
            {
                string path = Path.GetFullPath(fullPath);
                if (_file != null)
                {
                    if (!newFile && path == _path)
                    {
                        return true;
                    }
                    CloseFileTiff();
                }

                if (newFile || !File.Exists(path))
                {
                    _file = new FileStream(path, FileMode.Create, FileAccess.ReadWrite, FileShare.Read);
                    // Little-endian header; the offset of the first page follows.
                    Write(new byte[] { (byte)'I', (byte)'I', 42, 0 });
                    _nextDirectoryPointer = _file.Position;
                    WriteUInt32(0);
                }
                else
                {
                    _file = new FileStream(path, FileMode.Open, FileAccess.ReadWrite, FileShare.Read);
                    _nextDirectoryPointer = FindLastDirectoryPointer();
                }
                _file.Flush();
                _path = path;
                return true;
            }
            catch (Exception e)
            {
                _file?.Dispose();
                _file = null;
                _path = null;
                log?.ErrorMessage(e);
                return false;
            }
        }

        /// <summary>
        /// Appends the bitmap as the next page of the open file.
        /// </summary>
        public void SavePageToTiff(Bitmap page)
        {
            if (_file == null)
            {
                throw new InvalidOperationException("No TIFF file is open.");
            }

            int width = page.Width;
            int height = page.Height;
            byte[] strip = PackPage(page);

            _file.Seek(0, SeekOrigin.End);
            long stripOffset = _file.Position;
            Write(strip);
            if (_file.Position % 2 != 0)
            {
                _file.WriteByte(0);
            }

            long resolutionOffset = _file.Position;
            // Resolution as dots per inch, a rational of hundredths.
            WriteUInt32((uint)Math.Round(page.HorizontalResolution * 100));
            WriteUInt32(100);
            WriteUInt32((uint)Math.Round(page.VerticalResolution * 100));
            WriteUInt32(100);

            long directory = _file.Position;
            var entries = new List<uint[]>
            {
                new uint[] { 254, TypeLong, 1, 2 },              // NewSubfileType: a page of many
                new uint[] { 256, TypeLong, 1, (uint)width },    // ImageWidth
                new uint[] { 257, TypeLong, 1, (uint)height },   // ImageLength
                new uint[] { 258, TypeShort, 1, 8 },             // BitsPerSample
                new uint[] { 259, TypeShort, 1, 32773 },         // Compression: PackBits
                new uint[] { 262, TypeShort, 1, 1 },             // Photometric: black is zero
                new uint[] { 273, TypeLong, 1, (uint)stripOffset }, // StripOffsets
                new uint[] { 277, TypeShort, 1, 1 },             // SamplesPerPixel
                new uint[] { 278, TypeLong, 1, (uint)height },   // RowsPerStrip: one strip
                new uint[] { 279, TypeLong, 1, (uint)strip.Length }, // StripByteCounts
                new uint[] { 282, TypeRational, 1, (uint)resolutionOffset }, // XResolution
                new uint[] { 283, TypeRational, 1, (uint)resolutionOffset + 8 }, // YResolution
                new uint[] { 296, TypeShort, 1, 2 }              // ResolutionUnit: inch
            };
            WriteUInt16((ushort)entries.Count);
            foreach (uint[] entry in entries)
            {
                WriteUInt16((ushort)entry[0]);
                WriteUInt16((ushort)entry[1]);
                WriteUInt32(entry[2]);
                // A SHORT value sits in the first two bytes of the field, which little-endian
                // order gives.
                WriteUInt32(entry[3]);
            }
            long pointer = _file.Position;
            WriteUInt32(0);

            _file.Seek(_nextDirectoryPointer, SeekOrigin.Begin);
            WriteUInt32((uint)directory);
            _nextDirectoryPointer = pointer;
            _file.Flush();
        }

        /// <summary>
        /// Closes the open file; nothing happens when none is open.
        /// </summary>
        public void CloseFileTiff()
        {
            if (_file != null)
            {
                _file.Dispose();
                _file = null;
                _path = null;
            }
        }

        /// <summary>
        /// Grey levels of the page, each row PackBits-compressed on its own.
        /// </summary>
        private static byte[] PackPage(Bitmap page)
        {
            var packed = new MemoryStream();
            BitmapData data = page.LockBits(new Rectangle(0, 0, page.Width, page.Height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
            try
            {
                byte[] rgb = new byte[Math.Abs(data.Stride)];
                byte[] grey = new byte[page.Width];
                for (int y = 0; y < page.Height; y++)
                {
                    System.Runtime.InteropServices.Marshal.Copy(IntPtr.Add(data.Scan0, y * data.Stride), rgb, 0, rgb.Length);
                    for (int x = 0; x < grey.Length; x++)
                    {
                        // The bytes are blue, green, red.
                        grey[x] = (byte)((rgb[3 * x] * 114 + rgb[3 * x + 1] * 587 + rgb[3 * x + 2] * 299 + 500) / 1000);
                    }
                    PackBits(grey, packed);
                }
            }
            finally
            {
                page.UnlockBits(data);
            }
            return packed.ToArray();
        }

        /// <summary>
        /// PackBits: runs of 2 to 128 equal bytes as (1 - n, byte), other bytes as literal groups
        /// of up to 128 after (n - 1).
        /// </summary>
        private static void PackBits(byte[] row, Stream output)
        {
            int i = 0;
            while (i < row.Length)
            {
                int run = 1;
                while (i + run < row.Length && run < 128 && row[i + run] == row[i])
                {
                    run++;
                }
                if (run > 1)
                {
                    output.WriteByte((byte)(1 - run));
                    output.WriteByte(row[i]);
                    i += run;
                    continue;
                }

                int start = i;
                while (i < row.Length && i - start < 128 && (i + 1 >= row.Length || row[i + 1] != row[i]))
                {
                    i++;
                }
                if (i == start)
                {
                    // A run begins at once: it is taken on the next round.
                    continue;
                }
                output.WriteByte((byte)(i - start - 1));
                output.Write(row, start, i - start);
            }
        }

        /// <summary>
        /// Walks the page directories of an existing little-endian file to the last one.
        /// </summary>
        private long FindLastDirectoryPointer()
        {
            byte[] header = new byte[4];
            if (_file.Read(header, 0, 4) != 4 || header[0] != 'I' || header[1] != 'I' || header[2] != 42 || header[3] != 0)
            {
                throw new InvalidDataException("'" + _file.Name + "' is not a little-endian TIFF file, so pages cannot be added to it.");
            }
            long pointer = 4;
            var seen = new HashSet<long>();
            uint directory = ReadUInt32(pointer);
            while (directory != 0)
            {
                if (!seen.Add(directory) || directory + 2 > _file.Length)
                {
                    throw new InvalidDataException("'" + _file.Name + "' has a broken page directory.");
                }
                ushort count = ReadUInt16(directory);
                pointer = directory + 2 + count * 12L;
                directory = ReadUInt32(pointer);
            }
            return pointer;
        }

        private ushort ReadUInt16(long position)
        {
            byte[] bytes = new byte[2];
            _file.Seek(position, SeekOrigin.Begin);
            if (_file.Read(bytes, 0, 2) != 2)
            {
                throw new EndOfStreamException();
            }
            return (ushort)(bytes[0] | bytes[1] << 8);
        }

        private uint ReadUInt32(long position)
        {
            byte[] bytes = new byte[4];
            _file.Seek(position, SeekOrigin.Begin);
            if (_file.Read(bytes, 0, 4) != 4)
            {
                throw new EndOfStreamException();
            }
            return (uint)(bytes[0] | bytes[1] << 8 | bytes[2] << 16 | bytes[3] << 24);
        }

        private void Write(byte[] bytes)
        {
            _file.Write(bytes, 0, bytes.Length);
        }

        private void WriteUInt16(ushort value)
        {
            Write(new[] { (byte)value, (byte)(value >> 8) });
        }

        private void WriteUInt32(uint value)
        {
            Write(new[] { (byte)value, (byte)(value >> 8), (byte)(value >> 16), (byte)(value >> 24) });
        }
    }
}
