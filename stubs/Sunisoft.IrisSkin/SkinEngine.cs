// Stand-in for Sunisoft.IrisSkin's SkinEngine (a commercial skinning library that no registry serves).
// It keeps the settings the form gives it and draws nothing: the form looks as WinForms draws it.
using System.ComponentModel;
using System.Drawing;

namespace Sunisoft.IrisSkin
{
    public class SkinEngine : Component
    {
        public bool __DrawButtonFocusRectangle { get; set; }
        public Color DisabledButtonTextColor { get; set; }
        public Color DisabledMenuFontColor { get; set; }
        public Color InactiveCaptionColor { get; set; }
        public string SerialNumber { get; set; }
        public string SkinFile { get; set; }
    }
}
