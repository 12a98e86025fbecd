/*
 * Adapts the game's SocialApi contract to Google+ on three targets: the editor, Android and iOS.
 * In the editor it answers at once with fixed local data. On Android it calls the static
 * GooglePlayServicesManager and gets results back through its static events. These are subscribed
 * in the constructor and removed in Terminate, so an instance that skips Terminate stays
 * subscribed. On iOS each call to GooglePlusiOSManager passes its own callback, which receives a
 * JSON string parsed with LitJson. Results return to the base class through OnLoginSuccess,
 * OnLoginError, OnPostResult and _OnGetMyUserDataAfterLoginCallback.
 */
using UnityEngine;
using System.Collections.Generic;
using Logic;
using LitJson;
using Tablets.Social.GooglePlayServices;

public class GooglePlusSocialApi : SocialApi
{
    public GooglePlusSocialApi()
    {
        Log.d("GooglePlusSocialApi");

        // Sharing is marked available on every platform, including the editor, where OnPost
        // reports success without sending anything.
        this._isShareAviable = true;

        if (Config.Platform.Android)
        {
            // Each handler added here has a matching removal in Terminate; FriendRequest and
            // AppRequest attach extra one-shot handlers of their own that remove themselves.
            GooglePlayServicesManager.onConnect += this._OnConnect;
            GooglePlayServicesManager.onSignIn += this._OnSignIn;
            GooglePlayServicesManager.onSignOut += this._OnSignOut;
            GooglePlayServicesManager.onRevokeAccess += this._OnRevokeAccess;
            GooglePlayServicesManager.onDisconnect += this._OnDisconnect;
            GooglePlayServicesManager.onShare += this._OnShare;
            GooglePlayServicesManager.onPersonLoad += this._OnPersonLoad;
            
            // The manager is created only once: if gObject is already set, the existing instance
            // is reused. new GameObject(name, type) creates an object named after the type with
            // GooglePlayServicesManager added as a component.
            if (GooglePlayServicesManager.gObject == null)
            {
                System.Type managerType = typeof(GooglePlayServicesManager);
                new GameObject(managerType.Name, managerType);
            }
        }
        else if (Config.Platform.iOS)
        {
            // iOS has no events here; every request below supplies its own callback, so Init is
            // the only setup.
            GooglePlusiOSManager.Init();
        }
    }

    public override SocialApi.SocialID snID
    {
        get { return SocialApi.SocialID.GooglePlus; }
    }

    public static new string LocalizedName()
    {
        return Common.TextManager.Singleton.GetText("GOOGLE_PLUS");
    }

	public override string GetLocalizedName()
    {
        return LocalizedName();
    }

    public override string GetSuffix()
    {
        return "gp";
    }

    public override void Terminate()
    {
        Log.d("Terminate");

        base.Terminate();

        if (Config.Platform.Android)
        {
            // Removes exactly the set added in the constructor; handlers attached by FriendRequest
            // and AppRequest are not listed because they unsubscribe after their first result.
            GooglePlayServicesManager.onConnect -= this._OnConnect;
            GooglePlayServicesManager.onSignIn -= this._OnSignIn;
            GooglePlayServicesManager.onSignOut -= this._OnSignOut;
            GooglePlayServicesManager.onRevokeAccess -= this._OnRevokeAccess;
            GooglePlayServicesManager.onDisconnect -= this._OnDisconnect;
            GooglePlayServicesManager.onShare -= this._OnShare;
            GooglePlayServicesManager.onPersonLoad -= this._OnPersonLoad;
        }
        else if (Config.Platform.iOS)
        {
        }
        else
        {
            // Only reached when the platform is neither Android nor iOS, where the constructor
            // subscribed nothing.
            Log.e("WTF");
        }
    }

    private void _OnConnect()
    {
    }

    private void _OnSignIn(ClientsResponse response)
    {
        // The manager reports sign-ins for several clients through one event; only responses whose
        // clients mask includes the CLIENT_PLUS bit are handled, so other sign-ins do not complete
        // a Google+ login.
        if ((response.clients & GooglePlayServicesManager.CLIENT_PLUS) != 0)
        {
            if (response.success)
            {
                OnLoginSuccess(null);
            }
            else
            {
                OnLoginError(response.errorMsg);
            }
        }
    }

    private
    void _OnSignOut(ClientsResponse response)
    {
        // Uses the same CLIENT_PLUS mask test as _OnSignIn; the outcome is only logged, since
        // Logout has already run base.Logout before calling plusSignOut.
        if ((response.clients & GooglePlayServicesManager.CLIENT_PLUS) != 0)
        {
            if (response.success)
            {
                Log.i("Google Plus signout successfully");
            }
            else
            {
                Log.i("Google Plus signout failed");
            }
        }
    }

    private void _OnShare(Tablets.Social.Common.Response response)
    {
        // Receives every Android onShare result, including invites sent by AppRequest, which also
        // attach their own one-shot handler to the same event.
        OnPostResult(response.success);
    }

	private void _OnRevokeAccess(Tablets.Social.Common.Response response)
    {
    }

    private void _OnDisconnect()
    {
    }

    /// <summary>
    /// A failed load is reported as a login error, so the pending user-data flow still gets an answer.
    /// Any gender other than "female" is mapped to Male.
    /// </summary>
    private void _OnPersonLoad(PersonResponse response)
    {
        // Reached on Android after RequestUserData calls plusLoadMePerson; the profile goes to
        // _OnGetMyUserDataAfterLoginCallback, not to the callback passed to RequestUserData.
        if (response.success)
        {
            SocialUserData resultData = new SocialUserData(SocialApi.SocialID.GooglePlus);
            resultData.userName = response.person.displayName;
            resultData.userId = response.person.id;
            resultData.avatarUrl = response.person.image.url;
            resultData.sex = response.person.gender == "female" ? SocialUserData.Sex.Female : SocialUserData.Sex.Male;
            _OnGetMyUserDataAfterLoginCallback(resultData);
        }
        else
        {
            Log.e("Google Plus load person error: {0}", response.errorMsg);
            OnLoginError(response.errorMsg);
        }
    }

    public override void Login(SocialApi.Social_OnLoginCallback callback)
    {
        Log.d("Login");
        // A user who is already signed in gets the callback at once with the cached owner data,
        // and base.Login is skipped, so no second sign-in starts.
        if (isLogin)
        {
            if (callback != null)
                callback.Invoke(true, this._ownerUserData, null);
            return;
        }

        // base.Login runs before any platform call, so whatever it sets up is in place when
        // OnLoginSuccess or OnLoginError fires; in the editor that happens synchronously, right
        // below.
        base.Login(callback);

        if (Config.Platform.Editor)
        {
            OnLoginSuccess(null);
        }
        else if (Config.Platform.Android)
        {
            // Completion arrives later through the onSignIn event, handled by _OnSignIn.
            GooglePlayServicesManager.plusSignIn();
        }
        else if (Config.Platform.iOS)
        {
            GooglePlusiOSManager.SignIn((string json) =>
            {
                Log.d("SignIn result: {0}", json);
                JsonData response = JsonExtention.getJsonData(json);
                // The reply must carry a boolean "success"; a missing key counts as false and
                // becomes a login error with no message.
                bool success = JsonExtention.getObject<bool>(response, "success",  false);

                if (success)
                {
                    OnLoginSuccess(null);
                }
                else
                {
                    OnLoginError(null);
                }
            });
        }
        else
        {
            Log.e("WTF");
        }
    }

    public override void RequestUserData(SocialApi.Social_OnGetUserDataCallback callback)
    {
        Log.d("RequestUserData");
        if (Config.Platform.Editor)
        {
            SocialUserData userData = new SocialUserData(snID);
            userData.userName = "Editor GooglePlus";
            // Builds a numeric id that stays the same for a device. Dashes are removed, the first
            // 16 characters are parsed as hex into a ulong, and the result is written back in
            // decimal. Example: the prefix "00000000000000ff" gives "255". An identifier with
            // fewer than 16 characters left after removing dashes, or with non-hex characters,
            // throws.
            userData.userId = ulong.Parse(SystemInfo.deviceUniqueIdentifier.Replace("-", string.Empty).Substring(0, 16),
                                          System.Globalization.NumberStyles.HexNumber).ToString();
            userData.sex = SocialUserData.Sex.Male;
            // The editor answers synchronously, unlike the device paths.
            callback.Invoke(userData);
        }
        else if (Config.Platform.Android)
        {
            // The callback argument is not used on Android; the profile comes back through
            // onPersonLoad to _OnPersonLoad.
            GooglePlayServicesManager.plusLoadMePerson();
        }
        else if (Config.Platform.iOS)
        {
            GooglePlusiOSManager.LoadUserData((string json) =>
            {
                Log.d("User data response: {0}", json);
                JsonData response = JsonExtention.getJsonData(json);
                // The error text is read from error.message; a null result is treated as a valid
                // profile reply.
                string error = JsonExtention.getObject<string>(JsonExtention.getObject(response, "error"), "message");
                if (error == null)
                {
                    SocialUserData userData = new SocialUserData(this.snID);
                    userData.userId = JsonExtention.getObject<string>(response, "id");
                    userData.userName = JsonExtention.getObject<string>(response, "displayName");
                    // Gender defaults to "male" when absent, and only an exact "male" maps to
                    // Male. So a value such as "other" becomes Female here, while Android's
                    // _OnPersonLoad maps it to Male.
                    userData.sex = JsonExtention.getObject<string>(response, "gender", "male") == "male" ? SocialUserData.Sex.Male : SocialUserData.Sex.Female;
                    JsonData image = JsonExtention.getObject(response, "image");
                    // The avatar is kept only when an image object exists and its isDefault flag
                    // is false, so a default image leaves avatarUrl unset.
                    if (image != null && !JsonExtention.getObject<bool>(image, "isDefault"))
                    {
                        userData.avatarUrl = JsonExtention.getObject<string>(image, "url");
                    }
                    callback.Invoke(userData);
                }
                else
                {
                    Log.e("Google Plus request user data error: {0}", error);
                }
            });
        }
        else
        {
            Log.e("WTF");
        }
    }

    public override void Logout()
    {
        Log.d("Logout");

        base.Logout();

        if (Config.Platform.Android_Device)
        {
            // Sign-out is sent only when the services are connected and the Plus client was
            // requested; otherwise only the base state is cleared.
            if (GooglePlayServicesManager.isConnected() && GooglePlayServicesManager.plusRequested())
            {
                GooglePlayServicesManager.plusSignOut();
            }
        }
        else if (Config.Platform.iOS_Device)
        {
            GooglePlusiOSManager.SignOut();
        }
    }

    protected override void OnPost(SocialPublishData spData)
    {
        base.OnPost(spData);

        // The tracking value is wrapped as JSON with a single trackUrl key; AppRequest builds the
        // same object.
        string trackUrl = "http://play.tracker.example";

        JsonData jTrackData = new JsonData();
        jTrackData.Add("trackUrl", trackUrl);

        Log.d("OnPost: spData.title = {0}, spData.description = {1}, spData.text = {2}, spData.appLink = {3}, spData.imageLink = {4}, jData = {5}",
              spData.title, spData.description, spData.text, spData.appLink, spData.imageLink, jTrackData.ToJson());

        if (Config.Platform.Editor)
        {
            // In the editor nothing is sent and the post counts as successful.
            OnPostResult(true);
        }
        else if (Config.Platform.Android)
        {
            // The result returns through the onShare event to _OnShare.
            GooglePlayServicesManager.plusShare(spData.title, spData.description, spData.text, spData.appLink, spData.imageLink, jTrackData.ToJson());
        }
        else if (Config.Platform.iOS)
        {
            // iOS shares a URL: the title, description, image and tracking object are packed into
            // JSON, base64-encoded and appended to the app link.
            JsonData jData = new JsonData();
            jData.Add("name", spData.title);
            jData.Add("description", spData.description);
            jData.Add("image", spData.imageLink);
            jData.Add("marketingData", jTrackData);
            string jsonStr = jData.ToJson();

            // This is standard base64 with '+' and '/' swapped for '-' and '_' so it fits in a
            // query string; '=' padding is kept.
            string base64 = System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(jsonStr))
                .Replace('+', '-').Replace('/', '_');

            // Example: an app link without a query gets "?data=<base64>" appended, while one that
            // already contains "?" gets "&data=<base64>".
            string urlDelim = spData.appLink.Contains("?") ? "&" : "?";
            string url = spData.appLink + urlDelim + "data=" + base64;
            Log.d("iOS Post url: {0}", url);
            GooglePlusiOSManager.Share(url, json=>
            {
                OnPostResult(true);
            });
        }
        else
        {
            Log.e("WTF");
        }
    }

    public override void FriendRequest(System.Action<List<Dictionary<string, string>>> callback)
    {
        Log.d("FriendRequest");
        base.FriendRequest(callback);

        // Declared as null first so the lambda can refer to itself and unsubscribe on its first
        // result, making each Android request a one-shot handler.
        System.Action<FriendsResponse> onResult = null;
        onResult = response =>
        {
            if (Config.Platform.Android_Device)
                GooglePlayServicesManager.onFriendsLoad -= onResult;
            // With a null callback the response is dropped, but the handler still unsubscribes.
            if (callback != null)
            {
                if (response.success)
                {
                    List <Dictionary<string, string>> friends = new List<Dictionary<string, string>>();
                    foreach (Person p in response.friends)
                    {
                        // Both id and id2 carry the same person id. A successful reply with no
                        // friends yields an empty list, while a failure yields null.
                        friends.Add(new Dictionary<string, string>(){
                                {"id",     p.id},
                                {"id2",    p.id},
                                {"name",   p.displayName}
                            });
                    }
                    callback.Invoke(friends);
                }
                else
                {
                    Log.e("FriendRequest error: {0}", response.errorMsg);
                    callback.Invoke(null);
                }
            }
        };

        if (Config.Platform.Editor)
        {
            if (callback != null)
            {
                // The editor returns a fixed list of twenty entries synchronously, in the same
                // id/id2/name shape as the device paths.
                List<Dictionary<string, string>> friends = new List<Dictionary<string, string>>()
                {
                    new Dictionary<string, string>(){
                        {"id",     "123456789012345678901"},    //real id is 21-digit number
                        {"id2",    "123456789012345678901"},
                        {"name", "Fred Nurk"}
                    },
                    new Dictionary<string, string>(){
                        {"id",     "123456789012345678902"},    //real id is 21-digit number
                        {"id2",    "123456789012345678902"},
                        {"name", "John Doe"}
                    },
                    new Dictionary<string, string>(){
                        {"id",     "123456789012345678903"},    //real id is 21-digit number
                        {"id2",    "123456789012345678903"},
                        {"name", "Otto Normalverbraucher"}
                    },
                    new Dictionary<string, string>(){
                        {"id",     "123456789012345678904"},    //real id is 21-digit number
                        {"id2",    "123456789012345678904"},
                        {"name", "Zhang San"}
                    },
                    new Dictionary<string, string>(){
                        {"id",     "123456789012345678905"},    //real id is 21-digit number
                        {"id2",    "123456789012345678905"},
                        {"name", "Morten Menigmand"}
                    },
                    new Dictionary<string, string>(){
                        {"id",     "123456789012345678906"},    //real id is 21-digit number
                        {"id2",    "123456789012345678906"},
                        {"name", "Average Joe"}
                    },
                    new Dictionary<string, string>(){
                        {"id",     "123456789012345678907"},    //real id is 21-digit number
                        {"id2",    "123456789012345678907"},
                        {"name", "Matti Meikalainen"}
                    },
                    new Dictionary<string, string>(){
                        {"id",     "123456789012345678908"},    //real id is 21-digit number
                        {"id2",    "123456789012345678908"},
                        {"name", "Medelsvensson"}
                    },
                    new Dictionary<string, string>(){
                        {"id",     "123456789012345678909"},    //real id is 21-digit number
                        {"id2",    "123456789012345678909"},
                        {"name", "Monsieur Tout Le Monde"}
                    },
                    new Dictionary<string, string>(){
                        {"id",     "123456789012345678910"},    //real id is 21-digit number
                        {"id2",    "123456789012345678910"},
                        {"name", "Joe Bloggs"}
                    },
                    new Dictionary<string, string>(){
                        {"id",     "123456789012345678911"},    //real id is 21-digit number
                        {"id2",    "123456789012345678911"},
                        {"name", "Mario Rossi"}
                    },
                    new Dictionary<string, string>(){
                        {"id",     "123456789012345678912"},    //real id is 21-digit number
                        {"id2",    "123456789012345678912"},
                        {"name", "Juan Perez"}
                    },
                    new Dictionary<string, string>(){
                        {"id",     "123456789012345678913"},    //real id is 21-digit number
                        {"id2",    "123456789012345678913"},
                        {"name", "John Kamau"}
                    },
                    new Dictionary<string, string>(){
                        {"id",     "123456789012345678914"},    //real id is 21-digit number
                        {"id2",    "123456789012345678914"},
                        {"name", "Tom Jones"}
                    },
                    new Dictionary<string, string>(){
                        {"id",     "123456789012345678915"},    //real id is 21-digit number
                        {"id2",    "123456789012345678915"},
                        {"name", "John Murphy"}
                    },
                    new Dictionary<string, string>(){
                        {"id",     "123456789012345678916"},    //real id is 21-digit number
                        {"id2",    "123456789012345678916"},
                        {"name", "Paddy Kelly"}
                    },
                    new Dictionary<string, string>(){
                        {"id",     "123456789012345678917"},    //real id is 21-digit number
                        {"id2",    "123456789012345678917"},
                        {"name", "Patrick Fitzpatrick"}
                    },
                    new Dictionary<string, string>(){
                        {"id",     "123456789012345678918"},    //real id is 21-digit number
                        {"id2",    "123456789012345678918"},
                        {"name", "Jose Lopez"}
                    },
                    new Dictionary<string, string>(){
                        {"id",     "123456789012345678919"},    //real id is 21-digit number
                        {"id2",    "123456789012345678919"},
                        {"name", "Maria da Silva"}
                    },
                    new Dictionary<string, string>(){
                        {"id",     "123456789012345678920"},    //real id is 21-digit number
                        {"id2",    "123456789012345678920"},
                        {"name", "Jose da Silva"}
                    }
                };
                callback(friends);
            }
        }
        else if (Config.Platform.Android)
        {
            // Subscribing before plusLoadFriends lets a result raised during that call still reach
            // the handler.
            GooglePlayServicesManager.onFriendsLoad += onResult;

            GooglePlayServicesManager.plusLoadFriends();
        }
        else if (Config.Platform.iOS)
        {
            GooglePlusiOSManager.LoadFriends(json => {
                Log.d("Load friends result: {0}", json);
                JsonData response = JsonExtention.getJsonData(json);
                string error = JsonExtention.getObject<string>(JsonExtention.getObject(response, "error"), "message");
                if (error == null)
                {
                    // Reads the "items" array directly; each item becomes the same id/id2/name
                    // dictionary as on Android.
                    List<JsonData> items = response["items"].GetArray();
                    List<Dictionary<string, string>> friends = items.ConvertAll(item =>
                        {
                            return new Dictionary<string, string>()
                            {
                                {"id",     JsonExtention.getObject<string>(item, "id")},
                                {"id2",    JsonExtention.getObject<string>(item, "id")},
                                {"name", JsonExtention.getObject<string>(item, "displayName")}
                            };
                        });
                    callback(friends);
                }
                else
                {
                    Log.e("Google Plus load friends error: {0}", error);
                }
            });
        }
    }

    public override void AppRequest(List<string> to, string title, string message, string data, string filters, System.Action<List<string>> callback)
    {
        Log.d("AppRequest title = {0}, message = {1}, data = {2}, filters = {3}",
              title, message, data, filters);
        base.AppRequest(to, title, message, data, filters, callback);

        if (Config.Platform.Editor)
        {
            // The editor returns only the first recipient and skips the platform code below; to
            // must hold at least one entry, since GetRange(0, 1) throws on an empty list.
            if (callback != null)
                callback.Invoke(to.GetRange(0, 1));
            return;
        }
        
        if (Config.Platform.Android || Config.Platform.iOS)
        {
            string trackUrl = "http://play.tracker.example";
            JsonData jTrackData = new JsonData();
            jTrackData.Add("trackUrl", trackUrl);

            // Recipient ids are serialized as a JSON array string for plusShare.
            JsonData jToArray = new JsonData();
            foreach (string _to in to)
            {
                jToArray.Add(_to);
            }

            // The invite is built as an INVITE publish from the title and message and prepared for
            // this network before its fields are read below.
            SocialPublishData publishData = new SocialPublishData(SocialPublishData.ShareType.INVITE,
                                                                  new string[] { title, message }, null);
            publishData.PrepareFor(snID);
            if (Config.Platform.Android)
            {
                // This one-shot onShare handler works like the one in FriendRequest: on success
                // the callback gets the full recipient list, on failure null. _OnShare also
                // receives this event and calls OnPostResult.
                System.Action<Tablets.Social.Common.Response> onResult = null;
                onResult = response =>
                {
                    GooglePlayServicesManager.onShare -= onResult;

                    if (callback != null)
                    {
                        if (response.success)
                            callback.Invoke(to);
                        else
                            callback.Invoke(null);
                    }
                };
                GooglePlayServicesManager.onShare += onResult;
                GooglePlayServicesManager.plusShare(publishData.title, publishData.description, publishData.text, publishData.appLink, publishData.imageLink,
                                                    jTrackData.ToJson(), jToArray.ToJson());
            }
            else if (Config.Platform.iOS)
            {
                // Packs the invite into a URL the same way as the iOS branch of OnPost.
                JsonData jData = new JsonData();
                jData.Add("name", publishData.title);
                jData.Add("description", publishData.description);
                jData.Add("image", publishData.imageLink);
                jData.Add("marketingData", jTrackData);
                string jsonStr = jData.ToJson();

                string base64 = System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(jsonStr))
                    .Replace('+', '-').Replace('/', '_');

                string urlDelim = publishData.appLink.Contains("?") ? "&" : "?";
                string url = publishData.appLink + urlDelim + "data=" + base64;
                Log.d("iOS AppRequest url: {0}", url);
                GooglePlusiOSManager.Share(url, json =>
                {
                    if (callback != null)
                        callback.Invoke(to);
                });
            }
        }
    }
}
