/*
 * Lists the new-business policies of the current user account: Init builds NewBusinessPolicyList
 * from the account flagged IsCurrentUserAccount, keeping IsLoading set during the work and only
 * logging any exception.
 */
using System;
using System.Linq;
using PelveTra.Models;
using PelveTra.Utilities;
using PelveTra.Business;

namespace PelveTra.ViewModels
{
    public class NewBusinessPolicyListViewModel : BaseViewModel
    {
        public override void Init(params object[] args)
        {
            try
            {
                base.Init(args);
                PageHeaderLeftButton = "navigate_back_icon.png";

                IsLoading = true;
                // Uses the first account marked as current. If none is marked, the exception that
                // follows is logged and the list is not assigned.
                var userAccount = BusinessFacade.Instance.UserAccountList.FirstOrDefault(item => item.IsCurrentUserAccount);
                NewBusinessPolicyList = GetNewBusinessPolicyList(userAccount.NewBusinessPolicyList);
            }
            catch (Exception ex)
            {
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
            Navigator.CurrentPage = PageName.NewBusinessPolicyList;
        }
    }
}
