/*
 * One-way XAML value converter that flips a Visibility: Visible becomes Collapsed and Collapsed
 * becomes Visible.
 */
using Windows.UI.Xaml;
using Windows.UI.Xaml.Data;

namespace Torrarex.Win10.StarClub.Helpers
{
    public class InverseVisibilityConvertor : IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, string language)
        {
            // The value is unboxed straight to Visibility, so a null or non-Visibility input
            // throws instead of converting.
            if ((Visibility)value == Visibility.Visible)
                return Visibility.Collapsed;
            if ((Visibility)value == Visibility.Collapsed)
                return Visibility.Visible;
            
            return Visibility.Visible;
        }

        /// <summary>
        /// Only one-way bindings work, because any write back through this converter throws.
        /// </summary>
        public object ConvertBack(object value, System.Type targetType, object parameter, string language)
        {
            throw new System.NotImplementedException();
        }
    }
}
