using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using PelveTra.Business;
using PelveTra.Models;
using PelveTra.Utilities;

namespace PelveTra.ViewModels
{
    /// <summary>
    /// Changes how a policy's value and future premiums are split across funds (with the allocation options and the FAVE rider), then reviews and submits the change.
    /// </summary>
    public class ChangeAllocationsViewModel : BaseViewModel
    {
        #region Private Members
        private string allocationOptionsSummaryTitle;
        private string errorText;
        private string faveEnhancerImage;
        private string faveEnhancerMaxImage;
        private string faveEnhancerPlusImage;
        private string faveRider;
        private ObservableCollection<FundAllocationItem> fundAllocationList;
        private bool isAllocationOptionsSummaryVisible;
        private bool isAnnuity;
        private bool isChangeAllocationsStep1Visible;
        private bool isChangeAllocationsStep2Visible;
        private bool isChangeAllocationsStep3Visible;
        private bool isChangeAllocationsSuccessPopupVisible;
        private bool isExistingOptionActivated;
        private bool isExistingOptionAvailable;
        private bool isFaveRiderSelectionVisible;
        private bool isFaveRiderSummaryVisible;
        private bool isFundAllocationSummaryVisible;
        private bool isFutureOptionActivated;
        private bool isFutureOptionAvailable;
        private bool isLifeAllocationOptionsVisible;
        private bool isNewAllocationActivated;
        private bool isRenewAllocationActivated;
        private bool isSummarySeparator1Visible;
        private bool isSummarySeparator2Visible;
        private bool isTotalAllocationAlertVisible;
        private string policyNumber;
        private string step1Image;
        private string step2Image;
        private int totalAllocation;
        private Color totalAllocationColor;
        private List<object> updatedAllocationOptionList;
        private List<object> updatedFundAllocationList;
        #endregion Private Members

        #region Properties
        public string AllocationOptionsSummaryTitle { get => allocationOptionsSummaryTitle; set { allocationOptionsSummaryTitle = value; OnPropertyChanged(nameof(AllocationOptionsSummaryTitle)); } }
        public string ErrorText { get => errorText; set { errorText = value; OnPropertyChanged(nameof(ErrorText)); } }
        public string FaveEnhancerImage { get => faveEnhancerImage; set { faveEnhancerImage = value; OnPropertyChanged(nameof(FaveEnhancerImage)); } }
        public string FaveEnhancerMaxImage { get => faveEnhancerMaxImage; set { faveEnhancerMaxImage = value; OnPropertyChanged(nameof(FaveEnhancerMaxImage)); } }
        public string FaveEnhancerPlusImage { get => faveEnhancerPlusImage; set { faveEnhancerPlusImage = value; OnPropertyChanged(nameof(FaveEnhancerPlusImage)); } }
        public string FaveRider { get => faveRider; set { faveRider = value; OnPropertyChanged(nameof(FaveRider)); } }
        public ObservableCollection<FundAllocationItem> FundAllocationList { get => fundAllocationList; set { fundAllocationList = value; OnPropertyChanged(nameof(FundAllocationList)); } }
        public bool IsAllocationOptionsSummaryVisible { get => isAllocationOptionsSummaryVisible; set { isAllocationOptionsSummaryVisible = value; OnPropertyChanged(nameof(IsAllocationOptionsSummaryVisible)); } }
        public bool IsAnnuity { get => isAnnuity; set { isAnnuity = value; OnPropertyChanged(nameof(IsAnnuity)); } }
        public bool IsChangeAllocationsStep1Visible { get => isChangeAllocationsStep1Visible; set { isChangeAllocationsStep1Visible = value; OnPropertyChanged(nameof(IsChangeAllocationsStep1Visible)); } }
        public bool IsChangeAllocationsStep2Visible { get => isChangeAllocationsStep2Visible; set { isChangeAllocationsStep2Visible = value; OnPropertyChanged(nameof(IsChangeAllocationsStep2Visible)); } }
        public bool IsChangeAllocationsStep3Visible { get => isChangeAllocationsStep3Visible; set { isChangeAllocationsStep3Visible = value; OnPropertyChanged(nameof(IsChangeAllocationsStep3Visible)); } }
        public bool IsChangeAllocationsSuccessPopupVisible { get => isChangeAllocationsSuccessPopupVisible; set { isChangeAllocationsSuccessPopupVisible = value; OnPropertyChanged(nameof(IsChangeAllocationsSuccessPopupVisible)); } }
        public bool IsExistingOptionActivated { get => isExistingOptionActivated; set { isExistingOptionActivated = value; OnPropertyChanged(nameof(IsExistingOptionActivated)); } }
        public bool IsExistingOptionAvailable { get => isExistingOptionAvailable; set { isExistingOptionAvailable = value; OnPropertyChanged(nameof(IsExistingOptionAvailable)); } }
        public bool IsFaveRiderSelectionVisible { get => isFaveRiderSelectionVisible; set { isFaveRiderSelectionVisible = value; OnPropertyChanged(nameof(IsFaveRiderSelectionVisible)); } }
        public bool IsFaveRiderSummaryVisible { get => isFaveRiderSummaryVisible; set { isFaveRiderSummaryVisible = value; OnPropertyChanged(nameof(IsFaveRiderSummaryVisible)); } }
        public bool IsFundAllocationSummaryVisible { get => isFundAllocationSummaryVisible; set { isFundAllocationSummaryVisible = value; OnPropertyChanged(nameof(IsFundAllocationSummaryVisible)); } }
        public bool IsFutureOptionActivated { get => isFutureOptionActivated; set { isFutureOptionActivated = value; OnPropertyChanged(nameof(IsFutureOptionActivated)); } }
        public bool IsFutureOptionAvailable { get => isFutureOptionAvailable; set { isFutureOptionAvailable = value; OnPropertyChanged(nameof(IsFutureOptionAvailable)); } }
        public bool IsLifeAllocationOptionsVisible { get => isLifeAllocationOptionsVisible; set { isLifeAllocationOptionsVisible = value; OnPropertyChanged(nameof(IsLifeAllocationOptionsVisible)); } }
        public bool IsNewAllocationActivated { get => isNewAllocationActivated; set { isNewAllocationActivated = value; OnPropertyChanged(nameof(IsNewAllocationActivated)); } }
        public bool IsRenewAllocationActivated { get => isRenewAllocationActivated; set { isRenewAllocationActivated = value; OnPropertyChanged(nameof(IsRenewAllocationActivated)); } }
        public bool IsSummarySeparator1Visible { get => isSummarySeparator1Visible; set { isSummarySeparator1Visible = value; OnPropertyChanged(nameof(IsSummarySeparator1Visible)); } }
        public bool IsSummarySeparator2Visible { get => isSummarySeparator2Visible; set { isSummarySeparator2Visible = value; OnPropertyChanged(nameof(IsSummarySeparator2Visible)); } }
        public bool IsTotalAllocationAlertVisible { get => isTotalAllocationAlertVisible; set { isTotalAllocationAlertVisible = value; OnPropertyChanged(nameof(IsTotalAllocationAlertVisible)); } }
        public string PolicyNumber { get => policyNumber; set { policyNumber = value; OnPropertyChanged(nameof(PolicyNumber)); } }
        public string Step1Image { get => step1Image; set { step1Image = value; OnPropertyChanged(nameof(Step1Image)); } }
        public string Step2Image { get => step2Image; set { step2Image = value; OnPropertyChanged(nameof(Step2Image)); } }
        public int TotalAllocation { get => totalAllocation; set { totalAllocation = value; OnPropertyChanged(nameof(TotalAllocation)); } }
        public Color TotalAllocationColor { get => totalAllocationColor; set { totalAllocationColor = value; OnPropertyChanged(nameof(TotalAllocationColor)); } }
        public List<object> UpdatedAllocationOptionList { get => updatedAllocationOptionList; set { updatedAllocationOptionList = value; OnPropertyChanged(nameof(UpdatedAllocationOptionList)); } }
        public List<object> UpdatedFundAllocationList { get => updatedFundAllocationList; set { updatedFundAllocationList = value; OnPropertyChanged(nameof(UpdatedFundAllocationList)); } }
        #endregion Properties

        #region Overridable Methods
        public override void OnAppearing()
        {
            base.OnAppearing();
            Navigator.CurrentPage = PageName.ChangeAllocationsView;
        }
        #endregion Overridable Methods

        #region Allocation Methods
        /// <summary>
        /// Properties whose change clears the error text of the allocation steps.
        /// </summary>
        public static readonly string[] requiredProperties = { nameof(FundAllocationList), nameof(IsNewAllocationActivated), nameof(IsRenewAllocationActivated), nameof(IsExistingOptionActivated), nameof(IsFutureOptionActivated), nameof(FaveRider) };

        /// <summary>
        /// Part of the screen's job (job 8 of PLAN.md), filled when that job is done.
        /// </summary>
        public void SetTotalAllocation()
        {
        }
        #endregion Allocation Methods

        #region Commands
        private ICommand closeSuccessPopupCommand;
        public ICommand CloseSuccessPopupCommand => closeSuccessPopupCommand ??= new Command<object>(async (parameter) => await ExecuteCloseSuccessPopupCommand(parameter));

        private ICommand faveRiderSelectCommand;
        public ICommand FaveRiderSelectCommand => faveRiderSelectCommand ??= new Command<object>(async (parameter) => await ExecuteFaveRiderSelectCommand(parameter));

        private ICommand selfServiceCancelCommand;
        public ICommand SelfServiceCancelCommand => selfServiceCancelCommand ??= new Command(async () =>
        {
            if (Navigator.IsBusy) return;
            var task = Navigator.NavigateBack();
            if (task != null) await task;
        });

        private ICommand step1ContinueCommand;
        public ICommand Step1ContinueCommand => step1ContinueCommand ??= new Command<object>(async (parameter) => await ExecuteStep1ContinueCommand(parameter));

        private ICommand step2ContinueCommand;
        public ICommand Step2ContinueCommand => step2ContinueCommand ??= new Command<object>(async (parameter) => await ExecuteStep2ContinueCommand(parameter));

        private ICommand submitCommand;
        public ICommand SubmitCommand => submitCommand ??= new Command<object>(async (parameter) => await ExecuteSubmitCommand(parameter));

        /// <summary>
        /// Part of the screen's job (job 8 of PLAN.md), filled when that job is done.
        /// </summary>
        private Task ExecuteCloseSuccessPopupCommand(object parameter)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Part of the screen's job (job 8 of PLAN.md), filled when that job is done.
        /// </summary>
        private Task ExecuteFaveRiderSelectCommand(object parameter)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Part of the screen's job (job 8 of PLAN.md), filled when that job is done.
        /// </summary>
        private Task ExecuteStep1ContinueCommand(object parameter)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Part of the screen's job (job 8 of PLAN.md), filled when that job is done.
        /// </summary>
        private Task ExecuteStep2ContinueCommand(object parameter)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Part of the screen's job (job 8 of PLAN.md), filled when that job is done.
        /// </summary>
        private Task ExecuteSubmitCommand(object parameter)
        {
            return Task.CompletedTask;
        }

        #endregion Commands
    }
}
