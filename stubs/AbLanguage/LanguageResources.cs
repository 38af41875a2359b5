// Stand-in for the AbLanguage library: the texts as WPF resources, for DynamicResource references in the views.
using System.Windows;

namespace AbLanguage
{
    public partial class Language
    {
        /// <summary>
        /// One string resource per key of the translation file.
        /// </summary>
        public ResourceDictionary CreateResourceDictionary()
        {
            var resources = new ResourceDictionary();
            foreach (var text in _texts)
            {
                resources[text.Key] = text.Value;
            }

            return resources;
        }
    }
}
