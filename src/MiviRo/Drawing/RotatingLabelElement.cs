/*
 * Label that cycles through a set of strings, showing each for five seconds. A
 * System.Threading.Timer calls OnTimerTicked on a thread-pool thread, which advances the index
 * modulo the current array length and sets Text, so the changed event is raised from that thread.
 * Assigning TextItems restarts at the first item, and Dispose stops the timer.
 */
using System.Drawing;
using System.Threading;

namespace MiviRo.Drawing
{
    public class RotatingLabelElement : LabelElement
    {
        private const int DisplayTime = 5000;
        private Timer timer;

        private string[] textItems = null;

        public string[] TextItems
        {
            get { return textItems; }
            set
            {
                textItems = value;
                textItemsIndex = 0;
                if (textItems != null && textItems.Length > 0) Text = textItems[textItemsIndex % textItems.Length];
                else Text = string.Empty;
            }
        }

        private int textItemsIndex = 0;

        public RotatingLabelElement(ElementChangedHandler handler, Rectangle bounds, Color backColor, Color foreColor, Font font, StringAlignment alignment, string[] textItems)  :
            base(handler, bounds, backColor, foreColor, font, alignment, (textItems != null && textItems.Length > 0) ? textItems[0] : string.Empty)
        {
            this.textItems = textItems;
            timer = new Timer(new TimerCallback(OnTimerTicked), null, DisplayTime, DisplayTime);
        }

        private void OnTimerTicked(object o)
        {
            string[] items = textItems; // TextItems may be set meanwhile
            if (items != null && items.Length > 0)
            {
                // Example: with three items the index runs 0, 1, 2, 0. Taking the modulo of the
                // copied array keeps the index in range even if the array was replaced by a
                // shorter one.
                textItemsIndex = (textItemsIndex + 1) % items.Length;
                Text = items[textItemsIndex];
            }
            else Text = string.Empty;            
        }

        public override void Dispose()
        {
            if (timer != null) timer.Dispose();
            base.Dispose();
        }
    }
}
