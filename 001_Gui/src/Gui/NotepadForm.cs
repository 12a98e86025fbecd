/*
 * Drives a notepad window whose tabs list mail, friends, enemies, a blacklist and news, seven rows
 * per page. Choosing a tab or page calls _initPage, which either sends a paged server query for
 * mail, friends or enemies or builds news and blacklist rows from local data. The public initMail,
 * initFriends and initEnemies methods fill a reused pool of item widgets from a list. They then
 * ask the server for online statuses or attack times, and parseStatuses routes those replies by
 * their request tag. The current tab and per-tab page numbers are static, so a newly spawned form
 * reopens where the last one stopped.
 */
using System.Collections.Generic;

using UnityEngine;

using Chat;

using Common;
using static GameCore;

using Logic;
using Logic.ProtocolModels;

using Audio;

namespace Gui
{
	public class NotepadForm : MainForm
	{
		/// <summary>
		/// Request tags sent with the status queries and matched again in parseStatuses to tell the
		/// replies apart.
		/// </summary>
		public const string ENEMIES_REQ = "enm";
		public const string FRIENDS_REQ = "frnd";

		[BindWidget("button_tabs")]
		private ButtonGroupWidget _tabs;

		[BindWidget("pages")]
		private PagesWidget _pagesWidget;

		[BindWidget("button_mail_create")]
		private ButtonWidget _btnCreateMail;

		[BindWidget("switch_state")]
		private SwitchWidget	_switchState;

		[BindWidget("area")]
		private ScrollAreaWidget _area;

		[BindWidget("scrollbar")]
		private ScrollBarWidget _scrollbar;

		[BindWidget("label_empty")]
		private TextWidget _lblListEmpty;

		[BindWidget("stack")]
		private StackWidget _stack;

		/// <summary>
		/// Scroll movement from the area is added up here and applied to the stack's Y position in
		/// the next OnFixedUpdate.
		/// </summary>
		private float _deltaPos = 0;
		private float _scrollPos = 0;
		private int _lastViewTime = 0;

		private List<NotepadItemWidget> _items = new List<NotepadItemWidget>();
		/// <summary>
		/// Each tag's index equals the matching TAB_ constant, and the tags double as the tab
		/// buttons' Tag values.
		/// </summary>
		private static string[] _pageTags = new string[]{"all", "fgts", "qsts", "evts", "fnds", "enms", "blklst", "news"};
		public const int TAB_ALL = 0;
		public const int TAB_FIGHTS = 1;
		public const int TAB_QUESTS = 2;
		public const int TAB_EVENTS = 3;
		public const int TAB_FRIENDS = 4;
		public const int TAB_ENEMIES = 5;
		public const int TAB_BLACKLIST = 6;
		public const int TAB_NEWS = 7;
		/// <summary>
		/// Static, like the arrays below, so they outlive the form and are shared by every
		/// instance; the arrays are indexed by the TAB_ constants.
		/// </summary>
		private static int _tab = 0;
		private static int[] _pages = new int[8] { 0, 0, 0, 0, 0, 0, 0, 0};
		private static int[] _pagesCount = new int[8] { 0, 0, 0, 0, 0, 0, 0, 0 };
		/// <summary>
		/// Every tab shows seven rows per page; skip offsets are page * 7, so page 2 starts at item
		/// 14.
		/// </summary>
		private static int[] _itemsOnPage = new int[8] { 7, 7, 7, 7, 7, 7, 7, 7 };

		/// <summary>
		/// Cleared while _areaMoved moves the scrollbar, so _scrollbarMoved does not push that
		/// position back into the area.
		/// </summary>
		private bool _allowScrollbar = true;

		protected override void _ConstructHierarchy()
		{
			// NOTE: Сначала запускаем конструктор предка, чтобы он загрузил
			// свой ProtoWidget и потом загружаем свой
			base._ConstructHierarchy();
			ApplyProto("Notepad/NotepadForm");
		}

		private void _OnPageChange(PagesWidget w)
		{
			int page = w.CurrentPage;
			// The chosen page is stored before _initPage runs, because _initPage reads its skip
			// from _pages.
			_pages[_tab] = page;
			_initPage();
		}

		protected override void _OnConstructed()
		{
			base._OnConstructed();

			_tabs.pressed += _buttonHandler;

			if (_pagesWidget != null)
			{
				_pagesWidget.Unlimited = false;
				_pagesWidget.changed += _OnPageChange;
			}

			_btnCreateMail.pressed += _buttonHandler;

			// spawn items
			for (int i = 0; i < _itemsOnPage[_tab]; ++i)
			{
				NotepadItemWidget item = Spawn<NotepadItemWidget>();
				item.SetLinkResolverHandler(Strings.LinkOpen);
				_items.Add(item);
				item.AttachTo(_stack);
			}

			_stack.Axis = StackWidget.StackAxis.Y;
			_stack.Spacing = 5.0f;
			_stack.Align = StackWidget.StackAlign.Tail;
			_stack.AutoResize = true;

			// listen
			_area.moved += _areaMoved;
			_scrollbar.moved += _scrollbarMoved;

			// play music type Map
			SoundManager.PlayAmbientSound(SoundManager.AmbientType.Map);

			// show tab
			_selectTab(_tab);

			// fix for instant history form
			_updatePageControls();
		}

		protected override void _OnDestroyed()
		{
			foreach (NotepadItemWidget i in _items)
			{
				// Only rows still in the Constructed age are destroyed.
				if (i.GetAge() == Widget.Age.Constructed)
				{
					i.Destroy();
				}
			}
			_items.Clear();
			GameData.notificationData.clearNotification("attacked_lose");
			GameData.notificationData.clearNotification("attacked_win");
			base._OnDestroyed();
		}

		private void _buttonHandler(ButtonWidget button)
		{
			// _getPageId returns -1 for tags that are not tabs, so the create-mail button falls
			// through to the next check.
			int pageId = _getPageId(button.Tag);
			if (pageId >= 0)
			{
				_selectTab(pageId);
				return;
			}

			if (button == _btnCreateMail)
			{
				NewMailForm.show();
				return;
			}
		}

		private static int _getPageId(string tag)
		{
			int page = -1;
			for (int i = 0; i < _pageTags.Length; ++i)
				if (_pageTags[i] == tag)
				{
					page = i;
					break;
				}
			return page;
		}

		private static string _getTabButtonTag(int tab)
		{
			if (tab < 0 || tab >= _pageTags.Length)
				return null;

			return _pageTags[tab];
		}

		private void _selectTab(int tab)
		{
			// set current page
			_tab = tab;

			// setup switch
			switch (_tab)
			{
				case TAB_ALL:
				case TAB_FIGHTS:
				case TAB_QUESTS:
				case TAB_EVENTS:
					// The four mail tabs share one "mail" view, and the cached letters are cleared
					// before a new list is requested.
					GameData.clearLettersList();
					_switchState.Switch("mail");
					break;
				case TAB_FRIENDS:
					_switchState.Switch("friends");
					break;
				case TAB_ENEMIES:
					_switchState.Switch("enemies");
					break;
				case TAB_NEWS:
					_switchState.Switch("news");
					break;
				case TAB_BLACKLIST:
					_switchState.Switch("blacklist");
					break;
			}

			// update buttons state
			_updateGroupButtons();

			// refresh data
			_initPage();
		}

		private void _updateGroupButtons()
		{
			string pageTag = _getTabButtonTag(_tab);
			if (!string.IsNullOrEmpty(pageTag))
				_tabs.PressedButtonTag = pageTag;
		}

		private void _initPage()
		{
			int skip = _pages[_tab] * _itemsOnPage[_tab];
			switch (_tab)
			{
				case TAB_ALL:
				case TAB_FIGHTS:
				case TAB_QUESTS:
				case TAB_EVENTS:
					MailListRequestProtocolModel mR = new MailListRequestProtocolModel();
					mR.skip = skip;
					// Maps the tab to the server's mail type: all 0, fights 1, quests 2, events 3.
					mR.type =  (sbyte)(_tab == TAB_ALL ? 0 : (_tab == TAB_QUESTS ? 2 : (_tab == TAB_EVENTS ? 3 : 1)));
					NetworkClient.SendQuery("mail.mails", mR, true, 10d);
					break;
				case TAB_ENEMIES:
					NoteListEnemiesRequestProtocolModel eR = new NoteListEnemiesRequestProtocolModel();
					eR.skip = skip;
					NetworkClient.SendQuery("note.enemies", eR, true, 10d);
					break;
				case TAB_FRIENDS:
					NoteListFriendsRequestProtocolModel fR = new NoteListFriendsRequestProtocolModel();
					fR.skip = skip;
					NetworkClient.SendQuery("note.friends", fR, true, 10d);
					break;
				case TAB_NEWS:
					_initNews();
					break;
				case TAB_BLACKLIST:
					initBlackList();
					break;
			}
		}
		public void selectBlackListTab()
		{
			_selectTab(_getPageId("blklst"));
		}

		public void selectFightsTab()
		{
			_selectTab(_getPageId("fgts"));
		}

		public void selectEventsTab()
		{
			_selectTab(_getPageId("evts"));
		}

		public void initBlackList()
		{
			if (NotepadItemWidget.lastSelect != null)
			{
				NotepadItemWidget.lastSelect.deselectBlackListItem();
				NotepadItemWidget.lastSelect = null;
			}

			List<BlackList.Item> list = GameCore.ChatClient.blackList.getList();
			if (list == null)
				list = new List<BlackList.Item>();

			// If the page starts exactly at the list's end, for example seven entries while on
			// page 1 (skip 7), it steps back to page 0 with skip 0.
			int skip = _pages[_tab] * _itemsOnPage[_tab];
			if (list.Count > 0 && skip == list.Count)
			{
				_pages[_tab]--;
				skip = Mathf.Max(0, skip - _itemsOnPage[_tab]);
			}

			// Type 5 selects the blacklist row layout; friends use 1, enemies 2, news 3 and mail
			// 4.
			_initItems(list, 5, skip);

			_updatePagesCount(list.Count);
			_updateScroll();
			_updatePageControls();

			_checkListEmpty();
		}

		private void _initNews()
		{
			// check old items
			_stack.DetachChilds();

			// get items
			Dictionary<int, News> news = GameData.getNews();
			// Reads news by integer key, counting down from the newest key. With 10 news, page 0
			// shows keys 10 to 4 and page 1 shows keys 3 to 1.
			int skip = news.Count - _pages[_tab] * _itemsOnPage[_tab];

			int i = 0;
			for (int j = skip; j > 0 && i < _itemsOnPage[_tab]; ++i, --j)
			{
				_items[i].Visible = true;
				_items[i].init(3, news[j], 0);
				_items[i].AttachTo(_stack);
			}
			for (int j = i; j < _items.Count; ++j)
				_items[j].Visible = false;

			_updatePagesCount(news.Count);
			_updateScroll();
			_updatePageControls();

			_checkListEmpty();
		}

		public void initFriends(List<NoteFriendData> friends, int skip)
		{
			// setup
			_initItems(friends, 1, skip);

			// Online statuses are only requested when the page has at least one friend; the reply
			// comes back through parseStatuses with FRIENDS_REQ.
			if (friends.Count > 0) _requestFriendsStatuses(friends);

			// The page count uses the full friends total from GameData, not the size of this
			// page's list.
			_updatePagesCount(GameData.getFriendsCount());
			_updateScroll();
			_updatePageControls();

			_checkListEmpty();
		}

		private void _requestFriendsStatuses(List<NoteFriendData> friends)
		{
			// request online statuses
			GetOnlineStatusRequestProtocolModel message = new GetOnlineStatusRequestProtocolModel();
			message.request = FRIENDS_REQ;
			message.heroes = new List<int>();
			for (int i = 0, j = 0; j < friends.Count && i < _itemsOnPage[_tab]; ++i, ++j)
				message.heroes.Add(friends[j].hid);
			
			NetworkClient.SendQuery("get.gonst", message);
		}

		public void friendRemoved(List<NoteFriendData> friends)
		{
			_updatePagesCount(GameData.getFriendsCount());

			// After the count shrinks, the current page moves back if it is now past the end. For
			// example, 8 friends on page 1 drop to 7, leaving one page, so the form goes back to
			// page 0. It is then clamped at 0 for an empty list before the page is fetched again.
			if (_pages[_tab] > _pagesCount[_tab] - 1)
				_pages[_tab]--;
			if (_pages[_tab] < 0)
				_pages[_tab] = 0;

			NoteListFriendsRequestProtocolModel message = new NoteListFriendsRequestProtocolModel();
			message.skip = _pages[_tab] * _itemsOnPage[_tab];
			NetworkClient.SendQuery("note.friends", message, true, 10d);
		}

		public void initEnemies(List<NoteEnemyData> enemies, int skip)
		{
			// setup
			_initItems(enemies, 2, skip);

			if (enemies.Count > 0) _requestEnemiesAttackTime(enemies);

			_updatePagesCount(GameData.getEnemiesCount());
			_updateScroll();
			_updatePageControls();

			_checkListEmpty();
		}

		private void _requestEnemiesAttackTime(List<NoteEnemyData> enemies)
		{
			List<int> atmHeroes = new List<int>();
			for (int i = 0, j = 0; j < enemies.Count && i < _itemsOnPage[_tab]; ++i, ++j)
				atmHeroes.Add(enemies[j].hid);
			_getHeroesAtm(atmHeroes, false);
		}

		private void _requestEnemiesAttackTime(List<MailData> letters)
		{
			List<int> atmHeroes = new List<int>();
			for (int i = 0, j = 0; j < letters.Count && i < _itemsOnPage[_tab]; ++i, ++j)
			{
				// Only fight mails with a nonzero fight result count, and each opponent id is
				// added once, so several letters about one rival produce a single entry.
				MailFightData mail = letters[j].data as MailFightData;
				if (mail != null && mail.getFightResult() != 0)
				{
					int opponetId = mail.getOpponentHeroId();
					if (opponetId != 0 && atmHeroes.IndexOf(opponetId) < 0)
						atmHeroes.Add(opponetId);
				}
				
			}
			_getHeroesAtm(atmHeroes, true);
		}

		private static void _getHeroesAtm(List<int> heroes, bool getShieldInfo)
		{
			// No query is sent when there are no heroes to ask about.
			if (heroes == null || heroes.Count == 0)
				return;
			// request time
			GetTimeForAttackRequestProtocolModel message = new GetTimeForAttackRequestProtocolModel();
			message.request = ENEMIES_REQ;
			// Shield info is requested for opponents from mail, not for the enemies list.
			message.getShieldInfo = getShieldInfo;
			message.heroes = heroes;
			NetworkClient.SendQuery("get.atm", message);
		}

		public void enemyRemoved(List<NoteEnemyData> enemies)
		{
			_updatePagesCount(GameData.getEnemiesCount());

			if (_pages[_tab] > _pagesCount[_tab] - 1)
				_pages[_tab]--;
			if (_pages[_tab] < 0)
				_pages[_tab] = 0;

			NoteListEnemiesRequestProtocolModel message = new NoteListEnemiesRequestProtocolModel();
			message.skip = _pages[_tab] * _itemsOnPage[_tab];
			NetworkClient.SendQuery("note.enemies", message, true, 10d);
		}

		public void initMail(List<MailData> letters, int skip, int lastViewTime)
		{
			_lastViewTime = lastViewTime;
			// setup
			_initItems(letters, 4, skip);

			if (letters.Count > 0) _requestEnemiesAttackTime(letters);

			_updatePagesCount(GameData.getLettersCount());
			_updateScroll();
			_updatePageControls();

			_checkListEmpty();
		}

		private void _initItems(System.Collections.IList list, int type, int skip)
		{
			// check old items
			_stack.DetachChilds();

			// spawn new items
			while (_items.Count < _itemsOnPage[_tab])
			{
				NotepadItemWidget item = Spawn<NotepadItemWidget>();
				item.SetLinkResolverHandler(Strings.LinkOpen);
				item.Visible = false;
				_items.Add(item);
			}

			// init items
			int i = 0;
			// Copies at most one page of entries starting at skip; rows after the last entry are
			// hidden. Only filled rows are reattached, so the stack's child count equals the
			// number of entries shown.
			for (int j = skip; j < list.Count && i < _itemsOnPage[_tab]; ++i, ++j)
			{
				_items[i].Visible = true;
				_items[i].init(type, list[j], _lastViewTime);
				_items[i].AttachTo(_stack);
			}

			// safe hide others
			for (int j = i; j < _items.Count; ++j)
				_items[j].Visible = false;
		}

		public void parseStatuses(string request, System.Collections.IList data)
		{
			switch (request)
			{
				case FRIENDS_REQ:
					// Replies that arrive after the user switches to another tab are ignored. Each
					// parsed status is offered to every row in the pool.
					if (_tab == TAB_FRIENDS && data != null)
					{
						List<OnlineStatusProtocolModel> statues = (List<OnlineStatusProtocolModel>)data;
						for (int i = 0; i < statues.Count; ++i)
						{
							OnlineStatus onlineStatus = new OnlineStatus();
							onlineStatus.parse(statues[i], false);
							foreach (NotepadItemWidget item in _items)
								item.updateStatus(onlineStatus);
						}
					}
					break;
				case ENEMIES_REQ:
					// Attack times apply to the all, fights and enemies tabs, the tabs that send
					// get.atm.
					if ((_tab == TAB_ALL || _tab == TAB_ENEMIES || _tab == TAB_FIGHTS) && data != null)
					{
						List<AttackInfoProtocolModel> results = (List<AttackInfoProtocolModel>)data;
						for (int k = 0; k < results.Count; ++k)
						{
							AttackTimeStatus status = new AttackTimeStatus();
							status.parse(results[k], false);
							foreach (NotepadItemWidget item in _items)
								item.updateStatus(status);
						}
					}
					break;
			}
		}

		private void _areaMoved(ScrollAreaWidget area)
		{
			// Moving the scroll position from 0 to 30 gives a delta of -30, which shifts the stack
			// up by 30 on the next fixed update.
			_deltaPos += _scrollPos - area.ScrollPos;
			_scrollPos = area.ScrollPos;

			_allowScrollbar = false;
			_scrollbar.SetPos(_area.ScrollPos);
			_allowScrollbar = true;
		}

		private void _scrollbarMoved(ScrollBarWidget widget)
		{
			if (_allowScrollbar)
				_area.SetPos(_scrollbar.ScrollPos);
		}

		private void _updateScroll()
		{
			// update view
			_stack.OnUpdateView();

			// check range
			float scrollLength = _stack.Size.Height - _area.Size.height;
			if (scrollLength < 0)
			{
				_area.ScrollLength = 0;
				_area.SetRange(0, 0);
				_area.SetPos(0);

				_scrollbar.SetRange(0, 0);
				_scrollbar.SetPos(0);
				return;
			}

			// setup length
			_area.ScrollLength = scrollLength;
			_area.SetRange(0, _area.ScrollLength);
			// Every refresh of the list resets the area and the scrollbar to the top.
			_area.SetPos(0);

			// setup scrollbar
			_scrollbar.SetRange(0, _area.ScrollLength);
			_scrollbar.SetPos(0);
		}

		private void _checkListEmpty()
		{
			if (_stack.ChildCount > 0)
				_lblListEmpty.Visible = false;
			else
				_lblListEmpty.Visible = true;
		}

		private void _updatePagesCount(int total)
		{
			// Rounds up: 15 items give 15 / 7 = 2 pages, and 15 > 14 adds a third; 0 items give 0
			// pages.
			int pages = total / _itemsOnPage[_tab];
			if (total > pages * _itemsOnPage[_tab])
				pages++;
			_pagesCount[_tab] = pages;
		}

		private void _updatePageControls()
		{
			int index = _pages[_tab];
			int cnt = _pagesCount[_tab];
			// The page widget is resized to the current count before the stored page is selected.
			_pagesWidget.Resize(cnt);
			_pagesWidget.SetPage(index, false);
		}

		public override void OnFixedUpdate(float delta)
		{
			base.OnFixedUpdate(delta);

			if (_deltaPos != 0)
			{
				_stack.Y += _deltaPos;
				_deltaPos = 0;
			}
		}

		protected override History.RestoreAction Store()
		{
			// The history restore action respawns the form, which reopens on the static tab and
			// page.
			return () => { Spawn(); return true; };
		}

		public static NotepadForm Get()
		{
			return Form.Query(delegate(Form form) { return form is NotepadForm; }) as NotepadForm;
		}

		public static NotepadForm Spawn()
		{
			return Widget.Spawn<NotepadForm>();
		}

		public static NotepadForm Spawn(int tab)
		{
			NotepadForm form = Widget.Spawn<NotepadForm>();
			// _OnConstructed has already selected the stored tab, so this switches to the
			// requested one afterwards.
			form._selectTab(tab);
			return form;
		}
	}
}
