using System;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace BelneLia.TorroRex.Localization
{
    /// <summary>
    /// Images the code shows, read from Resources/Images/&lt;name&gt;.png in this assembly.
    /// </summary>
    public static class ImageResources
    {
        /// <summary>
        /// Each property builds a new image on every read, so two reads never return the same
        /// object.
        /// </summary>
        public static ImageSource FormInputComplete { get { return Load("FormInputComplete"); } }

        public static ImageSource FormInputInComplete { get { return Load("FormInputInComplete"); } }

        public static ImageSource WizardTriangle { get { return Load("WizardTriangle"); } }

        public static ImageSource StatusComplete16 { get { return Load("StatusComplete16"); } }

        public static ImageSource StatusInComplete16 { get { return Load("StatusInComplete16"); } }

        public static ImageSource CH2Structure { get { return Load("CH2Structure"); } }

        public static ImageSource CHStructure { get { return Load("CHStructure"); } }

        public static ImageSource CStructure { get { return Load("CStructure"); } }

        public static ImageSource N6Structure { get { return Load("N6Structure"); } }

        public static ImageSource A6Structure { get { return Load("A6Structure"); } }

        internal static ImageSource Load(string name)
        {
            // The name must match a PNG built as a Resource under Resources/Images in this
            // assembly, or the image cannot be loaded.
            return new BitmapImage(new Uri("pack://application:,,,/VALVARIA.Localization;component/Resources/Images/" + name + ".png"));
        }
    }

    /// <summary>
    /// The shell's common images.
    /// </summary>
    public static class CommonShellImages
    {
        /// <summary>
        /// Check.png must sit in the same folder as the ImageResources images.
        /// </summary>
        public static ImageSource Check { get { return ImageResources.Load("Check"); } }
    }
}
