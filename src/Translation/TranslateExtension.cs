/*
 * Builds a one-way binding from a XAML key to the indexer of LocalizationResourceManager.Instance.
 * The key is first looked up through a temporary Label, so Name can also be a property path on
 * BindingContext.
 */
using System.Resources;

namespace PeldeLio.Translation;


[ContentProperty(nameof(Name))]
public class TranslateExtension : IMarkupExtension<BindingBase>
{
    public string Name { get; set; }
    public object BindingContext { get; set; }
    public IValueConverter Converter { get; set; }
    public object ConverterParameter { get; set; }

    public BindingBase ProvideValue(IServiceProvider serviceProvider)
    {
        var label = new Label
        {
            // Esegui il binding nel contesto della pagina corrente
            BindingContext = this.BindingContext
        };
        label.SetBinding(Label.TextProperty, new Binding(Name));

        // When the binding leaves Text null, Name itself becomes the key; for example, "Orto"
        // gives the path "[Orto]".
        var bindingKey = label.GetValue(Label.TextProperty) ?? Name;
        var binding = new Binding
        {
            Mode = BindingMode.OneWay,
            Path = $"[{bindingKey}]",
            Source = LocalizationResourceManager.Instance,
            Converter = Converter,
            ConverterParameter = ConverterParameter
        };
        return binding;
    }

    object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider)
    {
        return ProvideValue(serviceProvider);
    }
}
