/*
 * Lets the player pick one of four hero styles, either while creating a hero or, when
 * changeStyleMode is set, to change the existing hero's style for a server-quoted price.
 * _OnConstructed wires the four touch areas, the start and close buttons, and builds the style
 * animation. Touches update the selection, the highlighted bar and the description. In change mode
 * the hero's current class is locked out, and the start button runs a chain: cost query, warning
 * dialog, reals check, change request, and a rebuild of the studio screen. The animation follows
 * the form's lifecycle through the fixed-update, draw and destroy overrides.
 */
using UnityEngine;
using System;
using Logic;
using static Gui.History;
using Common;
using Gui.Map;
using Animations;
using Logic.ProtocolModels;
using static GameCore;

namespace Gui
{
    /// <summary>
    /// Форма выбора стиля
    /// </summary>
    public sealed class SelectStyleForm : MainForm
    {
        #region Constants

        /// <summary>
        /// DEFAULT_STYLE is the starting selection and the fallback when a touch area's Tag does
        /// not parse. The alternate replaces it in change mode when the default equals the hero's
        /// current class.
        /// </summary>
        private static readonly HeroStyle DEFAULT_STYLE = HeroStyle.Karaoke;
        private static readonly HeroStyle DEFAULT_STYLE_ALTERNATE = HeroStyle.Rock;
        #endregion

        //------------------------------------------------------------------------
        #region Serialized members
        ////////////////////////////////////////
        //***   Проигрыватель анимации   ***///
        // Область для плеера
        [BindWidget("anim_area")]
        Widget _animPlace = null;
        #region Touch areas
        // Область выбора Кариоки       
        [BindWidget("karaoke_area")]
        TouchAreaWidget _karaokeArea = null;
        // Область выбора Рока 
        [BindWidget("rock_area")]
        TouchAreaWidget _rockArea = null;
        // Область выбора Урбана 
        [BindWidget("urban_area")]
        TouchAreaWidget _urbanArea = null;
        // Область выбора Клуба 
        [BindWidget("club_area")]
        TouchAreaWidget _clubArea = null;
        #endregion
        // Описание Караоке/Рока/Урбана/Клуба
        [BindWidget("label_desc")]
        TextWidget _descLabel = null;
        // Кнопка "Играть"
        [BindWidget("button_start")]
        ButtonWidget _startButton = null;
        // Кнопка "Закрыть"
        [BindWidget("button_close")]
        ButtonWidget _closeButton = null;
        #region Locking fills
        /// <summary>
        /// These overlays cover the touch area of the style that cannot be chosen.
        /// _StylesAnim_LockStyle shows at most one of them, the one matching _lockedStyle.
        /// </summary>
        [BindWidget("karaoke_area_fill")]
        FillWidget _karaokeAreaFill = null;
        [BindWidget("rock_area_fill")]
        FillWidget _rockAreaFill = null;
        [BindWidget("urban_area_fill")]
        FillWidget _urbanAreaFill = null;
        [BindWidget("club_area_fill")]
        FillWidget _clubAreaFill = null;
        #endregion
        #endregion

        //------------------------------------------------------------------------
        #region Members

        // Проигрыватель анимации
        private Animations.StyleSelector _stylesAnim = null;
        // Геометрия анимации
        private Geom2d.Rect _animRect = new Geom2d.Rect();

        // Режим формы (Выбор или смена стиля)
        public bool changeStyleMode = false;

        // Выбранный стиль
        private HeroStyle _selectedStyle = HeroStyle.None;
        //Если == HeroStyle.None, то doesn't matter
        private HeroStyle _lockedStyle = HeroStyle.None;

        #endregion

        //------------------------------------------------------------------------
        #region Overrides
        protected override void _Construct()
        {
            base._Construct();

            EscapeByTap = false;
            // Key escape is allowed only in change mode, so during hero creation the form cannot
            // be left by key or by tap.
            EscapeByKey = changeStyleMode;
        }
        #endregion

        #region Animation
        /// <summary>
        /// Does nothing without an anchor widget or when the player already exists, so repeated
        /// calls are harmless. The style labels are localized once at creation.
        /// </summary>
        private void _StylesAnim_Create()
        {
            if (_animPlace == null)
                return;

            if (_stylesAnim != null)
                return;

            UpdateView(true);

            _stylesAnim = new Animations.StyleSelector();
            _stylesAnim.Construct();
            _stylesAnim.Visible = true;
            _stylesAnim.LocalizeText(
                TextManager.Singleton.GetText("CHOOSE_STYLE_KARAOKE"),
                TextManager.Singleton.GetText("CHOOSE_STYLE_ROCK"),
                TextManager.Singleton.GetText("CHOOSE_STYLE_URBAN"),
                TextManager.Singleton.GetText("CHOOSE_STYLE_CLUB"));

            // The bounding box of main_bg is the animation's reference rectangle, and
            // _RefreshPosition scales it onto the anchor widget.
            _animRect = _stylesAnim.GetChildBBox("main_bg");

            _RefreshPosition();
        }

        /// <summary>
        /// Expects _stylesAnim to be non-null, which its callers ensure. Maps the anchor widget's
        /// screen rectangle into global coordinates and fits the animation so that main_bg covers
        /// it.
        /// </summary>
        public void _RefreshPosition()
        {
            // Tolerance on the summed change of zoom and position, below which the geometry is not
            // rebuilt.
            const double Step = 0.00001;

            // Применяем стену
            Matrix2D trans = Matrix2D.TranslateScale(
                GuiSystem.Translation.x,
                GuiSystem.Translation.y,
                GuiSystem.Scale,
                GuiSystem.Scale);
            var g2l = GuiScreenInfo.Local2GlobalTransform();
            // Composes the local-to-global transform with the GUI translation and scale, so both
            // corners land in the space the animation draws in.
            trans = g2l * trans;

            Geom2d.Rect r = _animPlace.ScreenRect;
            r.pt00 = trans.ApplyTo(r.pt00);
            r.pt11 = trans.ApplyTo(r.pt11);

            // Подгоняем анимацию под размер
            float zoom = r.Width / _animRect.Width;
            // Worked example: a target 400 wide at X=100 with main_bg 200 wide at X=10 gives zoom
            // 2 and x = 100 - 10*2 = 80, so main_bg's left edge lands on X=100.
            float x = r.X - _animRect.X * zoom;
            float y = r.Y - _animRect.Y * zoom;

            // Проверяем, чтобы не дергались лишний раз
            if (Math.Abs(_stylesAnim.Zoom - zoom) +
                Math.Abs(_stylesAnim.X - x) +
                Math.Abs(_stylesAnim.Y - y) >
                Step)
            {
                _stylesAnim.Zoom = zoom;
                _stylesAnim.X = x;
                _stylesAnim.Y = y;
                // Geometry is rebuilt only when the placement really changed, which keeps
                // per-frame redraws cheap and stops the animation from jittering.
                _stylesAnim.PrepareGeometry(Matrix2D.identity);
            }
        }

        private void _StylesAnim_Destroy()
        {
            if (_stylesAnim == null)
                return;

            // Clearing the reference lets _StylesAnim_Create build a new player later, and makes
            // update and draw no-ops in between.
            _stylesAnim.Deconstruct();
            _stylesAnim = null;
        }

        private void _StylesAnim_Update()
        {
            if (_stylesAnim == null)
                return;

            _stylesAnim.Update();
            _stylesAnim.PrepareGeometry(Matrix2D.identity);
        }

        private void _StylesAnim_Draw()
        {
            if (_stylesAnim == null)
                return;

            // Position is recomputed every frame, so the animation follows any move or rescale of
            // the anchor widget.
            _RefreshPosition();
            _stylesAnim.Draw(null);
        }

        private void _StylesAnim_SelectBar(HeroStyle style)
        {
            if (_stylesAnim == null)
                return;

            // Bar indices 0 to 3 follow the order of the labels passed to LocalizeText.
            // HeroStyle.None or any other value highlights nothing.
            if (style == HeroStyle.Karaoke)
                _stylesAnim.RollOver(0);
            else if (style == HeroStyle.Rock)
                _stylesAnim.RollOver(1);
            else if (style == HeroStyle.Urban)
                _stylesAnim.RollOver(2);
            else if (style == HeroStyle.Club)
                _stylesAnim.RollOver(3);
        }

        private void _StylesAnim_LockStyle()
        {
            // When _lockedStyle is None, which is the case outside change mode, every fill stays
            // hidden.
            _karaokeAreaFill.Visible = (_lockedStyle == HeroStyle.Karaoke);
            _rockAreaFill.Visible = (_lockedStyle == HeroStyle.Rock);
            _urbanAreaFill.Visible = (_lockedStyle == HeroStyle.Urban);
            _clubAreaFill.Visible = (_lockedStyle == HeroStyle.Club);
        }
        #endregion

        #region Essence
        // Обновление описания
        private void _UpdateDescLabel(HeroStyle style)
        {
            if (_descLabel == null)
            {
                Log.e("Failed to update description label: Text widget is null");
                return;
            }

            // A style outside the four leaves the previous text in place.
            if (style == HeroStyle.Karaoke)
                _descLabel.Text = TextManager.Singleton.GetText("TEXTID_STYLE_DESC_KARAOKE");
            else if(style == HeroStyle.Rock)
                _descLabel.Text = TextManager.Singleton.GetText("TEXTID_STYLE_DESC_ROCK");
            else if(style == HeroStyle.Urban)
                _descLabel.Text = TextManager.Singleton.GetText("TEXTID_STYLE_DESC_URBAN");
            else if (style == HeroStyle.Club)
                _descLabel.Text = TextManager.Singleton.GetText("TEXTID_STYLE_DESC_CLUB");
        }
        // Выбор кнопки
        private void _HandleStyleAreaTouch(TouchAreaWidget touchArea)
        {
            if (touchArea == null)
            {
                Log.e("Failed to select style - Touch area is null");
                return;
            }

            // The area's Tag is parsed case-insensitively as a HeroStyle name. On a parse failure
            // the error is logged and DEFAULT_STYLE is used.
            HeroStyle style = DEFAULT_STYLE;
            try
            {
                style = (HeroStyle)Enum.Parse(typeof(HeroStyle), touchArea.Tag, true);
            }
            catch(Exception ex)
            {
                Log.wtf("Failed to select style", ex);
            }

            // Touching the locked style, the hero's current one, is ignored, with no sound and no
            // selection change.
            if (style == _lockedStyle)
                return;

            _selectedStyle = style;
            _StylesAnim_SelectBar(_selectedStyle);
            _UpdateDescLabel(_selectedStyle);

            // During creation the choice is pushed to CreateHeroForm right away, not only when
            // Play is pressed.
            if (!changeStyleMode)
                CreateHeroForm.SetHeroStyle(_selectedStyle);

            Audio.SoundManager
                .PlaySoundCoroutine("click_search", false, true);
        }
        // Нажата кнопка "Играть"
        private void _HandleStartButtonPress()
        {
            // This form is destroyed first, then hero creation continues in CreateHeroForm.
            Destroy();

            Spawn<CreateHeroForm>();
            Tutorial.sendNewConvertionsStatistics("select_style");
        }
        // Нажата кнопка "Сменить стиль"
        private void _HandleCangeStylePress()
        {
            // Step one of the change chain: ask the server for the price, with the reply handled
            // in _OnChangeClassCost.
            if (_selectedStyle == HeroStyle.None)
                return;

            UpdateHeroChangeClassRequestProtocolModel request = new UpdateHeroChangeClassRequestProtocolModel()
            {
                classId = (int)_selectedStyle
            };
            
            NetworkClient.SendQuery("get.chgcls_cost", request, true, 15).addEventListener(_OnChangeClassCost);
        }
        private bool _OnChangeClassCost(Logic.Event evt)
        {
            // Only a successful reply that carries a ClientMsg goes on to the warning dialog. Any
            // other reply ends the chain without a message, and true is returned either way.
            NetworkQueryEvent networkEvent = evt as NetworkQueryEvent;
            if (networkEvent != null)
            {
                ClientMsg owner = networkEvent.owner as ClientMsg;
                if (networkEvent.isSuccess && owner != null)
                {
                    GetHeroClassChangeCostResponceProtocolModel response = owner.GetModel<GetHeroClassChangeCostResponceProtocolModel>();
                    _HandleCangeStyle(response.cost);
                }
            }
            return true;
        }
        private void _HandleCangeStyle(int priceVal)
        {
            MessageForm warningForm = MessageForm.SelectStyleWarning(null, null);

            // On confirmation, a hero with fewer reals than the price gets the buy dialog instead
            // of the change.
            warningForm.setActionHandler((ok) => 
            {
                if (ok)
                {
                    if (GameData.hero.reals < priceVal)
                    {
                        MessageForm.BuyReals(Strings.GetErrorTag(eErrors.UPDATE_NOT_ENOUGH_REALS), (openBank) =>
                        {
                            if (openBank)
                                MainForm.Current.AddRestoreAction(() => _HandleCangeStyle(priceVal));
                        });
                    }
                    else
                    {
                        // The change request is sent only after the warning form is destroyed, so
                        // the studio rebuild happens without the dialog still open.
                        warningForm.destroyed += (f) => { _changeHeroStyle(); };
                    }
                }
            });
            warningForm.setActionTextParams(
                GameRender.getCost(priceVal, GameRender.CurrencyType.RUBY, GameRender.IconSize.BIG));

            var classData = GameData.getClass((int)_selectedStyle);

            // Fills the "style" placeholder of the warning text with the localized name of the
            // selected class.
            string txt = TextManager.Singleton.ParseAndFormat("TRAINING_CHANGE_STYLE_WARNING_TEXT", (String theName, ref String theValue, ref Boolean theResult) =>
            {
                theResult = false;
                    if (theName == "style")
                {
                    theValue = TextManager.Singleton.GetText(classData.name);
                    theValue += "<nbsp0>";
                    theResult = true;
                }
            });

            warningForm.setMessagePlainText(txt);
        }

        private void _changeHeroStyle()
        {
            UpdateHeroChangeClassRequestProtocolModel request = new UpdateHeroChangeClassRequestProtocolModel() 
            {
                classId = (int)_selectedStyle
            };
            NetworkClient.SendQuery("update.chgcls", request, true, 15).addEventListener(_onChangeStyleRequest);
        }

        private bool _onChangeStyleRequest(Logic.Event evt)
        {
            NetworkQueryEvent networkEvent = evt as NetworkQueryEvent;

            if (networkEvent.isSuccess)
            {
                // Effects are turned off while the form stack is reset to its first form and the
                // map and studio are shown, then the previous flag is restored.
                var enabled = Form.enableFx;
                Form.enableFx = false;

                MainForm.RestoreFirst();

                MapForm.Get().Visible = true;
                StudioForm.Spawn();

                Form.enableFx = enabled;

                // After the switch, the hero's listeners, the concert list and the boutique state
                // are refreshed.
                GameData.hero.notify();

                ConcertHandler.sendRequestList();
                BoutiqueForm.resetChanges(true);
            }

            return true;
        }

        private void _HandleCloseButtonPress(ButtonWidget button)
        {
            // Closing does something only in change mode, and the button is hidden otherwise.
            if (changeStyleMode)
                _restoreLastForm();
        }

        private void _restoreLastForm()
        { 
            // Returns to the previous form with transitions off and puts the effects flag back as
            // it was.
            var enabled = Form.enableFx;
            Form.enableFx = false;

            MainForm.RestoreLast();

            Form.enableFx = enabled;
        }
        #endregion //Essence

        #region History
        protected override RestoreAction Store()
        {
            // Mode and selection are copied into locals so the restore action respawns the form
            // with the same state after this instance is gone.
            var changeStyle = changeStyleMode;
            var style = _selectedStyle;

            return new RestoreAction(() =>
            {
                Spawn<SelectStyleForm>(form =>
                {
                    form.changeStyleMode = changeStyle;
                    form._selectedStyle = style;
                });

                return true;
            });
        }
        #endregion

        #region Form overrides
        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();

            ApplyProto("SelectStyleForm");
        }

        protected override void _OnConstructed()
        {
            base._OnConstructed();

            #region Styles selector
            // Area
            if (_karaokeArea != null)
                _karaokeArea.touched += _HandleStyleAreaTouch;
            if (_rockArea != null)
                _rockArea.touched += _HandleStyleAreaTouch;
            if (_urbanArea != null)
                _urbanArea.touched += _HandleStyleAreaTouch;
            if (_clubArea != null)
                _clubArea.touched += _HandleStyleAreaTouch;
            // Button
            if (_startButton != null)
                _startButton.pressed += (b) => 
                { 
                    if (changeStyleMode)
                        _HandleCangeStylePress();
                    else
                        _HandleStartButtonPress();
                };

            if (_closeButton != null)
            {
                _closeButton.Visible = changeStyleMode;
                _closeButton.pressed += _HandleCloseButtonPress;
            }
            #endregion

            // Инициализируем проигрыватель стилей
            _StylesAnim_Create();

            // A restored form keeps its stored selection; a new one starts at DEFAULT_STYLE.
            if (_selectedStyle == HeroStyle.None)
                _selectedStyle = DEFAULT_STYLE;

            if (!changeStyleMode)
            {
                // Установить стиль в создаваемом герое
                CreateHeroForm.SetHeroStyle(_selectedStyle);
            }
            else
            {
                // The hero's current class becomes the locked style. Example: a Karaoke hero with
                // the default selection moves to Rock, so a changeable style starts selected.
                _lockedStyle = (HeroStyle)GameData.hero.classID;
                if (_selectedStyle == _lockedStyle)
                    _selectedStyle = DEFAULT_STYLE_ALTERNATE;

                _StylesAnim_LockStyle();
            }

            // Обновим описание
            _StylesAnim_SelectBar(_selectedStyle);
            _UpdateDescLabel(_selectedStyle);
        }

        protected override void _OnDestroy()
        {
            _StylesAnim_Destroy();

            base._OnDestroy();
        }
        #endregion

        #region Time callbacks
        public override void OnFixedUpdate(float delta)
        {
            base.OnFixedUpdate(delta);
            // Animation updates run on the fixed step, while positioning and drawing happen in
            // OnDraw.
            _StylesAnim_Update();
        }
        #endregion

        #region Rendering
        public override void OnDraw()
        {
            base.OnDraw();
            _StylesAnim_Draw();
        }
        #endregion
    }
}
