/*
 * Declares asynchronous username reset, password reset and password change, each returning a
 * ServiceResponse wrapping a string; extends IBaseManager.
 */
using PelveTra.Models;

namespace PelveTra.Business
{
    public interface ICredentialsManager : IBaseManager
    {
        Task<ServiceResponse<string>> ResetUsername(ServiceType serviceType, string lastname, string email);

        Task<ServiceResponse<string>> ResetPassword(ResetPasswordRequest resetPasswordRequest);

        Task<ServiceResponse<string>> ChangePassword(ChangePasswordRequest changePasswordRequest);
    }
}
