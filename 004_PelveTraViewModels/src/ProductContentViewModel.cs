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
    /// The overview page of the policy's product.
    /// </summary>
    public class ProductContentViewModel : BaseViewModel
    {
        #region Private Members
        private WebViewSource productContentSource;
        #endregion Private Members

        #region Properties
        public WebViewSource ProductContentSource { get => productContentSource; set { productContentSource = value; OnPropertyChanged(nameof(ProductContentSource)); } }
        #endregion Properties

        #region Overridable Methods
        public override void OnAppearing()
        {
            base.OnAppearing();
            Navigator.CurrentPage = PageName.ProductContentView;
        }
        #endregion Overridable Methods

        #region Commands

        #endregion Commands
    }
}
