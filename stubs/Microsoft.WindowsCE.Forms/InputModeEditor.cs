// Stand-in for the Compact Framework's Microsoft.WindowsCE.Forms (Windows Mobile only).
// On the device SetInputMode switches the hardware keypad's input mode; there is no keypad here, so it does nothing.
using System.Windows.Forms;

namespace Microsoft.WindowsCE.Forms
{
    public enum InputMode
    {
        Numeric
    }

    public static class InputModeEditor
    {
        public static void SetInputMode(Control control, InputMode mode)
        {
        }
    }
}
