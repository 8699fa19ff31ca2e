/*
 * Declares a value-change callback that carries the new value as a decimal, and border styles
 * numbered from None at zero up to fifteen.
 */
using System.Windows.Forms;

namespace WaveEditor.Controls {
    public delegate void ValueChangedHandler(object sender, decimal value);
    public enum MACBorderStyle {
        None = 0,
        Dashed = 1,
        Dotted = 2,
        Inset = 3,
        Outset = 4,
        Solid = 5,
        Adjust = 6,
        Bump = 7,
        Etched = 8,
        Flat = 9,
        Raised = 10,
        RaisedInner = 11,
        RaisedOuter = 12,
        Sunken = 13,
        SunkenInner = 14,
        SunkenOuter = 15,
    }
}
