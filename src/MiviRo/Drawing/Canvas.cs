/*
 * Form that paints through a back-buffer bitmap: OnPaint lets subclasses draw into the bitmap
 * through OnDraw, then copies it to the screen in one step. The bitmap is static, so every Canvas
 * shares it, and OnResize replaces it at the new bounds.
 */
using System.Drawing;
using System.Windows.Forms;

namespace MiviRo.Drawing {
    public partial class Canvas : Form{
        protected static Bitmap BackBuffer;
        public Canvas(){
        }
        protected override void OnPaintBackground(PaintEventArgs e){
        }
        protected override void OnPaint(PaintEventArgs pe) {
            if (BackBuffer == null)
                BackBuffer = new Bitmap(Bounds.Width, Bounds.Height);
            Graphics g = Graphics.FromImage(BackBuffer);
            OnDraw(g);

            pe.Graphics.DrawImage(BackBuffer, 0, 0);
            g.Dispose();
        }
        protected override void OnResize(System.EventArgs e) {
            if (BackBuffer != null) BackBuffer.Dispose();
            BackBuffer = new Bitmap(Bounds.Width, Bounds.Height);
            base.OnResize(e);
        }
        protected virtual void OnDraw(Graphics g){
            g.Clear(SystemColors.Window);
        }
    }
}
