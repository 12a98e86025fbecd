/*
 * Shows the selected group's entry in the group rating (name, place, member picture and emblem)
 * and opens that group's form when tapped. ShowInfo reads the group from the GameData cache, or
 * sends a group.info query whose reply handler _onGroupInfo reads the cache again. Both paths end
 * in _showMembers, which draws the members and then requests the emblem for _OnEmblem to draw.
 * _curGroup decides whether a new selection needs a refresh and which group a tap opens.
 */
using System.Collections.Generic;
using Logic;
using Logic.ProtocolModels;

namespace Gui
{
	[TypeName("rating_tab_group")]
	public class RatingTabGroup : RatingContainer
	{
		[BindWidget("widget_group_emblem")] private Widget _group_emblem_place;
		[BindWidget("label_groupname")]     private TextWidget _lblGroupName;
		[BindWidget("label_groupplace")]    private TextWidget _lblPlace;
		[BindWidget("group_place")]         private Widget _widgetGroupPlace;
		[BindWidget("group_touch")]         private TouchAreaWidget _groupTouch;
		/// <summary>
		/// Fixed pixel size handed to GroupOfHeroesHelper for the members picture on every
		/// _showMembers call.
		/// </summary>
		private static Geom2d.Size _groupImage_snapshotSize = new Geom2d.Size(524, 684);

		private ClanEmblemSnapshot _imgEmblem;
		private Logic.Group.GroupData _curGroup;
		private GroupOfHeroesHelper _groupOfHeroesHelper;


		public RatingTabGroup() : base()
		{
			_defaultRatingType = RatingContainer.TYPE_GROUPS_FAME;
		}

		override protected void _OnDestroying()
		{
			// The helper is created in _OnConstructed, so a destroy before that finds it null.
			if (_groupOfHeroesHelper != null)
			{
				_groupOfHeroesHelper.Dispose();
			}
			base._OnDestroying();
		}

		override protected void _ConstructHierarchy()
		{
			base._ConstructHierarchy();
			ApplyProto("RatingTabGroup");
		}

		override protected void _OnConstructed()
		{
			base._OnConstructed();

		    _groupTouch.tapped += delegate
		    {
                // An id of 0 or less means no real group is shown, so the tap does nothing.
                if (_curGroup != null && _curGroup.id > 0)
                {
                    HaltForm.Visualize(() =>
                    {
                        GroupForm.Spawn(_curGroup.id);
                    });
                }
            };

			_groupOfHeroesHelper = new GroupOfHeroesHelper(_widgetGroupPlace);
		}

		protected override void ShowInfo(RatingItemData data)
		{
			base.ShowInfo(data);

			_lblGroupName.Visible	= (data != null);
			_lblPlace.Visible		= (data != null);
			_widgetGroupPlace.Visible = (data != null);

			if (data == null)
			{
				return;
			}

			// Labels and members are refreshed only when the selection moves to another group id.
			// If the cache lookup below returns null, _curGroup stays null and the next call for
			// that id tries again.
			if (_curGroup == null || _curGroup.id != data.Id)
			{
				_lblGroupName.Text = Common.TextHelper.truncateTextToWidth(data.Username, (int)_lblGroupName.Width, _lblGroupName);
				_lblPlace.Text = Common.TextManager.Singleton.ParseAndFormat("RATING_GROUP_PLACE_TEXT", data.Rate);

				_curGroup = GameData.getGroup(data.Id);
				if (_curGroup != null && _curGroup.members != null && _curGroup.members.Count > 0)
				{
					_showMembers();
				}
				else
				{
					// Members are not in the cache, so the full group record is requested from the
					// server; the reply arrives in _onGroupInfo.
					GroupInfoRequestProtocolModel model = new GroupInfoRequestProtocolModel();
					model.id = data.Id;
					model.info = true;
					model.members = true;
					model.titles = true;
					model.rank = true;
					model.details = true;

					ClientMsg msg = GameCore.NetworkClient.SendQuery("group.info", model, true, 15);
					msg.addEventListener(_onGroupInfo);
				}
			}
		}

		private bool _onGroupInfo(Event evt)
		{
			ClientMsg msg = evt.owner as ClientMsg;
			if (msg != null && msg.hasNetworkData)
			{
				GroupInfoRequestProtocolModel model = msg.dataObj as GroupInfoRequestProtocolModel;
				if (model != null)
				{
					// The group is looked up again by the id carried in the response, and members
					// are drawn only if the cache now holds them.
					_curGroup = GameData.getGroup(model.id.GetValueOrDefault());

					if (_curGroup != null && _curGroup.members != null && _curGroup.members.Count > 0)
					{
						_showMembers();
					}
				}
			}
			return true;
		}

		private void _showMembers()
		{
			// Members are drawn first, then the emblem request is issued; every caller checks
			// _curGroup for null before this.
			_groupOfHeroesHelper.SetMembers(_groupImage_snapshotSize, _curGroup.members);
			_updateEmblem();
		}

		private void _updateEmblem()
		{
			if (_curGroup != null)
			{
				GameData.getEmblem(_curGroup.id, _OnEmblem);
			}
		}

		private bool _OnEmblem(Event evt)
		{
			// Each emblem reply destroys the previous snapshot first, so only one stays attached
			// to the emblem place.
			if (_imgEmblem != null)
			{
				_imgEmblem.Destroy();
				_imgEmblem = null;
			}

			Logic.Group.GroupEmblemData emblemModel = evt.owner as Logic.Group.GroupEmblemData;
			_imgEmblem = Animations.ClanEmblemPhotographer.Instance.DrawImage(
				_group_emblem_place.Size, HeroClassData.getHeroStyleFromLabel(emblemModel.cl),
				emblemModel.fr, emblemModel.bg, emblemModel.frc, emblemModel.bgc);

			if (_imgEmblem != null)
			{
				_imgEmblem.AttachTo(_group_emblem_place);
			}

			return true;
		}

		override protected bool IsMySlot(RatingItemData data)
		{
			return (data != null && data.Username == GameData.heroGroup.name);
		}

		public void ShowGroup()
		{
			// Redraws from the stored group without a network request; with no members it only
			// clears the two labels.
			if (_curGroup != null && _curGroup.members != null && _curGroup.members.Count > 0)
			{
				_showMembers();
			}
			else
			{
				_lblGroupName.Text = string.Empty;
				_lblPlace.Text = string.Empty;
			}
		}

		override protected RatingListRequestProtocolModel _buildRequestParams(bool first, int page)
		{
			RatingListRequestProtocolModel model = base._buildRequestParams(first, page);

			Logic.Group.GroupData group = GameData.heroGroup;
			// Only the first ELO page request carries the hero group's elo, and only once that
			// group is initialised; other requests keep the base parameters.
			if (group != null && group.isInited() && _ratingType == RatingContainer.TYPE_GROUPS_ELO && first)
			{
				// get our scores if first request
				model.score = group.elo;
			}

			return model;
		}
	}
}
