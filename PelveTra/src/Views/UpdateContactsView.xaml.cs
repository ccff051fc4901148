/*
 * Drives the contact-update form's keyboard flow and input shaping. The constructor chains each
 * field's return key to the next field, from preferred name through to city. Once
 * InitializeControls subscribes to view-model changes, a non-blank validation error moves focus to
 * its field. The data-modified flag sets the bottom margin. Phone text is regrouped with dashes as
 * it changes, and zip code text is cut to five characters.
 */
using PelveTra.Utilities;
using PelveTra.ViewModels;
using System.ComponentModel;
using System.Text.RegularExpressions;

namespace PelveTra.Views;

public partial class UpdateContactsView : LoggedInBaseView
{
  public UpdateContactsView()
  {
    InitializeComponent();
    this.entryPreferredName.KeypadReturnKeyTapped += (sender, e) => this.entryEmail.TextEntry.Focus();
    this.entryEmail.KeypadReturnKeyTapped += (sender, e) => this.entryMobile.TextEntry.Focus();
    this.entryMobile.KeypadReturnKeyTapped += (sender, e) => this.entryHomePhone.TextEntry.Focus();
    this.entryHomePhone.KeypadReturnKeyTapped += (sender, e) => this.entryStreet.TextEntry.Focus();
    this.entryStreet.KeypadReturnKeyTapped += (sender, e) => this.entryZipcode.TextEntry.Focus();
    this.entryZipcode.KeypadReturnKeyTapped += (sender, e) => this.entryCity.TextEntry.Focus();
  }
  /// <summary>
  /// When the binding context is not an UpdateContactsViewModel, each access yields a new, separate
  /// instance.
  /// </summary>
  UpdateContactsViewModel UpdateContactsVM => BindingContext as UpdateContactsViewModel ?? new UpdateContactsViewModel();

  public override void InitializeControls()
  {
    base.InitializeControls();
    // OnPropertyChanged runs only after this subscription is made.
    this.CurrentViewModel.PropertyChanged += OnPropertyChanged;
  }

  void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
  {
    if (e.PropertyName == nameof(UpdateContactsVM.EmailError) && !string.IsNullOrWhiteSpace(UpdateContactsVM.EmailError))
      entryEmail.TextEntry.Focus();

    if (e.PropertyName == nameof(UpdateContactsVM.PhoneError) && !string.IsNullOrWhiteSpace(UpdateContactsVM.PhoneError))
      entryMobile.TextEntry.Focus();

    if (e.PropertyName == nameof(UpdateContactsVM.HomePhoneError) && !string.IsNullOrWhiteSpace(UpdateContactsVM.HomePhoneError))
      entryHomePhone.TextEntry.Focus();

    if (e.PropertyName == nameof(UpdateContactsVM.ZipcodeError) && !string.IsNullOrWhiteSpace(UpdateContactsVM.ZipcodeError))
      entryZipcode.TextEntry.Focus();

    if (e.PropertyName == nameof(UpdateContactsVM.IsDataModified))
      containerLayout.Margin = UpdateContactsVM.IsDataModified ? new Thickness(10, 10, 10, 85) : new Thickness(10);
  }

  private void OnPhoneEntryTextChanged(object sender, TextChangedEventArgs e)
  {
    // A null value (the bound contact is missing) has nothing to format.
    if (sender is not Controls.CustomEntry { EntryText: not null } entry)
      return;

    entry.EntryText = FormatPhoneNumber(entry.EntryText);
  }

  private string FormatPhoneNumber(string value)
  {
    // All non-digits are stripped first, so earlier dashes are rebuilt from the digits alone.
    value = new Regex("\\D").Replace(value, string.Empty);

    // For 4 to 6 digits, 12345 becomes 123-45. Three or fewer digits come back without dashes.
    if (value.Length > 3 && value.Length < 7)
      return $"{value[..3]}-{value[3..]}";

    if (value.Length > 6 && value.Length < 11)
      return $"{value[..3]}-{value[3..6]}-{value[6..]}";

    if (value.Length > 10)
    {
      // Past ten digits the last digit is removed, so 12345678901 becomes 123-456-7890.
      value = value.Remove(value.Length - 1, 1);
      return $"{value[..3]}-{value[3..6]}-{value[6..]}";
    }

    return value;
  }

  private void OnZipCodeTextChanged(object? sender, TextChangedEventArgs? e)
  {
    if (sender is not Controls.CustomEntry entry || e is null)
      return;

    // Any earlier error is cleared on each change.
    entry.ErrorText = string.Empty;
    string value = e.NewTextValue ?? string.Empty;

    // Only text longer than five characters is rewritten, so 123456 is set back to 12345.
    if (value.Length > 5)
    {
      value = value.Substring(0, 5);
      entry.EntryText = value;
    }
  }
}
