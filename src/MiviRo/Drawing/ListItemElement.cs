/*
 * Base for list children, carrying a plain Selected flag that ListElement.SelectedIndex sets;
 * setting it raises no changed event.
 */
using System.Drawing;

namespace MiviRo.Drawing
{
    public abstract class ListItemElement : Element
    {
        private bool selected;

        public ListItemElement(ElementChangedHandler handler, Rectangle bounds) : base(handler, bounds)
        {

        }

        public bool Selected
        {
            get { return selected; }
            set { selected = value; }
        }
    }
}
