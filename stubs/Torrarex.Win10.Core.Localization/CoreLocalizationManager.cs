// Stand-in (a replacement written for this build) for the maker's Core localization (not to be had
// here): reads the library's Strings/<culture>/Resources.resw beside the program, en-US when the
// culture has none.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Torrarex.Win10.Core.Localization
{
    public abstract class LocalizationManagerBase
    {
        /// <summary>
        /// Returned for a key that has no text.
        /// </summary>
        public const string NoText = "NoText";

        public static bool IsRightToLeft => CultureInfo.CurrentUICulture.TextInfo.IsRightToLeft;
    }

    public class CoreLocalizationManager : LocalizationManagerBase
    {
        private const string DefaultCulture = "en-US";
        private readonly Dictionary<string, string> _strings;

        public static CoreLocalizationManager Instance { get; } = new CoreLocalizationManager();

        public string StarClubTitleText => GetLocalizedString("StarClubTitleText");
        public string NewText => GetLocalizedString("NewText");
        public string CollectionsWordText => GetLocalizedString("CollectionsWordText");

        private CoreLocalizationManager()
        {
            var strings = Path.Combine(AppContext.BaseDirectory, "Strings");
            var culture = CultureInfo.CurrentUICulture.Name;
            var file = Path.Combine(strings, culture, "Resources.resw");
            if (culture.Length == 0 || !File.Exists(file))
            {
                file = Path.Combine(strings, DefaultCulture, "Resources.resw");
            }
            _strings = XDocument.Load(file).Root.Elements("data")
                                .ToDictionary(d => (string)d.Attribute("name"), d => (string)d.Element("value"));
        }

        public string GetLocalizedString(string key)
        {
            return key != null && _strings.TryGetValue(key, out var text) ? text : NoText;
        }
    }
}
