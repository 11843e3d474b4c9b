// Stand-in for the UWP XAML types that the library's compiled code uses (Windows.UI.Xaml and its
// Controls, Media and Data namespaces): plain types, no rendering.
namespace Windows.UI.Xaml
{
    public enum Visibility
    {
        Visible,
        Collapsed
    }

    public class DependencyObject
    {
    }

    public class UIElement : DependencyObject
    {
    }

    public class DataTemplate : DependencyObject
    {
    }

    public class PropertyPath : DependencyObject
    {
        public string Path { get; }

        public PropertyPath(string path)
        {
            Path = path;
        }
    }
}

namespace Windows.UI.Xaml.Controls
{
    public class UserControl : UIElement
    {
    }

    public class DataTemplateSelector
    {
        public DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            return SelectTemplateCore(item, container);
        }

        protected virtual DataTemplate SelectTemplateCore(object item, DependencyObject container)
        {
            return null;
        }
    }
}

namespace Windows.UI.Xaml.Media
{
    public class ImageSource : DependencyObject
    {
    }

    public class SolidColorBrush : DependencyObject
    {
        public Color Color { get; set; }

        public SolidColorBrush(Color color)
        {
            Color = color;
        }
    }
}

namespace Windows.UI.Xaml.Data
{
    public interface IValueConverter
    {
        object Convert(object value, System.Type targetType, object parameter, string language);
        object ConvertBack(object value, System.Type targetType, object parameter, string language);
    }

    /// <summary>
    /// The view reads Source as groups, each with its items under ItemsPath.
    /// </summary>
    public class CollectionViewSource : DependencyObject
    {
        public object Source { get; set; }
        public bool IsSourceGrouped { get; set; }
        public PropertyPath ItemsPath { get; set; }
    }
}
