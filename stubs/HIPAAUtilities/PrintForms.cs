// Stand-in for the outside HIPAAUtilities form printer: the drawing surface of the enrollment
// form, in millimetres, over a printer or screen Graphics or a PDFsharp page.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using PdfSharp.Drawing;
using PdfSharp.Fonts;

namespace HIPAAUtilities
{
    /// <summary>
    /// Base of a printed form. The form draws through <see cref="oPrinter"/> in millimetres; the
    /// target is a System.Drawing Graphics (printer page, preview or TIFF page) or a PDFsharp page.
    /// </summary>
    public class PrintForms
    {
        protected FormSurface oPrinter;
        protected Brush PaintBrush;
        protected Pen DrawPen;

        /// <summary>
        /// A form without a target yet; <see cref="SetGraphics(Graphics)"/> gives it one.
        /// </summary>
        public PrintForms(RegistryUtil reg, LogUtil log)
        {
            oPrinter = new FormSurface();
            PaintBrush = Brushes.Black;
            // 0.25 mm, the usual hairline of a printed form.
            DrawPen = new Pen(Color.Black, 0.25f);
        }

        public PrintForms(Graphics g, RegistryUtil reg, LogUtil log)
            : this(reg, log)
        {
            SetGraphics(g);
        }

        public PrintForms(XGraphics g, RegistryUtil reg, LogUtil log)
            : this(reg, log)
        {
            SetGraphics(g);
        }

        /// <summary>
        /// Draws on a System.Drawing Graphics from now on. Its page unit is set to millimetres,
        /// whatever it was (a printer page comes in hundredths of an inch).
        /// </summary>
        public void SetGraphics(Graphics g)
        {
            g.PageUnit = GraphicsUnit.Millimeter;
            oPrinter.SetTarget(g);
        }

        /// <summary>
        /// Draws on a PDFsharp page from now on; the page is in points.
        /// </summary>
        public void SetGraphics(XGraphics g)
        {
            oPrinter.SetTarget(g);
        }
    }

    /// <summary>
    /// Draws text and rectangles, given in millimetres, on the current target.
    /// </summary>
    public class FormSurface
    {
        private const double PointsPerMillimetre = 72 / 25.4;

        private static readonly bool OnMono = Type.GetType("Mono.Runtime") != null;

        private Graphics _graphics;
        private XGraphics _xGraphics;
        private readonly Dictionary<Font, XFont> _xFonts = new Dictionary<Font, XFont>();

        internal void SetTarget(Graphics g)
        {
            _graphics = g ?? throw new ArgumentNullException(nameof(g));
            _xGraphics = null;
        }

        internal void SetTarget(XGraphics g)
        {
            _xGraphics = g ?? throw new ArgumentNullException(nameof(g));
            _graphics = null;
            LiberationFontResolver.Register();
        }

        /// <summary>
        /// Draws the text with its top left corner at (x, y) mm.
        /// </summary>
        public void DrawString(string text, Font font, Brush brush, float x, float y)
        {
            if (string.IsNullOrEmpty(text))
            {
                return;
            }
            if (_graphics != null)
            {
                if (OnMono)
                {
                    DrawStringAsPath(text, font, brush, x, y);
                }
                else
                {
                    _graphics.DrawString(text, font, brush, x, y);
                }
            }
            else
            {
                XGraphics page = Page();
                page.DrawString(text, ToXFont(font), new XSolidBrush(ToXColor(SolidColor(brush))),
                    x * PointsPerMillimetre, y * PointsPerMillimetre, XStringFormats.TopLeft);
            }
        }

        /// <summary>
        /// Draws the outline of a rectangle given in mm; the pen width is in mm too.
        /// </summary>
        public void DrawRectangle(Pen pen, float x, float y, float width, float height)
        {
            if (_graphics != null)
            {
                _graphics.DrawRectangle(pen, x, y, width, height);
            }
            else
            {
                XGraphics page = Page();
                page.DrawRectangle(new XPen(ToXColor(pen.Color), pen.Width * PointsPerMillimetre),
                    x * PointsPerMillimetre, y * PointsPerMillimetre, width * PointsPerMillimetre, height * PointsPerMillimetre);
            }
        }

        /// <summary>
        /// libgdiplus places DrawString text in device units whatever the page unit, and sizes it
        /// differently on a printer page; a filled outline of the text follows the page unit like
        /// the rectangles do, on bitmaps, previews and printers alike.
        /// </summary>
        private void DrawStringAsPath(string text, Font font, Brush brush, float x, float y)
        {
            using (var path = new GraphicsPath())
            {
                // The outline is made 100 times too large and drawn scaled down into place: at
                // small sizes its letter spacing comes out crushed, and libgdiplus adds a
                // one-pixel stroke to a filled path unless the drawing is scaled. Its size is in
                // page units: points to millimetres.
                path.AddString(text, font.FontFamily, (int)font.Style, font.SizeInPoints * 25.4f / 72 * 100, new PointF(0, 0), StringFormat.GenericDefault);
                GraphicsState state = _graphics.Save();
                _graphics.TranslateTransform(x, y);
                _graphics.ScaleTransform(0.01f, 0.01f);
                _graphics.SmoothingMode = SmoothingMode.AntiAlias;
                _graphics.FillPath(brush, path);
                _graphics.Restore(state);
            }
        }

        private XGraphics Page()
        {
            if (_xGraphics == null)
            {
                throw new InvalidOperationException("The form has nothing to draw on: SetGraphics was not called.");
            }
            return _xGraphics;
        }

        /// <summary>
        /// The PDF font of a System.Drawing font: same family (as asked for, e.g. "Arial"), size in
        /// points and style.
        /// </summary>
        private XFont ToXFont(Font font)
        {
            if (!_xFonts.TryGetValue(font, out XFont xFont))
            {
                string family = string.IsNullOrEmpty(font.OriginalFontName) ? font.Name : font.OriginalFontName;
                // FontStyle and XFontStyleEx share their flag values.
                xFont = new XFont(family, font.SizeInPoints, (XFontStyleEx)font.Style);
                _xFonts.Add(font, xFont);
            }
            return xFont;
        }

        private static Color SolidColor(Brush brush)
        {
            if (brush is SolidBrush solid)
            {
                return solid.Color;
            }
            throw new ArgumentException("Only solid brushes can be drawn on a PDF page.", nameof(brush));
        }

        private static XColor ToXColor(Color color)
        {
            return XColor.FromArgb(color.A, color.R, color.G, color.B);
        }
    }

    /// <summary>
    /// Gives PDFsharp (Core build, which finds no fonts by itself) the font files of "Arial" from
    /// Debian's fonts-liberation: Liberation Sans has Arial's metrics.
    /// </summary>
    internal class LiberationFontResolver : IFontResolver
    {
        private const string FontFolder = "/usr/share/fonts/truetype/liberation";
        private static readonly object _sync = new object();

        /// <summary>
        /// Sets this resolver as PDFsharp's font resolver unless one is set already. It must be
        /// set before the first XFont is made.
        /// </summary>
        public static void Register()
        {
            lock (_sync)
            {
                if (GlobalFontSettings.FontResolver == null)
                {
                    GlobalFontSettings.FontResolver = new LiberationFontResolver();
                }
            }
        }

        public FontResolverInfo ResolveTypeface(string familyName, bool bold, bool italic)
        {
            string family = familyName.Trim().ToLowerInvariant();
            if (family != "arial" && family != "liberation sans")
            {
                return null;
            }
            string face = "LiberationSans-" + (bold ? (italic ? "BoldItalic" : "Bold") : (italic ? "Italic" : "Regular"));
            return new FontResolverInfo(face);
        }

        public byte[] GetFont(string faceName)
        {
            string path = Path.Combine(FontFolder, faceName + ".ttf");
            if (!File.Exists(path))
            {
                throw new FileNotFoundException("The font file is missing (package fonts-liberation).", path);
            }
            return File.ReadAllBytes(path);
        }
    }
}
