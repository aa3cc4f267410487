/*
 * Lets XAML set a font size by FontSizeNames value rather than by number. ProvideValue picks the
 * matching screen or print size from Constants and returns it as a boxed double. Either
 * constructor works, and passing the name positionally sets Size just as naming the property does.
 */
using System.Windows.Markup;

namespace SOLVONEX.UI.Controls
{
    [MarkupExtensionReturnType(typeof(double))]
    public class FontSizeExtension : MarkupExtension
    {
        public FontSizeExtension(FontSizeNames size)
        {
            Size = size;
        }

        public FontSizeExtension()
        {
        }

        /// <summary>
        /// Pairs this property with the constructor's size parameter for XAML serialization.
        /// </summary>
        [ConstructorArgument("size")]
        public FontSizeNames Size { get; set; }

        public override object ProvideValue(System.IServiceProvider serviceProvider)
        {
            // Example: PrintSmall gives 10 and Large gives 20. A value with no case here, such as
            // an undefined number cast to FontSizeNames, falls back to Medium's 16.
            switch (Size)
            {
                case FontSizeNames.ExtremeSmall:
                    {
                        return Constants.FONT_EXTREME_SMALL;
                    }
                case FontSizeNames.ExtraSmall:
                    {
                        return Constants.FONT_EXTRA_SMALL;
                    }
                case FontSizeNames.Small:
                    {
                        return Constants.FONT_SMALL;
                    }
                case FontSizeNames.Medium:
                    {
                        return Constants.FONT_MEDIUM;
                    }
                case FontSizeNames.Large:
                    {
                        return Constants.FONT_LARGE;
                    }
                case FontSizeNames.ExtraLarge:
                    {
                        return Constants.FONT_EXTRA_LARGE;
                    }
                case FontSizeNames.PrintExtraSmall:
                    {
                        return Constants.FONT_PRINT_EXTRA_SMALL;
                    }
                case FontSizeNames.PrintSmall:
                    {
                        return Constants.FONT_PRINT_SMALL;
                    }
                case FontSizeNames.PrintMedium:
                    {
                        return Constants.FONT_PRINT_MEDIUM;
                    }
                case FontSizeNames.PrintLarge:
                    {
                        return Constants.FONT_PRINT_LARGE;
                    }
                case FontSizeNames.PrintExtraLarge:
                    {
                        return Constants.FONT_PRINT_EXTRA_LARGE;
                    }
                default:
                    {
                        return Constants.FONT_MEDIUM;
                    }
            }
        }
    }
}
