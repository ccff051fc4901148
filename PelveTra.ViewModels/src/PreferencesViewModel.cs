/*
 * Builds the contact-preferences screen from the cached current customer: contact details, a
 * paperless switch and a list of notification settings. Init waits for the customer and
 * policy-role loads, fills every section through FillPageProperties, then refills them whenever an
 * "UPDATE_CONTACTS" message arrives. The loaded paperless value is kept in currentPaperlessPref so
 * that OnDisappearing can save the switch only when the user changed it. OnDisappearing also
 * always calls UpdateNotificationSettings.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Maui.Controls;
using PelveTra.Business;
using PelveTra.Models;
using PelveTra.Utilities;
using PageName = PelveTra.Models.PageName;
using Color = Microsoft.Maui.Graphics.Color;

namespace PelveTra.ViewModels;

public class PreferencesViewModel : BaseViewModel
{
    private bool hasBOPProducts;
    private bool hasVariableProducts;
    private bool isIndividualCustomer;
    private bool isEditButtonVisible;
    private Dictionary<string, string> contactDictionary;
    private bool hasVariableOrBOPProducts;
    private FormattedString variableAndBOPMessage;
    private bool isGoGreen;
    private bool currentPaperlessPref;
    private Color switchThumbColor;
    private ICommand editCommand;

    public bool IsIndividualCustomer
    {
        get => isIndividualCustomer;
        set
        {
            isIndividualCustomer = value;
            OnPropertyChanged(nameof(IsIndividualCustomer));
        }
    }

    public bool IsEditButtonVisible
    {
        get => isEditButtonVisible;
        set
        {
            isEditButtonVisible = value;
            OnPropertyChanged(nameof(IsEditButtonVisible));
        }
    }

    public Dictionary<string, string> ContactDictionary
    {
        get => contactDictionary;
        set
        {
            contactDictionary = value;
            OnPropertyChanged(nameof(ContactDictionary));
        }
    }

    public bool HasVariableOrBOPProducts
    {
        get => hasVariableOrBOPProducts;
        set
        {
            hasVariableOrBOPProducts = value;
            OnPropertyChanged(nameof(HasVariableOrBOPProducts));
        }
    }

    public FormattedString VariableAndBOPMessage
    {
        get => variableAndBOPMessage;
        set
        {
            variableAndBOPMessage = value;
            OnPropertyChanged(nameof(VariableAndBOPMessage));
        }
    }

    public bool IsGoGreen
    {
        get => isGoGreen;
        set
        {
            isGoGreen = value;
            OnPropertyChanged(nameof(IsGoGreen));
        }
    }

    public bool CurrentPaperlessPref
    {
        get => currentPaperlessPref;
        set
        {
            currentPaperlessPref = value;
            OnPropertyChanged(nameof(CurrentPaperlessPref));
        }
    }

    public Color SwitchThumbColor
    {
        get => switchThumbColor;
        set
        {
            switchThumbColor = value;
            OnPropertyChanged(nameof(SwitchThumbColor));
        }
    }

    public override async void Init(params object[] args)
    {
        try
        {
            base.Init(args);
            IsLoading = true;
            PageHeader = "Preferences";

            // A null or finished customer task skips the wait, so a page opened after loading
            // fills at once.
            if (BusinessFacade.Instance.CustomerTask != null && !BusinessFacade.Instance.CustomerTask.IsCompleted)
            {
                // Polls until the task has actually started, then awaits it until it completes.
                while (BusinessFacade.Instance.CustomerTask.Status == TaskStatus.WaitingForActivation)
                {
                    await Task.Delay(100);
                }

                await BusinessFacade.Instance.CustomerTask;
            }

            // The null-conditional gives null when PolicyTasks itself is null, and the null check
            // then skips the wait.
            var policyRole = BusinessFacade.Instance.PolicyTasks?["PolicyRole"];
            if (policyRole != null && !policyRole.IsCompleted)
            {
                await policyRole;
            }
            await FillPageProperties();
            await Task.Delay(100);
            // WeakReferenceMessenger throws when a recipient registers twice for the same message
            // type, so unregistering first lets Init run again on the same instance.
            WeakReferenceMessenger.Default.Unregister<StringValueChangedMessage>(this);
            WeakReferenceMessenger.Default.Register<StringValueChangedMessage>(this, async (r, m) =>
            {
                if (m.Identifier == "UPDATE_CONTACTS")
                {
                    await FillPageProperties();
                }
            });
        }
        catch (Exception e)
        {
            Logger.LogError(e);
        }
        finally
        {
            // IsLoading is cleared on success and on failure.
            IsLoading = false;
        }
    }

    public override void OnAppearing()
    {
        base.OnAppearing();
        Navigator.CurrentPage = PageName.Preferences;

        AnalyticsService.LogScreenToGoogleAnalytics("Contact Preferences");
    }

    /// <summary>
    /// IsIndividualCustomer is set first because FillContactDetails and FillPaperlessPreference
    /// both read it.
    /// </summary>
    private async Task FillPageProperties()
    {
        IsIndividualCustomer = BusinessFacade.Instance.CurrentCustomer.IsIndividualCustomer;
        FillContactDetails();
        await FillPaperlessPreference();
        await FillNotificationPreferences();
    }

    private void FillContactDetails()
    {
        try
        {
            var customerModel = BusinessFacade.Instance.CurrentCustomer;
            if (customerModel == null)
            {
                return;
            }

            // A null PolicyList gives false here. An empty list gives true, because All is true on
            // an empty sequence, and that hides the edit button.
            var areAllPoliciesBop = customerModel.PolicyList?.All(p => p.IsBalancedOpportunityPolicy) ?? false;
            hasBOPProducts = customerModel.PolicyList?.Any(p => p.IsBalancedOpportunityPolicy) == true;
            // Interest types are compared after trimming and upper-casing, so " v " counts as
            // variable.
            hasVariableProducts = customerModel.PolicyList?.Any(pol => pol.InterestType?.Trim().ToUpper() == "V")==true;
            HasVariableOrBOPProducts = hasVariableProducts || hasBOPProducts;

            if (HasVariableOrBOPProducts)
            {
                // When neither kind is present, the previous message is left as it is and only its
                // visibility flag turns false.
                VariableAndBOPMessage = GetMessageForVariableOrBOP(hasVariableProducts, hasBOPProducts);
            }
            
            IsEditButtonVisible = !IsLoginOutsideAllowedCountries && !areAllPoliciesBop;
            var preferredName = string.IsNullOrWhiteSpace(customerModel.PreferredName) ? 
                                               "None" : customerModel.PreferredName;
            // Every row starts as "None" and is overwritten only when a usable value is found
            // below. The preferred-name row is removed for customers who are not individuals.
            var contactNames = new Dictionary<string, string>()
            {
                {"Preferred Name", preferredName},
                {"Email", "None"},
                {"Mobile Phone", "None"},
                {"Home Phone", "None"},
                {"Mailing Address", "None"}
            };

            if (!this.IsIndividualCustomer)
            {
                contactNames.Remove("Preferred Name");
            }

            if (customerModel.Contacts.HasValidItem())
            {
                // Contacts are sorted newest first, so each FirstOrDefault below picks the most
                // recently updated contact of its kind.
                var contacts = customerModel.Contacts.OrderByDescending(p => p.ContactUpdateDate);
                // Types are matched by a case-insensitive substring, so any type containing "EM"
                // counts as email. A matching contact with blank info keeps "None" rather than
                // falling back to an older one.
                var email = contacts.FirstOrDefault(p => (p.ContactType != null && p.ContactType.ToUpper().Contains("EM")));
                if (email != null && !string.IsNullOrWhiteSpace(email.ContactInfo))
                {
                    contactNames["Email"] = email.ContactInfo.Trim();
                }

                var mobile = contacts.FirstOrDefault(p => (p.ContactType != null && p.ContactType.ToUpper().Contains("CP")));
                if (mobile != null && !string.IsNullOrWhiteSpace(mobile.ContactInfo))
                {
                    // The format string is applied to the string returned by
                    // TrimSpecialCharacters.
                    contactNames["Mobile Phone"] = string.Format("{0:###-###-####}", mobile.ContactInfo.TrimSpecialCharacters());
                }
                
                var home = contacts.FirstOrDefault(p => (p.ContactType != null && p.ContactType.ToUpper().Contains("HP")));
                if (home != null && !string.IsNullOrWhiteSpace(home.ContactInfo))
                {
                    contactNames["Home Phone"] = string.Format("{0:###-###-####}", home.ContactInfo.TrimSpecialCharacters());
                }
            }
            var address = this.GetAddressBySystemCode();
            if (address != null)
            {
                // Each part is joined with a space, so a part with both pieces missing is " " and
                // not empty, which is why IsNullOrWhiteSpace is used below.
                var line1 = address.AddressLine1 + " " + address.City;
                var line2 = address.State + " " + address.ZipCode;
                // Both parts blank gives "None", one blank part gives the other trimmed, and two
                // parts give two lines joined by a newline.
                var formattedAddress = (string.IsNullOrWhiteSpace(line1) ? (string.IsNullOrWhiteSpace(line2) ?
                                           "None" : line2.Trim()) :
                                           string.IsNullOrWhiteSpace(line2) ? line1.Trim() : line1.Trim() + "\n" + line2.Trim());
                contactNames["Mailing Address"] = formattedAddress;
            }
            this.ContactDictionary = contactNames;
        }
        catch (Exception e)
        {
            // On any exception ContactDictionary keeps its previous value.
            Logger.LogError(e);
        }
    }

    private async Task FillPaperlessPreference()
    {
        // The paperless switch is loaded only for individual customers. For others IsGoGreen and
        // currentPaperlessPref keep their defaults.
        if (!IsIndividualCustomer) return;

        var paperlessPreference = await CustomerManagerHandler.GetPaperlessPreference();
        if (paperlessPreference.Result == null)
        {
            // With no result, IsGoGreen, currentPaperlessPref and the thumb color stay unchanged.
            return;
        }

        // The backing field is set directly, without raising a change, and records the loaded
        // value (later the saved one). OnDisappearing compares it with IsGoGreen to detect a user change.
        this.currentPaperlessPref  = IsGoGreen = paperlessPreference.Result.PaperLess;
        // The thumb takes one color when paperless is on and another when it is off. The color is
        // set only here when loading.
        this.SwitchThumbColor = Color.FromArgb(IsGoGreen ? "#3D9B35" : "#F1F1F1");

    }

    private async Task FillNotificationPreferences()
    {
        var notificationResponse = await CustomerManagerHandler.GetNotificationsSettings();
        if (!notificationResponse.IsSuccess)
        {
            // A "Session Timeout" message raises the authentication error. Any other failure
            // raises the general error, and PreferencesList keeps its old contents.
            if (notificationResponse.ErrorMessage == "Session Timeout")
            {
                DisplayAuthenticationError = true;
            }
            else
            {
                DisplayError = true;
            }

            return;
        }

        // The results are copied into a new collection and assigned in one step, so the bound list
        // is replaced once rather than updated item by item.
        var notifications = new ObservableCollection<Notifications>();
        foreach (Notifications notification in notificationResponse.Result)
        {
            notifications.Add(notification);
        }

        PreferencesList = notifications;
    }

    /// <summary>
    /// The command is created on first access and reused after that.
    /// </summary>
    public ICommand EditCommand => editCommand ?? (editCommand = new Command(async () => await ExecuteEditCommand()));

    private async Task ExecuteEditCommand()
    {
        // The shared Navigator.IsBusy flag makes a second tap during navigation do nothing.
        if (Navigator.IsBusy)
        {
            return;
        }

        AnalyticsService.LogEventsToGoogleAnalytics("Edit click", "Contact Preferences",
            "Contact Preferences - Edit");

        Navigator.IsBusy = IsLoading = true;
        try
        {
            await Navigator.NavigateTo(PageName.EditPreferences);
        }
        catch (Exception e)
        {
            Logger.LogError(e);
        }
        finally
        {
            // The busy and loading flags are reset even when navigation throws.
            Navigator.IsBusy = IsLoading = false;
        }
    }

    public override void OnDisappearing()
    {
        base.OnDisappearing();
        //Update the preference only whenever the user changes the switch.
        if (CurrentPaperlessPref!=IsGoGreen)
        {
            CustomerManagerHandler.UpdatePaperlessPreference(IsGoGreen);
            // The saved value is now the one to compare with, so a later change back is saved too.
            this.currentPaperlessPref = IsGoGreen;
            if (IsGoGreen)
            {
                //user has selected the Paperless pref
                UAEventsLogHandler.LogUAEvent(UAEvents.PaperLessOptIn);
                AnalyticsService.LogEventsToGoogleAnalytics("Paperless OptIn", "Paperless Preferences",
                    "Paperless Preferences - Update");
            }
            else
            {
                UAEventsLogHandler.LogUAEvent(UAEvents.PaperLessOptOut);
                AnalyticsService.LogEventsToGoogleAnalytics("Paperless OptOut", "Paperless Preferences",
                    "Paperless Preferences - Update");
            }
        }
        // Notification settings are passed on each time the page disappears, whether or not the
        // switch changed.
        UpdateNotificationSettings();
    }
}
