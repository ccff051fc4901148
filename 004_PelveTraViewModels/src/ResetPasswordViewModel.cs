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
    /// Sets a new password after the one-time code of the forgot-password step.
    /// </summary>
    public class ResetPasswordViewModel : UserAccountBaseViewModel
    {
        #region Private Members
        #endregion Private Members

        #region Properties

        #endregion Properties

        #region Overridable Methods
        public override void OnAppearing()
        {
            base.OnAppearing();
            Navigator.CurrentPage = PageName.ResetPasswordView;
        }
        #endregion Overridable Methods

        #region Commands
        private ICommand resetPasswordCommand;
        public ICommand ResetPasswordCommand => resetPasswordCommand ??= new Command<object>(async (parameter) => await ExecuteResetPasswordCommand(parameter));

        /// <summary>
        /// Part of the screen's job (job 3 of PLAN.md), filled when that job is done.
        /// </summary>
        private Task ExecuteResetPasswordCommand(object parameter)
        {
            return Task.CompletedTask;
        }

        #endregion Commands
    }
}
