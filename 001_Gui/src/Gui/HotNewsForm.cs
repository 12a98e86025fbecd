/*
 * Shows a news dialog for a hero that appears once per news item. Show stores the hero id and
 * subscribes _OnServerTime to the server time event. On each tick where the gating conditions
 * hold, an item is picked into static state, and the dialog is spawned unless the hero already
 * dismissed that item; the subscription is then dropped. The form builds its layout from the
 * picked item's proto name and destroys itself if that fails. Closing it with the box checked
 * records the item's start date in PlayerPrefs.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Common;
using Logic;

namespace Gui
{
	public class HotNewsForm : DialogForm
	{
		[BindWidget("button_close")]
		private ButtonWidget _closeBtn = null;
		
		[BindWidget("button_checkbox")]
		private CheckBoxWidget _checkBox = null;
		
		/// <summary>
		/// Set from ApplyProto in _ConstructHierarchy; it stays false when no item was picked, and
		/// then _OnConstructed destroys the form.
		/// </summary>
		private bool IsConstructedSuccessfully = false;
		
		private const string HOTNEWS = "hotnews";
		
		public class HotNewsData
		{
			public HotNewsData (string proto, double date)
			{
				ProtoName = proto;
				StartDate = date;
			}
		
			public string ProtoName
			{
				get;
				private set;
			}
				
			public double StartDate
			{
				get;
				private set;
			}
		}
		
		/// <summary>
		/// Static, so it outlives the form; once set, it is kept across ticks until clear() resets
		/// it.
		/// </summary>
		static HotNewsData _hotNewsCurrentData = null;
		static private List<HotNewsData> _news = new List<HotNewsData>();
		static private int _heroId = 0;

		public HotNewsForm() : base()
		{}
		
		protected override void _ConstructHierarchy()
		{
			base._ConstructHierarchy();

			if (_hotNewsCurrentData != null)
				IsConstructedSuccessfully = ApplyProto(_hotNewsCurrentData.ProtoName);
		}
		
		protected override void _OnConstructed()
		{
			base._OnConstructed();

			if(IsConstructedSuccessfully) {
				if (_closeBtn!=null)
					_closeBtn.pressed += _OnCloseButton;
				if (_checkBox!=null)
					_checkBox.SetStatus(CheckBoxWidget.Status.Checked);
			} else {
				Destroy ();
			}
		}

		public static void clear()
		{
			_hotNewsCurrentData = null;
			_news.Clear();
			_heroId = 0;
		}
		
		void _OnCloseButton(ButtonWidget btn)
		{
			_close();
		}
		
		protected override void OnEscape()
		{
			_close();
		}
		
		void _close()
		{
			if (_checkBox != null && _checkBox.GetStatus()==CheckBoxWidget.Status.Checked )
			{
				// The key is the prefix plus the hero id, so hero 42 gives "hotnews42". The
				// checkbox starts checked, so a plain close stores the date, which suppresses any
				// item whose start date is not later.
				PlayerPrefs.SetString(HOTNEWS+_heroId, _hotNewsCurrentData.StartDate.ToString());
				PlayerPrefs.Save();
			}
			Destroy();
		}
		
		public static void AddNews(string proto, DateTime date)
		{
			AddNews(new HotNewsData(proto, LogicSession.DateTimeToUnixTime(date)));
		}
		
		public static void AddNews(string proto, double date)
		{
			AddNews(new HotNewsData(proto, date));
		}
		
		public static void AddNews(HotNewsData data)
		{
			_news.Add(data);
			// Keeps _news newest first: adding start dates 100, 300 and 200 gives 300, 200, 100.
			_news.Sort((left,right) =>
				{
					if (left.StartDate < right.StartDate)
						return 1;
					else if (left.StartDate > right.StartDate)
						return -1;
					return 0;
				});
		}
		
		public static void Show(int heroId)
		{
			_heroId = heroId;
			
			LogicSession.serverTimeEvent += _OnServerTime;
		}
		
		public static void StopSession()
		{
			LogicSession.serverTimeEvent -= _OnServerTime;
		}
		
		static private void _OnServerTime(DateTime time)
		{
			if (TutorialForm.isMainTutorialFinished && GameData.hero.lvl >= HeroData.MIN_HOT_NEWS_LEVEL && GameData.PromoEventList.Value != null && GameData.specialOffers != null && GameData.isTotesInited)
			{
				// Picking order: first a promo event with a hot news type whose ranges are null or
				// cover the hero level, then the current tote's hn, then the newest queued item
				// that has already started.
				if (_hotNewsCurrentData == null)
				{
					foreach(PromoEventData promo in GameData.PromoEventList.Value)
					{
						if (string.IsNullOrEmpty(promo.hotNewsType))
							continue;
						if(promo.ranges == null || promo.findRangeByLevel(GameData.hero.lvl) != null)
						{
							_hotNewsCurrentData = new HotNewsData(promo.hotNewsType, promo.start);
							break;
						}
					}
				}
				
				if (_hotNewsCurrentData == null && GameData.getCurrentTote() != null && !string.IsNullOrEmpty(GameData.getCurrentTote().hn))
				{
					_hotNewsCurrentData = new HotNewsData(GameData.getCurrentTote().hn, GameData.getCurrentTote().bt);
				}
				
				if (_hotNewsCurrentData == null)
				{
					double serverTime = LogicSession.DateTimeToUnixTime(time);
					foreach(HotNewsData data in _news)
					{
						// With the list at 300, 200, 100 and a server time of 250, 300 is skipped
						// and 200 is picked.
						if (serverTime < data.StartDate)
							continue;
						_hotNewsCurrentData = data;
						break;
					}
				}
				
				if(_hotNewsCurrentData != null)
				{
					bool isSpecialOfferSpawned = false;
					string date = PlayerPrefs.GetString(HOTNEWS+_heroId, string.Empty);
					double dateStamp;
					bool result = double.TryParse(date, out dateStamp);
					// The dialog is shown when nothing is stored, when the stored text doesn't
					// parse, or when the stored date is older than this item's start.
					if (!result || dateStamp < _hotNewsCurrentData.StartDate)
					{
						// Spawns only over the HUD, and not over a quest dialog or level-up form;
						// otherwise the subscription stays and the next tick retries.
						if (Form.IsAny(delegate(Form form) { return form is Hud.HudForm ;}))
						{
							if (!Form.IsAny(delegate(Form form) { return form is TaskQuests.QuestDialogForm ;}))
							{
								if (!Form.IsAny(delegate(Form form) { return form is LevelUpForm ;}))
								{
									HotNewsForm form = Widget.Spawn<HotNewsForm>();
									SpecialOfferWidget specialOffer = null;
									
									foreach(SpecialOfferData data in GameData.specialOffers)
									{
										if (data.CheckAvailability() && !string.IsNullOrEmpty(data.hotNewsIconUrl))
										{
											specialOffer = Widget.Spawn<SpecialOfferWidget>();
											specialOffer.Init(data);
											specialOffer.AttachTo(form);
											isSpecialOfferSpawned = true;
											break;
										}
									}
									
									// Only one side widget is attached: the first available
									// special offer with an icon, otherwise the tote widget, whose
									// button also closes this form.
									if (!isSpecialOfferSpawned && GameData.getCurrentTote() != null)
									{
										TotalizatorWidget tote = Widget.Spawn<TotalizatorWidget>();
										tote.AttachTo(form);
										tote.ButtonPressedSubscribe(_form =>
										{
											form._close();
										});
									}
									
									// Unsubscribing here keeps later ticks from spawning a second
									// dialog; Show must be called again to show another.
									StopSession();
								}
							}
						}
					}
				}
			}
		}
	}
}
