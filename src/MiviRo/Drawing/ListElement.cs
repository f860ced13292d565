/*
 * Stacks child elements one after another, vertically or horizontally, inside a scrollable area
 * and tracks one selected child. Layout places each child at a running offset, sizes the canvas to
 * the total and scrolls home, and changing Orientation reruns it. Setting SelectedIndex scrolls
 * the chosen child into view, moves the Selected flag from the old child to the new one when they
 * are ListItemElements, and raises the changed event.
 */
using System;
using System.Drawing;

namespace MiviRo.Drawing
{
    public class ListElement : ScrollableElement
    {
        public enum ListOrientation
        {
            Vertical,
            Horizontal
        }

        private ListOrientation orientation = ListOrientation.Vertical;
        private int selectedIndex = -1;

        public ListElement(ElementChangedHandler changedHandler, Rectangle bounds)
            : base(changedHandler, bounds)
        {
        }

        public ListOrientation Orientation
        {
            get { return orientation; }
            set
            {
                if (value != orientation)
                {
                    orientation = value;
                    Layout();
                }
            }
        }

        public void Layout()
        {
            Point position = new Point(0, 0);
            for (int i = 0; i < Children.Count; i++)
            {
                Element e = Children[i];
                // Only the position is reset; each child keeps its own width and height. Example:
                // vertical children 20 and 30 high land at Y 0 and 20, and the canvas height
                // becomes 50.
                e.Bounds = new Rectangle(position.X, position.Y, e.Bounds.Width, e.Bounds.Height);
                if (orientation == ListOrientation.Horizontal) position.X += e.Bounds.Width;
                else position.Y += e.Bounds.Height;
            }
            ScrollHome();
            CanvasSize = new Size(position.X, position.Y);
            RaiseChangedEvent();
        }

        public int SelectedIndex
        {
            get { return selectedIndex; }
            set
            {                
                // Any out-of-range index is normalised to -1, meaning no selection, and
                // EnsureVisible ignores -1.
                if (value < 0 || value >= Children.Count) value = -1;
                EnsureVisible(value);

                ListItemElement selectedItem;
                if (selectedIndex != -1)
                {
                    selectedItem = Children[selectedIndex] as ListItemElement;
                    if (selectedItem != null) selectedItem.Selected = false;
                }
                selectedIndex = value;
                if (selectedIndex != -1)
                {
                    selectedItem = Children[selectedIndex] as ListItemElement;
                    if (selectedItem != null) selectedItem.Selected = true;
                }

                RaiseChangedEvent();
            }
        }

        private void EnsureVisible(int index)
        {
            if (index >= 0 && index < Children.Count)
            {
                if (orientation == ListOrientation.Vertical)
                {
                    // Scrolls up one item height per step and stops once the item's top is visible
                    // or ScrollY reaches zero.
                    while (Children[index].Bounds.Top < ScrollY && ScrollY > 0)
                        ScrollUp(Children[index].Bounds.Height);

                    // Bottom - 1 is the item's last pixel row; scrolling down continues until it
                    // lies inside the viewport or MaxVpos is reached.
                    while (Children[index].Bounds.Bottom - 1 > ScrollY + Size.Height && ScrollY < MaxVpos)
                        ScrollDown(Children[index].Bounds.Height);
                }
                else
                {
                    while (Children[index].Bounds.Left < ScrollX && ScrollX > 0)
                        ScrollLeft(Children[index].Bounds.Width);

                    while (Children[index].Bounds.Right - 1 > ScrollX + Size.Width && ScrollX < MaxHpos)
                        ScrollRight(Children[index].Bounds.Width);
                }
            }
        }
    }
}
