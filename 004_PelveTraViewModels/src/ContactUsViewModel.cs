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
    /// Service hours, and calling or writing to the company, the servicing agent or the TPA.
    /// </summary>
    public class ContactUsViewModel : BaseViewModel
    {
        #region Private Members
        #endregion Private Members

        #region Properties

        #endregion Properties

        #region Overridable Methods
        public override void OnAppearing()
        {
            base.OnAppearing();
            Navigator.CurrentPage = PageName.ContactUsView;
        }
        #endregion Overridable Methods

        #region Commands
        private ICommand onMessageClickCommand;
        public ICommand OnMessageClickCommand => onMessageClickCommand ??= new Command<object>(async (parameter) => await ExecuteOnMessageClickCommand(parameter));

        /// <summary>
        /// Part of the screen's job (job 12 of PLAN.md), filled when that job is done.
        /// </summary>
        private Task ExecuteOnMessageClickCommand(object parameter)
        {
            return Task.CompletedTask;
        }

        #endregion Commands
    }
}
