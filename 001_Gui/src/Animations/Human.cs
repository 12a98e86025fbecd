/*
 * Assembles a clothed human character from separate animation assets. A gender-specific body
 * animation supplies per-frame slots, and a clothing animation per body element is swapped into
 * the matching slot; a left-arm animation carries the weapon animation. Clothing labels, weapon
 * and action are stored while unconstructed and replayed by Construct. Colour lists and overrides
 * are pushed onto every symbol named color1 to color9 by Colorize. When baking is on, most clothes
 * are shown through BakedAnimation copies that OnPrepareGeometry rebuilds after each Colorize or
 * GPU refresh. OnActionUpdate detaches the clothes, moves the body to the new action's frame and
 * reattaches them.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Geom2d;
using Logic;
using TweenEngine;

namespace Animations
{    
    public class Human : Hero
    {        
        /// <summary>
        /// InternalScale reads index 1 for a male figure and index 0 for a female one.
        /// </summary>
        static float[] SCALES = { 0.9f, 3.165344f };

        /// <summary>
        /// The position of a name here is the body id used everywhere else. Row i of vBodySubNames
        /// must describe the same element. Construct also builds asset names from these strings, as
        /// "clothes_man_" or "clothes_girl_" plus the name.
        /// </summary>
        static string[] vBodyElementNames = {
                    "head",
                    "body1",
                    "body2",
                    "body3",
                    "Larm1",
                    "Larm2",
                    "Larm3",
                    "Rarm1",
                    "Rarm2",
                    "Rarm3",
                    "Rarm4",
                    "rarm6",

                    "Lfoot1",
                    "Lfoot2",
                    "Lfoot3",
                    "Rfoot1",
                    "Rfoot2",
                    "Rfoot3",
                    "hair",

                    "hair_play",
                    "Lfoot2_plus",
                    "Lfoot3_plus",
                    "Rfoot3_play",
                    "Rfoot3_plus",
                    "head_play",
                    "Rarm5",

                    "mouth1",
                    "mouth2",
                    
                    
                    "head_equip",
                    "head_equip2",
                    "head_equip3",

                    "equip_skin",
                    
                    "body1_equip",
                    "body2_equip",
                    
                    
                    "Larm1_equip",
                    "Larm2_equip",
                    "Larm3_equip",
                };

        /// <summary>
        /// Row i lists the sub-symbol paths inside element i's clothing animation. Column j is the
        /// nClothId that SetCloth takes, so Skin writing head column 4 targets "face.skin". Row
        /// lengths also fix the shape of mClothesNames, so adding a path here adds a settable slot.
        /// </summary>
        static string[][] vBodySubNames = { 
                            new string[] {"face", "hair", "misc", "hair.misc", "face.skin"}, // head
                            new string[] {"top", "top.skin"}, // body1
                            new string[] {"top", "top.skin"}, // body2
                            new string[] {"pants","pants.skin" }, // body3
                            new string[] {"top", "top.skin"}, // Larm1
                            new string[] {"top", "top.skin"},// Larm2
                            new string[] {"top", "top.skin"},// Larm3
                            new string[] {"top", "top.skin"},// Rarm1
                            new string[] {"top", "top.skin"},// Rarm2
                            new string[] {"top", "top.skin"},// Rarm3
                            new string[] {"arm", "arm.top.skin", "arm.skin", "arm.skin2"}, // Rarm4
                            new string[] {"skin"}, // rarm6

                            new string[] {"pants", "boots", "pants.skin"}, // Lfoot1
                            new string[] {"pants", "boots", "pants.boots", "pants.skin"}, // Lfoot2
                            new string[] {"boots", "boots.skin"},//  Lfoot3
                            new string[] {"pants", "boots", "pants.skin"}, // Rfoot1
                            new string[] {"pants", "boots", "pants.boots", "pants.skin"},// Rfoot2
                            new string[] {"boots", "boots.skin"},// Rfoot3

                            
                            new string[] {"hair"}, // hair,
                            new string[] {}, // hair_play,
                            new string[] {"pants", "boots", "pants.boots", "pants.skin"},//  Lfoot2_plus
                            new string[] {"boots", "boots.skin"},//  Lfoot3_plus
                            new string[] {"foot_shake.Rfoot3.boots", "foot_shake.Rfoot3.boots.skin"}, //  Rfoot3_play
                            new string[] {"boots", "boots.skin"},// Rfoot3_plus
                            new string[] {"head_shake.head.face", "head_shake.head.hair", "head_shake.head.misc", "head_shake.head.hair.misc", "head_shake.head.face.skin"}, // head_play
                            new string[] {"arm", "arm.top.skin"}, // Rarm5

                            new string[] {"skin"}, // mouth1,
                            new string[] {"skin"}, // mouth2,

                            new string[] {"hair", "hair.misc",},  // head_equip,
                            new string[] {"misc"},  // head_equip2,
                            new string[] {"face", "face.skin"},  // head_equip3,

                            new string[] {"skin"},  // equip_skin,

                            new string[] {"top", "top.skin"}, // body1_equip,
                            new string[] {"top", "top.skin"}, // body2_equip,
                          

                            new string[] {"top", "top.skin"}, // Larm1_equip
                            new string[] {"top", "top.skin"},// Larm2_equip
                            new string[] {"top", "top.skin"},// Larm3_equip
                        

                            };


        /// <summary>
        /// Filled once by the static constructor, mapping each element name to its index in
        /// vBodyElementNames.
        /// </summary>
        static Dictionary<string, int> vBodyElementsMap = null;


        /// <summary>
        /// Equals the length of vBodyElementNames (37 entries), set in the static constructor.
        /// </summary>
        static int nBodyElementsNumber = 0;

        /// <summary>
        /// With alpha 0 the override weight in MakeColorModifier is zero, so this value leaves list
        /// colours unchanged.
        /// </summary>
        static Color C_DEFAULT_OVERLOADED_COLOR = new Color(1, 1, 1, 0);
        /// <summary>
        /// Construct extracts each of these children from the weapons animation into mWeaponEffects
        /// at the same index; StartWeaponEffect looks names up here.
        /// </summary>
        static string[] mWeaponEffectsNames = { "petKiller", "hit", "hit2" };


        /// <summary>
        /// The parameterless form always enables baking.
        /// </summary>
        public Human()
            : this(true)
        {
        }

        /// <summary>
        /// Builds the label grid in the shape of vBodySubNames, with every label empty. These
        /// labels outlive Deconstruct and are what Construct replays.
        /// </summary>
        public Human(bool bake)
        {
            mClothesNames = new string[nBodyElementsNumber][];

            for (int i = 0; i < nBodyElementsNumber; ++i)
            {
                int size = vBodySubNames[i].Length;
                mClothesNames[i] = new string[size];

                for (int j = 0; j < size; j++)
                {
                    mClothesNames[i][j] = String.Empty;
                }
            }

            mBakeClothes = bake;

            // ResetData also sets mWasColorizedInCurrentTick, so the first geometry pass after
            // construction bakes.
            ResetData();
        }

        /// <summary>
        /// Static field initializers run before this body, so vBodyElementNames is already filled.
        /// A repeated name would map to its last index, because the indexer overwrites.
        /// </summary>
        static Human()
        {
            nBodyElementsNumber = vBodyElementNames.Length;

            vBodyElementsMap = new Dictionary<string, int>();

            for (int i = 0; i < nBodyElementsNumber; ++i)
                vBodyElementsMap[vBodyElementNames[i]] = i;
        }

        /// <summary>
        /// Returns the figure to its unconstructed defaults and drops its animations. It leaves
        /// mClothesNames, mUsedActions, mBakeClothes and the stored action untouched, and IsMale
        /// relies on that.
        /// </summary>
        void ResetData()
        {
            mIsMale = true;
            mWeaponName = string.Empty;

            ClearBakedClothes();

            CAnimation.Clear(ref mClothes);
            CAnimation.Clear(ref mWeapon);
            CAnimation.Clear(ref mArm);

            // Fresh lists are created, so colours set before a reset are lost, unlike clothing
            // labels.
            mSkinColorList = new List<Color>();
            mHairColorList = new List<Color>();
            mMiscColorList = new List<Color>();
            mTopColorList = new List<Color>();
            mPantsColorList = new List<Color>();
            mFaceColorList = new List<Color>();
            mBootsColorList = new List<Color>();

            
                CAnimation.Clear(ref mWeaponEffects);
                // Entries stay null until Construct finds the matching child; StartWeaponEffect
                // checks for null.
                mWeaponEffects = new CAnimation[mWeaponEffectsNames.Length];
            


            mConstructed = false;
            mOverriddenMiscColor = new Color();
            mOverriddenTopColor = new Color();
            mOverriddenPantsColor = new Color();
            mOverriddenBootsColor = new Color();
            mDoAutomaticColorize = false;
            // True so the next OnPrepareGeometry rebakes the clothes.
            mWasColorizedInCurrentTick = true;
        }

        protected override void OnConstructed()
        {
            base.OnConstructed();

            // Deconstruct removes this same handler, so each construct and deconstruct pair leaves
            // the event balanced.
            GameCore.Instance.onRefreshGPUResources += OnRefreshGPUResources;
        }

        public override bool Deconstruct()
        {
            // Unsubscribes before ResetData clears the state that the handler's flag drives.
            GameCore.Instance.onRefreshGPUResources -= OnRefreshGPUResources;

            ResetData();

            return base.Deconstruct();
        }

        /// <summary>
        /// After GPU resources reload, the baked copies are rebuilt on the next OnPrepareGeometry
        /// through this flag.
        /// </summary>
        void OnRefreshGPUResources()
        {
            mWasColorizedInCurrentTick = true;
        }

        protected override float InternalScale
        {
            // ThrowWeapon multiplies this by mScale to size the thrown weapon.
            get { return SCALES[mIsMale ? 1 : 0]; }
        }

        /// <summary>
        /// Only when baking is on and the element name does not start with "head" is a baked copy
        /// used. For example, "hair" and "body1" qualify, but "head_play" and "head_equip2" do not.
        /// The id must be a valid index into vBodyElementNames.
        /// </summary>
        public bool CanBakeCloth(int id)
        {
            if (mBakeClothes)
            {
                string clothName = vBodyElementNames[id];

                if (!clothName.StartsWith("head") && clothName != "Larm4")
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// DetachClothes and DoReattach go through here, so bakeable elements appear on the body as
        /// their baked copy. The live mClothes entry still receives labels and colours and is the
        /// source for Bake.
        /// </summary>
        CAnimation GetCloth(int id)
        {
            if (CanBakeCloth(id))
            {
                return mBakedClothes[id];
            }

            return mClothes[id];
        }

        public bool AutomaticColorize
        {
            // When false, the cloth and colour setters only store values, and the caller must call
            // Colorize for them to show.
            get
            {
                return mDoAutomaticColorize;
            }
            set
            {
                mDoAutomaticColorize = value;
            }
        }

        /// <summary>
        /// Changing the gender rebuilds the whole figure from the other body set with the same
        /// actions. The clothes and action names are kept because ResetData does not clear them;
        /// the weapon name, which it clears, is put back.
        /// </summary>
        public bool IsMale
        {
            get { return mIsMale; }
            set
            {
                if (mIsMale != value)
                {
                    // Deconstruct runs ResetData, which clears the weapon name, so the name and
                    // the constructed state are captured first.
                    bool constructed = IsConstructed;
                    string weaponName = mWeaponName;

                    if (constructed)
                        Deconstruct();

                    mIsMale = value;
                    mWeaponName = weaponName;

                    if (constructed)
                        Construct(mUsedActions);
                }
            }
        }

        public override bool IsPet
        {
            get { return false; }
        }

        /// <summary>
        /// Callback for mAnimation.DoAction. It handles only depth-2 symbols whose parent is
        /// "anims", the body's per-element slots. For each depth-2 symbol it returns false, and
        /// true for every other symbol.
        /// </summary>
        bool DoReattach(ISymbol symbol, int depth)
        {
            if (depth == 2)
            {
                if (symbol.Parent.Name == "anims")
                {
                    string name = symbol.Name;

                    switch (name)
                    {
                        // The arm slot is left alone here because OnActionUpdate places mArm into
                        // it separately.
                        case "Larm4":
                            {
                                break;
                            }
                        case "weapon":
                        case "skin":
                            {
                                Log.w("Don't know what to do with '" + name + "'");
                                break;
                            }
                        default:
                            {
                                int body = -1;

                                // Slot names that are not body elements are skipped without
                                // notice.
                                if (vBodyElementsMap.TryGetValue(name, out body))
                                {
                                    mAnimation.ReplaceAnimation(symbol, GetCloth(body));
                                }
                                break;
                            }
                    }
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// Detaches whichever copy GetCloth currently shows, baked or live, for every element.
        /// </summary>
        void DetachClothes()
        {
            for (int i = 0; i < nBodyElementsNumber; i++)
            {
                GetCloth(i).Detach();
            }
        }

        void AttachClothes()
        {
            mAnimation.DoAction(DoReattach);
        }

        /// <summary>
        /// Runs only after Construct. Clothes come off first, the body moves to the action's frame,
        /// and AttachClothes then fills the slots that frame contains. The action name is mapped
        /// through ReplaceAction, so "talk_end" plays the "dirt_hurt" frame.
        /// </summary>
        protected override void OnActionUpdate()
        {
            if (mConstructed)
            {
                DetachClothes();

                mAnimation.GoToFrame(ReplaceAction(mActionName));

                AttachClothes();

                // Goes through the setter so the weapon animation is moved to the stored label
                // again.
                Weapon = mWeaponName;

                if (mArm == null)
                {
                    bool bIsMale = mIsMale;

                    // Created once per construction, named "Larm4" and given the weapon animation
                    // in its "arm.weapon" slot. Later updates only detach it so it can move into
                    // the new frame's slot.
                    mArm = AniManager.Instantiate(bIsMale ? "clothes_man_Larm4" : "clothes_girl_Larm4");

                    mArm.Name = "Larm4";
                    mArm.ReplaceAnimation(new SearchPath("arm.weapon", 1), mWeapon);
                }
                else
                {
                    mArm.Detach();
                }

                SearchPath path = new SearchPath("anims.Larm4", 1);

                // Some frames have no arm slot; the arm then stays detached until a frame that has
                // one.
                if (mAnimation.IsExists(path))
                {
                    mAnimation.ReplaceAnimation(path, mArm);
                }

                // TrashWeapon may have moved the weapon to the body's "anims.weapon" slot; this
                // returns it to the arm.
                if (mWeapon.Root.Parent != mArm.Root.GetChild("arm"))
                {
                    mWeapon.Detach();
                    mArm.ReplaceAnimation(new SearchPath("arm.weapon", 1), mWeapon);
                }
            }
        }

        public string Weapon
        {
            get
            {
                return mWeaponName;
            }
            set
            {
                // The name is always stored. Before Construct, only the stored value changes, and
                // Construct applies it.
                mWeaponName = value;

                if (mConstructed)
                {
                    mWeapon.GoToFrame(mWeaponName);
                }
            }
        }

        /// <summary>
        /// Handles the HERO_WEAPON_TRASH event. When the current frame has an "anims.weapon" slot,
        /// the weapon moves out of the arm into that slot with its label reapplied. Otherwise,
        /// unless its root is named "anims.weapons", it jumps to frame 1. OnActionUpdate moves it
        /// back to the arm.
        /// </summary>
        public void TrashWeapon()
        {
            if (mAnimation != null)
            {
                ISymbol weaponSlot = mAnimation.FindChild(new SearchPath("anims.weapon", 1));

                if (weaponSlot != null)
                {
                    if (mWeapon.Root.Parent != weaponSlot)
                    {
                        mWeapon.Detach();
                        mWeapon.GoToFrame(mWeaponName);
                        mAnimation.ReplaceAnimation(new SearchPath("anims.weapon", 1), mWeapon);
                    }
                }
                else if (mWeapon.Root.FullName != "anims.weapons")
                {
                    mWeapon.GoToFrame(1);
                }
            }
        }

        /// <summary>
        /// Creates a separate WeaponObject with the current weapon label. It starts at the arm's
        /// origin in world space and is tweened over throwTime to the rotation offset and to (posX,
        /// posY). If the arm symbol is missing, the object keeps its default placement but is still
        /// tweened. The caller receives the object.
        /// </summary>
        public WeaponObject ThrowWeapon(float throwTime, float posX, float posY, float rotation, Action onFinish)
        {
            WeaponObject weapon = new WeaponObject();
            weapon.Construct(Weapon);

            ISymbol fromSymbol = mAnimation.FindChild(new SearchPath("anims.Larm4.arm", 1));

            if (fromSymbol != null)
            {
                Matrix2D tr = fromSymbol.FullTransform;

                Vector p = tr.ApplyTo(new Vector(0, 0));

                //проекция на базовые координаты
                Vector v = p;

                //отскайленный вектор
                p.x = (int)((v.x) * FullScaleX);
                p.y = (int)((v.y) * FullScaleY);

                //смещение на позицию героя
                p.x += (int)X;
                p.y += (int)Y;

                weapon.X = p.x;
                weapon.Y = p.y;
                weapon.Zoom = mScale * InternalScale;

                weapon.FlipY = FlipY;
                weapon.Flip = !Flip;

                //сбросим позицию
                tr.SetTranslate(0, 0);

                weapon.TransformModification = tr;

                // The rotation starts at pi, so the rotation tween below ends at pi plus the
                // rotation argument.
                weapon.RotationModification = (float)Math.PI;
            }

            // The accessor is registered before any tween targets the ObjectModifier.
            WeaponObject.TweenAccessor.Registrate();
            WeaponObject.ObjectModifier model = new WeaponObject.ObjectModifier(weapon);

            // This tween, type 2, targets a single value, the final rotation. The type 1 tween
            // below targets the two position values. Both share throwTime.
            TweenEngine.Tween.To(model, 2, throwTime).Target(weapon.RotationModification+rotation).Start(TweenManagerAccessor.Manager());

            TweenEngine.Tween xyMoveTween = TweenEngine.Tween.To(model, 1, throwTime).Target(posX, posY).Start(TweenManagerAccessor.Manager());

            // Only the position tween carries the callback. On event type 8 it runs onFinish, if
            // one was given, and then makes the weapon dispatch CLEANUP.
            xyMoveTween.SetCallback(new TweenCallback.OnEvent((type, source) =>
            {
                if (type == 8)
                {
                    if (onFinish != null)
                    {
                        onFinish();
                    }

                    weapon.dispatchEvent(new Logic.Event(GameEvent.CLEANUP));
                }
            }));            

            return weapon;
        }

        /// <summary>
        /// The body id wraps modulo the element count, so with 37 elements an id of 39 addresses
        /// body2. A negative id keeps its sign under % and is out of range. The column is not
        /// wrapped and must fit the row. The label is always stored; only the live clothing
        /// animation is updated, and its baked copy changes only after the next Colorize or GPU
        /// refresh.
        /// </summary>
        public void SetCloth(int nBodyId, int nClothId, string sLabel)
        {
            nBodyId %= mClothesNames.Length;
            mClothesNames[nBodyId][nClothId] = sLabel;

            if (mConstructed)
            {
                mClothes[nBodyId].GoToFrame(new SearchPath(vBodySubNames[nBodyId][nClothId], 1), sLabel);
                // After the label change, the element is played from its root.
                mClothes[nBodyId].Play(SearchPath.Root, 0, true);
            }
        }

        public string Face
        {
            // Write-only. Column 0 of head, head_play and head_equip3 is each element's "face"
            // path.
            set
            {
                SetCloth(vBodyElementsMap["head"], 0, value);
                SetCloth(vBodyElementsMap["head_play"], 0, value);
                SetCloth(vBodyElementsMap["head_equip3"], 0, value);

                InternalColorize();
            }
        }

        public string Hair
        {
            set
            {
                // Columns here are the "hair" paths: hair 0, head 1, head_play 1 and head_equip 0.
                SetCloth(vBodyElementsMap["hair"], 0, value);
                SetCloth(vBodyElementsMap["head"], 1, value);
                SetCloth(vBodyElementsMap["head_play"], 1, value);
                SetCloth(vBodyElementsMap["head_equip"], 0, value);

                InternalColorize();
            }
        }

        public string Cap
        {
            set
            {
                // Columns 2 and 3 of head and head_play are "misc" and "hair.misc"; the two equip
                // rows cover the same paths. Cap colours come from the misc list.
                SetCloth(vBodyElementsMap["head"], 2, value);
                SetCloth(vBodyElementsMap["head"], 3, value);
                SetCloth(vBodyElementsMap["head_play"], 2, value);
                SetCloth(vBodyElementsMap["head_play"], 3, value);
                SetCloth(vBodyElementsMap["head_equip2"], 0, value);
                SetCloth(vBodyElementsMap["head_equip"], 1, value);

                InternalColorize();
            }
        }

        public string Body
        {
            set
            {
                // Every "top" column, on the torso, both arms and the equip variants.
                SetCloth(vBodyElementsMap["body1"], 0, value);
                SetCloth(vBodyElementsMap["body2"], 0, value);
                SetCloth(vBodyElementsMap["Larm1"], 0, value);
                SetCloth(vBodyElementsMap["Larm2"], 0, value);
                SetCloth(vBodyElementsMap["Larm3"], 0, value);
                SetCloth(vBodyElementsMap["Rarm1"], 0, value);
                SetCloth(vBodyElementsMap["Rarm2"], 0, value);
                SetCloth(vBodyElementsMap["Rarm3"], 0, value);


                SetCloth(vBodyElementsMap["body1_equip"], 0, value);
                SetCloth(vBodyElementsMap["body2_equip"], 0, value);
                SetCloth(vBodyElementsMap["Larm1_equip"], 0, value);
                SetCloth(vBodyElementsMap["Larm2_equip"], 0, value);
                SetCloth(vBodyElementsMap["Larm3_equip"], 0, value);

                InternalColorize();
            }
        }

        public string Pants
        {
            set
            {
                // Every "pants" column of the torso bottom and the leg elements.
                SetCloth(vBodyElementsMap["body3"], 0, value);
                SetCloth(vBodyElementsMap["Lfoot1"], 0, value);
                SetCloth(vBodyElementsMap["Lfoot2"], 0, value);
                SetCloth(vBodyElementsMap["Lfoot2_plus"], 0, value);
                SetCloth(vBodyElementsMap["Rfoot1"], 0, value);
                SetCloth(vBodyElementsMap["Rfoot2"], 0, value);

                InternalColorize();
            }
        }

        public string Boots
        {
            set
            {
                // Column 0 of the third foot segments is "boots". The next group writes the
                // "boots" column of the upper leg elements, and the group after it writes
                // "pants.boots" together with Lfoot1's "boots" column.
                SetCloth(vBodyElementsMap["Rfoot3"], 0, value);
                SetCloth(vBodyElementsMap["Rfoot3_play"], 0, value);
                SetCloth(vBodyElementsMap["Lfoot3"], 0, value);
                SetCloth(vBodyElementsMap["Lfoot3_plus"], 0, value);
                SetCloth(vBodyElementsMap["Rfoot3_plus"], 0, value);

                SetCloth(vBodyElementsMap["Rfoot2"], 1, value);
                SetCloth(vBodyElementsMap["Lfoot2"], 1, value);
                SetCloth(vBodyElementsMap["Lfoot2_plus"], 1, value);
                SetCloth(vBodyElementsMap["Rfoot1"], 1, value);


                SetCloth(vBodyElementsMap["Rfoot2"], 2, value);
                SetCloth(vBodyElementsMap["Lfoot1"], 1, value);
                SetCloth(vBodyElementsMap["Lfoot2"], 2, value);
                SetCloth(vBodyElementsMap["Lfoot2_plus"], 2, value);

                InternalColorize();
            }
        }

        public string Skin
        {
            set
            {
                // Writes every column whose path ends in "skin", "skin2" or "skin" alone, across
                // all elements.
                SetCloth(vBodyElementsMap["head"], 4, value);
                SetCloth(vBodyElementsMap["body1"], 1, value);
                SetCloth(vBodyElementsMap["body2"], 1, value);
                SetCloth(vBodyElementsMap["body3"], 1, value);
                SetCloth(vBodyElementsMap["Larm1"], 1, value);
                SetCloth(vBodyElementsMap["Larm2"], 1, value);
                SetCloth(vBodyElementsMap["Larm3"], 1, value);
                SetCloth(vBodyElementsMap["Rarm1"], 1, value);
                SetCloth(vBodyElementsMap["Rarm2"], 1, value);
                SetCloth(vBodyElementsMap["Rarm3"], 1, value);
                SetCloth(vBodyElementsMap["Rarm4"], 1, value);
                SetCloth(vBodyElementsMap["Rarm4"], 2, value);
                SetCloth(vBodyElementsMap["Rarm4"], 3, value);
                SetCloth(vBodyElementsMap["rarm6"], 0, value);

                SetCloth(vBodyElementsMap["Lfoot1"], 2, value);
                SetCloth(vBodyElementsMap["Lfoot2"], 3, value);
                SetCloth(vBodyElementsMap["Lfoot3"], 1, value);

                SetCloth(vBodyElementsMap["Rfoot1"], 2, value);
                SetCloth(vBodyElementsMap["Rfoot2"], 3, value);
                SetCloth(vBodyElementsMap["Rfoot3"], 1, value);

                SetCloth(vBodyElementsMap["Lfoot2_plus"], 3, value);
                SetCloth(vBodyElementsMap["Lfoot3_plus"], 1, value);
                SetCloth(vBodyElementsMap["Rfoot3_play"], 1, value);
                SetCloth(vBodyElementsMap["Rfoot3_plus"], 1, value);

                SetCloth(vBodyElementsMap["head_play"], 4, value);
                SetCloth(vBodyElementsMap["Rarm5"], 1, value);

                SetCloth(vBodyElementsMap["mouth1"], 0, value);
                SetCloth(vBodyElementsMap["mouth2"], 0, value);

                SetCloth(vBodyElementsMap["head_equip3"], 1, value);

                SetCloth(vBodyElementsMap["body1_equip"], 1, value);
                SetCloth(vBodyElementsMap["body2_equip"], 1, value);

                SetCloth(vBodyElementsMap["Larm1_equip"], 1, value);
                SetCloth(vBodyElementsMap["Larm2_equip"], 1, value);
                SetCloth(vBodyElementsMap["Larm3_equip"], 1, value);

                SetCloth(vBodyElementsMap["equip_skin"], 0, value);


                // The arm is not a body element, so its "skin" child gets the label directly, and
                // only while constructed.
                if (mConstructed)
                {
                    ISymbol skin = mArm.FindChild(new SearchPath("skin"));
                    if (skin != null)
                    {
                        skin.CurLabel = value;
                    }
                }

                InternalColorize();
            }
        }

        /// <summary>
        /// Only misc, top, pants and boots can be overridden. Each colour's alpha is its blend
        /// weight in MakeColorModifier. Colorize runs even when AutomaticColorize is false.
        /// Construct resets these overrides, so values set before construction are lost.
        /// </summary>
        public void OverrideColors(Color cMisc, Color cTop, Color cPants, Color cBoots)
        {
            mOverriddenMiscColor = cMisc;
            mOverriddenTopColor = cTop;
            mOverriddenPantsColor = cPants;
            mOverriddenBootsColor = cBoots;

            Colorize();
        }

        /// <summary>
        /// Alpha 0 makes each override's weight zero, restoring plain list colours.
        /// </summary>
        public void ResetOverridenColors()
        {
            mOverriddenMiscColor = C_DEFAULT_OVERLOADED_COLOR;
            mOverriddenTopColor = C_DEFAULT_OVERLOADED_COLOR;
            mOverriddenPantsColor = C_DEFAULT_OVERLOADED_COLOR;
            mOverriddenBootsColor = C_DEFAULT_OVERLOADED_COLOR;

            Colorize();
        }

        /// <summary>
        /// Names returning true get an empty animation in Construct instead of a loaded clothing
        /// asset. Males skip two elements, females skip eight, and "hair_play" is skipped for both.
        /// </summary>
        private bool IgnoreBodyElement(string name)
        {
            if (mIsMale)
            {
                if (name == "Rfoot3_plus" || name == "rarm6")
                {
                    return true;
                }
            }
            else
            {
                if (name == "Rfoot3_play" || name == "Lfoot2_plus" || name == "head_play" || name == "body1_equip" || name == "body2_equip" || name == "Larm1_equip" || name == "Larm2_equip" || name == "Larm3_equip")
                {
                    return true;
                }
            }

            if (name == "hair_play")
            {
                return true;
            }

            return false;
        }

        public override void Construct(string[] usedAnims)
        {
            Construct(usedAnims, true);
        }

        public void Construct(string[] usedAnims, bool bakeClothes)
        {
            // Set first so the Weapon, Action and SetCloth calls below apply to the new animations
            // instead of only storing values.
            mConstructed = true;

            mBakeClothes = bakeClothes;

            mUsedActions = usedAnims;

            Predicate<ISymbol> pred = null;

            // With a null action list, pred stays null and the body is instantiated without this
            // filter.
            if (mUsedActions != null)
            {
                int[] labelsPos = null;

                // Filter for instantiating the body. Symbols directly under the root are kept only
                // when their layer is active on the label frame of at least one used action;
                // deeper symbols are always kept. Label positions are looked up once, from the
                // first such symbol's parent.
                pred = (ISymbol symbol) =>
                {
                    if (symbol.Parent != null && symbol.Parent.Parent == null)
                    {
                        if (labelsPos == null)
                        {
                            labelsPos = new int[mUsedActions.Length];

                            for (int i = 0; i < labelsPos.Length; ++i)
                            {
                                symbol.Parent.Labels.TryToFind(mUsedActions[i], out labelsPos[i]);
                            }
                        }

                        for (int i = 0; i < labelsPos.Length; ++i)
                        {
                            if (symbol.GetLayer.IsActiveFrame(labelsPos[i]))
                            {
                                return true;
                            }
                        }

                        return false;
                    }

                    return true;
                };
            }

            mAnimation = AniManager.Instantiate(mIsMale ? "hero_man" : "hero_girl", pred);

            mAnimation.Play(1, true);
            mAnimation.Play(0);

            // Cleared so the weapons animation is instantiated without the body's action filter.
            pred = null;

            mWeapon = AniManager.Instantiate("weapons", pred);

            // Each effect found in the weapons animation is hidden and gets a command at its last
            // frame that rewinds, hides and detaches it from the body. It is then pulled out of
            // the weapons animation into mWeaponEffects. Because path is declared inside the loop,
            // each command keeps its own path.
            for (int i = 0, size = mWeaponEffectsNames.Length; i < size; ++i)
            {
                string weaponEffect = mWeaponEffectsNames[i];
                SearchPath path = new SearchPath(weaponEffect, 1);

                ISymbol symbol = mWeapon.FindChild(path);

                if (symbol != null)
                {
                    symbol.Visible = false;
                    symbol.Play(0, true);
                    mWeapon.AttachCommand(path, symbol.TotalFrames, new CommandRTDelegate((ISymbol symb) =>
                    {
                        symb.Play(0, true);
                        symb.Visible = false;
                        mAnimation.DeattachChild(path);

                        return false;
                    }
                    ));

                    mWeaponEffects[i] = mWeapon.ExtractChild(path);
                }
            }

            //setup clothes items including neglecting features
            mClothes = new CAnimation[nBodyElementsNumber];

            for (int i = 0; i < nBodyElementsNumber; i++)
            {
                string name = vBodyElementNames[i];

                // Ignored elements still get an animation object, so every index of mClothes is
                // filled.
                if (IgnoreBodyElement(name))
                {
                    mClothes[i] = AniManager.InstantiateEmpty();
                }
                else
                {
                    mClothes[i] = AniManager.Instantiate((mIsMale ? "clothes_man_" : "clothes_girl_") + name);
                }

                // The name matches the element name, the key the body's slots use.
                mClothes[i].Name = vBodyElementNames[i];
            }

            //prepare default values
            mOverriddenMiscColor = C_DEFAULT_OVERLOADED_COLOR;
            mOverriddenTopColor = C_DEFAULT_OVERLOADED_COLOR;
            mOverriddenPantsColor = C_DEFAULT_OVERLOADED_COLOR;
            mOverriddenBootsColor = C_DEFAULT_OVERLOADED_COLOR;

            //setup baked frames
            mBakedClothes = new BakedAnimation[nBodyElementsNumber];

            for (int i = 0; i < nBodyElementsNumber; i++)
            {
                mBakedClothes[i] = new BakedAnimation();
                mBakedClothes[i].Name = mClothes[i].Name;
            }

            //applying stacked controller values

            Weapon = mWeaponName;
            // Reapplies the stored weapon and action through their setters now that the parts
            // exist.
            Action = mActionName;

            // Replays every stored label, including empty ones, into the new clothing animations.
            for (int i = 0; i < mClothesNames.Length; i++)
            {
                for (int j = 0; j < mClothesNames[i].Length; j++)
                {
                    SetCloth(i, j, mClothesNames[i][j]);
                }
            }

            
            // Colours are applied here only when AutomaticColorize is true; otherwise the caller
            // calls Colorize.
            InternalColorize();

            base.Construct(mUsedActions);
            // Listeners go on the body's root, so they need the animation created above.
            AddListeners();
        }

        /// <summary>
        /// Clears and drops each existing baked copy. When there is no array yet, it allocates one
        /// of null entries so later indexing does not fail.
        /// </summary>
        void ClearBakedClothes()
        {
            if (mBakedClothes != null)
            {
                for (int i = 0; i < nBodyElementsNumber; ++i)
                {
                    if (mBakedClothes[i] != null)
                    {
                        mBakedClothes[i].Clear();
                        mBakedClothes[i] = null;
                    }
                }
            }
            else
            {
                mBakedClothes = new BakedAnimation[nBodyElementsNumber];
            }
        }

        /// <summary>
        /// Subscribes the weapon, hand and eye handlers to the body root. A null root is logged
        /// together with GameCore's load state.
        /// </summary>
        void AddListeners()
        {
            if (mAnimation != null)
            {
                if (mAnimation.Root != null)
                {
                    mAnimation.Root.addEventListener(GameEvent.HERO_WEAPON_TRASH, onWeaponTrash);
                    mAnimation.Root.addEventListener(GameEvent.HERO_HAND_OPEN, onHandOpen);

                    mAnimation.Root.addEventListener(GameEvent.START_EYES_ANIM, onPlayEyes);
                    mAnimation.Root.addEventListener(GameEvent.STOP_EYES_ANIM, onStopEyes);

                    mAnimation.Root.setDispatcherDebugInfo(mAnimation.Name);
                }
                else
                {
                    Log.e("WTF! Animation root is null. AnimLoadState{0}", GameCore._isAnimationLoaded);
                }
            }
        }

        /// <summary>
        /// Reacts only to HeroEvent instances. Every handler here returns false.
        /// </summary>
        bool onWeaponTrash(Logic.Event evt)
        {
            HeroEvent heroEvent = evt as HeroEvent;
            if (heroEvent != null)
            {
                TrashWeapon();
            }

            return false;
        }

        bool onHandOpen(Logic.Event evt)
        {
            HeroEvent heroEvent = evt as HeroEvent;
            if (heroEvent != null)
            {
            }

            return false;
        }

        /// <summary>
        /// The eye animation id is the first data item unboxed as int, or 0 when there is no data.
        /// A non-int first item makes the cast throw.
        /// </summary>
        bool onPlayEyes(Logic.Event evt)
        {
            HeroEvent heroEvent = evt as HeroEvent;
            if (heroEvent != null)
            {
                object[] data = heroEvent.Data;
                int ID = 0;

                if (data != null && data.Length > 0)
                {
                    ID = (int)data[0];
                }

                playEyesAnim(ID);
            }

            return false;
        }

        bool onStopEyes(Logic.Event evt)
        {
            HeroEvent heroEvent = evt as HeroEvent;
            if (heroEvent != null)
            {
                object[] data = heroEvent.Data;
                int ID = 0;

                if (data != null && data.Length > 0)
                {
                    ID = (int)data[0];
                }

                stopEyesAnim(ID);
            }

            return false;
        }


        /// <summary>
        /// Replaces the list contents in place, so the list objects stay the same. Each int is
        /// reinterpreted as uint, so -1 becomes 0xFFFFFFFF, before conversion with alpha 1.
        /// </summary>
        void ConvertColors(List<int> intColors, List<Color> colors)
        {
            colors.Clear();

            for (int i = 0; i < intColors.Count; ++i)
            {
                colors.Add(new Color32((uint)intColors[i]).ToUnityColor(1f));
            }
        }

        /// <summary>
        /// Each colour setter fills the list for one group of symbols, and index k serves symbols
        /// named color(k+1). InternalColorize then applies it when automatic colouring is on.
        /// </summary>
        public void SetSkinColor(List<int> colors)
        {
            ConvertColors(colors, mSkinColorList);

            InternalColorize();
        }

        public void SetHairColor(List<int> colors)
        {
            ConvertColors(colors, mHairColorList);

            InternalColorize();
        }

        /// <summary>
        /// Cap colours go to the misc list, which DoColorize uses for "misc" parents.
        /// </summary>
        public void SetCapColor(List<int> colors)
        {
            ConvertColors(colors, mMiscColorList);

            InternalColorize();
        }

        public void SetTopColor(List<int> colors)
        {
            ConvertColors(colors, mTopColorList);

            InternalColorize();
        }

        public void SetPantsColor(List<int> colors)
        {
            ConvertColors(colors, mPantsColorList);

            InternalColorize();
        }

        public void SetFaceColor(List<int> colors)
        {
            ConvertColors(colors, mFaceColorList);

            InternalColorize();
        }

        public void SetBootsColor(List<int> colors)
        {
            ConvertColors(colors, mBootsColorList);

            InternalColorize();
        }

        /// <summary>
        /// The base colour is the list entry at id, or white when the list is too short. Red, green
        /// and blue are blended toward the override by its alpha and clamped to 0..1. The offset
        /// passed is the result minus 1. Example: base red 0.8, override red 0.2 with alpha 0.5
        /// gives 0.5, so the red offset is -0.5. With alpha 0 the base is unchanged.
        /// </summary>
        ColorModifier MakeColorModifier(List<Color> colors, int id, Color overrideColor)
        {
            Vector4 vec = colors.Count > id ? colors[id] : new Vector4(1, 1, 1, 1);

            float overrideAlpha = overrideColor.a;

            vec.x = vec.x * (1.0f - overrideAlpha) + overrideColor.r * overrideAlpha;
            vec.y = vec.y * (1.0f - overrideAlpha) + overrideColor.g * overrideAlpha;
            vec.z = vec.z * (1.0f - overrideAlpha) + overrideColor.b * overrideAlpha;

            if (vec.x < 0)
            {
                vec.x = 0;
            }
            else if (vec.x > 1.0f)
            {
                vec.x = 1.0f;
            }

            if (vec.y < 0)
            {
                vec.y = 0;
            }
            else if (vec.y > 1.0f)
            {
                vec.y = 1.0f;
            }

            if (vec.z < 0)
            {
                vec.z = 0;
            }
            else if (vec.z > 1.0f)
            {
                vec.z = 1.0f;
            }

            return new ColorModifier(new ColorTransform(new Color(1, 1, 1, 1), new Color(vec.x - 1, vec.y - 1, vec.z - 1, 0.0f)));
        }

        /// <summary>
        /// Same base lookup as above, without override or clamping; used for skin, hair and face.
        /// </summary>
        ColorModifier MakeColorModifier(List<Color> colors, int id)
        {
            Vector4 vec = colors.Count > id ? colors[id] : new Vector4(1, 1, 1, 1);

            return new ColorModifier(new ColorTransform(new Color(1, 1, 1, 1), new Color(vec.x - 1, vec.y - 1, vec.z - 1, 0.0f)));
        }

        /// <summary>
        /// Handles symbols whose name starts with "color" and is longer than it, such as "color3".
        /// A last character of 1 to 9 gives a list index of 0 to 8, so "color3" reads index 2. The
        /// parent's name picks the list. Any such symbol returns false, even when its last
        /// character is not a digit; all other symbols return true.
        /// </summary>
        bool DoColorize(ISymbol symbol, int depth)
        {
            string name = symbol.Name;
            int len = color_Length;

            if (name.StartsWith("color") && name.Length > len)
            {
                char c = name[name.Length - 1];

                if (c >= '1' && c <= '9')
                {
                    int colorID = c - '1';

                    switch (symbol.Parent.Name)
                    {
                        case "skin":
                        case "skin2":
                        case "equip_skin":
                            {
                                symbol.CurColorModifier = MakeColorModifier(mSkinColorList, colorID);
                            }

                            break;
                        case "hair":
                            {
                                symbol.CurColorModifier = MakeColorModifier(mHairColorList, colorID);
                            }
                            break;
                        case "misc":
                            {
                                symbol.CurColorModifier = MakeColorModifier(mMiscColorList, colorID, mOverriddenMiscColor);
                            }
                            break;
                        case "top":
                            {
                                symbol.CurColorModifier = MakeColorModifier(mTopColorList, colorID, mOverriddenTopColor);
                            }
                            break;
                        case "pants":
                            {
                                symbol.CurColorModifier = MakeColorModifier(mPantsColorList, colorID, mOverriddenPantsColor);
                            }
                            break;
                        case "face":
                            {
                                symbol.CurColorModifier = MakeColorModifier(mFaceColorList, colorID);
                            }
                            break;
                        case "boots":
                            {
                                symbol.CurColorModifier = MakeColorModifier(mBootsColorList, colorID, mOverriddenBootsColor);
                            }
                            break;
                        default:
                            {
                                // Top colours also cover any parent under "anims.body1.top"; any
                                // other parent is only logged.
                                string fullName = symbol.Parent.FullName;

                                if (fullName.StartsWith("anims.body1.top"))
                                {
                                    symbol.CurColorModifier = MakeColorModifier(mTopColorList, colorID, mOverriddenTopColor);
                                }
                                else
                                {
                                    Log.w("NEW COLOR TAG WAS DISCOVERED!!! ADD IT TO LIST. '" + fullName + "." + name + "'");
                                }
                            }
                            break;
                    }
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// Walks every live clothing animation, the arm and the body's main nodes. Baked copies are
        /// not walked; instead the flag makes the next OnPrepareGeometry rebake them from the
        /// freshly coloured sources. Nothing happens before Construct.
        /// </summary>
        public void Colorize()
        {
            if (mConstructed)
            {
                foreach (CAnimation cloth in mClothes)
                {
                    cloth.DoAction(DoColorize);
                }

                mArm.DoAction(DoColorize);
                mAnimation.DoAction(DoColorize, TraverseType.OnlyMainNodes);

                mWasColorizedInCurrentTick = true;
            }
        }

        /// <summary>
        /// When baking and the flag is set, every bakeable copy is cleared before any is baked,
        /// then each is rebuilt from its live element. The flag is reset on every pass, so baking
        /// happens at most once per pass after a Colorize or GPU refresh.
        /// </summary>
        public override void OnPrepareGeometry()
        {
            if (mBakeClothes && mWasColorizedInCurrentTick)
            {
                for (int i = 0; i < nBodyElementsNumber; ++i)
                {
                    if (CanBakeCloth(i))
                    {
                        mBakedClothes[i].ClearBake();
                    }
                }

                for (int i = 0; i < nBodyElementsNumber; ++i)
                {
                    if (CanBakeCloth(i))
                    {
                        mBakedClothes[i].Bake(mClothes[i], 2.0f, 2.0f);
                    }
                }
            }

            mWasColorizedInCurrentTick = false;

            base.OnPrepareGeometry();
        }

        /// <summary>
        /// Used by every setter, so colours follow changes only while constructed with
        /// AutomaticColorize on.
        /// </summary>
        void InternalColorize()
        {
            if (mConstructed && mDoAutomaticColorize)
            {
                Colorize();
            }
        }

        /// <summary>
        /// Returns null before Construct, for a name not in mWeaponEffectsNames, or for an effect
        /// the weapons animation lacked. Otherwise the effect is added to the body root, reset to
        /// speed 1, shown and played. It is placed at the X and Y of the edge symbol's bounds in
        /// body space, using "anims.edge" when the frame has one and the arm's weapon edge
        /// otherwise. Its end-of-animation command later hides and detaches it.
        /// </summary>
        public IEventDispatcher StartWeaponEffect(string name)
        {
            if (mConstructed)
            {
                int index = -1;
                for (int i = 0; i < mWeaponEffectsNames.Length; ++i)
                {
                    if (mWeaponEffectsNames[i] == name)
                    {
                        index = i;
                        break;
                    }
                }

                if (index != -1 && mWeaponEffects[index] != null)
                {
                    mAnimation.AddChildTo(SearchPath.Root, false, mWeaponEffects[index], true);
                    mWeaponEffects[index].ResetAndSetSpeed(1);

                    ISymbol w = mWeaponEffects[index].Root;

                    if (w != null)
                    {
                        w.Visible = true;

                        w.Play(1, true);

                        ISymbol shtorm = null;

                        if (mAnimation.IsExists(new SearchPath("anims.edge", 1)))
                        {
                            shtorm = mAnimation.FindChild(new SearchPath("anims.edge", 1));
                        }
                        else
                        {
                           shtorm = mAnimation.FindChild(new SearchPath("anims.Larm4.arm.weapons.edge", 1));
                        }

                        Geom2d.Rect bounds = shtorm.GetBounds(mAnimation.Root, Matrix2D.identity, false);

                        Matrix2D tr = Matrix2D.Translate(bounds.X, bounds.Y);
                        // A flipped hero adds a (-1, 1) scale to the translation so the effect
                        // mirrors horizontally.
                        if (Flip)
                        {
                            tr.AddScaleRight(-1, 1);
                        }

                        w.CurTransformModifier = new TransformReplaceModifier(tr);
                        return w;
                    }
                }
            }

            return null;
        }

        //.   PRIVATE DATA         .////////////////////////////////////////////////////////////////////////////////////////////////////////.

        string[][] mClothesNames;

        /// <summary>
        /// Also selects the hero_man or hero_girl assets and the SCALES entry.
        /// </summary>
        bool mIsMale;
        /// <summary>
        /// Cleared by ResetData; IsMale saves and restores it around a rebuild.
        /// </summary>
        string mWeaponName;

        /// <summary>
        /// Live clothing per body element; receives labels and colours and is the source for
        /// baking.
        /// </summary>
        CAnimation[] mClothes;
        /// <summary>
        /// Only entries where CanBakeCloth is true are baked and shown.
        /// </summary>
        BakedAnimation[] mBakedClothes;
        /// <summary>
        /// The weapons animation minus its extracted effects; it sits either in the arm's
        /// "arm.weapon" slot or in the body's "anims.weapon" slot.
        /// </summary>
        CAnimation mWeapon;
        /// <summary>
        /// Left-arm animation hosting the weapon, placed into the body's "anims.Larm4" slot.
        /// </summary>
        CAnimation mArm;

        /// <summary>
        /// Each list's index k colours symbols named color(k+1) under the matching parent group.
        /// </summary>
        List<Color> mSkinColorList;
        List<Color> mHairColorList;
        List<Color> mMiscColorList;
        List<Color> mTopColorList;
        List<Color> mPantsColorList;
        List<Color> mFaceColorList;
        List<Color> mBootsColorList;

        /// <summary>
        /// Effect animations taken from the weapons asset, indexed like mWeaponEffectsNames.
        /// </summary>
        CAnimation[] mWeaponEffects;

        /// <summary>
        /// Kept so IsMale can rebuild with the same action filter.
        /// </summary>
        String[] mUsedActions;


        /// <summary>
        /// Gates every method that touches the animations; set at the start of Construct and
        /// cleared by ResetData.
        /// </summary>
        bool mConstructed = false;

        /// <summary>
        /// The alpha of each colour is its blend weight over the list colour.
        /// </summary>
        Color mOverriddenMiscColor;
        Color mOverriddenTopColor;
        Color mOverriddenPantsColor;
        Color mOverriddenBootsColor;

        /// <summary>
        /// Read by InternalColorize; ResetData sets it back to false.
        /// </summary>
        bool mDoAutomaticColorize;

        /// <summary>
        /// Read by CanBakeCloth and OnPrepareGeometry; Construct overwrites it.
        /// </summary>
        bool mBakeClothes;

        //set true on loading res in OnRefreshGPUResources()
        bool mWasColorizedInCurrentTick;

        /// <summary>
        /// Length of the "color" prefix (5); DoColorize requires names longer than this.
        /// </summary>
        static int color_Length = "color".Length;

        public static string[] ActionsToRemove()
        {
            // Returns the static array itself, so changes a caller makes persist for all callers.
            return vActionsToRemove;
        }

        /// <summary>
        /// The table is built on first use. Unmapped actions come back unchanged, for example
        /// "walk" stays "walk", while "talk_end" becomes "dirt_hurt". A null action throws from
        /// TryGetValue.
        /// </summary>
        public static string ReplaceAction(string action)
        {
            if (vActionsReplacement == null)
            {
                vActionsReplacement = new Dictionary<string, string>();
                vActionsReplacement["talk_end"] = "dirt_hurt";
            }

            string str = string.Empty;

            if (!vActionsReplacement.TryGetValue(action, out str))
            {
                str = action;
            }

            return str;
        }

        static string[] vActionsToRemove = { "talk_end", "hell_rider_helloween" };
        static Dictionary<string, string> vActionsReplacement = null;
	}
}
