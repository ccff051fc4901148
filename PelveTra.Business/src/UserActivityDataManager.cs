/*
 * Records user activity. An event id is looked up in a locally stored catalog fetched from
 * customers/geteventinfo/v1, and its text is filled in with caller details. The result is saved,
 * with customer and time data, to a local repository for a later post to
 * customers/analytics/postanalytics. Both repositories are resolved through DependencyProvider on
 * first use and cached in their fields. If an id is missing, the catalog is refreshed once before
 * the event is dropped. SendLoginAndDeviceInfo logs a login record with device details and then
 * starts an upload on a background task.
 */
using PelveTra.DataAccess;
using PelveTra.Models;
using PelveTra.Utilities;
using Microsoft.Maui.Devices;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace PelveTra.Business
{
	/// <summary>
	/// Keeps a local catalog of activity events and a local queue of activity records. The queue is
	/// uploaded in one batch, and the records sent are removed only after the server confirms.
	/// </summary>
	public class UserActivityDataManager : BaseManager, IUserActivityDataManager
	{
        /// <summary>
        /// The ??= fills the backing field on first access, and later accesses reuse that instance.
        /// </summary>
        private IBaseRepository<UserActivityEvent> UserActivityEventRepository => userActivityEventRepository ??= DependencyProvider.Instance.GetInstance<IBaseRepository<UserActivityEvent>>();
		private IBaseRepository<UserActivityData> UserActivityDataRepository => userActivityDataRepository ??= DependencyProvider.Instance.GetInstance<IBaseRepository<UserActivityData>>();
		private IBaseRepository<UserActivityEvent> userActivityEventRepository;
		private IBaseRepository<UserActivityData> userActivityDataRepository;

        public async Task<int> StoreUAEventsMasterData()
		{
            var serviceResponse = await GetUAEventsMasterData();
            // The local catalog is replaced only when the server returns a non-empty list.
            // Otherwise the existing catalog is kept and 0 is returned.
            if (serviceResponse.IsSuccess && serviceResponse.Result != null && serviceResponse.Result.UserActivityEvents != null && serviceResponse.Result.UserActivityEvents.Count > 0)
            {
                // Deleting before saving makes the refresh a full replacement, so ids dropped by
                // the server disappear locally.
                UserActivityEventRepository.DeleteAll();
                return UserActivityEventRepository.SaveAll(serviceResponse.Result.UserActivityEvents);
            }

            return 0;
		}
		
        private async Task<ServiceResponse<UserActivityDataEventResponse>> GetUAEventsMasterData()
        {
            var info = new ServiceUrlInfo
            {
                Operation = ServiceType.GetUAEventsMasterData,
                RequestType = WebServiceRequestType.Get
            };
            
            return await InvokeWebService<UserActivityDataEventResponse>(info, "customers/geteventinfo/v1");
        }
        
        /// <summary>
        /// As async void, this returns to the caller at its first incomplete await. The caller
        /// cannot await it or catch its exceptions, and the record may be saved after the caller
        /// has moved on.
        /// </summary>
        public async void LogUAEvent(int eventId, string eventInfo = "", string policyNumber = "", Dictionary<string, object> additionalInfo = null)
        {
            // An id of 0 is ignored without any lookup.
            if (eventId == 0) { return; }

            // With no current customer, an empty Customer is used, so the party fields take that
            // object's default values.
            var customerInfo = BusinessFacade.Instance.CurrentCustomer ?? new Customer();
            var eventName = await GetUAEventForEventId(eventId, eventInfo);
            // An id still unknown after the catalog refresh produces no record.
            if (string.IsNullOrWhiteSpace(eventName)) { return; }

			UserActivityData eventData = new UserActivityData
			{
				PartyId = customerInfo.PartyId,
				PartyName = !string.IsNullOrWhiteSpace(customerInfo.PreferredName) ? customerInfo.PreferredName : customerInfo.FullName,
				PartyRole = customerInfo.PartyType,
				PolicyNumber = policyNumber,
				EventId = eventId,
				EventName = eventName,
				CreatedDate = DateTime.Now.ToESTDateTime().ToDateString("yyyy-MM-dd HH:mm:ss"),
                CreatedBy = BusinessFacade.Instance.UserName,
                AdditionalInfo = JsonConvert.SerializeObject(additionalInfo)
			};

            UserActivityDataRepository.SaveItem(eventData);
		}

		public void SendLoginAndDeviceInfo()
		{
			var appVersion = Helpers.GetAppBuildVersion();
            var appBuildNumber = Helpers.GetAppBuildNumber();
            var deviceCountry = UtilityService.GetDeviceCountry();
            var deviceLanguage = UtilityService.GetDeviceLanguage();
			
            var deviceInfo = new
            {
				AppVersion = appVersion,
				AppBuildNumber = appBuildNumber,
				DeviceModel = Microsoft.Maui.Devices.DeviceInfo.Model,
				DeviceManufacturer = Microsoft.Maui.Devices.DeviceInfo.Manufacturer,
				OsVersion = Microsoft.Maui.Devices.DeviceInfo.VersionString,
				OsPlatform = Microsoft.Maui.Devices.DeviceInfo.Platform.ToString(),
                Device = Microsoft.Maui.Devices.DeviceInfo.DeviceType == DeviceType.Physical ? "Physical" : Microsoft.Maui.Devices.DeviceInfo.DeviceType == DeviceType.Virtual ? "Virtual" : "Unknown",
				DeviceCountry = deviceCountry,
				DeviceLanguage = deviceLanguage,
				DeviceLocale = Thread.CurrentThread.CurrentCulture,
			};

			Dictionary<string, object> additionalInfo = new Dictionary<string, object> { { "DeviceInfo", deviceInfo } };
			// LogUAEvent is not awaited, so the upload started next may read the queue before or
			// after the login record is saved. A record it misses stays queued for a later upload.
			LogUAEvent((int)UserActivityEventId.AppLogin, additionalInfo: additionalInfo);

			Task.Run(async () => await SendUAEventsLog());
		}

		private async Task<string> GetUAEventForEventId(int eventId, string eventInfo = "")
        {
            var userActivityEvent = UserActivityEventRepository.GetItems().FirstOrDefault(e => e.EventId == eventId);
            // A miss triggers one catalog download and a second lookup. If the id is still absent,
            // null is returned and the event is skipped.
            if (userActivityEvent == null)
            {
                await StoreUAEventsMasterData();
				userActivityEvent = UserActivityEventRepository.GetItems().FirstOrDefault(e => e.EventId == eventId);
				if (userActivityEvent == null)
				{
					return null;
				}
            }
            
            var eventDescription = userActivityEvent.Event;
            // Some ids have a placeholder that eventInfo replaces. Catalog text "Viewed
            // <TAB_NAME>" with eventInfo "Claims" becomes "Viewed Claims". All other ids keep the
            // catalog text unchanged.
            switch (eventId)
            {
                case (int)UserActivityEventId.DisplaySettingsItem:
					eventDescription = userActivityEvent.Event.Replace("<SETTINGS_ITEM>", eventInfo);
					break;
                
                case (int)UserActivityEventId.CoverageDetailsTable:
					eventDescription = userActivityEvent.Event.Replace("<Policy_Number>", eventInfo);
                    break;

                case (int)UserActivityEventId.TabDisplay:
					eventDescription = userActivityEvent.Event.Replace("<TAB_NAME>", eventInfo);
					break;

                case (int)UserActivityEventId.ClientLogMessage:
				case (int)UserActivityEventId.ClientErrorMessage:
			    case (int)UserActivityEventId.ServerErrorMessage:
					eventDescription = userActivityEvent.Event.Replace("<Error_Description>", eventInfo);
                    break;
                
                case (int)UserActivityEventId.TrackingChannel:
                case (int)UserActivityEventId.EContractSubmit:
                    // eventInfo must be "category,channel". "Email,Web" fills category with Email
                    // and channel with Web, and any further parts are ignored. With no comma, the
                    // array has one element and indexing [1] throws.
                    var eventInfoParams = eventInfo.Split(',');
                    eventDescription = userActivityEvent.Event.Replace("<category>", eventInfoParams[0]).Replace("<channel>", eventInfoParams[1]);
                    break;
            }
            return eventDescription;
        }
		
        public IList<UserActivityData> GetUAEventsLog()
        {
			// Returns a snapshot list. The upload sends this exact list and deletes exactly these
			// items.
			return UserActivityDataRepository.GetItems().ToList();
        }

        /// <summary> Sends the user actions to server for tracking purpose. </summary>
		public async Task SendUAEventsLog()
		{
            try 
            {
                var info = new ServiceUrlInfo
                {
                    Operation = ServiceType.AddUAEventsLog,
                    RequestType = WebServiceRequestType.Post,
                };

                var gtmData = GetUAEventsLog();
                // An empty queue makes no request. The synthesized response has Result false, so
                // nothing is deleted.
                var serviceResponse = gtmData != null && gtmData.Count > 0 ? await InvokeWebService<bool>(info, "customers/analytics/postanalytics", new { gtmData }) : new ServiceResponse<bool>{ Result = false, IsSuccess = true };
                // The uploaded records are deleted only when the server returns true. Otherwise
                // they stay for the next upload, as do records saved while this one was in flight.
                if (serviceResponse != null && serviceResponse.Result == true)
                {
                    foreach (var uploaded in gtmData) { UserActivityDataRepository.DeleteItem(uploaded); }
                }				
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed. If one occurs partway through the deletion
                // loop, only the records already deleted are removed.
                Logger.LogError(ex);
			}            
		}

        /// <summary> Clears the UA events log. </summary>
		public int ClearUAEventsLog()
		{
			// Removes every queued record without uploading it and returns the repository's
			// DeleteAll result.
			return UserActivityDataRepository.DeleteAll();
		}

		/// <summary> Send transactions log. </summary>
		/// <param name="addTransactionsRequest"> The add transactions request. </param>
		public async Task<ServiceResponse<bool>> SendTransactionsLog(AddTransactionsRequest addTransactionsRequest)
		{
            var errorResponse = new ServiceResponse<bool> { ErrorMessage = "We are sorry! Due to technical difficulties, we are unable to process your request at this time." };
			try
			{
				var info = new ServiceUrlInfo
				{
					Operation = ServiceType.AddTransactionsLog,
					RequestType = WebServiceRequestType.Post,
				};

				// A null request makes no call and reports IsSuccess true with Result false. An
				// exception instead returns the generic error response.
				var serviceResponse = addTransactionsRequest != null ? await InvokeWebService<bool>(info, "customers/addupdatetransactions/v1", addTransactionsRequest) : new ServiceResponse<bool> { Result = false, IsSuccess = true };
				return serviceResponse;
			}
			catch (Exception ex)
			{
				Logger.LogError(ex);
				return errorResponse;
			}
		}
	}
}
