/*
 * Supplies solid brushes by BrushNames value, both as a XAML markup extension and through the
 * static GetBrush. Each brush is built from the color ColorExtension.GetColor returns for the same
 * name, then frozen and cached, so every lookup of one name returns the same instance.
 */
using System.Collections.Generic;
using System.Windows.Markup;
using System.Windows.Media;

namespace SOLVONEX.UI.Controls
{
    [MarkupExtensionReturnType(typeof(Brush))]
    public class BrushExtension : MarkupExtension
    {
        public BrushExtension(BrushNames brushName)
        {
            BrushName = brushName;
        }

        public BrushExtension()
        {
        }

        [ConstructorArgument("brushName")]
        public BrushNames BrushName { get; set; }

        public static Brush GetBrush(BrushNames brushName)
        {
            return ProvideBrush(brushName);
        }

        public override object ProvideValue(System.IServiceProvider serviceProvider)
        {
            return ProvideBrush(BrushName);
        }

        private static Dictionary<BrushNames, Brush> _BRUSH_CACHE = new Dictionary<BrushNames, Brush>();

        private static Brush ProvideBrush(BrushNames brushName)
        {
            if (!_BRUSH_CACHE.ContainsKey(brushName))
            {
                var brush = new SolidColorBrush(ColorExtension.GetColor(brushName));
                // Freezing makes the brush read-only, which lets the single cached instance be
                // shared across elements and threads.
                brush.Freeze();
                _BRUSH_CACHE[brushName] = brush;
            }
            return _BRUSH_CACHE[brushName];
        }
    }
}
