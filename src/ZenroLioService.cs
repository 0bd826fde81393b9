/*
 * Wraps a set of named server endpoints as asynchronous calls, each sending a POST and handing a
 * typed result or the failed request back through callbacks. Most public methods build a WWWForm,
 * often beginning with the shared session token, and pass it to MakeRequest, which wraps it in a
 * ServiceRequest and hands it to the inherited Call. When a reply arrives, IsSuccess reads its
 * "success" flag; on true, GetResponseData turns the "data" member into a value object, and on
 * false, ErrorCodeHandler copies the reply's "code" into the request before calling onError. The
 * session field is the one piece of state shared across calls: register and login fill it and
 * store it in PlayerPrefs, logout clears it, and the calls that send it use whatever it holds when
 * they build their form, so a login must finish before those calls carry a token.
 */
using Dorromex.ExtensionMethods;
using Dorromex.Services;
using Dorromex.Utils;
using SimpleJSON;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace ZenroLio
{
    /// <summary>
    /// Builds on Service, which supplies Call, ServiceLog and the debug flag used below; this class
    /// only shapes forms and reads replies.
    /// </summary>
    public class ZenroLioService : Service
    {
        /// <summary>
        /// Session token sent as the "session" field by the calls that need it. Each call copies
        /// the value into its form when it is built, so a call made before login finishes sends the
        /// old or empty value.
        /// </summary>
        public string session;

        /// <summary>
        /// Restores the token saved by a previous login, so the session-based calls can be used
        /// without logging in again. PlayerPrefs.GetString gives an empty string when the key has
        /// never been set.
        /// </summary>
        void Awake()
        {
            this.debug = true;
            session = PlayerPrefs.GetString("session");
        }

        #region Server Functions
        /// <summary>
        /// Registers a new account and, on success, treats the reply like a login: the token and
        /// username are stored and the user object is handed back. The boolean fields go into the
        /// form as their ToString text.
        /// </summary>
        public void UserRegister(UserVO user, UnityAction<UserLoginResponseVO> onComplete, UnityAction<ServiceRequest> onError)
        {
            WWWForm form = new WWWForm();

            form.AddField("email", user.email);
            form.AddField("password", user.password);
            form.AddField("title", user.title);
            form.AddField("passwordconfirm", user.passwordconfirm);
            form.AddField("firstname", user.firstname);
            form.AddField("lastname", user.lastname);
            form.AddField("dob", user.dob);
            form.AddField("telephone", user.telephone);
            form.AddField("marketing", user.marketing.ToString());
            form.AddField("over21", user.over21.ToString());


            // A transport failure goes straight to onError; a reply with success false goes
            // through ErrorCodeHandler, so only that path sets request.errorCode.
            MakeRequest("users.register", RequestMethod.Post, form, r =>
            {
                if (IsSuccess(r))
                {
                    var loginResponse = GetResponseData<UserLoginResponseVO>(r, new string[] { "data" });
                    // The reply's user object is read with the "2" fields, and these three lines
                    // copy them into the fields the rest of the game reads. The same three copies
                    // follow every user object parsed in this class.
                    loginResponse.user.claimPackAvailable = loginResponse.user.claimPackAvailable2;
                    loginResponse.user.sylezaOver = loginResponse.user.sylezaOver2;
                    loginResponse.user.beforeSyleza = loginResponse.user.beforeSyleza2;
                    // The token is read from data.session as a plain string and saved with
                    // PlayerPrefs.Save, so it survives a restart and Awake loads it next time.
                    session = GetResponseVar(r, new string[] { "data", "session" });
                    PlayerPrefs.SetString("session", session);
                    PlayerPrefs.SetString("username", loginResponse.user.username);
                    PlayerPrefs.Save();
                    onComplete.Invoke(loginResponse);
                }
                else
                {
                    ErrorCodeHandler(r, onError);
                    return;
                }
            }, onError);
        }


        /// <summary>
        /// Logs in with either an email or a username in the same argument; the text decides which
        /// form field is sent. On success it stores the token and username exactly as UserRegister
        /// does, and also logs that a token arrived, masked as ********.
        /// </summary>
        public void UserLogin(string username, string password, UnityAction<UserLoginResponseVO> onComplete, UnityAction<ServiceRequest> onError)
        {
            WWWForm form = new WWWForm();

            // ValidEmail picks the field name: text it accepts as an email goes as "email",
            // anything else, including an empty string, goes as "username".
            if (ValidationUtils.ValidEmail(username))
            {
                form.AddField("email", username);
            }
            else
            {
                form.AddField("username", username);
            }

            form.AddField("password", password);

            MakeRequest("users.login", RequestMethod.Post, form, r =>
            {
                if (IsSuccess(r))
                {
                    var loginResponse = GetResponseData<UserLoginResponseVO>(r, new string[] { "data" });
                    loginResponse.user.claimPackAvailable = loginResponse.user.claimPackAvailable2;
                    loginResponse.user.sylezaOver = loginResponse.user.sylezaOver2;
                    loginResponse.user.beforeSyleza = loginResponse.user.beforeSyleza2;
                    session = GetResponseVar(r, new string[] { "data", "session" });
                    // Only the masked text is logged, never the token itself; an empty token logs
                    // an empty string.
                    ServiceLog("Service Recieved Session", string.IsNullOrEmpty(session) ? string.Empty : "********", Color.cyan);
                    PlayerPrefs.SetString("session", session);
                    PlayerPrefs.SetString("username", loginResponse.user.username);
                    PlayerPrefs.Save();

                    onComplete.Invoke(loginResponse);
                }
                else
                {
                    ErrorCodeHandler(r, onError);
                    return;
                }
            }, r =>
            {
                onError(r);
            });
        }

        /// <summary>
        /// Shared failure path for replies whose "success" flag is not true. It reads the top-level
        /// "code" member as a string, stores it on the request so the caller can switch on it, and
        /// then calls onError with that same request.
        /// </summary>
        public void ErrorCodeHandler(ServiceRequest request, UnityAction<ServiceRequest> onError)
        {
            string errorCode = GetResponseVar(request, new string[] { "code" });
            request.errorCode = errorCode;
            onError.Invoke(request);
        }

        /// <summary>
        /// Checks a stored token with the server and, on success, returns the user without changing
        /// the session field or saving it again. The session parameter hides the field, so the form
        /// sends the argument and only this.session below touches the field.
        /// </summary>
        public void UserLazyLogin(string session, UnityAction<UserLoginResponseVO> onComplete, UnityAction onError)
        {
            WWWForm form = new WWWForm();

            form.AddField("session", session);

            MakeRequest("users.validate", RequestMethod.Post, form, r =>
            {
                if (IsSuccess(r))
                {
                    var loginResponse = GetResponseData<UserLoginResponseVO>(r, new string[] { "data" });
                    loginResponse.user.claimPackAvailable = loginResponse.user.claimPackAvailable2;
                    loginResponse.user.sylezaOver = loginResponse.user.sylezaOver2;
                    loginResponse.user.beforeSyleza = loginResponse.user.beforeSyleza2;
                    PlayerPrefs.SetString("username", loginResponse.user.username);
                    // The username is set in PlayerPrefs here but PlayerPrefs.Save is not called,
                    // unlike login and register.
                    onComplete.Invoke(loginResponse);
                }
                else
                {
                    // A rejected token empties the session field, but the "session" key in
                    // PlayerPrefs is left in place. Both failure paths call onError with no
                    // arguments, so the caller gets no error code.
                    this.session = string.Empty;
                    onError.Invoke();
                }
            }, r =>
            {
                onError.Invoke();
            });
        }

        /// <summary>
        /// Asks the server to start a password reset, choosing the "email" or "username" field as
        /// UserLogin does. The callbacks are attached as given with no IsSuccess check, so
        /// onComplete gets the raw request and the caller must read the reply itself.
        /// </summary>
        public void UserRequestPasswordReset(string username, UnityAction<ServiceRequest> onComplete, UnityAction<ServiceRequest> onError)
        {
            WWWForm form = new WWWForm();

            if (ValidationUtils.ValidEmail(username))
            {
                form.AddField("email", username);
            }
            else
            {
                form.AddField("username", username);
            }

            MakeRequest("users.requestResetPassword", RequestMethod.Post, form, onComplete, onError);
        }

        /// <summary>
        /// Checks server health with no form, then copies two flags from the reply into
        /// PlayerModel. The flags are written only when the reply has success true and data.healthy
        /// matches "true"; in every other case PlayerModel is untouched and the request goes
        /// through ErrorCodeHandler.
        /// </summary>
        public void HealthCheck(UnityAction<ServiceRequest> onComplete, UnityAction<ServiceRequest> onError)
        {
            MakeRequest("health.check", RequestMethod.Post, null, r =>
            {
                if (IsSuccess(r))
                {
                    // GetJsonObject returns a member's JSON text through ToString, not its plain
                    // value, so "healthy" and the two flags are compared as that text. The flags
                    // are read from "claimPackAvailable2" and "sylezaOver", as the keys stand.
                    string dataReply = GetJsonObject(r.www.text, "data");
                    bool healthy = GetJsonObject(dataReply, "healthy") == "true";

                    // The two flags default in opposite ways. claimPackAvailable is 1 only on an
                    // exact "1" match. sylezaOver is 0 only on an exact "0" match, and any other
                    // text, including a missing member, gives 1.
                    int claimPackAvailable = GetJsonObject(dataReply, "claimPackAvailable2") == "1" ? 1 : 0;
                    int sylezaOver = GetJsonObject(dataReply, "sylezaOver") == "0" ? 0 : 1;

                    if (healthy)
                    {
                        PlayerModel.claimPackAvailable = claimPackAvailable;
                        PlayerModel.sylezaOver = sylezaOver;
                        onComplete.Invoke(r);
                    }
                    else
                    {
                        ErrorCodeHandler(r, onError);
                        return;
                    }
                }
                else
                {
                    ErrorCodeHandler(r, onError);
                    return;
                }
            }, onError);
        }

        /// <summary>
        /// Ends the session on the server. The local token, the stored key and
        /// PlayerModel.userDetails are cleared whatever the outcome, so after any call to Logout
        /// the client acts as logged out.
        /// </summary>
        public void Logout(UnityAction<ServiceRequest> onComplete, UnityAction<ServiceRequest> onError)
        {
            WWWForm form = new WWWForm();

            // The token is copied into the form before the field is cleared, so the server still
            // receives it.
            form.AddField("session", session);

            MakeRequest("users.logout", RequestMethod.Post, form, r =>
            {
                if (IsSuccess(r))
                {
                    session = string.Empty;
                    // DeleteKey is not followed by PlayerPrefs.Save, and the stored "username" key
                    // is left in place.
                    PlayerPrefs.DeleteKey("session");
                    PlayerModel.userDetails = null;
                    onComplete.Invoke(r);
                }
                else
                {
                    session = string.Empty;
                    PlayerPrefs.DeleteKey("session");
                    PlayerModel.userDetails = null;
                    // On a rejected logout the state is cleared before ErrorCodeHandler runs, so
                    // onError sees the logged-out state.
                    ErrorCodeHandler(r, onError);
                }
            }, r =>
            {
                // On a transport failure the session, the stored key and the user details are
                // cleared too.
                session = string.Empty;
                PlayerPrefs.DeleteKey("session");
                PlayerModel.userDetails = null;
                onError.Invoke(r);
            });
        }

        /// <summary>
        /// Sends the hashes of the given QR codes with the session and returns the server's
        /// UserQRCodesResponse. No other field of a QRCodeVO is sent.
        /// </summary>
        public void SyncUserQRCodes(List<QRCodeVO> userQRCodes, UnityAction<UserQRCodesResponse> onComplete, UnityAction<ServiceRequest> onError)
        {

            List<Dictionary<string, string>> qrCodeList = new List<Dictionary<string, string>>();

            // The payload is built from the userQRCodes given, and only each code's hash is
            // sent. For two codes with hashes a1 and b2, the field holds
            // [{"hash":"a1"},{"hash":"b2"}]. An empty list sends [].
            foreach (var uqrc in userQRCodes)
            {
                qrCodeList.Add(new Dictionary<string, string>() { { "hash", uqrc.hash } });
            }

            // The list of single-entry dictionaries is turned into a JSON array string by
            // MiniJSON, because a WWWForm field can only hold text.
            string jsonString = MiniJSON.Json.Serialize(qrCodeList);

            WWWForm form = new WWWForm();

            form.AddField("session", session);
            form.AddField("userQRCodes", jsonString);

            MakeRequest("users.syncUserQRCodes", RequestMethod.Post, form, r =>
            {
                if (IsSuccess(r))
                {
                    UserQRCodesResponse qrCodesResponse = GetResponseData<UserQRCodesResponse>(r, new string[] { "data" });
                    onComplete.Invoke(qrCodesResponse);
                }
                else
                {
                    ErrorCodeHandler(r, onError);
                    return;
                }
            }, r =>
            {
                onError.Invoke(r);
            });
        }

        /// <summary>
        /// Sends the device token and does not notify the caller. IsSuccess runs only so that the
        /// reply is logged, its result is dropped, and a transport failure is ignored.
        /// </summary>
        public void SetAndroidToken(string token)
        {
            WWWForm form = new WWWForm();

            form.AddField("session", session);
            form.AddField("androidToken", token);

            MakeRequest("users.setAndroidToken", RequestMethod.Post, form, r =>
            {
                IsSuccess(r);
            }, r =>
            {
                return;
            });
        }

        /// <summary>
        /// Same as the one-argument SetAndroidToken, sending the token under "iosToken" to its own
        /// endpoint with the same dropped result.
        /// </summary>
        public void SetIOSToken(string token)
        {
            WWWForm form = new WWWForm();

            form.AddField("session", session);
            form.AddField("iosToken", token);

            MakeRequest("users.setIOSToken", RequestMethod.Post, form, r =>
            {
                IsSuccess(r);
            }, r =>
            {
                return;
            });
        }


        /// <summary>
        /// Overload of SetAndroidToken that reports back: onComplete takes no arguments, and a
        /// rejected reply reaches onError with its error code set.
        /// </summary>
        public void SetAndroidToken(string token, UnityAction onComplete, UnityAction<ServiceRequest> onError)
        {
            WWWForm form = new WWWForm();

            form.AddField("session", session);
            form.AddField("androidToken", token);

            MakeRequest("users.setAndroidToken", RequestMethod.Post, form, r =>
            {
                if (IsSuccess(r))
                {
                    onComplete.Invoke();
                }
                else
                {
                    ErrorCodeHandler(r, onError);
                    return;
                }
            }, r =>
            {
                onError.Invoke(r);
            });
        }

        /// <summary>
        /// Turns one notification topic on or off for the session user. The enabled value goes as
        /// an integer field, so the meaning of each number is left to the server.
        /// </summary>
        public void SetUserNotification(string topic, int enabled, UnityAction onComplete, UnityAction<ServiceRequest> onError)
        {
            WWWForm form = new WWWForm();

            form.AddField("session", session);
            form.AddField("topic", topic);
            form.AddField("enabled", enabled);

            MakeRequest("users.setUserNotification", RequestMethod.Post, form, r =>
            {
                if (IsSuccess(r))
                {
                    onComplete.Invoke();
                }
                else
                {
                    ErrorCodeHandler(r, onError);
                    return;
                }
            }, r =>
            {
                onError.Invoke(r);
            });
        }

        /// <summary>
        /// Sends each entry of the dictionary as a form field of the same name, after the session,
        /// and returns the updated user with its "2" fields copied. A key named "session" in the
        /// dictionary would add a second session field to the form.
        /// </summary>
        public void EditUserDetails(Dictionary<string, string> values, UnityAction<UserResponseVO> onComplete, UnityAction<ServiceRequest> onError)
        {

            WWWForm form = new WWWForm();

            form.AddField("session", session);
            foreach (string key in values.Keys)
            {
                form.AddField(key, values[key]);
            }

            MakeRequest("users.editDetails", RequestMethod.Post, form, r =>
            {
                if (IsSuccess(r))
                {
                    UserResponseVO userResponse = GetResponseData<UserResponseVO>(r, new string[] { "data" });
                    userResponse.user.claimPackAvailable = userResponse.user.claimPackAvailable2;
                    userResponse.user.sylezaOver = userResponse.user.sylezaOver2;
                    userResponse.user.beforeSyleza = userResponse.user.beforeSyleza2;
                    onComplete.Invoke(userResponse);
                }
                else
                {
                    ErrorCodeHandler(r, onError);
                    return;
                }
            }, r =>
            {
                onError.Invoke(r);
            });
        }

        /// <summary>
        /// Sends only the session and returns the updated user object, with the three "2" fields
        /// copied as after login.
        /// </summary>
        public void SetPackClaimedSyleza(UnityAction<UserResponseVO> onComplete, UnityAction<ServiceRequest> onError)
        {
            WWWForm form = new WWWForm();

            form.AddField("session", session);

            MakeRequest("users.setPackClaimedSyleza", RequestMethod.Post, form, r =>
            {
                if (IsSuccess(r))
                {
                    UserResponseVO userResponse = GetResponseData<UserResponseVO>(r, new string[] { "data" });
                    userResponse.user.claimPackAvailable = userResponse.user.claimPackAvailable2;
                    userResponse.user.sylezaOver = userResponse.user.sylezaOver2;
                    userResponse.user.beforeSyleza = userResponse.user.beforeSyleza2;
                    onComplete.Invoke(userResponse);
                }
                else
                {
                    ErrorCodeHandler(r, onError);
                    return;
                }
            }, r =>
            {
                onError.Invoke(r);
            });
        }


        /// <summary>
        /// Sends a fixed test field to the echo endpoint. Its callbacks are the empty OnComplete
        /// and OnError handlers and IsSuccess is not called, so nothing is done with the reply
        /// here.
        /// </summary>
        public void HealthEchoVars()
        {
            WWWForm form = new WWWForm();

            form.AddField("test", "123");

            MakeRequest("health.echoVars", RequestMethod.Post, form, OnComplete, OnError);
        }

        /// <summary>
        /// Submits a score for the session user, tagged with a brand string taken from
        /// PlayerModel.brand at call time. onComplete takes no arguments.
        /// </summary>
        public void SubmitLeaderboardEntry(int score, UnityAction onComplete, UnityAction<ServiceRequest> onError)
        {
            // Any brand other than JAGUAR is reported as "solnonor".
            string brand = (PlayerModel.brand == Brand.JAGUAR) ? "jaguar" : "solnonor";

            WWWForm form = new WWWForm();

            form.AddField("session", session);
            form.AddField("score", score);
            form.AddField("brand", brand);

            MakeRequest("leaderboard.submitEntry", RequestMethod.Post, form, r =>
            {
                if (IsSuccess(r))
                {
                    onComplete.Invoke();
                }
                else
                {
                    ErrorCodeHandler(r, onError);
                    return;
                }
            }, r =>
            {
                onError.Invoke(r);
            });
        }

        /// <summary>
        /// Fetches the top entries for one day. The date becomes a "day" field in year-month-day
        /// form with a four-digit year and zero-padded two-digit month and day; the time of day is
        /// dropped.
        /// </summary>
        public void GetLeaderboardForDate(DateTime date, UnityAction<LeaderboardResponseVO> onComplete, UnityAction<ServiceRequest> onError)
        {
            string time = date.ToString("yyyy-MM-dd");

            WWWForm form = new WWWForm();

            form.AddField("session", session);
            form.AddField("day", time);

            MakeRequest("leaderboard.getTopEntries", RequestMethod.Post, form, r =>
            {
                if (IsSuccess(r))
                {
                    var leaderboardData = GetResponseData<LeaderboardResponseVO>(r, new string[] { "data" });
                    onComplete.Invoke(leaderboardData);
                }
                else
                {
                    ErrorCodeHandler(r, onError);
                    return;
                }
            }, r =>
            {
                onError.Invoke(r);
            });
        }

        /// <summary>
        /// Fetches the session user's multiplayer invites and hands back the parsed "data" member.
        /// </summary>
        public void GetGameInvites(UnityAction<MPGameInvitesResponseVO> onComplete, UnityAction<ServiceRequest> onError)
        {
            WWWForm form = new WWWForm();

            form.AddField("session", session);

            MakeRequest("multiplayer.getGameInvites", RequestMethod.Post, form, r =>
            {
                if (IsSuccess(r))
                {
                    var gameInvitesData = GetResponseData<MPGameInvitesResponseVO>(r, new string[] { "data" });
                    onComplete.Invoke(gameInvitesData);
                }
                else
                {
                    ErrorCodeHandler(r, onError);
                    return;
                }
            }, r =>
            {
                onError.Invoke(r);
            });
        }

        /// <summary>
        /// Fetches the session user's notifications and hands back the parsed "data" member.
        /// </summary>
        public void GetNotifications(UnityAction<NotificationsResponseVO> onComplete, UnityAction<ServiceRequest> onError)
        {
            WWWForm form = new WWWForm();

            form.AddField("session", session);

            MakeRequest("notifications.getNotifications", RequestMethod.Post, form, r =>
            {
                if (IsSuccess(r))
                {
                    var notificationsData = GetResponseData<NotificationsResponseVO>(r, new string[] { "data" });
                    onComplete.Invoke(notificationsData);
                }
                else
                {
                    ErrorCodeHandler(r, onError);
                    return;
                }
            }, r =>
            {
                onError.Invoke(r);
            });
        }

        /// <summary>
        /// Marks one notification by its id and hands back the notifications list the reply carries
        /// in "data".
        /// </summary>
        public void ReadNotification(string notificationId, UnityAction<NotificationsResponseVO> onComplete, UnityAction<ServiceRequest> onError)
        {
            WWWForm form = new WWWForm();

            form.AddField("session", session);
            form.AddField("notificationId", notificationId);

            MakeRequest("notifications.readNotification", RequestMethod.Post, form, r =>
            {
                if (IsSuccess(r))
                {
                    var notificationsData = GetResponseData<NotificationsResponseVO>(r, new string[] { "data" });
                    onComplete.Invoke(notificationsData);
                }
                else
                {
                    ErrorCodeHandler(r, onError);
                    return;
                }
            }, r =>
            {
                onError.Invoke(r);
            });
        }

        /// <summary>
        /// Removes one notification by its id and hands back the notifications list the reply
        /// carries in "data".
        /// </summary>
        public void DeleteNotification(string notificationId, UnityAction<NotificationsResponseVO> onComplete, UnityAction<ServiceRequest> onError)
        {
            WWWForm form = new WWWForm();

            form.AddField("session", session);
            form.AddField("notificationId", notificationId);

            MakeRequest("notifications.deleteNotification", RequestMethod.Post, form, r =>
            {
                if (IsSuccess(r))
                {
                    var notificationsData = GetResponseData<NotificationsResponseVO>(r, new string[] { "data" });
                    onComplete.Invoke(notificationsData);
                }
                else
                {
                    ErrorCodeHandler(r, onError);
                    return;
                }
            }, r =>
            {
                onError.Invoke(r);
            });
        }

        /// <summary>
        /// Asks the server to place the session user in a random game and hands back the game it
        /// returns.
        /// </summary>
        public void JoinRandomGame(UnityAction<MPGameResponseVO> onComplete, UnityAction<ServiceRequest> onError)
        {
            WWWForm form = new WWWForm();

            form.AddField("session", session);

            MakeRequest("multiplayer.joinRandomGame", RequestMethod.Post, form, r =>
            {
                if (IsSuccess(r))
                {
                    var gameData = GetResponseData<MPGameResponseVO>(r, new string[] { "data" });
                    onComplete.Invoke(gameData);
                }
                else
                {
                    ErrorCodeHandler(r, onError);
                    return;
                }
            }, r =>
            {
                onError.Invoke(r);
            });
        }

        /// <summary>
        /// Creates a game against the named opponent and hands back the created game.
        /// </summary>
        public void CreateGame(string opponentUsername, UnityAction<MPGameResponseVO> onComplete, UnityAction<ServiceRequest> onError)
        {
            WWWForm form = new WWWForm();

            form.AddField("session", session);
            form.AddField("opponentUsername", opponentUsername);

            MakeRequest("multiplayer.createGame", RequestMethod.Post, form, r =>
            {
                if (IsSuccess(r))
                {
                    var gameData = GetResponseData<MPGameResponseVO>(r, new string[] { "data" });
                    onComplete.Invoke(gameData);
                }
                else
                {
                    ErrorCodeHandler(r, onError);
                    return;
                }
            }, r =>
            {
                onError.Invoke(r);
            });
        }

        /// <summary>
        /// Marks the session user as ready in the given game and hands back the game's current
        /// data.
        /// </summary>
        public void SetReadyPlayer(int gameId, UnityAction<MPGameResponseVO> onComplete, UnityAction<ServiceRequest> onError)
        {
            WWWForm form = new WWWForm();

            form.AddField("session", session);
            form.AddField("gameId", gameId);

            MakeRequest("multiplayer.setReadyPlayer", RequestMethod.Post, form, r =>
            {
                if (IsSuccess(r))
                {
                    var gameData = GetResponseData<MPGameResponseVO>(r, new string[] { "data" });
                    onComplete.Invoke(gameData);
                }
                else
                {
                    ErrorCodeHandler(r, onError);
                    return;
                }
            }, r =>
            {
                onError.Invoke(r);
            });
        }

        /// <summary>
        /// Starts the given game and hands back the game's data as the reply gives it.
        /// </summary>
        public void StartGame(int gameId, UnityAction<MPGameResponseVO> onComplete, UnityAction<ServiceRequest> onError)
        {
            WWWForm form = new WWWForm();

            form.AddField("session", session);
            form.AddField("gameId", gameId);

            MakeRequest("multiplayer.startGame", RequestMethod.Post, form, r =>
            {
                if (IsSuccess(r))
                {
                    var gameData = GetResponseData<MPGameResponseVO>(r, new string[] { "data" });
                    onComplete.Invoke(gameData);
                }
                else
                {
                    ErrorCodeHandler(r, onError);
                    return;
                }
            }, r =>
            {
                onError.Invoke(r);
            });
        }

        /// <summary>
        /// Ends the given game. PlayerModel.ReturnForcedBrand is called before the request is sent,
        /// so it runs even when the request later fails.
        /// </summary>
        public void EndGame(int gameId, UnityAction<MPGameResponseVO> onComplete, UnityAction<ServiceRequest> onError)
        {

            WWWForm form = new WWWForm();

            form.AddField("session", session);
            form.AddField("gameId", gameId);
            PlayerModel.ReturnForcedBrand();

            MakeRequest("multiplayer.endGame", RequestMethod.Post, form, r =>
            {
                if (IsSuccess(r))
                {
                    var gameData = GetResponseData<MPGameResponseVO>(r, new string[] { "data" });
                    onComplete.Invoke(gameData);
                }
                else
                {
                    ErrorCodeHandler(r, onError);
                    return;
                }
            }, r =>
            {
                onError.Invoke(r);
            });
        }

        /// <summary>
        /// Reads the current data of one game by id.
        /// </summary>
        public void GetGameData(int gameId, UnityAction<MPGameResponseVO> onComplete, UnityAction<ServiceRequest> onError)
        {
            WWWForm form = new WWWForm();

            form.AddField("session", session);
            form.AddField("gameId", gameId);

            MakeRequest("multiplayer.getGameData", RequestMethod.Post, form, r =>
            {
                if (IsSuccess(r))
                {
                    var gameData = GetResponseData<MPGameResponseVO>(r, new string[] { "data" });
                    onComplete.Invoke(gameData);
                }
                else
                {
                    ErrorCodeHandler(r, onError);
                    return;
                }
            }, r =>
            {
                onError.Invoke(r);
            });
        }

        /// <summary>
        /// Uploads a game's data as one JSON string, made by JsonUtility.ToJson, so only fields
        /// JsonUtility serializes reach the server. The reply is parsed into the same game response
        /// type as the other multiplayer calls.
        /// </summary>
        public void SetGameData(int gameId, MPGameDataVO gameData, UnityAction<MPGameResponseVO> onComplete, UnityAction<ServiceRequest> onError)
        {

            string gameDataString = JsonUtility.ToJson(gameData);

            WWWForm form = new WWWForm();

            form.AddField("session", session);
            form.AddField("gameId", gameId);
            form.AddField("gameData", gameDataString);

            MakeRequest("multiplayer.setGameData", RequestMethod.Post, form, r =>
            {
                if (IsSuccess(r))
                {
                    var gameDataReponse = GetResponseData<MPGameResponseVO>(r, new string[] { "data" });
                    onComplete.Invoke(gameDataReponse);
                }
                else
                {
                    ErrorCodeHandler(r, onError);
                    return;
                }
            }, r =>
            {
                onError.Invoke(r);
            });
        }


        #endregion




        #region  events
        /// <summary>
        /// Empty request handlers. OnError and OnComplete are what HealthEchoVars passes to
        /// MakeRequest, which is why that call's reply goes nowhere past the request itself.
        /// </summary>
        private void OnError(ServiceRequest r)
        {

        }

        private void OnProgress(ServiceRequest r)
        {

        }

        private void OnComplete(ServiceRequest r)
        {

        }

        private void OnStatusChange(ServiceRequest r)
        {

        }
        #endregion

        #region helper functions
        /// <summary>
        /// Single path by which every call reaches the server. It fills a ServiceRequest with the
        /// base URL from ServiceModel, the method, the endpoint name and the form, which may be
        /// null as in HealthCheck, attaches the two callbacks and hands it to the inherited Call.
        /// </summary>
        private void MakeRequest(string endPoint, RequestMethod requestMethod, WWWForm form, UnityAction<ServiceRequest> complete, UnityAction<ServiceRequest> error)
        {
            ServiceRequest r = new ServiceRequest();

            r.url = ServiceModel.Instance.url;
            r.requestMethod = requestMethod;
            r.endPoint = endPoint;

            r.data = form;

            // error and complete are separate events on the request; the wrappers rely on the
            // transport-failure callback and the reply callback never both doing the work, since
            // each wrapper puts its handling in only one of them.
            r.error.AddListenerOnce(error);
            r.complete.AddListenerOnce(complete);
            // Debug is forced on for every request, whatever the service's own setting.
            r.debug = true;

            Call(r);
        }

        /// <summary>
        /// Decides whether a reply counts as success and logs it either way, green for success and
        /// red for failure, with the endpoint name in front. Both branches return the same parsed
        /// flag, so the branches differ only in what they log.
        /// </summary>
        private bool IsSuccess(ServiceRequest r)
        {
            // A reply without a "success" member reads as false, so it takes the failure path. The
            // reply text is logged in both cases, with a session token masked as at login.
            bool success = JSON.Parse(r.www.text)["success"].AsBool;
            string token = GetResponseVar(r, new string[] { "data", "session" });
            string text = string.IsNullOrEmpty(token) ? r.www.text : r.www.text.Replace(token, "********");

            if (success)
            {
                ServiceLog("Service Request Valid", r.endPoint + " : " + text, Color.green);
                return success;
            }
            else
            {
                ServiceLog("Service Request Invalid", r.endPoint + " : " + text, Color.red);
                return success;
            }
        }

        /// <summary>
        /// Follows dataPath down the parsed reply one key at a time and deserializes the node
        /// reached into T with JsonUtility. For a reply {"success":true,"data":{"user":{...}}} and
        /// the path {"data"}, T is filled from {"user":{...}}.
        /// </summary>
        private T GetResponseData<T>(ServiceRequest r, string[] dataPath)
        {
            JSONNode node = JSON.Parse(r.www.text);
            foreach (string p in dataPath)
            {
                node = node[p];
            }

            // The node is turned back into JSON text because JsonUtility only reads strings; the
            // fields of T are matched to that text by name.
            T data = JsonUtility.FromJson<T>(node.ToString());

            return data;
        }

        /// <summary>
        /// Follows dataPath like GetResponseData but returns the node's plain string value through
        /// SimpleJSON's implicit conversion. The path {"data","session"} gives the token text
        /// alone, and {"code"} gives the error code read by ErrorCodeHandler.
        /// </summary>
        private string GetResponseVar(ServiceRequest r, string[] dataPath)
        {
            JSONNode node = JSON.Parse(r.www.text);
            foreach (string p in dataPath)
            {
                node = node[p];
            }

            string data = node;

            return data;
        }

        /// <summary>
        /// Returns one top-level member of a JSON string as the text ToString gives it, not as its
        /// plain value. HealthCheck calls it twice, first to get the "data" object as text and then
        /// to read members out of that text.
        /// </summary>
        private string GetJsonObject(string json, string var)
        {
            string result = JSON.Parse(json)[var].ToString();
            return result;
        }

        #endregion
    }
}
