/*
 * Lays text out into lines that fit a given width and an optional height, then draws them aligned
 * inside a rectangle. Text, Font, LayoutSize and Options only set a changed flag. Size, TextLines
 * and DrawString rerun ComputeLayout while it is set, so the measured lines are kept between
 * draws. ComputeLayout breaks text at spaces, hyphens and line breaks, splits words wider than the
 * width, and, with an ellipsis allowed, shortens the last fitting line and appends one. AddLine
 * enforces the height and single-line limits and keeps the overall size current.
 */
using System;
using System.Windows;
using System.Collections;
using System.Drawing;

namespace MiviRo.Drawing {
    public class StringFormatter {
        [Flags]
        private enum StringFormatFlags {
            VertAlignMask = 0x00C,
            Top = 0x000,
            Middle = 0x004,
            Bottom = 0x008,
            HorizAlignMask = 0x003,
            Left = 0x000,
            Center = 0x001,
            Right = 0x002
        };

        /// <summary>
        /// Single ellipsis character, used unless the options ask for ElipseString or NoElipse.
        /// </summary>
        private const string ElipseChar = "…";
        private const string ElipseString = "...";

        private string text;
        private Font font;
        private Size layoutSize;
        private StringFormatOptions options;
        private Size size;
        private TextLine[] textLines;

        public string Text {
            get { return text; }
            set {
                if (text != value) {
                    text = value;
                    changed = true;
                }
            }
        }
        public Font Font {
            get { return font; }
            set {
                if (font != value) {
                    font = value;
                    changed = true;
                }
            }
        }
        public Size LayoutSize {
            get { return layoutSize; }
            set {
                if (layoutSize != value) {
                    layoutSize = value;
                    changed = true;
                }
            }
        }
        public StringFormatOptions Options {
            get { return options; }
            set {
                if (options != value) {
                    options = value;
                    changed = true;
                }
            }
        }
        public Size Size {
            get {
                if (changed)
                    ComputeLayout();
                return size;
            }
        }
        public TextLine[] TextLines {
            get {
                if (changed)
                    ComputeLayout();
                return textLines;
            }
        }

        public bool SingleLine {
            get { return (options & StringFormatOptions.SingleLine) != 0; }
            set {
                if (value) options |= StringFormatOptions.SingleLine;
                else options &= ~StringFormatOptions.SingleLine;
                // Sets the flag every time, while the other setters compare first.
                changed = true;
            }
        }
        public bool NoElipse {
            get { return (options & StringFormatOptions.NoElipse) != 0; }
        }
        private StringFormatFlags VerticalAlignment {
            get { return (StringFormatFlags)options & StringFormatFlags.VertAlignMask; }
        }
        private StringFormatFlags HorizontalAlignment {
            get { return (StringFormatFlags)options & StringFormatFlags.HorizAlignMask; }
        }
        public static bool DebugOutline = false;
        private static Color DebugOutlineOuterColor = Color.Blue;
        private static Color DebugOutlineInnerColor = Color.Red;

        /// <summary>
        /// Builds and lays out a new formatter on each call; an instance keeps its layout between
        /// draws instead.
        /// </summary>
        public static void DrawString(Graphics g, string text, Font font, Brush brush, Rectangle rc, StringFormatOptions options) {
            StringFormatter sf = new StringFormatter(text, font, rc.Size, options);
            sf.DrawString(g, brush, rc.X, rc.Y);
        }

        /// <summary>
        /// A layout height of 0 means no height limit, since AddLine checks the height only when it
        /// is positive.
        /// </summary>
        public StringFormatter(string text, Font font, int layoutWidth, StringFormatOptions options)
            : this(text, font, new Size(layoutWidth, 0), options) { }

        /// <summary>
        /// Use Size.Width for no multiple-line layout
        /// Use Size.Height for ejupsis '...'
        /// </summary>
        public StringFormatter(string text, Font font, Size layoutSize, StringFormatOptions options) {
            this.text = text;
            this.font = font;
            this.layoutSize = layoutSize;
            this.options = options;

            // Layout runs at once, so text must be non-null here because ComputeLayout reads its
            // length.
            ComputeLayout();
        }

        public void DrawString(Graphics g, Brush brush, int x, int y) {
            if (changed)
                ComputeLayout();

            // With no height limit the box is as tall as the measured text, so vertical alignment
            // then has no effect.
            Rectangle rcLayout = new Rectangle(
                x,
                y,
                layoutSize.Width,
                layoutSize.Height < 1 ? size.Height : layoutSize.Height
            );
            if (DebugOutline)
                g.DrawRectangle(new Pen(DebugOutlineOuterColor), rcLayout);

            int top = y;
            switch (VerticalAlignment) {
                case StringFormatFlags.Top:
                    break;
                case StringFormatFlags.Middle:
                    // For example, a 40-pixel box and 26 pixels of text move the first line down
                    // 7. Text taller than the box is never moved up.
                    top += Math.Max(0, ((layoutSize.Height < 1 ? size.Height : layoutSize.Height) - size.Height) / 2);
                    break;
                case StringFormatFlags.Bottom:
                    top += Math.Max(0, (layoutSize.Height < 1 ? size.Height : layoutSize.Height) - size.Height);
                    break;
            }
            foreach (TextLine textLine in TextLines) {
                int left = x;
                switch (HorizontalAlignment) {
                    case StringFormatFlags.Left:
                        break;
                    case StringFormatFlags.Center:
                        // The +1 rounds odd gaps up: a 45-pixel line in 100 pixels starts 28
                        // pixels in.
                        left += Math.Max(0, (layoutSize.Width - textLine.Size.Width + 1) / 2);
                        break;
                    case StringFormatFlags.Right:
                        left += Math.Max(0, layoutSize.Width - textLine.Size.Width);
                        break;
                }
                // The width is one less for the outline, since DrawRectangle covers one pixel
                // more, then restored for drawing the text.
                Rectangle rc = new Rectangle(left, top, textLine.Size.Width - 1, textLine.Size.Height);
                if (DebugOutline)
                    g.DrawRectangle(new Pen(DebugOutlineInnerColor), rc);
                rc.Width += 1;
                g.DrawString(textLine.Text, font, brush, rc);
                top += textLine.Size.Height;
            }
        }

        private bool changed = true;
        /// <summary>
        /// Stripped from the end of a shortened line before the ellipsis is added, so the line does
        /// not end in a space or punctuation.
        /// </summary>
        private static char[] trimChars = new char[] { ' ', '.', ';', ',', ':', ',', '-' };
        private void ComputeLayout() {
            ArrayList lines = new ArrayList();
            // A 1x1 bitmap supplies a Graphics used only for measuring.
            Bitmap bmp = new Bitmap(1, 1);
            Graphics g = Graphics.FromImage(bmp);
            string elipse = (options & StringFormatOptions.NoElipse) != 0 ? String.Empty : ((options & StringFormatOptions.ElipseString) != 0 ? ElipseString : ElipseChar);
            int elipseWidth = MeasureString(g, elipse, font).Width;
            int i = 0;
            size = new Size(0, 0);

            // The outer loop builds one line per pass; the inner loop adds words while the line is
            // narrower than the layout width.
            while (i < text.Length) {
                string word = "";
                string space = "";
                string line = "";
                Size sizeLine = new Size(0, 0);

                while (sizeLine.Width < layoutSize.Width && i < text.Length) {
                    // A word runs up to the next space, hyphen or line break, and a hyphen stays
                    // with the word before it, so "well-known" is taken as "well-" and then
                    // "known".
                    int len = text.Substring(i).IndexOfAny(new char[] { ' ', '-', '\n', '\r' });
                    if (len < 0)
                        len = text.Length - i;
                    else if (text[i + len] == '-')
                        len++;
                    word = text.Substring(i, len);

                    if (word.Length > 0) {
                        Size sizeWordAndSpace = MeasureString(g, line + space + word, font);

                        if (sizeWordAndSpace.Width > layoutSize.Width) {
                            // The line is shortened when an ellipsis is allowed and either only
                            // one line is wanted or another line of this height would pass the
                            // layout height. Characters come off the end, with trailing
                            // punctuation trimmed, until the line plus the ellipsis fits.
                            if (!NoElipse && (SingleLine || (layoutSize.Height > 0 && size.Height + 2 * sizeLine.Height > layoutSize.Height))) {
                                line = line + space + word;
                                while (line.Length > 0 && sizeWordAndSpace.Width > layoutSize.Width) {
                                    line = line.Substring(0, line.Length - 1).TrimEnd(trimChars);
                                    sizeWordAndSpace = MeasureString(g, line + elipse, font);
                                }
                                line += elipse;
                                sizeLine = sizeWordAndSpace;
                                break;
                            } else {
                                // Otherwise the current line is finished and the word starts the
                                // next one, unless AddLine reports that no more lines fit.
                                if (AddLine(lines, line, sizeLine))
                                    break;
                                sizeLine = MeasureString(g, word, font);
                                // A word wider than the whole width is cut to a prefix of at least
                                // one character, found by measuring growing prefixes. i then moves
                                // only past that prefix, and the rest goes on the following lines.
                                if (sizeLine.Width > layoutSize.Width) {
                                    for (int j = 1; j <= word.Length; j++) {
                                        Size sizeSubword = MeasureString(g, word.Substring(0, j), font);
                                        if (sizeSubword.Width >= layoutSize.Width || j >= word.Length - 1) {
                                            line = word.Substring(0, Math.Max(1, j - 1));
                                            sizeLine = MeasureString(g, line, font);
                                            word = line;
                                        }
                                    }

                                } else {
                                    line = word;
                                    sizeLine = MeasureString(g, line, font);
                                }
                            }
                        } else {
                            line = line + space + word;
                            sizeLine = sizeWordAndSpace;
                        }
                        i += word.Length;
                        space = String.Empty;
                    }
                    bool done = false;
                    // Spaces after a word are gathered into space and inserted only if another
                    // word joins the line, so lines never end with those spaces.
                    while (i < text.Length && !done) {
                        char ch = text[i];
                        switch (ch) {
                            case ' ':
                                space += text[i++];
                                break;
                            case '\r':
                                i++;
                                break;
                            case '\n':
                                // A newline ends the line. The empty line that follows keeps the
                                // previous height, so consecutive newlines give blank lines of
                                // text height.
                                if (AddLine(lines, line, sizeLine)) {
                                    i = text.Length;
                                    break;
                                }
                                line = String.Empty;
                                sizeLine = new Size(0, sizeLine.Height);
                                space = String.Empty;
                                i++;
                                break;
                            default:
                                done = true;
                                break;
                        }
                    }
                }
                if (AddLine(lines, line, sizeLine))
                    break;
            }
            textLines = (TextLine[])lines.ToArray(typeof(TextLine));
            changed = false;

            g.Dispose();
            bmp.Dispose();
        }

        /// <summary>
        /// Returns true when layout must stop. A line is refused if it would pass the height limit
        /// or if a single-line layout already has a line. After adding a line, it also stops when
        /// another line of the same height would not fit. With height 30 and 14-pixel lines, the
        /// first line gives 14 and layout continues; the second gives 28 and layout stops, since 42
        /// &gt; 30.
        /// </summary>
        private bool AddLine(ArrayList lines, string line, Size lineSize) {
            if (
                (layoutSize.Height > 0 && lineSize.Height + size.Height > layoutSize.Height) // Too high
                || (SingleLine && lines.Count > 0)                                       // More than 1 Line
                ) {
                return true;
            }

            lines.Add(new TextLine(line, lineSize));
            size.Height += lineSize.Height;
            if (lineSize.Width > size.Width)
                size.Width = lineSize.Width;

            return SingleLine || (layoutSize.Height > 0 && size.Height + lineSize.Height > layoutSize.Height);
        }

        /// <summary>
        /// Rounds the float size to the nearest pixel: 12.4 becomes 12 and 12.5 becomes 13.
        /// </summary>
        private Size MeasureString(Graphics g, string str, Font font) {
            SizeF size = g.MeasureString(str, font);
            return new Size((int)(size.Width + 0.5), (int)(size.Height + 0.5));
        }

        /// <summary>
        /// One laid-out line and its measured pixel size.
        /// </summary>
        public class TextLine {
            public string Text;
            public Size Size;

            public TextLine(string text, Size size) {
                Text = text;
                Size = size;
            }
        }
    }
}
