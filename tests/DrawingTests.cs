/*
 * xUnit tests of the drawing elements. They check that a rotating label changes its text on a
 * timer, that a moved child element reports the canvas area to redraw, and how StringFormatter
 * wraps text at words or cuts it to one line.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using MiviRo.Drawing;
using Xunit;

namespace MiviRo.Weather.Tests
{
    public class DrawingTests
    {
        /// <summary>
        /// Polls every 20 ms until the label shows the text or the clock reaches by, then asserts
        /// the text. It also asserts that at least notBefore milliseconds have passed, so a change
        /// that came too early fails as well.
        /// </summary>
        private static void WaitForText(LabelElement label, string text, Stopwatch clock, int notBefore, int by)
        {
            while (label.Text != text && clock.ElapsedMilliseconds < by)
                Thread.Sleep(20);
            Assert.Equal(text, label.Text);
            Assert.True(clock.ElapsedMilliseconds >= notBefore);
        }

        [Fact]
        public void RotatingLabelShowsEachTextInTurnForFiveSeconds()
        {
            int changes = 0;
            Stopwatch clock = Stopwatch.StartNew();
            // The first text shows at once. "second" must come between 4.9 s and 8 s, and "first"
            // again between 9.9 s and 13 s, with the change callback counted once per switch.
            RotatingLabelElement label = new RotatingLabelElement(delegate { changes++; }, new Rectangle(0, 0, 100, 20),
                Color.Empty, Color.Black, SystemFonts.DefaultFont, StringAlignment.Near, new string[] { "first", "second" });
            try
            {
                Assert.Equal("first", label.Text);
                WaitForText(label, "second", clock, 4900, 8000);
                Assert.Equal(1, changes);
                WaitForText(label, "first", clock, 9900, 13000);
                Assert.Equal(2, changes);
            }
            finally
            {
                label.Dispose();
            }
        }

        [Fact]
        public void AChangedElementInvalidatesItsOldAndNewPlaceOnTheCanvas()
        {
            Rectangle invalid = Rectangle.Empty;
            // Every change of either element records the rectangle it reports, so the last value
            // is the child's.
            ElementChangedHandler changed = delegate(Element element) { invalid = element.GetInvalidRectangle(); };
            LabelElement parent = new LabelElement(changed, new Rectangle(50, 40, 100, 100), Color.Empty, Color.Black, SystemFonts.DefaultFont, StringAlignment.Near);
            LabelElement child = new LabelElement(changed, new Rectangle(10, 10, 20, 20), Color.Empty, Color.Black, SystemFonts.DefaultFont, StringAlignment.Near);
            parent.Children.Add(child);
            child.Parent = parent;
            // The parent is drawn at (50, 40) before the move, and the expected rectangle is
            // offset by that draw position.
            using (Bitmap bitmap = new Bitmap(200, 200))
            using (Graphics g = Graphics.FromImage(bitmap))
                parent.Draw(g, new Point(50, 40), new Rectangle(0, 0, 200, 200));

            // The child moves from (10, 10) to (40, 10). On the canvas its old place (60, 50, 20,
            // 20) and its new place (90, 50, 20, 20) join to (60, 50, 50, 20).
            child.Bounds = new Rectangle(40, 10, 20, 20);
            Assert.Equal(new Rectangle(60, 50, 50, 20), invalid);
        }

        [Fact]
        public void StringFormatterWrapsAtWordsAndCutsASingleLineWithTheChosenEllipsis()
        {
            Font font = new Font(FontFamily.GenericSansSerif, 10f);
            string text = "Snow showers likely after noon, then cloudy.";
            StringFormatter wrapped = new StringFormatter(text, font, 90, StringFormatOptions.None);
            Assert.True(wrapped.TextLines.Length > 1);
            // Rejoining the lines with single spaces gives back the whole text, so wrapping drops
            // only the spaces at the breaks.
            Assert.Equal(text, String.Join(" ", Array.ConvertAll(wrapped.TextLines, line => line.Text)));

            // ElipseString ends the cut line with three dots and keeps its width within the 90
            // layout width. Without that option, the single ellipsis character is used.
            StringFormatter cut = new StringFormatter(text, font, 90, StringFormatOptions.SingleLine | StringFormatOptions.ElipseString);
            Assert.Single(cut.TextLines);
            Assert.EndsWith("...", cut.TextLines[0].Text);
            Assert.True(cut.Size.Width <= 90);

            StringFormatter cutWithChar = new StringFormatter(text, font, 90, StringFormatOptions.SingleLine);
            Assert.Single(cutWithChar.TextLines);
            Assert.EndsWith("…", cutWithChar.TextLines[0].Text);

            // a layout narrower than a character: a character a line, none lost
            Task<StringFormatter> narrow = Task.Run(() => new StringFormatter("ab c", font, 2, StringFormatOptions.None));
            Assert.True(narrow.Wait(5000));
            Assert.Equal("abc", String.Concat(Array.ConvertAll(narrow.Result.TextLines, line => line.Text)));
        }
    }
}
