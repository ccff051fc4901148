/*
 * Shows the application-status timeline for the new-business policy passed to Init as args[0].
 * Init finds that policy in the current account by its number, then calls FillAgentDetails,
 * FillStatusTimeline and FillAgentAlertPopup in that order. The order matters: the timeline reads
 * HasAgentPhone and isAgentContactsAvailable, which FillAgentDetails sets, and the alert reads
 * currentStatus and the contact texts, which FillStatusTimeline sets. The commands open and close
 * the agent-details and alert popups, and route a contact request to the phone or email command.
 */
using Microsoft.Maui.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using PelveTra.Business;
using PelveTra.Models;
using PelveTra.Utilities;

namespace PelveTra.ViewModels
{
    public class NewBusinessPolicyStatusViewModel : BaseViewModel
    {
        /// <summary>
        /// When the current stage has one of these codes, it is flagged as needing the customer's
        /// attention. Only the current stage is checked against them.
        /// </summary>
        private static readonly string[] statusAlertCodes = { "IN", "DE", "RJ" };

        #region Properties
        /// <summary>
        /// True when the agent has a phone number or an email address. It is copied into flagged
        /// stages and decides whether the alert shows a button.
        /// </summary>
        private bool isAgentContactsAvailable;
        private Policy currentPolicy;
        /// <summary>
        /// The stage marked IsCurrentStatus, set by FillStatusTimeline. It stays null if the
        /// service marks no stage as current.
        /// </summary>
        private NewBusinessPolicyStatus currentStatus;

        private bool isNBPolicyStatusAvailable;
        public bool IsNBPolicyStatusAvailable
        {
            get => isNBPolicyStatusAvailable;
            set
            {
                isNBPolicyStatusAvailable = value;
                OnPropertyChanged(nameof(IsNBPolicyStatusAvailable));
            }
        }

        private string policyNumber;
        public string PolicyNumber
        {
            get => policyNumber;
            set
            {
                policyNumber = value;
                OnPropertyChanged(nameof(PolicyNumber));
            }
        }

        private string productClass;
        public string ProductClass
        {
            get => productClass;
            set
            {
                productClass = value;
                OnPropertyChanged(nameof(ProductClass));
            }
        }

        private List<NewBusinessPolicyStatus> applicationStatusList;

        public List<NewBusinessPolicyStatus> ApplicationStatusList
        {
            get => applicationStatusList;
            set
            {
                applicationStatusList = value;
                OnPropertyChanged(nameof(ApplicationStatusList));
            }
        }

        private bool isAgentDetailsAvailable;
        public bool IsAgentDetailsAvailable
        {
            get => isAgentDetailsAvailable;
            set
            {
                isAgentDetailsAvailable = value;
                OnPropertyChanged(nameof(IsAgentDetailsAvailable));
            }
        }

        private bool hasAgentPhone;
        public bool HasAgentPhone
        {
            get => hasAgentPhone;
            set
            {
                hasAgentPhone = value;
                OnPropertyChanged(nameof(HasAgentPhone));
            }
        }

        private bool hasAgentEmail;
        public bool HasAgentEmail
        {
            get => hasAgentEmail;
            set
            {
                hasAgentEmail = value;
                OnPropertyChanged(nameof(HasAgentEmail));
            }
        }

        private bool isAgentDetailsPopupVisible;

        public bool IsAgentDetailsPopupVisible
        {
            get => isAgentDetailsPopupVisible;
            set
            {
                isAgentDetailsPopupVisible = value;
                OnPropertyChanged(nameof(IsAgentDetailsPopupVisible));
            }
        }

        private bool needAttention;
        public bool NeedAttention
        {
            get => needAttention;
            set
            {
                needAttention = value;
                OnPropertyChanged(nameof(NeedAttention));
            }
        }
        #endregion

        #region Overridable Methods

        public override async void Init(params object[] args)
        {
            try
            {
                base.Init(args);
                PageHeaderLeftButton = "navigate_back_icon.png";

                IsLoading = true;
                // Yields before the remaining work, so Init returns to its caller with IsLoading
                // already true.
                await Task.Delay(10);

                // Returns quietly unless args passes HasValidItem and its first item is a
                // NewBusinessPolicy. In that case IsNBPolicyStatusAvailable stays false.
                if (!args.HasValidItem(true) || !(args[0] is NewBusinessPolicy policy)) return;

                PolicyNumber = policy.PolicyNumber ?? string.Empty;
                ProductClass = policy.ProductClass ?? string.Empty;

                var userAccount = BusinessFacade.Instance.UserAccountList.FirstOrDefault(item => item.IsCurrentUserAccount);
                // Matches the policy by number against the current account's list. With no match,
                // the status section stays unavailable.
                currentPolicy = userAccount.NewBusinessPolicyList.FirstOrDefault(item => item.PolicyNumber == PolicyNumber);
                if (currentPolicy == null) return;

                // Set before the service call. FillStatusTimeline sets it back to false if no
                // stages come back.
                IsNBPolicyStatusAvailable = true;
                FillAgentDetails();

                await FillStatusTimeline();
                FillAgentAlertPopup();
            }
            catch (Exception ex)
            {
                // Hides the status section only if no timeline was ever assigned. A timeline that
                // is already showing stays visible.
                if (!ApplicationStatusList.HasValidItem(false))
                {
                    IsNBPolicyStatusAvailable = false;
                }

                Logger.LogError(ex, false);
            }
            finally
            {
                IsLoading = false;
            }
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            PageHeader = "Harborview Assurance";
            Navigator.CurrentPage = PageName.NewBusinessPolicyStatus;
        }
        #endregion

        private async Task FillStatusTimeline()
        {
            var statusRequest = new NewBusinessPolicyStatusRequest
            {
                PolicyNumber = PolicyNumber,
                SystemCode = currentPolicy.SystemCode
            };

            var response = await PolicyManagerHandler.GetNBPolicyStatusList(statusRequest);
            // A failed call, a null list or an empty list all mark the status as unavailable.
            if (!response.IsSuccess || response.Result == null || response.Result.Count == 0)
            {
                IsNBPolicyStatusAvailable = false;
                return;
            }

            // Sorted by TrackerStage in ascending order. The stage comparisons and the use of
            // LastOrDefault below rely on this order.
            var statusList = response.Result.OrderBy(item => item.TrackerStage).ToList();
            currentStatus = statusList.FirstOrDefault(nb => nb.IsCurrentStatus);
            // If no stage is current, ApplicationStatusList is never assigned.
            if (currentStatus == null) return;

            // The default suffix for the current stage. It is replaced below when the current
            // stage needs attention.
            var currentStatusSpan = GetRegularTextSpan(" (In Progress)", "#E07424", 14);
            statusList.ForEach(item =>
            {
                // Example: if the current stage is 3, stages 1 and 2 get the completed image, and
                // stage 3 and later get the queue image.
                item.StatusImage = item.TrackerStage < currentStatus.TrackerStage ? "status_completed.png" : "status_queue.png";
                if (item.IsCurrentStatus && statusAlertCodes.Contains(item.StatusCode))
                {
                    item.ContactAgentTitle = item.StatusCode == "IN" ? "Additional Information Required" : "Contact Your Agent";
                    item.ContactAgentMessage = item.StatusCode == "IN" ? "We need additional information to process your application. Please contact your agent." : "Please contact your agent for an update on your policy.";
                    // Gives "Call Agent" when a phone number exists and "Email Agent" otherwise.
                    // This matches the routing in ExecuteContactAgentCommand.
                    item.ContactAgentButtonText = $"{(HasAgentPhone ? "Call" : "Email")} Agent";
                    item.IsAgentContactsAvailable = isAgentContactsAvailable;

                    item.NeedAttention = true;
                    currentStatusSpan = GetRegularTextSpan(" (Need Your Attention)", "#D0021B", 14);
                }

                var statusSpan = GetBoldTextSpan(item.CustomerPolicyStatus, "#202020", 16);
                // The suffix is added only to the current stage, and only when that stage is not
                // the last one. The last stage always shows its bare title.
                item.StatusTitle = (item.TrackerStage != statusList.LastOrDefault().TrackerStage && item.IsCurrentStatus) ? new FormattedString { Spans = { statusSpan, currentStatusSpan } } : new FormattedString { Spans = { statusSpan } };
                item.Description = "Lorem ipsum dolor sit amet, consectetur adipiscing elit.";
                // Only stages before the current one get a date. The current and later stages stay
                // blank.
                item.EffectiveDate = item.TrackerStage < currentStatus.TrackerStage ? DateTime.Today.ToDateString("MM/dd/yy") : string.Empty;

                if (item.SubTaskDetails.HasValidItem(false))
                {
                    item.SubTaskDetails.ForEach(p =>
                    {
                        // For sub-tasks, StatusImage holds a colour string instead of an image
                        // name, and it depends only on the sub-task's Status.
                        p.StatusImage = p.Status ? "#3D9B35" : "#898C8F";
                    });
                }
            });

            // The last stage hides its connecting line. The list is assigned only after every item
            // is prepared, so the view gets one complete update.
            statusList.LastOrDefault().IsStatusLineHidden = true;
            ApplicationStatusList = statusList;
        }

        private void FillAgentDetails()
        {
            if (currentPolicy != null)
            {
                SetupAgentCard(currentPolicy);
            }

            // These read the servicing-agent values that SetupAgentCard filled in just above.
            HasAgentPhone = !string.IsNullOrWhiteSpace(ServicingAgentPhone);
            HasAgentEmail = !string.IsNullOrWhiteSpace(ServicingAgentEmail);

            isAgentContactsAvailable = HasAgentPhone || HasAgentEmail;
            // The details card needs both an agent name and at least one way to reach the agent.
            IsAgentDetailsAvailable = !string.IsNullOrWhiteSpace(ServicingAgentName) && isAgentContactsAvailable;
        }

        private void FillAgentAlertPopup()
        {
            // Flags the page whenever the current stage needs attention, including visits where
            // the popup is not shown.
            if (!currentStatus.NeedAttention) return;
            NeedAttention = true;

            // The popup is shown once per policy number. It is recorded as shown straight after it
            // is displayed, so later visits only show the flag.
            if (ConfigurationHandler.HasAgentPopupShownForNBPolicy(PolicyNumber)) return;

            AlertTitleImage = "warning_orange.png";
            AlertTitle = currentStatus.ContactAgentTitle;
            AlertMessage = currentStatus.ContactAgentMessage;
            AlertButtonText = currentStatus.ContactAgentButtonText;
            // Without a phone number or email address, the popup has no action button.
            HasAlertButton = isAgentContactsAvailable;
            IsAlertPopupVisible = true;

            ConfigurationHandler.SaveNBPolicyInfo(PolicyNumber);
        }

        #region Commands
        private ICommand contactAgentCommand;
        public ICommand ContactAgentCommand => contactAgentCommand ??= new Command(ExecuteContactAgentCommand);

        private void ExecuteContactAgentCommand()
        {
            if (Navigator.IsBusy) return;
            Navigator.IsBusy = true;

            try
            {
                // A phone number takes priority, and email is used only when there is no phone
                // number.
                if (HasAgentPhone)
                {
                    AgentPhoneCommand.Execute(null);
                }
                else
                {
                    AgentEmailCommand.Execute(null);
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, false);
            }
            finally
            {
                Navigator.IsBusy = false;
            }
        }

        private ICommand closeContactAgentAlertCommand;
        /// <summary>
        /// Hides only the contact-agent alert. The saved shown-once record is unchanged.
        /// </summary>
        public ICommand CloseContactAgentAlertCommand => closeContactAgentAlertCommand ??=
                                    new Command(() =>
                                    {
                                        AnalyticsService.LogEventsToGoogleAnalytics("Application Status", "Contact Agent Alert", "Contact Agent Alert - Close");
                                        IsAlertPopupVisible = false;
                                    });

        private ICommand agentDetailsPopupCommand;
        /// <summary>
        /// Opens the agent-details popup, which CloseAgentDetailsPopupCommand hides again.
        /// </summary>
        public ICommand AgentDetailsPopupCommand => agentDetailsPopupCommand ??=
                                    new Command(() =>
                                    {
                                        AnalyticsService.LogEventsToGoogleAnalytics("Application Status", "Contact Agent", "Contact Agent - Agent Button");
                                        IsAgentDetailsPopupVisible = true;
                                    });

        private ICommand closeAgentDetailsPopupCommand;
        public ICommand CloseAgentDetailsPopupCommand => closeAgentDetailsPopupCommand ??=
                                    new Command(() =>
                                    {
                                        AnalyticsService.LogEventsToGoogleAnalytics("Application Status", "Contact Agent", "Contact Agent - Close Agent Details");
                                        IsAgentDetailsPopupVisible = false;
                                    });
        #endregion
    }
}
