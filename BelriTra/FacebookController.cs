/*
 * Wraps the Facebook SDK as a service whose login, user name and profile photo requests each
 * return an operation that runs as a coroutine on the controller. Each SDK-backed operation starts
 * an SDK call, then polls its own status each frame until the SDK callback marks it succeeded or
 * failed; off mobile platforms they fail at once. FacebookLoginExOperation chains login, name
 * lookup and server login, and the name lookup stores its result back on the controller through
 * SetUserName.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Facebook.Unity;
using PrineFen.Foundation;
using PrineFen.Foundation.Unity;

namespace BelriTra
{
    #region Facebook Controller
    public class FacebookController : UnityServiceManager, IFacebookApi
    {
        #region Constructor
        public FacebookController()
        {
        }

        /// <summary>
        /// Called by FacebookGetUserNameOperation once the Graph request returns; Logout clears the
        /// same three values.
        /// </summary>
        public void SetUserName(string name, string firstName, string lastName)
        {
            UserName = name;
            UserFirstName = firstName;
            UserLastName = lastName;
        }
        #endregion

        #region IFacebookApi Members
        public bool IsLoggedIn
        {
            get { return FB.IsLoggedIn; }
        }

        public AccessToken AccessToken
        {
            // Null off mobile platforms, matching OnInitialize, which only starts the SDK there.
            get { return Application.isMobilePlatform ? AccessToken.CurrentAccessToken : null; }
        }

        public IAsyncOperation Login()
        {
            return new FacebookLoginOperation(this);
        }

        public void Logout()
        {
            UserName = null;
            UserFirstName = null;
            UserLastName = null;
            FB.LogOut();
        }

        public IAsyncOperation GetUserName()
        {
            return new FacebookGetUserNameOperation(this);
        }

        public IAsyncOperation GetProfilePhoto(string facebookId, FacebookGetProfilePhoto.Callback callback)
        {
            return new FacebookGetProfilePhoto(this, facebookId, callback);
        }
        #endregion

        #region IFacebookAccountData
        public string UserId
        {
            // Empty rather than null when no one is logged in or no token exists.
            get { return (FB.IsLoggedIn && AccessToken.CurrentAccessToken != null) ? AccessToken.CurrentAccessToken.UserId : string.Empty; }
        }

        public string UserName { get; private set; }
        public string UserFirstName { get; private set; }
        public string UserLastName { get; private set; }
        #endregion

        #region Unity Service Manager Members
        public override string Name
        {
            get { return "FacebookApi"; }
        }

        protected override void OnInitialize ()
        {
            base.OnInitialize();
            // On other platforms the SDK is never initialized, which is why every SDK-backed
            // operation below fails there before calling FB.
            if (Application.isMobilePlatform)
            {
                if (!FB.IsInitialized)
                    FB.Init();
                else
                    FB.ActivateApp();
            }
            AppTools.Console.Log(this, "FacebookSDK {0}", FB.GraphApiVersion);
        }
        #endregion
    }
    #endregion

    #region FacebookApi Return operations
    /// <summary>
    /// Asks the Graph API for a user's normal-size picture and hands the texture to the caller's
    /// callback.
    /// </summary>
    public class FacebookGetProfilePhoto : UnityAsyncOperation
    {
        private string _facebookId;
        private Callback _callback;

        public FacebookGetProfilePhoto(FacebookController owner, string facebookId, Callback callback)
            : base("FacebookGetProfilePhoto")
        {
            _facebookId = facebookId;
            _callback = callback;
            Start(owner);
        }

        protected override IEnumerator Execute()
        {
            if (Application.isMobilePlatform)
            {
                string request = string.Format("/{0}/picture?type=normal", _facebookId);
                FB.API(request, HttpMethod.GET, ProfilePhotoCallback);
                // ProfilePhotoCallback ends the operation by calling Success or Fail; until then
                // the coroutine yields one frame per loop.
                while (Status == AsyncOperationStatusId.Running)
                {
                    yield return null;
                }
            }
            else
            {
                Fail("Facebook isn't supported");
            }
        }

		private void ProfilePhotoCallback (IGraphResult result)
		{
			// The callback receives the texture before Success, so it runs before anything waiting
			// on this operation resumes.
			if (string.IsNullOrEmpty (result.Error) && result.Texture != null) {
				_callback.Invoke (_facebookId, result.Texture);
				Success ();
			} else {
				Fail (result.Error);
			}
		}

        public delegate void Callback(string facebookId, Texture2D photo);
    }

	public class FacebookGetUserNameOperation : UnityAsyncOperation
    {
        private readonly FacebookController _owner;

        public FacebookGetUserNameOperation(FacebookController owner)
            : base("FacebookGetUserName")
        {
            _owner = owner;
            Start(owner);
        }

		protected override IEnumerator Execute()
        {
            if (Application.isMobilePlatform)
            {
                if (FB.IsLoggedIn)
                {
                    // The fields requested here are the keys OnGetUserName reads from
                    // ResultDictionary.
                    FB.API("/me?fields=name,first_name,last_name", HttpMethod.GET, OnGetUserName);
                    while (Status == AsyncOperationStatusId.Running)
                    {
                        yield return null;
                    }
                }
                else
                {
                    Fail("Facebook user isn't logged in");
                }
            }
            else
            {
                Fail("Facebook isn't supported");
            }
        }

		private void OnGetUserName (IGraphResult result)
		{
			// A null Error counts as success; the three names are then stored on the controller
			// before waiters resume.
			if (result.Error == null) {
				_owner.SetUserName (result.ResultDictionary ["name"].ToString (), result.ResultDictionary ["first_name"].ToString (), result.ResultDictionary ["last_name"].ToString ());
				Success ();
			} else {
				Fail (result.Error);
			}
		}        
    }   

	public class FacebookLoginExOperation : UnityAsyncOperation 
    {
        #region Private Members
        private IGameTools _gameTools;
        private readonly IFacebookApi _fbapi;
        private readonly IServerApi _sapi;
        private float _progress;
        private Coroutine _handle;
        #endregion

        #region Constructor
        /// <summary>
        /// b is the MonoBehaviour that runs the coroutine; tools supplies the Facebook and server
        /// APIs and the wait popup.
        /// </summary>
        public FacebookLoginExOperation(MonoBehaviour b, IGameTools tools) : base("LoginFacebookEx")
        {
            _gameTools = tools;
            _fbapi = tools.FacebookApi;
            _sapi = tools.ServerApi;
            Start(b);
        }
        #endregion

        #region Coroutine Work
        protected override IEnumerator Execute ()
        {
			// The popup is closed at the end of the coroutine on every branch, since no branch
			// leaves early.
			_gameTools.ShowWaitPopup ();
			IAsyncOperation fbLoginRequest = _fbapi.Login ();
			yield return fbLoginRequest.WaitHandle;

			if (fbLoginRequest.IsCompletedSuccessfully) {
				// Progress goes to 0.4 after the Facebook login and 0.8 after the name lookup; the
				// server login is the final step.
				Progress = 0.4f;
				IAsyncOperation fbNameRequest = _fbapi.GetUserName ();
				yield return fbNameRequest.WaitHandle;

				if (fbNameRequest.IsCompletedSuccessfully) {
					Progress = 0.8f;
					// AccessToken is null off mobile, but Login fails there first, so this line is
					// reached only on mobile.
					IServerRequest<string> loginRequest = _sapi.LoginFacebook (_fbapi.UserId, _fbapi.AccessToken.TokenString);
					yield return loginRequest.WaitHandle;

					if (loginRequest.IsCompletedSuccessfully) {
						_gameTools.InitPlayer (loginRequest.Result);
						Success ();
					} else {
						// The Facebook session and stored names are cleared when the server login
						// fails, as they are when the name lookup fails.
						_fbapi.Logout ();
						Fail (loginRequest.StatusText);
					}
				} else {
					// No reason to keep logged in without valid name
					_fbapi.Logout ();
					Fail (fbNameRequest.StatusText);
				}
			} else {
				Fail (fbLoginRequest.StatusText);
			}
			_gameTools.CloseWaitPopup ();
        }
        #endregion
    }

    public class FacebookLoginOperation : UnityAsyncOperation
    {
        private static readonly string[] _fbPermissions = { "email", "public_profile" };

        public FacebookLoginOperation(FacebookController owner)
            : base("FacebookLogin")
        {
            Start(owner);
        }

        protected override IEnumerator Execute()
        {
            if (Application.isMobilePlatform)
            {
                // An existing session counts as a successful login without contacting the SDK.
                if (!FB.IsLoggedIn)
                {
					FB.LogInWithReadPermissions (_fbPermissions, OnLogIn);
                    while (Status == AsyncOperationStatusId.Running)
                    {
                        yield return null;
                    }
					yield return new WaitForEndOfFrame();
					yield return new WaitForEndOfFrame();
                }
                else
                {
                    Success();
                }
            }
            else
            {
                Fail("Facebook isn't supported");
            }
        }

        private void OnLogIn(ILoginResult result)
        {
            // Only a cancelled login fails; any other result counts as success.
            if (result.Cancelled)
            {
                Fail(result.Error);
            }
            else
            {
                Success();
            }
        }
    }
    #endregion
}
