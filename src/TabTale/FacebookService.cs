/*
 * Wraps the Facebook Unity SDK behind ISocialNetworkService and turns SDK callbacks into injected
 * signals. Init must run first: its completion activates the app and dispatches initSignal, and
 * Login and Logout do nothing until FB reports itself initialized. A successful login is followed
 * by one Graph call for id, name, email and picture. That call caches UserName, Email and PhotoUrl
 * before loginCompletedSignal fires with the login state and user id. UserToken and UserId read
 * the SDK's current access token on every access. Photo requests first fetch a picture URL through
 * the Graph API, then a coroutine downloads the texture and dispatches it with the user id.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using System;
using LitJson;
using System.Linq;
using TabTale.Data;

using strange.extensions.injector.api;

namespace TabTale
{
	public class FacebookService:ISocialNetworkService
	{
        //Injected Members
        [Inject]
        public SocialNetworkInitSignal initSignal {get;set;}
        [Inject]
        public SocialNetworkLoginCompletedSignal loginCompletedSignal{ get; set; }
        [Inject]
        public SocialNetworkPhotoSignal socialNetworkPhotoSignal {get;set;}
        [Inject]
        public SocialNetworkAppRequestSignal socialNetworkAppRequestSignal {get;set;}

        [Inject]
        public SocialNetworkUserNameReadySignal socialNetworkUserNameReadySignal { get; set; }
        [Inject]
        public SocialNetworkUserEmailReadySignal socialNetworkUserEmailReadySignal { get; set; }

        [Inject]
        public GeneralParameterConfigModel generalParam{ get; set; }

		public bool IsInitialized {
			get{ return FB.IsInitialized;}
		}

		public bool IsLoggedIn{ 
			get{ return FB.IsLoggedIn;}
		}

		public string AppId{
			get{ return FB.AppId;}
		}

		/// <summary>
		/// Yields an empty string whenever there is no current access token, such as before login
		/// or after logout.
		/// </summary>
		public string UserToken{
			get{return AccessToken.CurrentAccessToken != null ? AccessToken.CurrentAccessToken.TokenString : String.Empty;}
		}

		public string UserName{
			get; private set;
		}

		public string Email{
			get; private set;
		}

        // last retrieved photo URL link
        public string PhotoUrl
        {
            get;
            private set;
        }

		public string UserId{
			get{return AccessToken.CurrentAccessToken != null ? AccessToken.CurrentAccessToken.UserId : String.Empty;}
		}

		public void Init()
		{
            // Listeners should wait for initSignal, which is dispatched from OnInitComplete once
            // the SDK calls back.
            FB.Init(this.OnInitComplete);
		}

        public void OnInitComplete()
        {
            CoreLogger.LogDebug ("FacebookService", "OnInitComplete");
            FB.ActivateApp();
            initSignal.Dispatch();
        }

		public void Login ()
		{
			if (!FB.IsInitialized) {
				CoreLogger.LogError("FacebookService", "Login was called but service is not initialized ");
				return;
			}
			
			CoreLogger.LogDebug ("FacebookService", "Login");
            
            // Set before the login dialog opens; nothing in this class reads or resets it.
            TTPlayerPrefs.SetValue("WaitingForSocialLogin", true);
			
			// Email is requested here so the email field asked for in RequestUserDetails can come
			// back; if the user declines it, that method logs instead of failing.
			var perms = new List<string>() { "public_profile","email","user_friends"};
			FB.LogInWithReadPermissions(perms, LoginCallback);
		}

        void LoginCallback(ILoginResult result)
        {
            CoreLogger.LogDebug("FacebookService", "auth result: " + (string.IsNullOrEmpty(result.Error) ? "no error" : result.Error));

            // This checks SDK state rather than result.Error, so a cancelled and a failed login
            // both take the else path and still dispatch loginCompletedSignal.
            if (FB.IsLoggedIn)
            {
                Debug.Log((result.AccessToken.UserId));
                // AccessToken class will have session details
                RequestUserDetails();
            }
            else
            {
                Debug.Log("User cancelled login");
                LoginCompleted();
            }
        }
        /// <summary>
        /// LoginCompleted is called inside the response callback whether or not the response parsed
        /// or held any field, so listeners hear about the login only after the cached fields are
        /// set.
        /// </summary>
        public void RequestUserDetails() {
            FB.API("/me?fields=id,name,email,picture", HttpMethod.GET, response =>
            {
                TabTale.Data.DataElement graph_data = TabTale.Data.DataElement.Parse(response.RawResult);
                if (graph_data != null)
                {
                    if (graph_data.ContainsKey("name"))
                    {
                        UserName = (string)graph_data["name"];
                    }

                    if (graph_data.ContainsKey("picture"))
                    {
                        // The picture field is read as picture.data.url, so this relies on that
                        // nesting whenever a picture key is present.
                        PhotoUrl = (string)graph_data["picture"]["data"]["url"];
                    }

                    if(graph_data.ContainsKey("email")) {
                        Email = (string)graph_data["email"];
                    }
                    else {
                        Debug.Log("FacebookService.RequestUserDetails - could not receive player email data, possibly missing email permissions");
                    }
                }

                this.LoginCompleted();
            }, null);
        }


		
		private void LoginCompleted ()
		{
            // IsLoggedIn and UserId are read at dispatch time, so after a cancelled login this
            // sends false and an empty string.
            loginCompletedSignal.Dispatch(IsLoggedIn, UserId);
		}

		public void Logout()
		{
			if (!FB.IsInitialized) {
				CoreLogger.LogError("FacebookService", "Logout was called but service is not initialized ");
				return;
			}

			if (!IsLoggedIn) {
				CoreLogger.LogWarning("FacebookService", "Logout was called but user is not logged in ");
				return;
			}			
            
			CoreLogger.LogDebug ("FacebookService", "Logout");
			
			FB.LogOut ();
			// The login signal is reused to announce logout, with false and an empty id, right
			// after FB.LogOut returns.
			loginCompletedSignal.Dispatch (false, String.Empty);
		}


		public void RequestUserName ()
		{
			FB.API ("/me", HttpMethod.GET, (response) =>
			{
				CoreLogger.LogDebug ("Facebook GetUserName", response.RawResult);
				DataElement graph_data = DataElement.Parse (response.RawResult);
				// A signal is dispatched only when the parsed response has a name, so on failure
				// listeners are not notified.
				if (graph_data != null && graph_data.ContainsKey ("name")) {
					UserName = (string)graph_data ["name"];
					                                socialNetworkUserNameReadySignal.Dispatch (UserName);
				}
			});
		}

		public void GetPermissions()  
		{
			FB.API("/me/permissions", HttpMethod.GET, (response) =>
				{
					Debug.LogWarning("FB permission result: " + response.RawResult);
				});
		}
		
		public void RequestEmail ()
		{
			FB.API ("/me?fields=email", HttpMethod.GET, (response) =>
			{
				DataElement graph_data = DataElement.Parse (response.RawResult);
				// As with the user name, nothing is dispatched when the email field is absent, for
				// example when the permission was declined.
				if (graph_data != null && graph_data.ContainsKey ("email")) {
					Email = (string)graph_data ["email"];
					socialNetworkUserEmailReadySignal.Dispatch (Email);
				}
			});
		}

		public void GetFriendList() {
			throw new NotImplementedException ();
		}

		public void Publish() {
			throw new NotImplementedException ();
		}

		void AppRequestCallback (IAppRequestResult result)
		{
			Debug.Log ("appRequestCallback");
			// A null result dispatches nothing.
			if (result != null) {
				if(result.Error != null){
					socialNetworkAppRequestSignal.Dispatch(false,"Notification failed");
					return;
				}

				var resultDictionary = result.ResultDictionary;
				var resultKeys = resultDictionary.Keys;
				// The checks run in a fixed order: an error, then a cancelled key, then either
				// did_complete or request counts as sent. For example, a dictionary with a request
				// key gives (true, "Notification sent"), and one with neither key gives (false,
				// "Notification not sent").
				bool isCanceled = resultKeys.Contains("cancelled");
				if(isCanceled) {
					socialNetworkAppRequestSignal.Dispatch(false,"Notification canceled");
				}else{
					bool isDidComplete = resultKeys.Contains("did_complete");
					bool isRequestSent = resultKeys.Contains("request");
					if(isDidComplete || isRequestSent) {
						socialNetworkAppRequestSignal.Dispatch(true,"Notification sent");
					}else{
						socialNetworkAppRequestSignal.Dispatch(false,"Notification not sent");
					}
				}
			}
		}
		


		public void FacebookNotificationRequest(string message, string title, string data,List<string> recepient ){
            FB.AppRequest(
                message:  message,
                to:  recepient,
                data:  data,
                title: title,
                callback:  result =>
                            {
                                AppRequestCallback(result);
                                Debug.Log(result.RawResult);  
                            }
                       );
        }

		/// <summary>
		/// Builds a relative Graph path and needs a current access token, since it dereferences it.
		/// For example, GetPictureURL("123", 100, 100) yields
		/// "/123/picture?g&amp;width=100&amp;height=100&amp;redirect=false&amp;access_token=...";
		/// redirect=false asks Graph for JSON with data.url instead of the image bytes.
		/// </summary>
		public static string GetPictureURL(string facebookID, int? width = default(int?), int? height = default(int?), string type = null)
		{
			string url = string.Format("/{0}/picture", facebookID);
			string query = width != null ? "&width=" + width.ToString() : "";
			query += height != null ? "&height=" + height.ToString() : "";
			query += type != null ? "&type=" + type : "";
			query += "&redirect=false";
			query += "&access_token=" + AccessToken.CurrentAccessToken.ToString();
			if (query != "") url += "?g" + query;
			return url;
		}

		public static string DeserializePictureURLObject(JsonData pictureObj)
		{
			// Expects the shape {"data": {"url": ...}} returned for redirect=false picture
			// requests.
			return pictureObj["data"]["url"].ToString();
		}

		public string DeserializePictureURLString(string response)
		{
			return DeserializePictureURLObject(JsonMapper.ToObject(response));
		}

		private IEnumerator LoadPictureEnumerator(string id, string url)
		{
			// Yielding the WWW waits for the download to finish. The texture is sent with the id
			// so listeners can match images to users, and the request is disposed after dispatch.
			using (var www = new WWW(url))
			{
				yield return www;
				socialNetworkPhotoSignal.Dispatch(id, www.texture);
			}
		}
        
		public void RequestPhoto(string id, int width, int height )
		{
			LoadPictureAPI(id, GetPictureURL(id, width, height));
		}

		private void LoadPictureAPI(string id, string url)
		{
			FB.API(url, HttpMethod.GET, result =>
			       {
				// On error the method returns silently: no photo signal fires and PhotoUrl keeps
				// its previous value.
				if (result.Error != null) 
				{
					return;
				}

				PhotoUrl = DeserializePictureURLString(result.RawResult);
                // The service does not derive from MonoBehaviour, so it needs the application's
                // coroutine factory to run the download.
                GameApplication.Instance.CoroutineFactory.StartCoroutine(()=>LoadPictureEnumerator(id, PhotoUrl));
			});
		}
		
		public delegate void LoadPictureCallback(Texture texture);

		public void InviteFriends() {
			// Both URLs default to an empty string when the config key is missing, and new Uri
			// then throws before any invite dialog opens.
			string AppURL = generalParam.GetString ("FacebookInviteAppURL", string.Empty);
			string AppImageURL = generalParam.GetString ("FacebookInviteImageURL", string.Empty);

			FB.Mobile.AppInvite(
				new Uri(AppURL),
				new Uri(AppImageURL),
				AppInviteCallback);
		}

		private void AppInviteCallback(IAppInviteResult result)
		{		
			Debug.Log("Invite Friends Button - " + result.RawResult);
		}

		/// <summary>
		/// Collects each of the three login permissions the current token lacks and, if any are
		/// missing, asks for them through another read-permission login. A current access token
		/// must exist.
		/// </summary>
		private void PermissionCheck() {
			var perms = new List<string>(){};

         if(AccessToken.CurrentAccessToken.Permissions.Contains("public_profile")) {
             Debug.LogWarning("Has public_profile permission actions");
         }else{
			Debug.LogWarning("Doesn't have public_profile permission actions");
			perms.Add("public_profile");	
		 }

		 if(AccessToken.CurrentAccessToken.Permissions.Contains("email")) {
             Debug.LogWarning("Has email permission actions");
         }else{
			Debug.Log("Doesn't have email permission actions");
			perms.Add("email");	
		 }

		  if(AccessToken.CurrentAccessToken.Permissions.Contains("user_friends")) {
             Debug.LogWarning("Has user_friends permission actions");
         }else{
			Debug.LogWarning("Doesn't have user_friends permission actions");
			perms.Add("user_friends");	
		 }

         
		 if (perms.Count != 0)
		        {
		            PromptPermissions(perms);
		            Debug.LogWarning("Ask for additional permissions");
		        }
		}

	private void PromptPermissions(List<string> perms)
        {
        	CoreLogger.LogDebug ("FacebookService", "Login for additional permission");
          	// The callback is null, so the outcome of this extra login is not observed and no
          	// signal follows it.
          	FB.LogInWithReadPermissions(perms, null);
        }
	}
}
