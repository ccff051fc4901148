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
    /// Shows and shares a policy document (PDF).
    /// </summary>
    public class ShowPdfViewModel : BaseViewModel
    {
        #region Private Members
        private string documentName;
        private bool isDocumentAvailable;
        #endregion Private Members

        #region Properties
        public string DocumentName { get => documentName; set { documentName = value; OnPropertyChanged(nameof(DocumentName)); } }
        public bool IsDocumentAvailable { get => isDocumentAvailable; set { isDocumentAvailable = value; OnPropertyChanged(nameof(IsDocumentAvailable)); } }
        #endregion Properties

        #region Overridable Methods
        public override void OnAppearing()
        {
            base.OnAppearing();
            Navigator.CurrentPage = PageName.ShowPdfView;
        }
        #endregion Overridable Methods

        #region Document
        /// <summary>
        /// The PDF written to the cache folder; the view deletes it when the page is left.
        /// </summary>
        public string filePath;
        #endregion Document

        #region Commands

        #endregion Commands
    }
}
