/*
 * Runs the hero creation screen, where the player picks a style and sex, asks the server to
 * randomize looks, colors and attributes, and then registers a name. Randomize requests go out as
 * "create.rnd"; HandleRandomizeHeroResponse merges each reply into the static creationData and
 * invalidates every open CreateHeroForm, and OnUpdateData copies that data into the widgets. Sex,
 * class data and creation data are static, so they are shared by all instances and outlive any one
 * form. A name is trimmed and checked locally as it is typed, then checked with the server half a
 * second after the last edit. Registration sends "create.hero", then on success a second,
 * social-network-specific create-player query, and after that starts login.
 */
#region

using System;
using System.Text.RegularExpressions;
using Common;
using Logic;
using Logic.ProtocolModels;

#endregion

namespace Gui {
	public sealed class CreateHeroForm : Form {
		private const HeroStyle DEFAULT_HERO_STYLE = HeroStyle.Rock;
		private const HeroSex DEFAULT_HERO_SEX = HeroSex.Male;
		/// <summary>
		/// Passed to the attributes widget as the maximum attribute value.
		/// </summary>
		private const int MAX_ATTRIBUTE_VALUE = 18;
		private const string HERO_POSE = "stand";
		private const float HERO_ZOOM = 0.7f;

		/// <summary>
		/// Query names for the create-player step; _SendCreatePlayerQuery picks one from the
		/// credentials' social network ID.
		/// </summary>
		private const string CREATE_PLAYER_UNITY_GUEST   = "create.playun";
		private const string CREATE_PLAYER_GAME_CENTER   = "create.playgc";
		private const string CREATE_PLAYER_GOOGLE_PLAY   = "create.playgp";
		private const string CREATE_PLAYER_GOOGLE_PLUS   = "create.playgs";
		private const string CREATE_PLAYER_FACEBOOK      = "create.playfb";
		private const string CREATE_PLAYER_TWITTER       = "create.playtw";
		private const string CREATE_PLAYER_STEAM         = "create.playst";

		// Style.
		[BindWidget("style_bg_area")]
		private Widget _styleBgArea;

		// Attributes.
		[BindWidget("hero_stats")]
		private HeroAttributesWidget _attributesWidget;

		// Ability.
		[BindWidget("slot_ability")]
		private AbilitySlotWidget _abilityWidget;

		// Item.
		[BindWidget("slot_item")]
		private ItemSlotWidget _itemWidget;

		// Style / Sex.
		[BindWidget("style_buttons")]
		private ButtonGroupWidget _styleButtons;
		[BindWidget("sex_buttons")]
		private ButtonGroupWidget _sexButtons;

		// Randomize attributes button.
		[BindWidget("button_random_chars")]
		private ButtonWidget _rndAttrButton;
		[BindWidget("button_random_look")]
		private ButtonWidget _rndClothesButton;
		[BindWidget("button_random_color")]
		private ButtonWidget _rndColorsButton;

		// Avatar.
		private Logic.HeroLook _currLook = new Logic.HeroLook();
		[BindWidget("widget_hero")]
		private Widget _heroArea;
		private HeroWidget _heroWidget;

		// Name.
		[BindWidget("name_edit")]
		private EditBoxWidget _nameEditBox;
		[BindWidget("name_status")]
		private SwitchWidget _nameStatus;
		[BindWidget("InfoSwitch")]
		private SwitchWidget InfoSwitch;
		private string heroName = String.Empty;

		/// <summary>
		/// Seconds since the last name edit; OnFixedUpdate adds to it and fires the server check at
		/// 0.5.
		/// </summary>
		private float heroName_checkTimer;
		/// <summary>
		/// Set when a locally valid name is still waiting for a server check; cleared once a check
		/// is sent.
		/// </summary>
		private bool heroName_needToCheck;
		/// <summary>
		/// True while a name-check request is in flight, so only one runs at a time.
		/// </summary>
		private bool heroName_isChecking;
		private NameStatus heroName_status = NameStatus.Invalid;

		// Register button.
		[BindWidget("button_ok")]
		private ButtonWidget _registerButton;

		// Cancel button.
		[BindWidget("button_close")]
		private ButtonWidget _cancelButton;

		// Arrow.
		[BindWidget("arrow")]
		private Gui.Animation.AnimableWidget _arrow;

		/// <summary>
		/// Unknown means a server check is pending and disables the register button. Invalid means
		/// the name failed the local rule or the server rejected it. Valid means it is accepted and
		/// unique; Taken means it is accepted but already used.
		/// </summary>
		private enum NameStatus {
			Unknown,
			Invalid,
			Valid,
			Taken
		}

		public CreateHeroForm() { }
		/// <summary>
		/// Static state read by RandomizeHero, OnUpdateData and the create queries; classData
		/// starts as the class with ID 1.
		/// </summary>
		private static HeroSex heroSex = HeroSex.Male;

		private static readonly HeroCreationData creationData = new HeroCreationData();
		static private HeroClassData classData = GameData.getClass(1);

		/// <summary>
		/// Only sends the request. The flags choose which parts the server should randomize, and
		/// the result arrives later as a response model.
		/// </summary>
		public static void RandomizeHero(bool clothes, bool colors, bool attributes) {
			CreateRandomPlayerRequestProtocolModel req = new CreateRandomPlayerRequestProtocolModel() {
				classId = (int)classData.style,
				sex = (int)heroSex,
				needEquip = clothes,
				needColors = colors,
				needChars = attributes
			};
			GameCore.NetworkClient.SendQuery("create.rnd", req);
		}

		public static void RandomizeHero() {
			RandomizeHero(true, true, true);
		}

		/// <summary>
		/// Merges the reply into the shared creationData, then calls Invalidate on each open form
		/// that is a CreateHeroForm.
		/// </summary>
		public static void HandleRandomizeHeroResponse(NetworkEventResponse evt) {
			creationData.MergeData(evt.GetModel<HeroCreateDataProtocolModel>());

			ForEach(delegate(Form form) {
				CreateHeroForm heroForm = form as CreateHeroForm;
				if (null != heroForm) {
					heroForm.Invalidate();
				}
			} );
		}

		/// <summary>
		/// Trims the ends first, then collapses each inner whitespace run to one space: "  Sir \t
		/// Bob " becomes "Sir \t Bob" and then "Sir Bob".
		/// </summary>
		public static string PruneWhitespaces(string value) {
			value = Regex.Replace(value, @"(^\s+|\s+$)", string.Empty, RegexOptions.Singleline);
			value = Regex.Replace(value, @"(\s+)", " ", RegexOptions.Singleline);
			return value;
		}

		protected override void _ConstructHierarchy() {
			base._ConstructHierarchy();

			ApplyProto("CreateHeroForm/CreateHeroForm");
		}

		/// <summary>
		/// The hero widget must exist before OnUpdateData's _updateHero can draw anything. The
		/// initial Invalid status leaves the arrow visible and the register button enabled.
		/// </summary>
		protected override void _OnConstructed() {
			base._OnConstructed();

			_CreateHeroWidget();
			_SetupHandlers();

			UpdateRegistrationButtonState();
		}

		public override void OnFixedUpdate(float delta) {
			base.OnFixedUpdate(delta);

			// Debounce: each edit resets the timer to 0, so the check runs 0.5 s after typing
			// stops. If a check is already in flight, _CheckHeroName resets the timer and returns
			// with the flag still set, so it retries 0.5 s later.
			if (heroName_needToCheck) {
				heroName_checkTimer += delta;
				if (heroName_checkTimer >= 0.5f) {
					_CheckHeroName();
				}
			}

			string heroNameStatusHint = heroName_status.ToString();

			// If name is empty, don't show warning.
			string heroInfoStatusHint = string.Empty;
			if (!String.IsNullOrEmpty(heroName) && heroName_status == NameStatus.Invalid) {
				heroInfoStatusHint = heroNameStatusHint;
			}

			_nameStatus.Switch(heroNameStatusHint);
			InfoSwitch.Switch(heroInfoStatusHint);
		}

		/// <summary>
		/// Refreshes the attributes, ability and item from creationData, redraws the hero, and
		/// rebuilds the background from a proto named after the style, for example
		/// "CreateHeroForm/RockStyleBg". The button groups are then pressed to the enum names,
		/// which match the tags parsed in the press handlers.
		/// </summary>
		public override void OnUpdateData() {
			base.OnUpdateData();
			_attributesWidget.SetValues(creationData,
			                            MAX_ATTRIBUTE_VALUE,
			                            false,
			                            false,
			                            false);
			_abilityWidget.setData(GameData.abilityProto(creationData.abilityId));
			_itemWidget.ItemProto = GameData.getItemProto(creationData.itemId);

			_updateHero();
			if (_styleBgArea != null && creationData != null) {
				_styleBgArea.DestroyChilds();
				_styleBgArea.ApplyProto("CreateHeroForm/" + classData.style + "StyleBg");
			}
			_styleButtons.PressedButtonTag = classData.style.ToString();
			_sexButtons.PressedButtonTag = heroSex.ToString();
		}

		/// <summary>
		/// Exits early when there is no hero widget yet or the sex, style and packed data are
		/// unchanged. It unpacks only when both packed arrays exist and the customizer accepts
		/// them. The look is recorded either way, so the same combination is not tried again until
		/// something changes.
		/// </summary>
		private void _updateHero() {
			if (_heroWidget == null) {
				return;
			}

			if ( _currLook.isSameLook((int)heroSex, (int)classData.style, creationData.packedEquip, creationData.packedEquipColors) ) {
				return;
			}

			if ((creationData.packedEquip != null && creationData.packedEquipColors != null) &&
			    Logic.GameRender.customizer.unpackUnitData((int)heroSex, creationData.packedEquip, creationData.packedEquipColors)) {
				_heroWidget.unitData = Logic.GameRender.customizer.unitData;
				_heroWidget.updateUnitData(true);
				_heroWidget.HeroObject.ResetAction();
				_heroWidget.HeroObject.playEyesAnim();
				_heroWidget.Align = HeroWidget.HeroAlign.BOTTOM;
				// Frames the view on the bounding box of the "anims" child, widened by the indent
				// (0, 10, 0, 10).
				_heroWidget.ViewRect = _heroWidget.HeroObject.GetChildBBox("anims").Inflate(new Geom2d.RectIndent(0f, 10f, 0f, 10f));
			}

			_currLook.setLook((int)heroSex, (int)classData.style,
				creationData.packedEquip,
				creationData.packedEquipColors);
		}

		/// <summary>
		/// The widget is sized to fill _heroArea and starts centered in the "stand" pose.
		/// _updateHero later switches it to bottom alignment.
		/// </summary>
		private void _CreateHeroWidget() {
			_heroWidget = Widget.Spawn<HeroWidget>(delegate(HeroWidget heroWidget) {
				heroWidget.Rect = new Geom2d.Rect(Geom2d.Vector.Empty, _heroArea.Size);
				heroWidget.Action = HERO_POSE;
				heroWidget.Align = HeroWidget.HeroAlign.CENTER;
			} );

			_heroWidget.ViewRect = _heroWidget.HeroObject.GetChildBBox("anims").Inflate(new Geom2d.RectIndent(0f, 10f, 0f, 10f));
			_heroWidget.AttachTo(_heroArea);
		}

		private void _SetupHandlers() {
			_styleButtons.pressed += _OnStyleButtonPress;
			_sexButtons.pressed += _OnSexButtonPress;

			_rndAttrButton.pressed += _OnRndAttrButtonPress;
			_rndClothesButton.pressed += _OnRndClothesButtonPress;
			_rndColorsButton.pressed += _OnRndColorsButtonPress;

			_nameEditBox.EditWidget.changed += _OnNameEditChanged;
			_registerButton.pressed += _OnRegisterButtonPress;
			_cancelButton.pressed += _OnCancelButtonPress;
		}

		private void _OnStyleButtonPress(ButtonWidget button) {
			// The button tag is parsed case-insensitively as an enum member name, so each tag must
			// name a HeroStyle (HeroSex below) member, or Enum.Parse throws.
			SetHeroStyle((HeroStyle)Enum.Parse(typeof(HeroStyle), button.Tag, true));
		}

		private void _OnSexButtonPress(ButtonWidget button) {
			SetHeroSex((HeroSex)Enum.Parse(typeof(HeroSex), button.Tag, true));
		}

		/// <summary>
		/// Each randomize button asks the server to redo only its own part: attributes, clothes or
		/// colors.
		/// </summary>
		private void _OnRndAttrButtonPress(ButtonWidget button) {
			RandomizeHero(false,false,true);
		}

		private void _OnRndClothesButtonPress(ButtonWidget button) {
			RandomizeHero(true,false,false);
		}
		
		private void _OnRndColorsButtonPress(ButtonWidget button) {
			RandomizeHero(false,true,false);
		}

		/// <summary>
		/// Writes the pruned text back only when it differs, then ignores edits that leave the name
		/// unchanged. A locally valid name becomes Unknown and schedules a server check; any other
		/// name becomes Invalid with no check. Updating the button state disables register while
		/// the status is Unknown.
		/// </summary>
		private void _OnNameEditChanged(EditWidget edit) {
			string validName = CreateHeroForm.PruneWhitespaces(edit.Text);
			if (validName != edit.Text) {
				edit.Text = validName;
			}

			if (validName == heroName) {
				return;
			}

			heroName = validName;

			if (TextHelper.IsValidName(validName)) {
				heroName_status = NameStatus.Unknown;
				heroName_needToCheck = true;
			} else {
				heroName_status = NameStatus.Invalid;
				heroName_needToCheck = false;
			}
			heroName_checkTimer = 0f;

			UpdateRegistrationButtonState();
		}

		/// <summary>
		/// Only a Valid name sends the create query. Invalid and Taken show their error messages,
		/// and Unknown just refreshes the button state.
		/// </summary>
		private void _OnRegisterButtonPress(ButtonWidget button) {
			if (heroName_status == NameStatus.Valid) {
				_SendCreateHeroQuery();
			} else if (heroName_status == NameStatus.Invalid) {
				MessageForm.Error(@"ERROR_INVALID_HERO_NAME_TEXT", @"ERROR_INVALID_HERO_NAME_TITLE");
			} else if (heroName_status == NameStatus.Taken) {
				MessageForm.Error(@"ERROR_NAME_TAKEN_TEXT", @"ERROR_NAME_TAKEN_TITLE");
			} else {
				UpdateRegistrationButtonState();
			}
		}

		/// <summary>
		/// Logs the close to analytics and reconnects instead of creating a hero.
		/// </summary>
		private void _OnCancelButtonPress(ButtonWidget button) {
			Statistics.FlurryStatistics.logEvent("createPlayerClosed");

			GameCore.Instance.Reconnect();
		}

		private void UpdateRegistrationButtonState() {
			// The arrow stays visible until the name is Valid. The button is disabled only while
			// the status is Unknown, so Invalid and Taken names can still be pressed to show their
			// error.
			_arrow.Visible = !(heroName_status == NameStatus.Valid);

			// Disable while the name is being checked.
			_registerButton.SetState(heroName_status == NameStatus.Unknown ? ButtonWidget.State.Disabled : ButtonWidget.State.Normal);
		}

		/// <summary>
		/// Sends the current name and keeps the query so the reply can be matched to it. In the
		/// listener, isChecking is cleared first. A reply for an older name is ignored, and the
		/// newer edit has already scheduled its own check. Otherwise the status defaults to Invalid
		/// and becomes Valid only on success with both valid and uniqness set, or Taken when valid
		/// but not unique.
		/// </summary>
		private void _CheckHeroName() {
			heroName_checkTimer = 0f;
			if (heroName_isChecking)
				return;
			heroName_isChecking = true;
			heroName_needToCheck = false;

			CheckPlayerNameRequestProtocolModel query = new CheckPlayerNameRequestProtocolModel();
			query.name = heroName;
			ClientMsg msg = GameCore.NetworkClient.SendQuery("create.chkhn", query);
			msg.addEventListener(delegate(Logic.Event evt) {
				heroName_isChecking = false;
				if (query.name != heroName) {
					return true;
				}
				heroName_status = NameStatus.Invalid;

				NetworkQueryEvent nqevt = evt as NetworkQueryEvent;
				if (nqevt.isSuccess) {
					CheckPlayerNameResponseProtocolModel resp = msg.GetModel<CheckPlayerNameResponseProtocolModel>();
					if (resp != null && resp.valid) {
						if (resp.uniqness) {
							heroName_status = NameStatus.Valid;
						} else {
							heroName_status = NameStatus.Taken;
						}
					}
				}
				UpdateRegistrationButtonState();

				return true;
			} );
		}

		/// <summary>
		/// The first of two steps. On success it chains _SendCreatePlayerQuery; on failure it only
		/// logs, and the form stays open.
		/// </summary>
		private void _SendCreateHeroQuery() {
			CreateHeroRequestProtocolModel req = new CreateHeroRequestProtocolModel();
			req.name = heroName;
			req.sex = (int)heroSex;
			req.classId = (int)classData.style;
			req.platformType = Platform.ShortName();
			ClientMsg msg = GameCore.NetworkClient.SendQuery("create.hero", req);
			msg.addEventListener(delegate(Logic.Event evt) {
				NetworkQueryEvent nqevt = evt as NetworkQueryEvent;
				if (nqevt.isSuccess) {
					Log.d("create.hero: success.");
					_SendCreatePlayerQuery();
				} else {
					Log.e("create.hero: failed.");
				}

				return true;
			} );
		}

		private void _SendCreatePlayerQuery() {
			string protoName = null;
			// A social network ID that matches no case is logged, and nothing is sent.
			switch (GameCore.CredentialsProvider.snID) {
			case SocialApi.SocialID.GameCenter: protoName = CREATE_PLAYER_GAME_CENTER; break;
			case SocialApi.SocialID.GooglePlay: protoName = CREATE_PLAYER_GOOGLE_PLAY; break;
			case SocialApi.SocialID.GooglePlus: protoName = CREATE_PLAYER_GOOGLE_PLUS; break;
			case SocialApi.SocialID.Facebook: protoName = CREATE_PLAYER_FACEBOOK; break;
			case SocialApi.SocialID.Twitter: protoName = CREATE_PLAYER_TWITTER; break;
			case SocialApi.SocialID.Steam: protoName = CREATE_PLAYER_STEAM; break;
			case SocialApi.SocialID.Guest: protoName = CREATE_PLAYER_UNITY_GUEST; break;
			default: {
				Log.e("Invalid snId \"{0}\"", GameCore.CredentialsProvider.snID);
			} return;
			}

			CreateSocialNetworkPlayerRequestProtocolModel req = new CreateSocialNetworkPlayerRequestProtocolModel();
			req.name = heroName;
			req.code = GameCore.CredentialsProvider.GetOwnerUserData().userId;
			req.createParams = "op=reg";
			req.agreement = true;
			req.platformType = Platform.ShortName();
			req.snName = GameCore.CredentialsProvider.GetOwnerUserData().userName;

			// The same name goes with the owner's user ID and user name from the credentials
			// provider.
			ClientMsg msg = GameCore.NetworkClient.SendQuery(protoName, req);
			msg.addEventListener(delegate(Logic.Event evt) {
				NetworkQueryEvent nqevt = evt as NetworkQueryEvent;
				// On success the form is destroyed, a LoadingForm at full progress is shown if
				// none exists, options are reset, and login starts with the same credentials.
				if (nqevt.isSuccess) {
					Destroy();
					if (LoadingForm.Get() == null) {
						LoadingForm loadingForm = LoadingForm.Show();
						loadingForm.SetTotalProgress(1f);
					}

					Log.d("create.player: success.");
					GameSettings.ResetAllOptions();
					GameCore.LoginAndPlay(GameCore.CredentialsProvider);
				} else {
					Log.e("create.player: failed.");
				}

				return true;
			} );
		}

		/// <summary>
		/// Static, so it works without a form instance. Changing style or sex replaces the shared
		/// state and asks for a full re-randomization.
		/// </summary>
		public static void SetHeroStyle(HeroStyle style) {
			classData = GameData.getClass((int)style);
			RandomizeHero();
		}

		public static void SetHeroSex(HeroSex sex) {
			heroSex = sex;
			RandomizeHero();
		}
	}
}
