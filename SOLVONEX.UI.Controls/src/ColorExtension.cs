/*
 * Resolves BrushNames values to WPF colors, used in XAML as a markup extension and from code
 * through GetColor and GetDrawingColor; BrushExtension builds its brushes from GetColor. Every
 * path goes through ProvideColor. It parses the hex string chosen for a name once and keeps the
 * result in a static dictionary, so later lookups skip the parse.
 */
using System.Collections.Generic;
using System.Windows.Markup;
using System.Windows.Media;

namespace SOLVONEX.UI.Controls
{
    [MarkupExtensionReturnType(typeof(Color))]
    public class ColorExtension : MarkupExtension
    {
        public ColorExtension(BrushNames colorName)
        {
            ColorName = colorName;
        }

        public ColorExtension()
        {
        }

        [ConstructorArgument("colorName")]
        public BrushNames ColorName { get; set; }

        public static Color GetColor(BrushNames brushName)
        {
            return ProvideColor(brushName);
        }

        /// <summary>
        /// Accepts whatever WPF's ColorConverter parses, such as hex forms with or without alpha or
        /// a known color name. A string it can't parse makes the call throw instead of returning a
        /// color.
        /// </summary>
        public static Color GetColorFromString(string color)
        {
            return (Color)System.Windows.Media.ColorConverter.ConvertFromString(color);
        }


        public static System.Drawing.Color GetDrawingColor(BrushNames brushName)
        {
            var color = ProvideColor(brushName);
            // Copies the alpha and channel bytes one to one into a System.Drawing.Color, for code
            // that needs that type rather than the WPF struct.
            return System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B);
        }


        /// <summary>
        /// Shared by all instances and static callers for the life of the process; entries are
        /// never removed.
        /// </summary>
        private static Dictionary<BrushNames, Color> _COLOR_CACHE = new Dictionary<BrushNames, Color>();

        private static Color ProvideColor(BrushNames brushName)
        {
            if (!_COLOR_CACHE.ContainsKey(brushName))
            {
                Color color = new Color();

                // A name with no case here keeps the default Color value. That value is cached
                // like any other, so such a name gives the same result on every call rather than
                // an error.
                switch (brushName)
                {
                    case BrushNames.Blue:
                        {
                            color = GetColorFromString("#0178a7");
                            break;
                        }
                    case BrushNames.G1:
                        {
                            color = GetColorFromString("#A2C434");
                            break;
                        }
                    case BrushNames.R1:
                        {
                            color = GetColorFromString("#FF6464");
                            break;
                        }
                    case BrushNames.B1:
                        {
                            color = GetColorFromString("#333");
                            break;
                        }
                    case BrushNames.B2:
                        {
                            color = GetColorFromString("#777");
                            break;
                        }
                    case BrushNames.B3:
                        {
                            color = GetColorFromString("#AAA");
                            break;
                        }
                    case BrushNames.B4:
                        {
                            color = GetColorFromString("#DDD");
                            break;
                        }
                    case BrushNames.B5:
                        {
                            color = GetColorFromString("#EEE");
                            break;
                        }
                    case BrushNames.Y1:
                        {
                            color = GetColorFromString("#FFE554");
                            break;
                        }
                }

                _COLOR_CACHE[brushName] = color;
            }
            return _COLOR_CACHE[brushName];
        }

        public override object ProvideValue(System.IServiceProvider serviceProvider)
        {
            return ProvideColor(ColorName);
        }
    }
}
