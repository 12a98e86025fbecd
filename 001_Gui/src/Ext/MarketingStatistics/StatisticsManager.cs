/*
 * Collects marketing statistics events in a static queue and posts them as JSON to every
 * configured server, and manages a promotional banner and a one-time conversion ping. A single
 * MonoBehaviour instance must exist, because every network call runs as a coroutine on it.
 * Initialize reads keys, limits and servers from the game config, signs each server address with a
 * query string and MD5 sig, and hooks a once-per-second session tick. Each tick flushes the queue
 * when the flush interval has passed and, if a banner server is known, fetches banner info and its
 * image. Queue access is serialized between coroutines through the _isSending flag and
 * SyncSending.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Security.Cryptography;

using UnityEngine;
using Common.Logger;
using Common;
using Logic;

namespace Ext.MarketingStatistics
{
	public class StatisticsManager: MonoBehaviour
	{
		#region logging
		protected static Logger _log = Logger.Get(typeof(StatisticsManager));
		#endregion logging
		
		public delegate void SendStatisticsCallback(string url, string result, string error);

		#region servers
		/// <summary>
		/// Starts as bare endpoint addresses; ConvertServerAddressesToURL rewrites entries in place
		/// into full signed URLs, so each entry must be converted exactly once.
		/// </summary>
		protected static List<string> _targetServers = new List<string> {"http://203.0.113.50:3000/api/events"};
		protected static string _debugServer = "http://203.0.113.50:3000/api/events";
		/// <summary>
		/// A read-only wrapper over the live list, so it shows later additions and rewrites too.
		/// </summary>
		public static readonly ReadOnlyCollection<string> TargetServers = new ReadOnlyCollection<string>(_targetServers);

		/// <summary>
		/// Stays null until SendConversionPing builds it; banner fetching in onOneSecondPassed only
		/// runs while it is non-empty.
		/// </summary>
		protected static string _bannerServer = null;
		#endregion servers

		/// <summary>
		/// Every static method that starts a coroutine dereferences this, so nothing can be sent
		/// before an instance has been constructed.
		/// </summary>
		protected static MonoBehaviour _worker = null;
				
		public StatisticsManager()
		{
			_worker = this;
		}

		/// <summary>
		/// ApplicationKey holds a test value until Initialize replaces it from config.
		/// </summary>
		static StatisticsManager()
		{
			ApplicationKey = "TestApplicationKey";
			_log.isSilent = true;
		}
		
		public static string ApplicationKey { get; protected set; }
		public static string ApplicationSecret { get; protected set; }

		public static string AppleAdvertId { get; protected set; }
		public static string AppleVendorId { get; protected set; }
		public static string AndroidId { get; protected set; }
		public static string ShareUrlFormat { get; protected set; }
		
		public static bool IsInitialized { get { return _isInitialized; } }
		static protected bool _isInitialized = false;
		/// <summary>
		/// Sent with every POST in SendRawData.
		/// </summary>
		static protected readonly Dictionary<string, string> _customHeaders = new Dictionary<string, string>()
		{
			{"Content-Type", "application/json"},
		};

		static protected List<StatEvent> _eventsQueue = new List<StatEvent>();
		/// <summary>
		/// Flush threshold: once the queue reaches this many events it is sent even without an
		/// explicit flush.
		/// </summary>
		static protected int _eventsQueue_MaxSize = 100;
		/// <summary>
		/// Upper bound on the queue when failed batches are put back in front of it.
		/// </summary>
		static protected int _eventsQueue_ErrorMaxSize = 1000;
		/// <summary>
		/// Used both as the flush interval and as the wait limit in SyncSending, in milliseconds
		/// once Initialize multiplies the config value by 1000.
		/// </summary>
		static protected int _eventsQueue_Timer = 10000;
		/// <summary>
		/// Cooperative lock between coroutines that touch _eventsQueue; set after SyncSending
		/// returns and cleared when the queue work is done.
		/// </summary>
		static protected bool _isSending = false;

		public static bool ShouldValidateEvents = false;
		public static bool IsValidationVerbose = true;
		public static bool ShouldSendInvalidEvents = true;

		public static long SessionStartedTime { get; protected set;}

		static protected long _lastSendingTime = 0L;

		#region web interactions

		/// <summary>
		/// Converts only the new entry, using the key, secret and device ids that are current at
		/// call time.
		/// </summary>
		public static void AddServer(string server)
		{
			_targetServers.Add(server);
			ConvertServerAddressesToURL(_targetServers.Count-1);
		}

		/// <summary>
		/// Order matters: key, secret and device ids must be set before
		/// ConvertServerAddressesToURL(-1) reads them, and _isInitialized is set only afterwards,
		/// so SendEvent calls made earlier are silently dropped.
		/// </summary>
		public static void Initialize(string appleAdvertId, string appleVendorId, string androidId)
		{
			ApplicationKey = GameCore.Instance.GameConfig.StatisticsApplicationKey;
			ApplicationSecret = GameCore.Instance.GameConfig.StatisticsApplicationSecret;

			// Config values override the defaults only when positive; for example a flush timer of
			// 30 becomes 30000.
			_eventsQueue_MaxSize = GameCore.Instance.GameConfig.StatisticsQueueSize > 0? GameCore.Instance.GameConfig.StatisticsQueueSize : _eventsQueue_MaxSize;
			_eventsQueue_Timer = GameCore.Instance.GameConfig.StatisticsFlushTimer > 0? GameCore.Instance.GameConfig.StatisticsFlushTimer * 1000 : _eventsQueue_Timer;

			// An empty server list in config keeps the built-in default.
			if(GameCore.Instance.GameConfig.StatisticsServers.Count > 0)
			{
				_targetServers.Clear();
				_targetServers.AddRange(GameCore.Instance.GameConfig.StatisticsServers);
			}

			Banner = GameSettings.GetBanner();

			InitStatisticTimer();

			AppleAdvertId = appleAdvertId;
			AppleVendorId = appleVendorId;
			AndroidId = androidId;

			// Passing -1 signs every target server and also _bannerServer.
			ConvertServerAddressesToURL(-1);
			_isInitialized = true;

			ShareUrlFormat = GameCore.Instance.GameConfig.StatisticsShareUrlFormat;
		}

		/// <summary>
		/// Each call adds another handler, so it should be paired with ClearStatisticTimer.
		/// </summary>
		public static void InitStatisticTimer()
		{
			_lastSendingTime = GameData.session.serverTimeL;
			SessionStartedTime = _lastSendingTime / 1000;
			GameData.session.oneSecondPassed += onOneSecondPassed;
		}

		public static void ClearStatisticTimer()
		{
			GameData.session.oneSecondPassed -= onOneSecondPassed;
		}

		/// <summary>
		/// Appends app_id, the device id pair and sig to an address; sig is the MD5 of
		/// "secret;key[;id;type...];secret", e.g. with an advertising id A and vendor id V it
		/// hashes "secret;key;A;idfa;V;idfv;secret".
		/// </summary>
		protected static void ConvertServerAddressesToURL(int index)
		{
			Func<string, string> get = (string addr) => {
				addr += "?app_id=" + WWW.EscapeURL(ApplicationKey);
				var sig_arg = String.Format("{0};{1}", ApplicationSecret, ApplicationKey);

				// The advertising id takes precedence; the Android id is only used when it is
				// empty.
				if(!String.IsNullOrEmpty(AppleAdvertId))
				{
					addr += "&d_eid_type=idfa&d_eid=" + WWW.EscapeURL(AppleAdvertId);
					sig_arg = String.Format("{0};{1};{2}", sig_arg, AppleAdvertId, "idfa");
				}
				else if(!String.IsNullOrEmpty(AndroidId))
				{
					addr += "&d_eid_type=android_id&d_eid=" + WWW.EscapeURL(AndroidId);
					sig_arg = String.Format("{0};{1};{2}", sig_arg, AndroidId, "android_id");
				}
				else
				{
				}

				if(!String.IsNullOrEmpty(AppleVendorId))
				{
					addr += "&idfv=" + WWW.EscapeURL(AppleVendorId);
					sig_arg = String.Format("{0};{1};{2}", sig_arg, AppleVendorId, "idfv");
				}

				sig_arg += ";" + ApplicationSecret;
				string sig = _MD5(sig_arg);
				addr += "&sig=" + sig;

				return addr;
			};

			// A negative index converts all servers, an index inside the list converts just that
			// entry, and anything larger does nothing.
			if(index < 0)
			{
				for(int i = 0; i < _targetServers.Count; ++i)
				{
					_targetServers[i] = get(_targetServers[i]);
				}
				_bannerServer = get(_bannerServer);
			}
			else if(index < _targetServers.Count)
			{
				_targetServers[index] = get(_targetServers[index]);
			}
			else
			{
			}
		}

		/// <summary>
		/// All servers share the same events list instance.
		/// </summary>
		protected static void SendRawDataToAllServers(List<StatEvent> events)
		{
			foreach(var server in _targetServers)
			{
				_worker.StartCoroutine(SendRawData(server, events));
			}
		}

		protected static IEnumerator SendRawData(string url, List<StatEvent> events)
		{
			return SendRawData(url, events, false);
		}

		/// <summary>
		/// Debug sends skip requeueing on failure, so a failed debug event is lost.
		/// </summary>
		protected static IEnumerator SendRawData(string url, List<StatEvent> events, bool isDebug)
		{
			if(events == null || events.Count == 0)
			{
				yield break;
			}
			
			string data = null;

			// A single event is posted as its own JSON object; several are wrapped as
			// {"batch":[...]}.
			if(events.Count == 1)
			{
				data = events[0].GetJson().ToJson();
			}
			else
			{
				Logic.JsonObject res = new Logic.JsonObject();
				Logic.JsonArray batch = new Logic.JsonArray();

				events.ForEach(evt => { batch.Add(evt.GetJson()); });

				res.Add("batch", batch);
				data = res.ToJson();
			}

			WWW w = new WWW(url, Encoding.UTF8.GetBytes(data), _customHeaders);
			yield return w;
			var response_header = String.Empty;
			if(w.responseHeaders != null && w.responseHeaders.Count > 0)
			{
				response_header = w.responseHeaders.Aggregate("[", (res, x) => res += x.Key + ":" + x.Value + ",");
				response_header = response_header.TrimEnd(',') + "]";
			}

			// Every event in the batch gets its callback with this server's url, body and error,
			// whether or not the request failed.
			events.ForEach(evt => { if(evt.ResponseCallback != null) evt.ResponseCallback(url, w.text, w.error); });

			if(!String.IsNullOrEmpty(w.error))
			{
				// Errors starting with "400 Bad Request" drop the batch instead of requeueing it.
				if(w.error.StartsWith("400 Bad Request"))
				{
				}
				else if(!isDebug)
				{

					// Waits for the queue lock before putting failed events back at the front of
					// the queue.
					yield return _worker.StartCoroutine(SyncSending());
					_isSending = true;
	
					// Example: 995 queued plus 10 failed with a limit of 1000 gives min(5, 995) =
					// 5, so the five oldest queued events are removed and the result is exactly
					// 1000.
					if(_eventsQueue.Count + events.Count > _eventsQueue_ErrorMaxSize)
					{
						int count = Mathf.Min(_eventsQueue.Count + events.Count - _eventsQueue_ErrorMaxSize, _eventsQueue.Count);
						_eventsQueue.RemoveRange(0, count);
					}
	
					_eventsQueue.InsertRange(0, events.Take(_eventsQueue_ErrorMaxSize));
	
					_isSending = false;
				}
			}
						
			events.Clear();
		}


		/// <summary>
		/// Every value is wrapped as a string key before the event is built; a null or empty list
		/// gives an event with no keys.
		/// </summary>
		public static void SendDebugEvent(string eventName, IList<PostParamPair> values)
		{
			List<StatEvent.EventKey> keys = null;

			if(values != null && values.Count > 0)
			{
				keys = new List<StatEvent.EventKey>();
				
				foreach(var pair in values)
				{
					var key = new StatEvent.EventKey(pair.key, typeof(string), false);
					key.SetData(pair.value);
				
					keys.Add(key);
				}
			}

			StatEvent evt = new StatEvent(eventName, keys);
			SendDebugEvent(evt);
		}

		/// <summary>
		/// Sent straight to the debug server, bypassing the queue and the initialization check.
		/// </summary>
		public static void SendDebugEvent(StatEvent debugEvt)
		{
			_worker.StartCoroutine(SendRawData(_debugServer, new List<StatEvent>{debugEvt}, true));
		}

		public static void SendEvent(StatEvent evt)
		{
			SendEvent(evt, null);
		}

		public static void SendEvent(StatEvent evt, SendStatisticsCallback callback)
		{
			SendEvent(evt, callback, false);
		}

		/// <summary>
		/// Passing a null event with flush true only forces the current queue out, which is how
		/// onOneSecondPassed uses it.
		/// </summary>
		public static void SendEvent(StatEvent evt, SendStatisticsCallback callback, bool flush)
		{
			if(_isInitialized)
			{
				_worker.StartCoroutine(_SendEventCoroutine(evt, callback, flush));
			}
		}

		/// <summary>
		/// Remembers the last session-start event so its meta properties can be applied to later
		/// events and so it can be sent again.
		/// </summary>
		static protected SessionStarted_Event _backupedStartedEvent = null;
		/// <summary>
		/// Sends a copy built from the stored event; does nothing if no session start has been
		/// queued yet.
		/// </summary>
		public static void ResendSessionStarted()
		{
			if(_backupedStartedEvent != null)
			{
				SendEvent(new SessionStarted_Event(_backupedStartedEvent));
			}
			else
			{
			}
		}

		protected static IEnumerator _SendEventCoroutine(StatEvent evt, SendStatisticsCallback callback,  bool flush)
		{
			if(!_isInitialized)
			{
				var msg = string.Format("StatisticsManager._SendEventCoroutine: component is not initialized");
				throw new System.InvalidOperationException(msg);
			}
			yield return _worker.StartCoroutine(SyncSending());
			_isSending = true;

			if(evt != null)
			{
				bool addEvent = true;
				// An event is dropped only when validation is enabled, it fails, and sending
				// invalid events is disabled.
				if(ShouldValidateEvents && !evt.Validate(IsValidationVerbose) && !ShouldSendInvalidEvents)
				{
					addEvent = false;
				}
				
				if(addEvent)
				{
					if(callback != null)
					{
						evt.ResponseCallback = callback;
					}

					_eventsQueue.Add(evt);

					// Session start and end always force a flush so they leave right away.
					if(evt is SessionStarted_Event)
					{
						_backupedStartedEvent = evt as SessionStarted_Event;
						
						flush = true;
						SessionStartedTime = evt.TimeStamp;
					}
					else if(evt is SessionEnded_Event)
					{
						flush = true;
					}

					// Events queued after a session start receive its meta properties.
					if(_backupedStartedEvent != null && _backupedStartedEvent.MetaProperties != null)
					{
						evt.EnsureMetaProperties_CollectionInitialized(_backupedStartedEvent.MetaProperties);
					}
				}
			}

			if(_eventsQueue.Count > 0)
			{
				if(_eventsQueue.Count >= _eventsQueue_MaxSize || flush)
				{
					// The queue is swapped for a fresh list before sending, so events added while
					// requests are in flight go to the new list.
					var events = _eventsQueue;
					_eventsQueue = new List<StatEvent>();

					SendRawDataToAllServers(events);
				}
			}

			_isSending = false;
		}

		/// <summary>
		/// Polls every 0.1 s until the lock is free and throws TimeoutException once the wait
		/// reaches _eventsQueue_Timer.
		/// </summary>
		public static IEnumerator SyncSending()
		{
			if(_isSending)
			{
				var startWaiting = GameData.session.serverTimeL;

				while(_isSending)
				{
					if(GameData.session.serverTimeL - startWaiting >= _eventsQueue_Timer)
					{
						var msg = string.Format("StatisticsManager.SyncSending: deadlock on adding StatEvents to queue");
						throw new System.TimeoutException(msg);
					}

					yield return new WaitForSeconds(0.1f);
				}
			}
		}

		static protected void _updateBannerInfo()
		{
			_worker.StartCoroutine(_updateBannerInfoCoroutine());
		}

		static protected bool _isDownloadingBanner = false;

		/// <summary>
		/// On a network error Banner is left as it was so the tick retries; an empty body stores an
		/// empty BannerInfo so the tick stops fetching info.
		/// </summary>
		static protected IEnumerator _updateBannerInfoCoroutine()
		{
			if(_isDownloadingBanner)
				yield break;
			
			_isDownloadingBanner = true;

			var w = new WWW(_bannerServer);
			yield return w;

			if(!String.IsNullOrEmpty(w.error))
			{
				_isDownloadingBanner = false;
				yield break;
			}

			if(String.IsNullOrEmpty(w.text))
			{
				_isDownloadingBanner = false;
				Banner = new BannerInfo(null, null, null, null, true);
				yield break;
			}

			// The flag has to be cleared before starting _downloadBannerImage, because that
			// coroutine exits immediately while it is set.
			_isDownloadingBanner = false;
			
			yield return _worker.StartCoroutine(_downloadBannerImage(w.text));
		}

		/// <summary>
		/// A null jsonData skips parsing and retries the image of the existing Banner, for example
		/// one restored by GameSettings.GetBanner.
		/// </summary>
		static protected IEnumerator _downloadBannerImage(string jsonData)
		{
			if(_isDownloadingBanner)
				yield break;

			_isDownloadingBanner = true;

			if(!String.IsNullOrEmpty(jsonData))
			{
				try
				{
					// Parse errors are swallowed and leave the previous Banner in place.
					var data = LitJson.JsonMapper.ToObject(jsonData);
					if(data != null)
					{
						var format = (data.Contains("format"))? data["format"].GetString() : null;
						var banner_url = (data.Contains("image_url"))? data["image_url"].GetString() : null;
						var landing_url = (data.Contains("landing_url"))? data["landing_url"].GetString() : null;
						var store_url = (data.Contains("store_url"))? data["store_url"].GetString() : null;
						
						Banner = new BannerInfo(landing_url, store_url, banner_url, format);
						GameSettings.SetBanner(Banner);
					}
				}
				catch(Exception ex)
				{

				}
			}

			if(Banner != null)
			{
				if(!String.IsNullOrEmpty(Banner.ImageUrl))
				{
					var www = new WWW(Banner.ImageUrl);
					yield return www;
					
					// On a download error the stored banner is deleted, but Banner is not marked
					// downloaded, so the next tick tries again.
					if(!String.IsNullOrEmpty(www.error))
					{
						_isDownloadingBanner = false;
						GameSettings.DeleteBanner();
						yield break;
					}
					
					if(www.isDone)
					{
						// The 4x4 texture is only a container; LoadImageIntoTexture resizes it to
						// the downloaded image.
						var tex = new Texture2D(4, 4, TextureFormat.RGBA32, false, false);
						www.LoadImageIntoTexture(tex);
						www.Dispose();
						
						Banner.SetBannerTexture(tex);
					}
					else
					{
						// Marks the banner as handled without a texture, so BannerForm will not
						// show it.
						Banner.SetDownloaded(true);
						GameSettings.DeleteBanner();
					}
				}
				else
				{
					Banner.SetDownloaded(true);
					GameSettings.DeleteBanner();
				}
			}

			_isDownloadingBanner = false;
		}

		public static BannerInfo Banner { get; protected set;}
		#endregion web interactions

		#region callbacks
		
		/// <summary>
		/// Runs once per session second, but does its work only after _eventsQueue_Timer has passed
		/// since the last flush.
		/// </summary>
		static protected void onOneSecondPassed()
		{
			if(_lastSendingTime + _eventsQueue_Timer < GameData.session.serverTimeL)
			{
				_lastSendingTime = GameData.session.serverTimeL;
				SendEvent(null, null, true);

				// Skipped while a banner download is already running.
				if(!String.IsNullOrEmpty(_bannerServer) && !_isDownloadingBanner)
				{
					if(Banner == null)
					{
						_updateBannerInfo();
					}
					else if(!Banner.wasDownloaded)
					{
						_worker.StartCoroutine(_downloadBannerImage(null));
					}
				}
			}
		}

		#endregion callbacks

		/// <summary>
		/// Formats each hash byte as two lowercase hex digits, e.g. 10 becomes "0a", giving 32
		/// characters for the 16-byte digest.
		/// </summary>
		protected static string _MD5(string strToEncrypt)
		{
		    System.Text.UTF8Encoding ue = new System.Text.UTF8Encoding();
		    byte[] bytes = ue.GetBytes(strToEncrypt);
		    MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
		    byte[] hashBytes = md5.ComputeHash(bytes);
		    string hashString = "";
		    for (int i = 0; i < hashBytes.Length; i++)
		    {
		        hashString += System.Convert.ToString(hashBytes[i], 16).PadLeft(2, '0');
		    }
		    return hashString.PadLeft(32, '0');
		}

		/// <summary>
		/// Fills ShareUrlFormat with {0} the MD5 of the bundle name plus device id, {1} the
		/// lower-cased social network id, and {2} gamePoint; returns null when no format is
		/// configured.
		/// </summary>
		public static string GetSharingUrl(string gamePoint)
		{
			if(!String.IsNullOrEmpty(ShareUrlFormat))
			{
				var app_bundle_name = "com.example.stars";
				var snid = GameCore.MainSocialApi.snID.ToString().ToLower();
				
				// The advertising id is preferred over the Android id when both exist.
				string uid = AndroidId;
				if(!String.IsNullOrEmpty(AppleAdvertId))
				{
					uid = AppleAdvertId;
				}
				
				return String.Format(ShareUrlFormat, _MD5(app_bundle_name + uid), snid, gamePoint);
			}
			return null;
		}

		/// <summary>
		/// Any network other than Facebook or Google+ maps to null.
		/// </summary>
		public static string GetSocialNetworkType(SocialApi.SocialID snID)
		{
			switch(snID)
			{
				case SocialApi.SocialID.Facebook:
					return "facebook";
				case SocialApi.SocialID.GooglePlus:
					return "google";
				default:
					return null;
			}
		}

		/// <summary>
		/// Runs only when conversion key, secret and server are configured and no ping has
		/// succeeded yet; it also builds _bannerServer from the same arguments.
		/// </summary>
		public static void SendConversionPing(string app_bundle_name, string app_v, string idfa, string idfv, string device,
		                                      string os, string os_v, string lang, string os_lat, string carrier, string net,
		                                      string googleReferrer)
		{
			if(!String.IsNullOrEmpty(GameCore.Instance.GameConfig.ConversionApplicationKey) &&
			   !String.IsNullOrEmpty(GameCore.Instance.GameConfig.ConversionApplicationSecret) &&
			   !String.IsNullOrEmpty(GameCore.Instance.GameConfig.ConversionServer) && !GameSettings.IsConverstionPingSent())
			{
				// On Android both id slots are labelled android_id; elsewhere they are idfa and
				// idfv.
				var d_eid_type_1 = String.Equals(os, "android", StringComparison.InvariantCultureIgnoreCase) ? "android_id" : "idfa";
				var d_eid_type_2 = String.Equals(os, "android", StringComparison.InvariantCultureIgnoreCase) ? "android_id" : "idfv";

				var args = new Dictionary<string, string>()
				{
					{ "app_id", GameCore.Instance.GameConfig.ConversionApplicationKey },
					{ "app_eid", app_bundle_name },
					{ "app_v", app_v },
					{ "d_eid_type1", d_eid_type_1 },
					{ "d_eid1", idfa },
					{ "d_eid_type2", d_eid_type_2 },
					{ "d_eid2", idfv },
					{ "d_model", device },
					{ "os_name", os },
					{ "os_v", os_v },
					{ "os_lang", lang },
					{ "os_lat", os_lat },
					{ "carrier", carrier },
					{ "net", net },
					{ "referrer", googleReferrer },
				};

				var hashKeys = new List<string>()
				{
					{ "app_eid" },
					{ "app_v" },
					{ "carrier" },
					{ "referrer" },
				};
				
				// Parameters go into the URL and the signature in alphabetical key order, so the
				// server can rebuild "secret;v1;v2;...;secret" the same way.
				var keys = args.Keys.OrderBy(k => k);

				var addr = new StringBuilder(GameCore.Instance.GameConfig.ConversionServer + "?");
				var sig_arg = new StringBuilder(GameCore.Instance.GameConfig.ConversionApplicationSecret + ";");

				foreach(var k in keys)
				{
					addr.AppendFormat("{0}={1}&", k, WWW.EscapeURL(args[k]));
					sig_arg.AppendFormat("{0};", args[k]);
				}

				sig_arg.Append(GameCore.Instance.GameConfig.ConversionApplicationSecret);

				string sig = _MD5(sig_arg.ToString());
				addr.AppendFormat("sig={0}", sig);
				_worker.StartCoroutine(_sendConversionPing(addr.ToString()));

				// The banner URL reuses the arguments minus app_eid, app_v, carrier and referrer,
				// and carries no sig.
				var addr_2 = new StringBuilder(GameCore.Instance.GameConfig.StatisticsBannerServer + "?");
				hashKeys.ForEach(key => args.Remove(key));

				foreach(var k in args)
				{
					addr_2.AppendFormat("{0}={1}&", k.Key, WWW.EscapeURL(k.Value));
				}

				// Drops the trailing '&' left by the loop.
				_bannerServer = addr_2.ToString(0, addr_2.Length - 1);
			}
		}

		/// <summary>
		/// Only a request without an error records the ping as sent, so a failed ping is tried
		/// again on a later call.
		/// </summary>
		protected static IEnumerator _sendConversionPing(string address)
		{
			if(String.IsNullOrEmpty(address))
				yield break;

			var w = new WWW(address);
			yield return w;

			if(String.IsNullOrEmpty(w.error))
			{
				GameSettings.SetConversionPingSent();
			}
		}
	}
}
