/*
 * Stacks a 30 by 30 icon above a centred title inside a padded vertical layout, and puts one tap
 * recognizer on the whole control. The icon source, title text, command and command parameter are
 * all bound with the control itself as binding source. A page therefore sets them like the
 * properties of any other view, and a tap runs whatever command is bound at that moment.
 */
using System.Windows.Input;

namespace PelveTra.Controls;

/// <summary>
/// A tile with an icon over a title; a tap runs Command with CommandParameter.
/// </summary>
public class ContactButton : ContentView
{
    #region Bindable properties
    public static readonly BindableProperty TitleProperty = BindableProperty.Create(
        nameof(Title), typeof(string), typeof(ContactButton), string.Empty);

    public static readonly BindableProperty IconSourceProperty = BindableProperty.Create(
        nameof(IconSource), typeof(ImageSource), typeof(ContactButton), null);

    /// <summary>
    /// With no Command bound, the tap recognizer has nothing to run.
    /// </summary>
    public static readonly BindableProperty CommandProperty = BindableProperty.Create(
        nameof(Command), typeof(ICommand), typeof(ContactButton), null);

    public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(
        nameof(CommandParameter), typeof(object), typeof(ContactButton), null);

    public string Title
    {
        get => (string)GetValue(TitleProperty);
        set => SetValue(TitleProperty, value);
    }

    public ImageSource IconSource
    {
        get => (ImageSource)GetValue(IconSourceProperty);
        set => SetValue(IconSourceProperty, value);
    }

    public ICommand Command
    {
        get => (ICommand)GetValue(CommandProperty);
        set => SetValue(CommandProperty, value);
    }

    public object CommandParameter
    {
        get => GetValue(CommandParameterProperty);
        set => SetValue(CommandParameterProperty, value);
    }
    #endregion

    public ContactButton()
    {
        var icon = new Image { WidthRequest = 30, HeightRequest = 30, HorizontalOptions = LayoutOptions.Center };
        icon.SetBinding(Image.SourceProperty, new Binding(nameof(IconSource), source: this));

        var titleLabel = new Label { HorizontalOptions = LayoutOptions.Center, HorizontalTextAlignment = TextAlignment.Center };
        // This is a dynamic resource, so the title follows whatever style is stored under that
        // key, even if the style is replaced at run time.
        titleLabel.SetDynamicResource(StyleProperty, "LabelSubTextRegularCharcoalStyle");
        titleLabel.SetBinding(Label.TextProperty, new Binding(nameof(Title), source: this));

        Content = new VerticalStackLayout
        {
            Spacing = 5,
            Padding = new Thickness(10),
            Children = { icon, titleLabel }
        };

        var tap = new TapGestureRecognizer();
        // The recognizer binds to Command and CommandParameter directly, so the gesture system
        // checks CanExecute and runs the command; the control adds no tap handler of its own.
        tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(nameof(Command), source: this));
        tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding(nameof(CommandParameter), source: this));
        GestureRecognizers.Add(tap);
    }
}
