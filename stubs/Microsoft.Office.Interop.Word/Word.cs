// Stand-in for Word automation (Microsoft.Office.Interop.Word), which needs Word itself and
// cannot be had here. Only the members the code calls. A document is kept in memory as a list of
// paragraphs (text, a page break or a picture) and written as a real Word document through
// DocumentFormat.OpenXml. The file is always Office Open XML (.docx content), also when it is
// named .doc and saved as wdFormatDocument; Word opens it either way.
// Paste takes the picture from the system clipboard: on Windows the device-independent bitmap a
// copied image leaves there, read through user32. Where there is no such clipboard a caller hands
// the picture in through Application.ClipboardPicture.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using W = DocumentFormat.OpenXml.Wordprocessing;
using A = DocumentFormat.OpenXml.Drawing;
using DW = DocumentFormat.OpenXml.Drawing.Wordprocessing;
using PIC = DocumentFormat.OpenXml.Drawing.Pictures;

namespace Microsoft.Office.Interop.Word
{
    /// <summary>The file format SaveAs2 is asked for.</summary>
    public enum WdSaveFormat
    {
        wdFormatDocument = 0
    }

    public interface _Application
    {
        Documents Documents { get; }
        void Quit(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument);
    }

    /// <summary>One Word instance with its open documents.</summary>
    public class Application : _Application
    {
        /// <summary>
        /// Where Paste reads the picture (PNG or BMP file bytes; null when the clipboard holds none).
        /// </summary>
        public static Func<byte[]> ClipboardPicture { get; set; } = ReadClipboardBitmap;

        public Documents Documents { get; } = new Documents();

        /// <summary>Closes the documents still open; the stand-in cannot ask about unsaved ones.</summary>
        public void Quit(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument)
        {
            foreach (var doc in Documents.Open.ToList())
                doc.Close(ref SaveChanges, ref OriginalFormat, ref RouteDocument);
        }

        [DllImport("user32.dll")] private static extern bool OpenClipboard(IntPtr owner);
        [DllImport("user32.dll")] private static extern bool CloseClipboard();
        [DllImport("user32.dll")] private static extern IntPtr GetClipboardData(uint format);
        [DllImport("kernel32.dll")] private static extern IntPtr GlobalLock(IntPtr handle);
        [DllImport("kernel32.dll")] private static extern bool GlobalUnlock(IntPtr handle);
        [DllImport("kernel32.dll")] private static extern UIntPtr GlobalSize(IntPtr handle);

        /// <summary>Reads the clipboard's CF_DIB and puts a BMP file header in front of it.</summary>
        private static byte[] ReadClipboardBitmap()
        {
            if (!OperatingSystem.IsWindows() || !OpenClipboard(IntPtr.Zero))
                return null;
            try
            {
                IntPtr handle = GetClipboardData(8);
                IntPtr data = handle == IntPtr.Zero ? IntPtr.Zero : GlobalLock(handle);
                if (data == IntPtr.Zero)
                    return null;
                var bmp = new byte[14 + (long)GlobalSize(handle)];
                Marshal.Copy(data, bmp, 14, bmp.Length - 14);
                GlobalUnlock(handle);
                // The pixels follow the info header, the colour table and, for BI_BITFIELDS, three masks.
                int headerSize = BitConverter.ToInt32(bmp, 14), bitCount = BitConverter.ToInt16(bmp, 28);
                int compression = BitConverter.ToInt32(bmp, 30), coloursUsed = BitConverter.ToInt32(bmp, 46);
                int colours = coloursUsed != 0 ? coloursUsed : bitCount <= 8 ? 1 << bitCount : 0;
                bmp[0] = (byte)'B';
                bmp[1] = (byte)'M';
                BitConverter.GetBytes(bmp.Length).CopyTo(bmp, 2);
                BitConverter.GetBytes(14 + headerSize + colours * 4 + (compression == 3 && headerSize == 40 ? 12 : 0)).CopyTo(bmp, 10);
                return bmp;
            }
            finally
            {
                CloseClipboard();
            }
        }
    }

    /// <summary>The open documents of one Word instance.</summary>
    public class Documents
    {
        internal readonly List<Document> Open = new List<Document>();

        /// <summary>Opens a new blank document (one empty paragraph).</summary>
        public Document Add(ref object Template, ref object NewTemplate, ref object DocumentType, ref object Visible)
        {
            var doc = new Document(this);
            Open.Add(doc);
            return doc;
        }
    }

    public interface _Document
    {
        PageSetup PageSetup { get; }
        Paragraphs Paragraphs { get; }
        void SaveAs2(ref object FileName, ref object FileFormat, ref object LockComments, ref object Password,
            ref object AddToRecentFiles, ref object WritePassword, ref object ReadOnlyRecommended,
            ref object EmbedTrueTypeFonts, ref object SaveNativePictureFormat, ref object SaveFormsData,
            ref object SaveAsAOCELetter, ref object Encoding, ref object InsertLineBreaks,
            ref object AllowSubstitutions, ref object LineEnding, ref object AddBiDiMarks, ref object CompatibilityMode);
        void Save();
        void Close(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument);
    }

    /// <summary>One document: its paragraphs, page set-up and the file it was saved to.</summary>
    public class Document : _Document
    {
        private readonly Documents _owner;
        private string _fileName;

        internal Document(Documents owner)
        {
            _owner = owner;
        }

        public PageSetup PageSetup { get; } = new PageSetup();

        public Paragraphs Paragraphs { get; } = new Paragraphs();

        /// <summary>Fixes the file name and writes the document there.</summary>
        public void SaveAs2(ref object FileName, ref object FileFormat, ref object LockComments, ref object Password,
            ref object AddToRecentFiles, ref object WritePassword, ref object ReadOnlyRecommended,
            ref object EmbedTrueTypeFonts, ref object SaveNativePictureFormat, ref object SaveFormsData,
            ref object SaveAsAOCELetter, ref object Encoding, ref object InsertLineBreaks,
            ref object AllowSubstitutions, ref object LineEnding, ref object AddBiDiMarks, ref object CompatibilityMode)
        {
            _fileName = (string)FileName;
            Save();
        }

        /// <summary>Writes the document to the file it was last saved as.</summary>
        public void Save()
        {
            if (_fileName == null)
                throw new InvalidOperationException("The document has no file name yet.");
            using (var package = WordprocessingDocument.Create(_fileName, WordprocessingDocumentType.Document))
            {
                var main = package.AddMainDocumentPart();
                var body = new W.Body();
                uint pictureId = 0;
                foreach (var range in Paragraphs.Items.Select(p => p.Range))
                {
                    var run = new W.Run();
                    if (range.Picture != null)
                        run.Append(Picture(main, range.Picture, ++pictureId));
                    else if (range.PageBreak)
                        run.Append(new W.Break { Type = W.BreakValues.Page });
                    else
                        run.Append(new W.Text(range.Text) { Space = SpaceProcessingModeValues.Preserve });
                    body.Append(new W.Paragraph(run));
                }
                // Letter paper; Word keeps margins in twentieths of a point.
                body.Append(new W.SectionProperties(new W.PageSize { Width = 12240U, Height = 15840U },
                    new W.PageMargin
                    {
                        Top = (int)(PageSetup.TopMargin * 20), Bottom = (int)(PageSetup.BottomMargin * 20),
                        Left = (uint)(PageSetup.LeftMargin * 20), Right = (uint)(PageSetup.RightMargin * 20),
                        Header = 720U, Footer = 720U, Gutter = 0U
                    }));
                main.Document = new W.Document(body);
            }
        }

        /// <summary>
        /// Closes the document. The stand-in cannot ask about unsaved changes, so they are dropped.
        /// </summary>
        public void Close(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument)
        {
            _owner.Open.Remove(this);
        }

        /// <summary>An inline picture at its pixel size (96 dpi), shrunk to the text width if wider.</summary>
        private W.Drawing Picture(MainDocumentPart main, byte[] picture, uint id)
        {
            bool png = picture[0] == 0x89;
            var part = main.AddImagePart(png ? "image/png" : "image/bmp");
            using (var stream = part.GetStream())
                stream.Write(picture, 0, picture.Length);
            long cx = 9525L * (png ? BinaryPrimitives.ReadInt32BigEndian(picture.AsSpan(16)) : BitConverter.ToInt32(picture, 18));
            long cy = 9525L * (png ? BinaryPrimitives.ReadInt32BigEndian(picture.AsSpan(20)) : Math.Abs(BitConverter.ToInt32(picture, 22)));
            long width = (long)((612 - PageSetup.LeftMargin - PageSetup.RightMargin) * 12700);
            if (cx > width)
            {
                cy = cy * width / cx;
                cx = width;
            }
            string name = "Picture " + id;
            return new W.Drawing(new DW.Inline(
                new DW.Extent { Cx = cx, Cy = cy },
                new DW.DocProperties { Id = id, Name = name },
                new A.Graphic(new A.GraphicData(new PIC.Picture(
                    new PIC.NonVisualPictureProperties(new PIC.NonVisualDrawingProperties { Id = id, Name = name },
                        new PIC.NonVisualPictureDrawingProperties()),
                    new PIC.BlipFill(new A.Blip { Embed = main.GetIdOfPart(part) }, new A.Stretch(new A.FillRectangle())),
                    new PIC.ShapeProperties(new A.Transform2D(new A.Offset { X = 0, Y = 0 }, new A.Extents { Cx = cx, Cy = cy }),
                        new A.PresetGeometry { Preset = A.ShapeTypeValues.Rectangle })))
                { Uri = "http://schemas.openxmlformats.org/drawingml/2006/picture" })));
        }
    }

    /// <summary>Page margins in points (72 points to the inch).</summary>
    public class PageSetup
    {
        public float TopMargin { get; set; } = 72;
        public float BottomMargin { get; set; } = 72;
        public float LeftMargin { get; set; } = 72;
        public float RightMargin { get; set; } = 72;
    }

    /// <summary>The paragraphs of a document, in order; a document always has at least one.</summary>
    public class Paragraphs
    {
        internal readonly List<Paragraph> Items = new List<Paragraph> { new Paragraph() };

        public Paragraph Last => Items[Items.Count - 1];

        /// <summary>Appends a new empty paragraph at the end of the document.</summary>
        public Paragraph Add(ref object Range)
        {
            var paragraph = new Paragraph();
            Items.Add(paragraph);
            return paragraph;
        }
    }

    public class Paragraph
    {
        public Range Range { get; } = new Range();
    }

    /// <summary>
    /// The content of one paragraph: text, a page break or a picture. Each write replaces what the
    /// range held.
    /// </summary>
    public class Range
    {
        private string _text = string.Empty;

        internal bool PageBreak { get; private set; }
        internal byte[] Picture { get; private set; }

        public string Text
        {
            get { return _text; }
            set
            {
                _text = value ?? string.Empty;
                PageBreak = false;
                Picture = null;
            }
        }

        /// <summary>Replaces the range with a break; with no type given, a page break.</summary>
        public void InsertBreak(ref object Type)
        {
            Text = string.Empty;
            PageBreak = true;
        }

        /// <summary>Replaces the range with the picture on the clipboard.</summary>
        public void Paste()
        {
            byte[] picture = Application.ClipboardPicture?.Invoke();
            if (picture == null)
                throw new InvalidOperationException("The clipboard holds no picture to paste.");
            Text = string.Empty;
            Picture = picture;
        }
    }
}
