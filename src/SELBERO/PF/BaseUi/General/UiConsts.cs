using System.Drawing;

namespace SELBERO.PF.BaseUi.General
{
    /// <summary>Colours of the display containers, tiles and tabs.</summary>
    public static class UiConsts
    {
        public static readonly Color CCOLOR_TEXTCOLOR = Color.FromArgb(51, 51, 51);
        public static readonly Color CCOLOR_BACKCOLOR = Color.White;
        public static readonly Color CCOLOR_HIGHLIGHTTEXTCOLOR = Color.White;
        public static readonly Color CCOLOR_HIGHLIGHTBACKCOLOR = Color.FromArgb(70, 167, 150);
        public static readonly Color CCOLOR_BORDERCOLOR = Color.FromArgb(190, 190, 190);
    }
}
