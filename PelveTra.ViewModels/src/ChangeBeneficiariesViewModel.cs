/*
 * Walks a customer through changing a policy's beneficiaries in three steps plus an add / edit
 * page, all driven by visibility flags the view binds to. Init loads the policy's beneficiaries
 * into a primary and a contingent list of allocation items, and a dictionary maps each item to its
 * Beneficiary; every list rebuild renews that map. Step 1 edits shares and beneficiaries until
 * each type totals 100. Step 2 collects the owner's signature and contact details, and step 3
 * shows copies of the items before SubmitCommand sends them. Submit turns the items back into
 * beneficiaries, taking each one's type from its list and its percentage from its share.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Maui.Controls;
using PelveTra.Business;
using PelveTra.Models;
using PelveTra.Utilities;

namespace PelveTra.ViewModels
{
    /// <summary>
    /// Adds, edits and removes a policy's primary and contingent beneficiaries, signs and submits the change.
    /// </summary>
    public class ChangeBeneficiariesViewModel : BaseViewModel
    {
        #region Private Members
        /// <summary>
        /// Backing fields of the bound properties; the methods below set them through those
        /// properties so the view is told of each change. The locals named address, phone,
        /// birthDate and allocation inside some methods shadow the matching fields and are not
        /// these.
        /// </summary>
        private string addEditTitle;
        private string address;
        private string addressError;
        private string allocation;
        private string allocationError;
        private string authorizingSignatureDate;
        private string authorizingSignatureName;
        private string authorizingStepImage;
        private string beneficiaryType;
        private string beneficiaryTypeError;
        private List<string> beneficiaryTypeList;
        private string birthDate;
        private string birthDateError;
        private string city;
        private string cityError;
        private string confirmationNumber;
        private ObservableCollection<BeneficiaryAllocationItem> contingentBeneficiaryList;
        private string email;
        private string emailError;
        private string errorText;
        private string firstname;
        private string firstnameError;
        private string homePhone;
        private string homePhoneError;
        private bool isAddEditPageVisible;
        private bool isChangeBeneficiariesStep1Visible;
        private bool isChangeBeneficiariesStep2Visible;
        private bool isChangeBeneficiariesStep3Visible;
        private bool isChangeBeneficiariesSuccessPopupVisible;
        private bool isContactInfoVisible;
        private bool isContingentBeneficiaryListVisible;
        private bool isDisclosureErrorVisible;
        private bool isEdit;
        private bool isRemoveBeneficiaryAlertVisible;
        private bool isTotalAllocationAlertVisible;
        private string lastname;
        private string lastnameError;
        private string mobilePhone;
        private string mobilePhoneError;
        private string phone;
        private string phoneError;
        private string policyNumber;
        private ObservableCollection<BeneficiaryAllocationItem> primaryBeneficiaryList;
        private string relationship;
        private string relationshipError;
        private List<string> relationshipList;
        private string sSN;
        private string sSNError;
        private string state;
        private string stateError;
        private List<string> stateList;
        private string step1Image;
        private int totalAllocation;
        private string totalAllocationColor;
        private List<BeneficiaryAllocationItem> updatedContingentSummaryList;
        private List<BeneficiaryAllocationItem> updatedPrimarySummaryList;
        private string zipCode;
        private string zipCodeError;
        #endregion Private Members

        #region Properties
        /// <summary>
        /// Each setter stores the value and raises the change for its own name, even when the value
        /// is the same as before.
        /// </summary>
        public string AddEditTitle { get => addEditTitle; set { addEditTitle = value; OnPropertyChanged(nameof(AddEditTitle)); } }
        public string Address { get => address; set { address = value; OnPropertyChanged(nameof(Address)); } }
        public string AddressError { get => addressError; set { addressError = value; OnPropertyChanged(nameof(AddressError)); } }
        public string Allocation { get => allocation; set { allocation = value; OnPropertyChanged(nameof(Allocation)); } }
        public string AllocationError { get => allocationError; set { allocationError = value; OnPropertyChanged(nameof(AllocationError)); } }
        public string AuthorizingSignatureDate { get => authorizingSignatureDate; set { authorizingSignatureDate = value; OnPropertyChanged(nameof(AuthorizingSignatureDate)); } }
        public string AuthorizingSignatureName { get => authorizingSignatureName; set { authorizingSignatureName = value; OnPropertyChanged(nameof(AuthorizingSignatureName)); } }
        public string AuthorizingStepImage { get => authorizingStepImage; set { authorizingStepImage = value; OnPropertyChanged(nameof(AuthorizingStepImage)); } }
        public string BeneficiaryType { get => beneficiaryType; set { beneficiaryType = value; OnPropertyChanged(nameof(BeneficiaryType)); } }
        public string BeneficiaryTypeError { get => beneficiaryTypeError; set { beneficiaryTypeError = value; OnPropertyChanged(nameof(BeneficiaryTypeError)); } }
        public List<string> BeneficiaryTypeList { get => beneficiaryTypeList; set { beneficiaryTypeList = value; OnPropertyChanged(nameof(BeneficiaryTypeList)); } }
        public string BirthDate { get => birthDate; set { birthDate = value; OnPropertyChanged(nameof(BirthDate)); } }
        public string BirthDateError { get => birthDateError; set { birthDateError = value; OnPropertyChanged(nameof(BirthDateError)); } }
        public string City { get => city; set { city = value; OnPropertyChanged(nameof(City)); } }
        public string CityError { get => cityError; set { cityError = value; OnPropertyChanged(nameof(CityError)); } }
        public string ConfirmationNumber { get => confirmationNumber; set { confirmationNumber = value; OnPropertyChanged(nameof(ConfirmationNumber)); } }
        public ObservableCollection<BeneficiaryAllocationItem> ContingentBeneficiaryList { get => contingentBeneficiaryList; set { contingentBeneficiaryList = value; OnPropertyChanged(nameof(ContingentBeneficiaryList)); } }
        public string Email { get => email; set { email = value; OnPropertyChanged(nameof(Email)); } }
        public string EmailError { get => emailError; set { emailError = value; OnPropertyChanged(nameof(EmailError)); } }
        public string ErrorText { get => errorText; set { errorText = value; OnPropertyChanged(nameof(ErrorText)); } }
        public string Firstname { get => firstname; set { firstname = value; OnPropertyChanged(nameof(Firstname)); } }
        public string FirstnameError { get => firstnameError; set { firstnameError = value; OnPropertyChanged(nameof(FirstnameError)); } }
        public string HomePhone { get => homePhone; set { homePhone = value; OnPropertyChanged(nameof(HomePhone)); } }
        public string HomePhoneError { get => homePhoneError; set { homePhoneError = value; OnPropertyChanged(nameof(HomePhoneError)); } }
        /// <summary>
        /// This flag and the step flags below decide which panel the view shows; each method that
        /// moves between panels clears the flag of the one it leaves and sets the one it opens,
        /// e.g. SaveCommand hides the add / edit page and shows step 1.
        /// </summary>
        public bool IsAddEditPageVisible { get => isAddEditPageVisible; set { isAddEditPageVisible = value; OnPropertyChanged(nameof(IsAddEditPageVisible)); } }
        public bool IsChangeBeneficiariesStep1Visible { get => isChangeBeneficiariesStep1Visible; set { isChangeBeneficiariesStep1Visible = value; OnPropertyChanged(nameof(IsChangeBeneficiariesStep1Visible)); } }
        public bool IsChangeBeneficiariesStep2Visible { get => isChangeBeneficiariesStep2Visible; set { isChangeBeneficiariesStep2Visible = value; OnPropertyChanged(nameof(IsChangeBeneficiariesStep2Visible)); } }
        public bool IsChangeBeneficiariesStep3Visible { get => isChangeBeneficiariesStep3Visible; set { isChangeBeneficiariesStep3Visible = value; OnPropertyChanged(nameof(IsChangeBeneficiariesStep3Visible)); } }
        public bool IsChangeBeneficiariesSuccessPopupVisible { get => isChangeBeneficiariesSuccessPopupVisible; set { isChangeBeneficiariesSuccessPopupVisible = value; OnPropertyChanged(nameof(IsChangeBeneficiariesSuccessPopupVisible)); } }
        public bool IsContactInfoVisible { get => isContactInfoVisible; set { isContactInfoVisible = value; OnPropertyChanged(nameof(IsContactInfoVisible)); } }
        public bool IsContingentBeneficiaryListVisible { get => isContingentBeneficiaryListVisible; set { isContingentBeneficiaryListVisible = value; OnPropertyChanged(nameof(IsContingentBeneficiaryListVisible)); } }
        public bool IsDisclosureErrorVisible { get => isDisclosureErrorVisible; set { isDisclosureErrorVisible = value; OnPropertyChanged(nameof(IsDisclosureErrorVisible)); } }
        /// <summary>
        /// True only while the add / edit page was opened with an existing item, which also picks
        /// its title.
        /// </summary>
        public bool IsEdit { get => isEdit; set { isEdit = value; OnPropertyChanged(nameof(IsEdit)); } }
        public bool IsRemoveBeneficiaryAlertVisible { get => isRemoveBeneficiaryAlertVisible; set { isRemoveBeneficiaryAlertVisible = value; OnPropertyChanged(nameof(IsRemoveBeneficiaryAlertVisible)); } }
        public bool IsTotalAllocationAlertVisible { get => isTotalAllocationAlertVisible; set { isTotalAllocationAlertVisible = value; OnPropertyChanged(nameof(IsTotalAllocationAlertVisible)); } }
        public string Lastname { get => lastname; set { lastname = value; OnPropertyChanged(nameof(Lastname)); } }
        public string LastnameError { get => lastnameError; set { lastnameError = value; OnPropertyChanged(nameof(LastnameError)); } }
        public string MobilePhone { get => mobilePhone; set { mobilePhone = value; OnPropertyChanged(nameof(MobilePhone)); } }
        public string MobilePhoneError { get => mobilePhoneError; set { mobilePhoneError = value; OnPropertyChanged(nameof(MobilePhoneError)); } }
        public string Phone { get => phone; set { phone = value; OnPropertyChanged(nameof(Phone)); } }
        public string PhoneError { get => phoneError; set { phoneError = value; OnPropertyChanged(nameof(PhoneError)); } }
        public string PolicyNumber { get => policyNumber; set { policyNumber = value; OnPropertyChanged(nameof(PolicyNumber)); } }
        public ObservableCollection<BeneficiaryAllocationItem> PrimaryBeneficiaryList { get => primaryBeneficiaryList; set { primaryBeneficiaryList = value; OnPropertyChanged(nameof(PrimaryBeneficiaryList)); } }
        public string Relationship { get => relationship; set { relationship = value; OnPropertyChanged(nameof(Relationship)); } }
        public string RelationshipError { get => relationshipError; set { relationshipError = value; OnPropertyChanged(nameof(RelationshipError)); } }
        public List<string> RelationshipList { get => relationshipList; set { relationshipList = value; OnPropertyChanged(nameof(RelationshipList)); } }
        public string SSN { get => sSN; set { sSN = value; OnPropertyChanged(nameof(SSN)); } }
        public string SSNError { get => sSNError; set { sSNError = value; OnPropertyChanged(nameof(SSNError)); } }
        public string State { get => state; set { state = value; OnPropertyChanged(nameof(State)); } }
        public string StateError { get => stateError; set { stateError = value; OnPropertyChanged(nameof(StateError)); } }
        public List<string> StateList { get => stateList; set { stateList = value; OnPropertyChanged(nameof(StateList)); } }
        public string Step1Image { get => step1Image; set { step1Image = value; OnPropertyChanged(nameof(Step1Image)); } }
        /// <summary>
        /// Set only by SetTotalAllocation, together with the color below; the value shown is not
        /// always the primary total (see that method).
        /// </summary>
        public int TotalAllocation { get => totalAllocation; set { totalAllocation = value; OnPropertyChanged(nameof(TotalAllocation)); } }
        public string TotalAllocationColor { get => totalAllocationColor; set { totalAllocationColor = value; OnPropertyChanged(nameof(TotalAllocationColor)); } }
        /// <summary>
        /// The step 3 summary lists hold copies of the step 1 items, rebuilt each time step 2 is
        /// left, and mapped back to their originals through summaryItems.
        /// </summary>
        public List<BeneficiaryAllocationItem> UpdatedContingentSummaryList { get => updatedContingentSummaryList; set { updatedContingentSummaryList = value; OnPropertyChanged(nameof(UpdatedContingentSummaryList)); } }
        public List<BeneficiaryAllocationItem> UpdatedPrimarySummaryList { get => updatedPrimarySummaryList; set { updatedPrimarySummaryList = value; OnPropertyChanged(nameof(UpdatedPrimarySummaryList)); } }
        public string ZipCode { get => zipCode; set { zipCode = value; OnPropertyChanged(nameof(ZipCode)); } }
        public string ZipCodeError { get => zipCodeError; set { zipCodeError = value; OnPropertyChanged(nameof(ZipCodeError)); } }
        #endregion Properties

        #region Constants
        /// <summary>
        /// These strings are both the type picker's entries and the values compared against: a
        /// saved beneficiary goes to the primary list only when its picked type equals PRIMARY
        /// exactly, while loaded ones are matched ignoring case and surrounding spaces.
        /// </summary>
        private const string PRIMARY = "Primary";
        private const string CONTINGENT = "Contingent";
        /// <summary>
        /// Colors of the total bar; the error color is used while GetAllocationError reports a
        /// problem.
        /// </summary>
        private const string TOTAL_COLOR = "#202020";
        private const string TOTAL_ERROR_COLOR = "#D0021B";
        /// <summary>
        /// Shown by Init when a change is already pending; closing it leaves the page.
        /// </summary>
        private const string REQUEST_PENDING_MESSAGE = "A beneficiary change for this policy was submitted recently and is still being processed. Please try again later or contact customer service at " + SERVICE_PHONE_NUMBER + ".";
        #endregion Constants

        #region Fields
        /// <summary>
        /// Set once by Init; FillBeneficiaryLists writes the matched role's owners, insured and
        /// beneficiaries onto it, the authorizing step reads its owner and submit reads its
        /// SystemCode.
        /// </summary>
        private Policy policy;
        /// <summary>
        /// Set by Init and read when the alert popup closes, so only the pending-request alert
        /// turns its close into a navigation back.
        /// </summary>
        private bool isRequestPending;

        /// <summary>
        /// The beneficiary behind each allocation item of the two lists.
        /// </summary>
        private readonly Dictionary<BeneficiaryAllocationItem, Beneficiary> beneficiaries = new Dictionary<BeneficiaryAllocationItem, Beneficiary>();

        /// <summary>
        /// The item the add / edit page changes; null while a beneficiary is added.
        /// </summary>
        private BeneficiaryAllocationItem editingItem;

        /// <summary>
        /// The step 1 item behind each item of the summary.
        /// </summary>
        private readonly Dictionary<BeneficiaryAllocationItem, BeneficiaryAllocationItem> summaryItems = new Dictionary<BeneficiaryAllocationItem, BeneficiaryAllocationItem>();
        #endregion Fields

        #region Overridable Methods
        /// <summary>
        /// Args: the policy, or none for the policy flagged as the current one. Checks that no
        /// beneficiary change of the policy is pending, then lists its beneficiaries.
        /// async void: everything is caught and logged here.
        /// </summary>
        public override async void Init(params object[] args)
        {
            try
            {
                base.Init(args);

                // Falls back to the customer's policy flagged as current when the first argument
                // is missing or is not a Policy; either way policy can still be null, which is
                // handled once the loader shows.
                policy = args?.FirstOrDefault() as Policy ?? BusinessFacade.Instance.CurrentCustomer?.PolicyList?.FirstOrDefault(item => item.IsCurrentPolicy);
                PolicyNumber = policy?.PolicyNumber;
                Step1Image = "step1of3.png";
                AuthorizingStepImage = "step2of3.png";
                BeneficiaryTypeList = new List<string> { PRIMARY, CONTINGENT };
                // The fixed relationships; the add / edit page adds a loaded beneficiary's
                // relationship that is not listed here, so the picker can show it.
                RelationshipList = new List<string> { "Spouse", "Son", "Daughter", "Child", "Parent", "Sibling", "Grandchild", "Other Relative", "Friend", "Trust", "Estate", "Other" };
                StateList = Constants.STATE_LIST;
                // Empty lists come first, so the view and SetTotalAllocation have lists to read
                // before FillBeneficiaryLists replaces them.
                PrimaryBeneficiaryList = new ObservableCollection<BeneficiaryAllocationItem>();
                ContingentBeneficiaryList = new ObservableCollection<BeneficiaryAllocationItem>();
                IsLoading = true;

                // The short yield lets the loader reach the view before the calls that follow.
                await Task.Delay(10);

                // With no policy from either source the generic error shows and no step opens; the
                // finally block still clears the loader.
                if (policy == null)
                {
                    ErrorMessage = GENERIC_ERROR_MESSAGE;
                    DisplayError = true;
                    return;
                }

                // Asked before any beneficiary is loaded; while a change is pending the page shows
                // only the alert, and closing it navigates back.
                isRequestPending = await PolicyManagerHandler.CheckChangeBeneficiaryRequests(PolicyNumber);
                if (isRequestPending)
                {
                    DisplayAlertPopup("warning_orange.png", "Change Beneficiaries", REQUEST_PENDING_MESSAGE, true);
                    return;
                }

                // Step 1 opens only after the lists are filled; an exception in any call above
                // skips it and is only logged.
                await FillBeneficiaryLists();
                IsChangeBeneficiariesStep1Visible = true;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
            finally
            {
                // Runs on every path, the early returns included, so the loader is cleared
                // whatever happened.
                IsLoading = false;
            }
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            // Registers this page as the navigator's current page each time it appears.
            Navigator.CurrentPage = PageName.ChangeBeneficiariesView;
        }

        /// <summary>
        /// Closing the pending-request alert leaves the page, as nothing can be changed.
        /// </summary>
        protected override async void ExecuteCloseAlertPopupCommand()
        {
            // The base popup handling runs first; NavigateBack is awaited only when it returns a
            // task.
            base.ExecuteCloseAlertPopupCommand();
            if (isRequestPending)
            {
                var task = Navigator.NavigateBack();
                if (task != null) await task;
            }
        }
        #endregion Overridable Methods

        #region Beneficiary Methods
        private ICommand addEditBeneficairyCommand;
        /// <summary>
        /// Parameter: { "Add", null } or { "Edit", the beneficiary's allocation item }.
        /// </summary>
        public ICommand AddEditBeneficairyCommand => addEditBeneficairyCommand ??= new Command<object>(async (parameter) => await ExecuteAddEditBeneficairyCommand(parameter));

        /// <summary>
        /// Opens the add / edit page, empty for "Add" or filled from the chosen beneficiary.
        /// </summary>
        private Task ExecuteAddEditBeneficairyCommand(object parameter)
        {
            // The parameter must be an object array; anything else, or a first element other than
            // "Edit", opens an empty add page.
            var values = parameter as object[];
            editingItem = values?.Length > 1 && (values[0] as string) == "Edit" ? values[1] as BeneficiaryAllocationItem : null;
            // Only copies made for the step 3 summary are keys of summaryItems, so an item from
            // step 1 passes through unchanged.
            if (editingItem != null && summaryItems.TryGetValue(editingItem, out var stepItem))
            {
                // Edited from the summary: the change is checked again from step 1.
                editingItem = stepItem;
            }
            // An edited item with no mapped beneficiary still opens as an edit, with the fields of
            // a fresh Beneficiary.
            var beneficiary = editingItem != null && beneficiaries.TryGetValue(editingItem, out var existing) ? existing : new Beneficiary();
            // Only the first address and, below, the first contact fill the page.
            var address = beneficiary.Addresses?.FirstOrDefault();

            IsEdit = editingItem != null;
            AddEditTitle = IsEdit ? "Edit Beneficiary" : "Add Beneficiary";
            // The type comes from the list that holds the item, not from the type stored on the
            // beneficiary.
            BeneficiaryType = IsEdit ? (PrimaryBeneficiaryList.Contains(editingItem) ? PRIMARY : CONTINGENT) : null;
            // The item's share as last set in step 1 is shown, e.g. 25 for a beneficiary whose
            // slider was left at 25, whatever percentage the beneficiary held before.
            Allocation = IsEdit ? editingItem.AllocationValue.ToString() : string.Empty;
            Firstname = beneficiary.FirstName;
            Lastname = beneficiary.LastName;
            // A new list is assigned rather than the old one grown, so the setter raises the
            // change for the picker; the added relationship stays for later adds and edits.
            if (!string.IsNullOrWhiteSpace(beneficiary.Relationship) && !RelationshipList.Contains(beneficiary.Relationship))
            {
                RelationshipList = new List<string>(RelationshipList) { beneficiary.Relationship };
            }
            Relationship = beneficiary.Relationship;
            BirthDate = string.IsNullOrWhiteSpace(beneficiary.DateOfBirth) ? string.Empty : beneficiary.DateOfBirth.ToDateFormat();
            SSN = beneficiary.SSN;
            Phone = beneficiary.Contacts?.FirstOrDefault()?.ContactInfo?.ToPhoneNumberFormat();
            Address = address?.AddressLine1;
            City = address?.City;
            State = address?.State;
            ZipCode = address?.ZipCode;
            // Errors left from an earlier visit to the page are cleared so each open starts
            // without messages.
            ClearFieldErrors();

            // Step 3 is hidden too, because the page can be opened from the summary as well as
            // from step 1.
            IsChangeBeneficiariesStep1Visible = IsChangeBeneficiariesStep3Visible = false;
            IsAddEditPageVisible = true;
            return Task.CompletedTask;
        }

        /// <summary>
        /// Totals the primary shares for the total bar, and shows its alert while either type's
        /// shares do not total 100.
        /// </summary>
        public void SetTotalAllocation()
        {
            // The lists are null until Init assigns them; nothing is computed before that.
            if (PrimaryBeneficiaryList == null || ContingentBeneficiaryList == null)
            {
                return;
            }

            // The total of the type that is off, else of the primary beneficiaries.
            var contingentTotal = ContingentBeneficiaryList.Sum(item => item.AllocationValue);
            // Examples: primary 60 + 40 = 100 with contingent 50 gives a total of 50 and the
            // alert; primary 70 with contingent 100 gives 70 and the alert; primary 100 with no
            // contingent shares gives 100 and no alert.
            var primaryTotal = PrimaryBeneficiaryList.Sum(item => item.AllocationValue);
            TotalAllocation = primaryTotal == 100 && contingentTotal != 0 ? contingentTotal : primaryTotal;
            IsTotalAllocationAlertVisible = GetAllocationError() != null;
            TotalAllocationColor = IsTotalAllocationAlertVisible ? TOTAL_ERROR_COLOR : TOTAL_COLOR;
            // Each recompute clears the message that Step1ContinueCommand sets, so it is shown
            // only until the shares change.
            ErrorText = string.Empty;
        }

        /// <summary>
        /// The primary shares must total 100, and the contingent ones too unless none is given.
        /// </summary>
        private string GetAllocationError()
        {
            // The primary total is checked first, so only one message shows at a time: primary 90
            // with contingent 50 reports the primary message. An empty contingent list totals 0
            // and passes.
            var contingentTotal = ContingentBeneficiaryList.Sum(item => item.AllocationValue);
            if (PrimaryBeneficiaryList.Sum(item => item.AllocationValue) != 100)
            {
                return "The allocations of the primary beneficiaries must add up to 100%.";
            }
            if (contingentTotal != 0 && contingentTotal != 100)
            {
                return "The allocations of the contingent beneficiaries must add up to 100%.";
            }
            return null;
        }

        /// <summary>
        /// Reads the policy's current beneficiaries from its roles into the two lists.
        /// </summary>
        private async Task FillBeneficiaryLists()
        {
            // The customer's policy roles are fetched and matched to this page's policy by its
            // number.
            var roles = await CustomerManagerHandler.GetPolicyRoleDetails();
            // On a session timeout the lists stay as Init left them and the authentication error
            // shows instead.
            if (roles?.ErrorMessage == SESSION_TIMEOUT)
            {
                DisplayAuthenticationError = true;
                return;
            }

            var role = roles?.Result?.Policies?.FirstOrDefault(item => item.PolicyNumber == PolicyNumber);
            // When no role matches, the beneficiaries already stored on the policy are listed.
            if (role != null)
            {
                policy.Owners = role.Owners;
                policy.Insured = role.Insured;
                policy.BeneficiaryDetails = role.BeneficiaryDetails;
            }

            // Cleared so a reload keeps no mapping from earlier items.
            beneficiaries.Clear();
            var primaryList = new List<BeneficiaryAllocationItem>();
            var contingentList = new List<BeneficiaryAllocationItem>();
            foreach (var beneficiary in policy.BeneficiaryDetails ?? new List<Beneficiary>())
            {
                // Percentages are rounded to whole shares with Math.Round's default half-to-even
                // rule, e.g. 33.5 gives 34 and 32.5 gives 32; the current and the new share both
                // start at that value.
                var share = (int)Math.Round(beneficiary.Percentage);
                // Types are compared trimmed and upper-cased against PRIMARY, so " primary "
                // counts as primary; any other type, blank or null, goes to the contingent list.
                var item = CreateBeneficiaryItem(beneficiary, share, share);
                (beneficiary.BeneficiaryType?.Trim().ToUpper() == PRIMARY.ToUpper() ? primaryList : contingentList).Add(item);
            }
            // Going through SetBeneficiaryLists sets the contingent section and the total the same
            // way as after any edit.
            SetBeneficiaryLists(primaryList, contingentList);
        }

        private BeneficiaryAllocationItem CreateBeneficiaryItem(Beneficiary beneficiary, int currentValue, int allocationValue)
        {
            // The name falls back to first and last name, trimmed, when the full name is blank, so
            // a blank last name gives just the first name; the slider starts at the new share.
            var item = new BeneficiaryAllocationItem
            {
                BeneficiaryName = string.IsNullOrWhiteSpace(beneficiary.FullName) ? $"{beneficiary.FirstName} {beneficiary.LastName}".Trim() : beneficiary.FullName,
                CurrentValue = currentValue,
                AllocationValue = allocationValue,
                SliderAllocationValue = allocationValue
            };
            // Registers the item so edit, save and submit can find its beneficiary; the entry
            // stays until SetBeneficiaryLists drops or renews it.
            beneficiaries[item] = beneficiary;
            return item;
        }

        /// <summary>
        /// Shows new lists of fresh items. Each item template listens to its item and reaches the
        /// page through its parent, so the templates of a rebuilt list must not keep listening:
        /// the kept beneficiaries get new items, and the old ones are forgotten.
        /// </summary>
        private void SetBeneficiaryLists(IEnumerable<BeneficiaryAllocationItem> primaryItems, IEnumerable<BeneficiaryAllocationItem> contingentItems)
        {
            // Moves the beneficiary from the old item to a new one with the same current and new
            // share; the new item's slider is reset to that share.
            BeneficiaryAllocationItem Renew(BeneficiaryAllocationItem item)
            {
                // Each item passed in must be a key of beneficiaries, since the indexer throws
                // KeyNotFoundException for an unknown key.
                var beneficiary = beneficiaries[item];
                beneficiaries.Remove(item);
                return CreateBeneficiaryItem(beneficiary, item.CurrentValue, item.AllocationValue);
            }

            // Materialized first, because callers pass queries over the current collections, which
            // are replaced below.
            var primaryList = primaryItems.ToList();
            var contingentList = contingentItems.ToList();
            // Items found in neither list, such as a deleted beneficiary or a replaced edit, are
            // dropped from the map; ToList copies the keys so removing them does not disturb the
            // loop.
            foreach (var item in beneficiaries.Keys.Except(primaryList).Except(contingentList).ToList())
            {
                beneficiaries.Remove(item);
            }
            PrimaryBeneficiaryList = new ObservableCollection<BeneficiaryAllocationItem>(primaryList.Select(Renew));
            ContingentBeneficiaryList = new ObservableCollection<BeneficiaryAllocationItem>(contingentList.Select(Renew));
            // The contingent section shows only while at least one contingent beneficiary is
            // listed.
            IsContingentBeneficiaryListVisible = ContingentBeneficiaryList.Count > 0;
            // Recomputed after every rebuild so the total, its color and the alert match the new
            // lists.
            SetTotalAllocation();
        }

        private void ClearFieldErrors()
        {
            // Only the add / edit page's errors; step 2 sets its contact errors itself.
            BeneficiaryTypeError = AllocationError = FirstnameError = LastnameError = RelationshipError = BirthDateError = SSNError = PhoneError = AddressError = ZipCodeError = CityError = StateError = string.Empty;
        }

        /// <summary>
        /// Checks the add / edit fields and shows each one's error; true when all are valid. The
        /// address is required when no Social Security number is given.
        /// </summary>
        private bool ValidateBeneficiaryFields()
        {
            ClearFieldErrors();
            // Optional fields are checked only when given: after TrimSpecialCharacters(true) the
            // Social Security number must be exactly 9 digits and the phone 10.
            var ssn = (SSN ?? string.Empty).TrimSpecialCharacters(true);
            var phone = (Phone ?? string.Empty).TrimSpecialCharacters(true);
            var birthDate = (BirthDate ?? string.Empty).ToDate();

            if (string.IsNullOrWhiteSpace(BeneficiaryType)) BeneficiaryTypeError = "Please select a Beneficiary Type";
            // The share must parse as a whole number from 0 to 100 inclusive: "100" passes, "101"
            // and "12.5" fail. A share of 0 is accepted here and handled when step 1 is left.
            if (!int.TryParse((Allocation ?? string.Empty).TrimSpecialCharacters(true), out var allocation) || allocation < 0 || allocation > 100) AllocationError = "Please enter a whole percentage from 0 to 100";
            if (string.IsNullOrWhiteSpace(Firstname)) FirstnameError = "Please enter a First Name";
            if (string.IsNullOrWhiteSpace(Lastname)) LastnameError = "Please enter a Last Name";
            if (string.IsNullOrWhiteSpace(Relationship)) RelationshipError = "Please select a Relationship";
            // The birth date is optional; a given one fails when ToDate returns DateTime.MinValue
            // for it or when it falls after today.
            if (!string.IsNullOrWhiteSpace(BirthDate) && (birthDate == DateTime.MinValue || birthDate > DateTime.Today)) BirthDateError = "Please enter a valid Birth Date (MM/DD/YYYY)";
            if (ssn.Length > 0 && (ssn.Length != 9 || !ssn.All(char.IsDigit))) SSNError = "Please enter a valid Social Security number";
            if (phone.Length > 0 && (phone.Length != 10 || !phone.All(char.IsDigit))) PhoneError = "Please enter a valid Phone Number";
            // With no Social Security number all four address fields are required; with one, they
            // may stay blank.
            if (ssn.Length == 0)
            {
                if (string.IsNullOrWhiteSpace(Address)) AddressError = "Please enter an Address";
                if (string.IsNullOrWhiteSpace(City)) CityError = "Please enter a City";
                if (string.IsNullOrWhiteSpace(State)) StateError = "Please select a State";
                if (string.IsNullOrWhiteSpace(ZipCode)) ZipCodeError = "Please enter a Zip Code";
            }
            // The zip format is checked whenever a zip is given, required or not, so "1234" fails
            // even beside a Social Security number.
            var zip = (ZipCode ?? string.Empty).TrimSpecialCharacters(true);
            if (zip.Length > 0 && (zip.Length != 5 || !zip.All(char.IsDigit))) ZipCodeError = "Please enter a valid Zip Code";

            // Every field is checked before this, so all errors show at once; the result is true
            // only when all twelve messages are empty.
            return new[] { BeneficiaryTypeError, AllocationError, FirstnameError, LastnameError, RelationshipError, BirthDateError, SSNError, PhoneError, AddressError, CityError, StateError, ZipCodeError }.All(string.IsNullOrEmpty);
        }

        /// <summary>
        /// Shows step 2 with the owner's signature and contact details.
        /// </summary>
        private void ShowAuthorizingStep()
        {
            // The owner's name falls back to first and last name, trimmed, the same way as the
            // item names.
            var owner = PolicyManagerHandler.GetPolicyOwner(policy);
            var customer = BusinessFacade.Instance.CurrentCustomer;
            AuthorizingSignatureName = string.IsNullOrWhiteSpace(owner?.FullName) ? $"{owner?.FirstName} {owner?.LastName}".Trim() : owner.FullName;
            AuthorizingSignatureDate = DateTime.Today.ToString("MM/dd/yyyy");
            if (customer != null)
            {
                // ??= fills each contact field only while it is null, so going back and forth
                // keeps what was typed; "EM", "HP" and "CP" are the codes read for email, home and
                // mobile phone.
                Email ??= GetContactInfo(customer, "EM");
                HomePhone ??= GetContactInfo(customer, "HP")?.ToPhoneNumberFormat();
                MobilePhone ??= GetContactInfo(customer, "CP")?.ToPhoneNumberFormat();
            }
            IsContactInfoVisible = true;
            // The disclosure error is reset each time the step opens.
            IsDisclosureErrorVisible = false;
            IsChangeBeneficiariesStep1Visible = false;
            IsChangeBeneficiariesStep2Visible = true;
        }
        #endregion Beneficiary Methods

        #region Commands
        private ICommand authorizingStepContinueCommand;
        public ICommand AuthorizingStepContinueCommand => authorizingStepContinueCommand ??= new Command<object>(async (parameter) => await ExecuteAuthorizingStepContinueCommand(parameter));

        private ICommand cancelCommand;
        /// <summary>
        /// Leaves the add / edit page unchanged.
        /// </summary>
        public ICommand CancelCommand => cancelCommand ??= new Command(() =>
        {
            // Nothing was written to the lists or beneficiaries, since only Save does that; the
            // page returns to step 1 even when opened from the summary.
            editingItem = null;
            IsAddEditPageVisible = false;
            IsChangeBeneficiariesStep1Visible = true;
        });

        private ICommand closeSuccessPopupCommand;
        public ICommand CloseSuccessPopupCommand => closeSuccessPopupCommand ??= new Command<object>(async (parameter) => await ExecuteCloseSuccessPopupCommand(parameter));

        private ICommand deleteBeneficiaryCommand;
        public ICommand DeleteBeneficiaryCommand => deleteBeneficiaryCommand ??= new Command<object>(async (parameter) => await ExecuteDeleteBeneficiaryCommand(parameter));

        private ICommand removeCancelCommand;
        public ICommand RemoveCancelCommand => removeCancelCommand ??= new Command<object>(async (parameter) => await ExecuteRemoveCancelCommand(parameter));

        private ICommand removeContinueCommand;
        public ICommand RemoveContinueCommand => removeContinueCommand ??= new Command<object>(async (parameter) => await ExecuteRemoveContinueCommand(parameter));

        private ICommand saveCommand;
        public ICommand SaveCommand => saveCommand ??= new Command<object>(async (parameter) => await ExecuteSaveCommand(parameter));

        private ICommand selfServiceCancelCommand;
        /// <summary>
        /// Leaves the whole page through NavigateBackWhenIdle.
        /// </summary>
        public ICommand SelfServiceCancelCommand => selfServiceCancelCommand ??= new Command(async () => await NavigateBackWhenIdle());

        private ICommand step1ContinueCommand;
        public ICommand Step1ContinueCommand => step1ContinueCommand ??= new Command<object>(async (parameter) => await ExecuteStep1ContinueCommand(parameter));

        private ICommand submitCommand;
        public ICommand SubmitCommand => submitCommand ??= new Command<object>(async (parameter) => await ExecuteSubmitCommand(parameter));

        /// <summary>
        /// Checks the contact details, then shows the summary of the new beneficiaries (step 3).
        /// </summary>
        private Task ExecuteAuthorizingStepContinueCommand(object parameter)
        {
            // The email must pass IsEmailAddress, the home phone may be blank, and the mobile
            // phone is required.
            EmailError = !IsEmailAddress(Email) ? "Please enter a valid Email ID" : string.Empty;
            HomePhoneError = IsValidPhone(HomePhone, false) ? string.Empty : "Please enter a valid Phone Number";
            MobilePhoneError = IsValidPhone(MobilePhone, true) ? string.Empty : "Please enter a valid Phone Number";
            // Any error keeps step 2 open with its messages.
            if (!string.IsNullOrEmpty(EmailError) || !string.IsNullOrEmpty(HomePhoneError) || !string.IsNullOrEmpty(MobilePhoneError))
            {
                return Task.CompletedTask;
            }

            // Copies, so the summary's item templates listen to items of their own.
            BeneficiaryAllocationItem SummaryItem(BeneficiaryAllocationItem item)
            {
                // The copy carries the name and both shares, with its slider set to the new share.
                var copy = new BeneficiaryAllocationItem { BeneficiaryName = item.BeneficiaryName, CurrentValue = item.CurrentValue, AllocationValue = item.AllocationValue, SliderAllocationValue = item.AllocationValue };
                summaryItems[copy] = item;
                return copy;
            }
            // Cleared first, so copies from an earlier visit no longer redirect edits.
            summaryItems.Clear();
            // ToList takes a snapshot now; later changes to the step 1 lists do not reach the
            // summary until step 2 is left again.
            UpdatedPrimarySummaryList = PrimaryBeneficiaryList.Select(SummaryItem).ToList();
            UpdatedContingentSummaryList = ContingentBeneficiaryList.Select(SummaryItem).ToList();
            IsChangeBeneficiariesStep2Visible = false;
            IsChangeBeneficiariesStep3Visible = true;
            return Task.CompletedTask;
        }

        private static bool IsValidPhone(string phone, bool isRequired)
        {
            var digits = (phone ?? string.Empty).TrimSpecialCharacters(true);
            // Examples: a blank optional number is valid, a blank required one is not;
            // "555-123-4567" trims to 10 digits and passes if TrimSpecialCharacters(true) removes
            // the dashes, while 9 digits fail.
            return digits.Length == 0 ? !isRequired : digits.Length == 10 && digits.All(char.IsDigit);
        }

        /// <summary>
        /// Closes the success popup and goes back to the policy.
        /// </summary>
        private async Task ExecuteCloseSuccessPopupCommand(object parameter)
        {
            // The popup is hidden before navigating; NavigateBack is awaited only when it returns
            // a task.
            IsChangeBeneficiariesSuccessPopupVisible = false;
            var task = Navigator.NavigateBack();
            if (task != null) await task;
        }

        /// <summary>
        /// Removes the beneficiary being edited and goes back to step 1.
        /// </summary>
        private Task ExecuteDeleteBeneficiaryCommand(object parameter)
        {
            // Filters the item being edited out of both lists; while adding, editingItem is null
            // and every item is kept, so the lists are only rebuilt. The removed item's mapping is
            // dropped by SetBeneficiaryLists.
            SetBeneficiaryLists(PrimaryBeneficiaryList.Where(item => item != editingItem), ContingentBeneficiaryList.Where(item => item != editingItem));
            editingItem = null;
            IsAddEditPageVisible = false;
            IsChangeBeneficiariesStep1Visible = true;
            return Task.CompletedTask;
        }

        private Task ExecuteRemoveCancelCommand(object parameter)
        {
            // Hides the alert and stays on step 1 so the zero shares can be changed.
            IsRemoveBeneficiaryAlertVisible = false;
            return Task.CompletedTask;
        }

        /// <summary>
        /// Removes the beneficiaries left without a share, then goes on to step 2.
        /// </summary>
        private Task ExecuteRemoveContinueCommand(object parameter)
        {
            // Zero shares add nothing, so each total stays as checked: primary 100 + 0 keeps 100
            // after the 0 one goes.
            SetBeneficiaryLists(PrimaryBeneficiaryList.Where(item => item.AllocationValue > 0), ContingentBeneficiaryList.Where(item => item.AllocationValue > 0));
            IsRemoveBeneficiaryAlertVisible = false;
            // Step 2 opens without checking the totals again, since removing zero shares cannot
            // change them.
            ShowAuthorizingStep();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Keeps the added or edited beneficiary in the list of its type, and goes back to step 1.
        /// </summary>
        private Task ExecuteSaveCommand(object parameter)
        {
            // Invalid fields keep the page open with their messages.
            if (!ValidateBeneficiaryFields())
            {
                return Task.CompletedTask;
            }

            // An edit updates the beneficiary mapped to the item; an add starts from a new one.
            var beneficiary = editingItem != null && beneficiaries.TryGetValue(editingItem, out var existing) ? existing : new Beneficiary();
            var isPrimary = BeneficiaryType == PRIMARY;
            // Validation already parsed this text with the same trimming, so the same whole number
            // is read here.
            var allocation = int.Parse(Allocation.TrimSpecialCharacters(true));
            var birthDate = (BirthDate ?? string.Empty).ToDate();
            var phone = (Phone ?? string.Empty).TrimSpecialCharacters(true);
            beneficiary.FirstName = Firstname.Trim();
            beneficiary.LastName = Lastname.Trim();
            beneficiary.FullName = $"{beneficiary.FirstName} {beneficiary.LastName}";
            beneficiary.Relationship = Relationship;
            beneficiary.BeneficiaryType = BeneficiaryType;
            beneficiary.Percentage = allocation;
            beneficiary.SSN = (SSN ?? string.Empty).TrimSpecialCharacters(true);
            // A date that ToDate gives as DateTime.MinValue is stored empty; any other is stored
            // as yyyyMMdd.
            beneficiary.DateOfBirth = birthDate == DateTime.MinValue ? string.Empty : birthDate.ToString("yyyyMMdd");
            // The phone is stored as one "HP" contact that takes the place of any earlier
            // contacts, or none when it is blank.
            beneficiary.Contacts = phone.Length > 0 ? new List<ContactDetails> { new ContactDetails { ContactType = "HP", ContactInfo = phone } } : null;
            // Addresses are set only when the address line is given; otherwise the city, state and
            // zip are not kept.
            beneficiary.Addresses = string.IsNullOrWhiteSpace(Address) ? null : new List<CustomerAddress>
            {
                new CustomerAddress { AddressType = "MAILING", AddressLine1 = Address.Trim(), City = City?.Trim(), State = State, ZipCode = ZipCode?.Trim(), Country = "US" }
            };

            // An edited beneficiary keeps its place (and its current share) unless its type changed.
            var primaryList = PrimaryBeneficiaryList.ToList();
            var contingentList = ContingentBeneficiaryList.ToList();
            var list = isPrimary ? primaryList : contingentList;
            // The new item keeps the edited item's current share, or 0 for a new beneficiary, and
            // takes the entered share as its new one.
            var item = CreateBeneficiaryItem(beneficiary, editingItem?.CurrentValue ?? 0, allocation);
            // The edited item's place in the list of the chosen type, or -1 when adding or when
            // the type changed, which appends. Example: an edited second primary (index 1) is
            // removed, and the new item is inserted at 1, the same place.
            var index = editingItem != null ? list.IndexOf(editingItem) : -1;
            // Removing from both lists covers a type change; while adding, editingItem is null and
            // nothing is removed.
            primaryList.Remove(editingItem);
            contingentList.Remove(editingItem);
            list.Insert(index >= 0 ? index : list.Count, item);
            editingItem = null;

            // The rebuild renews every item; the replaced item is in neither list, so its mapping
            // is dropped.
            SetBeneficiaryLists(primaryList, contingentList);
            IsAddEditPageVisible = false;
            IsChangeBeneficiariesStep1Visible = true;
            return Task.CompletedTask;
        }

        /// <summary>
        /// Each type's shares must total 100; beneficiaries left without a share are removed
        /// after the customer agrees, then step 2 follows.
        /// </summary>
        private Task ExecuteStep1ContinueCommand(object parameter)
        {
            // Recomputed first so the total bar and alert match what is checked.
            SetTotalAllocation();
            var error = GetAllocationError();
            if (error != null)
            {
                // The message stays until the next SetTotalAllocation clears it.
                ErrorText = error;
                return Task.CompletedTask;
            }

            // Zero shares need the customer's consent: RemoveContinueCommand removes them and goes
            // on, RemoveCancelCommand stays.
            if (PrimaryBeneficiaryList.Concat(ContingentBeneficiaryList).Any(item => item.AllocationValue == 0))
            {
                IsRemoveBeneficiaryAlertVisible = true;
                return Task.CompletedTask;
            }

            ShowAuthorizingStep();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Sends the new beneficiaries with the owner's signature; the success popup shows the
        /// confirmation number the service gives.
        /// </summary>
        private async Task ExecuteSubmitCommand(object parameter)
        {
            // The navigator's busy flag turns a second tap during a submit into an immediate
            // return.
            if (Navigator.IsBusy)
            {
                return;
            }
            Navigator.IsBusy = IsLoading = true;

            try
            {
                // Built from the step 1 lists, not the summary copies.
                var request = new ChangeBeneficiaryRequest
                {
                    PolicyNumber = PolicyNumber,
                    SystemCode = policy.SystemCode,
                    Beneficiaries = PrimaryBeneficiaryList.Concat(ContingentBeneficiaryList).Select(item =>
                    {
                        // Type and percentage are written onto each mapped beneficiary from its
                        // list and share, so a beneficiary loaded at 50 and moved to 30 is sent as
                        // 30.
                        var beneficiary = beneficiaries[item];
                        beneficiary.BeneficiaryType = PrimaryBeneficiaryList.Contains(item) ? PRIMARY : CONTINGENT;
                        beneficiary.Percentage = item.AllocationValue;
                        return beneficiary;
                    }).ToList(),
                    AuthorizingSignatureName = AuthorizingSignatureName,
                    AuthorizingSignatureDate = AuthorizingSignatureDate,
                    Email = Email?.Trim(),
                    HomePhone = (HomePhone ?? string.Empty).TrimSpecialCharacters(true),
                    MobilePhone = (MobilePhone ?? string.Empty).TrimSpecialCharacters(true)
                };

                var response = await PolicyManagerHandler.SubmitChangeBeneficiaryRequest(request);
                // Success needs IsSuccess and a non-blank Result, which becomes the confirmation
                // number.
                if (response == null || !response.IsSuccess || string.IsNullOrWhiteSpace(response.Result))
                {
                    // A session timeout shows the authentication error instead of a message.
                    if (response?.ErrorMessage == SESSION_TIMEOUT)
                    {
                        DisplayAuthenticationError = true;
                        return;
                    }
                    // The service's message is shown when it gives one, else the generic one.
                    ErrorMessage = response?.ErrorMessage ?? GENERIC_ERROR_MESSAGE;
                    DisplayError = true;
                    return;
                }

                ConfirmationNumber = response.Result.Trim();
                IsChangeBeneficiariesSuccessPopupVisible = true;
            }
            catch (Exception ex)
            {
                // Exceptions are only logged; neither the error nor the success popup shows.
                Logger.LogError(ex);
            }
            finally
            {
                // Cleared on every path so submitting can be tried again.
                Navigator.IsBusy = IsLoading = false;
            }
        }

        #endregion Commands
    }
}
