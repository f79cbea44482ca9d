/*
 * Gives GDI renderer code access to the underlying System.Drawing brush.
 */
using System.Drawing;

namespace GameUtils.Renderers.Gdi {
    internal interface IGdiBrush {
        Brush Brush { get; }
    }
}
