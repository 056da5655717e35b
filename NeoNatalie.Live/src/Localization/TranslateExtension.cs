using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NeoNatalie.Live.Localization
{
    /// <summary>
    /// {localization:Translate Key} gives the AppResources text of that key.
    /// </summary>
    [ContentProperty(nameof(Text))]
    public class TranslateExtension : IMarkupExtension
    {
        public string Text { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
            => Text == null ? string.Empty : AppResources.ResourceManager.GetString(Text, AppResources.Culture) ?? Text;
    }
}
