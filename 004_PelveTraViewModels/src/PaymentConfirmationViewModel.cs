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
    /// Reviews a one-time or automatic payment and submits it.
    /// </summary>
    public class PaymentConfirmationViewModel : BaseViewModel
    {
        #region Private Members
        #endregion Private Members

        #region Properties

        #endregion Properties

        #region Overridable Methods
        public override void OnAppearing()
        {
            base.OnAppearing();
            Navigator.CurrentPage = PageName.PaymentConfirmationView;
        }
        #endregion Overridable Methods

        #region Commands

        #endregion Commands
    }
}
