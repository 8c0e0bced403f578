/*
 * Supplies window styling in two independent ways. Constructing the class gives a resource
 * dictionary that merges two XAML theme files from a packed assembly. CreateBasicResDictionary
 * instead builds, in code, a fresh dictionary holding a single Window style. That method reads
 * font size and family from a separate default-style dictionary when it holds them, falls back to
 * fixed values when it does not, and adds a background brush that is looked up at runtime. The two
 * paths share no state, and neither one calls the other.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    public class VALVARIADefaultStyles : ResourceDictionary
    {
        public VALVARIADefaultStyles()
        {
            ResourceDictionary dicVALVARIA = new ResourceDictionary();
            // Setting Source loads the XAML from the named assembly's resources at this point, so
            // a resource that cannot be found makes this constructor throw.
            dicVALVARIA.Source = new Uri("pack://application:,,,/VALVARIA.UI.Infrastructure;component/Theme/VALVARIAStyles.xaml");

            ResourceDictionary dicDefault = new ResourceDictionary();
            dicDefault.Source = new Uri("pack://application:,,,/VALVARIA.UI.Infrastructure;component/Theme/VALVARIADefaultStyles.xaml");

            // Order matters: for a shared key, the dictionary added later wins, so the default
            // styles override the VALVARIA styles.
            this.MergedDictionaries.Add(dicVALVARIA);
            this.MergedDictionaries.Add(dicDefault);
        }

        /// <summary>
        /// Builds a dictionary holding one Window style under "VALVARIAWindowStyle". Font size and
        /// family come from the shared default styles when those contain them.
        /// </summary>
        public static ResourceDictionary CreateBasicResDictionary()
        {
            // The fonts are read from a newly built instance of that dictionary, so every call
            // reads the same values again.
            Visualisation.Controls.Support.AspenDefaultStyles spView = new Visualisation.Controls.Support.AspenDefaultStyles(); 

            // Fallback size used only when the key is absent, for example 12 rather than a theme's
            // own size.
            double resDefSize = 12;
            if (spView.Contains("AspenDefaultFontSize"))
            {
                // Precondition: the stored value must be a boxed double, because unboxing a boxed
                // int such as 12 throws InvalidCastException.
                resDefSize = (double)spView["AspenDefaultFontSize"];
            }

            // Comma-separated list of font families: WPF uses the first family that is installed
            // and falls back to the next one for characters it lacks.
            FontFamily resDefFamily = new FontFamily("Segoe UI, Tahoma, Global User Interface");
            if (spView.Contains("AspenDefaultFontFamily"))
            {
                resDefFamily = spView["AspenDefaultFontFamily"] as FontFamily;
            }

            ResourceDictionary newDic = new ResourceDictionary();

            // BasedOn is null, so this style takes no setters from any other style.
            Style newWindowStyle = new Style()
                {
                    BasedOn = null,
                    TargetType = typeof(Window)
                };

            // A DynamicResourceExtension as the setter value keeps the brush looked up by key at
            // runtime, so the window background follows changes to that resource rather than being
            // fixed when the style is built.
            Setter backSetter = new Setter()
            {
                Property = Control.BackgroundProperty,
                Value = new DynamicResourceExtension(Infragistics.Windows.Controls.PrimitivesBrushKeys.TabContentBackgroundFillKey)
            };

            Setter fontSizeSetter = new Setter()
            {
                Property = Control.FontSizeProperty,
                Value = resDefSize
            };

            Setter fontFamilySetter = new Setter()
            {
                Property = Control.FontFamilyProperty,
                Value = resDefFamily
            };

            newWindowStyle.Setters.Add(backSetter);
            newWindowStyle.Setters.Add(fontSizeSetter);
            newWindowStyle.Setters.Add(fontFamilySetter);
            
            // Callers retrieve the style under this key; because the dictionary and style are new
            // on every call, separate calls share no style instance.
            newDic.Add("VALVARIAWindowStyle", newWindowStyle);

            return newDic;
        }
    }
}
