/*
 * Holds one object in the Data dependency property, and being a Freezable lets XAML resources bind
 * to it and pass that value along.
 */
using System.Windows;

namespace BelneLia.TorroRex.Utility
{
    public class BindingProxy : Freezable
    {
        public static readonly DependencyProperty DataProperty =
            DependencyProperty.Register("Data", typeof(object), typeof(BindingProxy), new PropertyMetadata(null));

        /// <summary>
        /// Freezable cloning calls this to get a blank instance, so it must return this same type.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new BindingProxy();
        }
        
        public object Data
        {
            get { return GetValue(DataProperty); }
            set { SetValue(DataProperty, value); }
        }
    }
}
