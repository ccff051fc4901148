/*
 * A view inheriting LoggedInBaseView whose constructor only calls InitializeComponent.
 */
using System.Diagnostics.CodeAnalysis;

namespace PelveTra.Views {
    public partial class ContactUsView : global::PelveTra.Views.LoggedInBaseView {
        public ContactUsView() {
            this.InitializeComponent();
        }
    }
}
