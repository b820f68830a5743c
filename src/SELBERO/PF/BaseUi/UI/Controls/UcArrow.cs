/*
 * Directions an arrow can point, and rotations whose values equal their angle in degrees.
 */
using System.Windows.Forms;

namespace SELBERO.PF.BaseUi.UI.Controls
{
    public enum enumArrowPoint
    {
        Bottom,
        Top,
        TopRight,
        Left,
        TopLeft,
        BottomLeft,
        Right,
        BottomRight
    }

    public enum enumArrowRotation
    {
        Rotate0 = 0,
        Rotate90 = 90,
        Rotate180 = 180,
        Rotate270 = 270
    }
}
