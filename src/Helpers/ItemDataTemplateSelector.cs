/*
 * Picks the XAML template for each list item by its open state: closed items get
 * ClosedPackItemTemplate and open ones get OpenedPackItemTemplate.
 */
using Torrarex.Win10.StarClub.ViewModels.ItemTemplates;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace Torrarex.Win10.StarClub.Helpers
{
    public class ItemDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate OpenedPackItemTemplate { get; set; }

        public DataTemplate ClosedPackItemTemplate { get; set; }

        protected override DataTemplate SelectTemplateCore(object item, DependencyObject container)
        {
            // Every item must be a SetItemTemplate, or this cast throws.
            if (!((SetItemTemplate)item).IsOpen)
                return ClosedPackItemTemplate;

            return OpenedPackItemTemplate;
        }
    }
}
