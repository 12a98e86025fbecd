/*
 * Shows an arena background animation and fakes parallax by moving its "bg.bg" child between
 * frames labeled "left", "center" and "right". It also plays ambient sounds that the animation
 * announces through sound events on its root. Construct instantiates the animation, reads the
 * labels and size, and subscribes the sound handlers; Deconstruct unsubscribes them and stops
 * every sound. Each Update runs SoundTick, which switches between playing a random one-shot sound
 * and waiting through a silence, counted in ticks. While PlaySound is true, a single looping sound
 * also plays.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Animations
{
    public class ParalaxBack : AnimationObject
    {
        public ParalaxBack()
            : base()
        {
            // Multiplies the fixed 0.45 factor in InternalScale.
            InternalZoomModifier = 1.0f;
        }

        public override bool Deconstruct()
        {
            if (mAnimation != null && mAnimation.Root != null)
            {
                mAnimation.Root.removeEventListener(Logic.GameEvent.GE_SND_VOLUME, SoundBalanceHandler);
                mAnimation.Root.removeEventListener(Logic.GameEvent.GE_SND_ADD, SoundAddHandler);
                mAnimation.Root.removeEventListener(Logic.GameEvent.GE_SND_PLAY, SoundPlayHandler);
            }

            mArenaName = null;

            // Stops each one-shot sound and the loop, then swaps in a loop entry with an empty
            // name, whose Play calls do nothing.
            foreach (var sd in sounds)
            {
                sd.Play(false);
            }
            sounds.Clear();
            loopSound.Play(false);
            loopSound = new SoundData(string.Empty);
            currentSound = null;

            return base.Deconstruct();
        }

        public string ArenaName
        {
            get
            {
                return mArenaName;
            }
        }

        /// <summary>
        /// The getter always reports 1 whatever was set, while the set value still reaches the base
        /// class.
        /// </summary>
        public override float Zoom
        {
            get
            {
                return 1.0f;
            }
            set
            {
                base.Zoom = value;
            }
        }

        public float InternalZoomModifier
        {
            get;
            set;
        }

        protected override float InternalScale
        {
            get
            {
                const float zoom = 0.45f;
                // For example, a modifier of 2 gives a scale of 0.9.
                return zoom * InternalZoomModifier;
            }
        }

        public override void Update()
        {
            SoundTick();
            base.Update();
        }

        public void Construct(string name)
        {
            // The karaoke arena is replaced by the glamour one, with a warning.
            if (name == "arena_karaoke")
            {
                Log.w("Karaoke arena is not supported yet");
                name = "arena_glamour";
            }

            if (IsConstructed)
            {
                Deconstruct();
            }

            // If instantiation returns null, no fields change and no handlers are attached.
            var newAnim = AniManager.Instantiate(name);

            if (newAnim != null)
            {
                mAnimation = newAnim;
                mArenaName = name;
                mAnimation.Play(1, true);
                mAnimation.Play(new SearchPath("bg.bg", 1), 0, false);
                var bgSymb = mAnimation.FindChild(new SearchPath("bg.bg", 1));
                if (bgSymb != null)
                {
                    var labels = bgSymb.Labels;
                    // These label frames are the limits and the rest position used by SetParalax;
                    // the size is read only when "bg.bg" is found.
                    labels.TryToFind("left", out mLeftFrame);
                    labels.TryToFind("center", out mCenterFrame);
                    labels.TryToFind("right", out mRightFrame);
                    mSize = GetChildBBox(string.Empty).Size;
                }

                if (mAnimation.Root != null)
                {
                    mAnimation.Root.addEventListener(Logic.GameEvent.GE_SND_VOLUME, SoundBalanceHandler);
                    mAnimation.Root.addEventListener(Logic.GameEvent.GE_SND_ADD, SoundAddHandler);
                    mAnimation.Root.addEventListener(Logic.GameEvent.GE_SND_PLAY, SoundPlayHandler);
                    mAnimation.Root.setDispatcherDebugInfo(string.Format("Parallax back '{0}'", mArenaName));
                }

                // Starts centered, then updates once so the sound timer and the base state advance
                // right away.
                SetParalax(0.0f);

                Update();
            }
        }

        /// <summary>
        /// Maps the offset linearly: positive values move from center toward right, and negative
        /// values from center toward left, clamped at the ends and truncated toward zero. With left
        /// 0, center 50 and right 100, offset 0.5 gives frame 75, offset -0.5 gives 25, and offset
        /// 2 clamps to 100.
        /// </summary>
        public void SetParalax(float offset)
        {
            if (mAnimation != null)
            {
                int targetFrame = mCenterFrame;

                if (offset > 0.0f)
                {
                    targetFrame = mCenterFrame + (int)(offset * (mRightFrame - mCenterFrame));

                    if (targetFrame > mRightFrame)
                    {
                        targetFrame = mRightFrame;
                    }
                }
                else if (offset < 0.0f)
                {
                    targetFrame = mCenterFrame + (int)(offset * (mCenterFrame - mLeftFrame));

                    if (targetFrame < mLeftFrame)
                    {
                        targetFrame = mLeftFrame;
                    }
                }

                mAnimation.GoToFrame(new SearchPath("bg.bg", 1), targetFrame);
            }
        }

        public Geom2d.Vector ArenaCenter
        {
            get
            {
                return GetChildBBox("bg.bg.heroes").Center;
            }
        }

        public Geom2d.Size ArenaSize
        {
            get
            {
                // Converts the stored size back to unscaled units, truncating; a width of 900 at
                // scale 0.45 gives 2000.
                Geom2d.Size size = new Geom2d.Size(((int)(mSize.Width / InternalScale)), ((int)(mSize.Height / InternalScale)));

                return size;
            }
        }

        public void StartAction(string name)
        {
            if (mAnimation != null)
            {
                const string spTemplate = "bg";

                SearchPath sp = new SearchPath(spTemplate, 1);

                // A null name jumps to frame 2 instead of a label; either way the "bg" child is
                // then played.
                if (name != null)
                {
                    mAnimation.GoToFrame(sp, name);
                }
                else
                {
                    mAnimation.GoToFrame(sp, 2);
                }

                mAnimation.Play(sp, 1, false);
            }
        }

        public bool PlaySound
        {
            get
            {
                return playSound;
            }
            set
            {
                // Acts only on a real change: it restarts the tick timer at one second's worth of
                // ticks, then starts or stops the loop sound.
                if (playSound != value)
                {
                    playSound = value;
                    tickTimer = TICK_COUNT_BAR_SOUND;
                    loopSound.Play(value);
                }
            }
        }

        /// <summary>
        /// In the silence stage, once the timer has run out, a random one-shot is started. If it
        /// returned an AudioSource, the timer becomes the clip length in ticks, so a 2.5 s clip
        /// gives (int)(60.5) = 60, and the playing stage begins. Otherwise the stage stays silent
        /// and another pick happens on the next tick. When the playing stage runs out, the silence
        /// lasts a random number of milliseconds from minSilenceTime up to, but not including,
        /// maxSilenceTime, converted to ticks, so 1000 ms gives 24.
        /// </summary>
        private void SoundTick()
        {
            if (playSound)
            {
                if (isSilenceStage && tickTimer <= 0)
                {
                    if (sounds.Count > 0)
                    {
                        System.Random rnd = new System.Random();
                        int soundSelector = rnd.Next(sounds.Count);
                        sounds[soundSelector].Play(true);
                        if (sounds[soundSelector].sound != null && !sounds[soundSelector].loop)
                        {
                            float soundLength = sounds[soundSelector].sound.clip.length;
                            tickTimer = (int)(soundLength * TICK_COUNT_BAR_SOUND + 0.5f);
                            isSilenceStage = false;
                        }
                        currentSound = sounds[soundSelector];
                    }
                }
                else if (!isSilenceStage && tickTimer <= 0)
                {
                    isSilenceStage = true;

                    if (currentSound != null)
                    {
                        System.Random rnd = new System.Random();
                        tickTimer = (int)(rnd.Next(currentSound.minSilenceTime, currentSound.maxSilenceTime) * TICK_COUNT_BAR_SOUND / 1000f + 0.5f);
                    }
                    else
                    {
                        tickTimer = TICK_COUNT_BAR_SOUND;
                    }
                }
            }
            // Decrements even while sound is off, so the timer can go far below zero until the
            // PlaySound setter resets it.
            --tickTimer;
        }

        private bool SoundBalanceHandler(Logic.Event evt)
        {
            return false;
        }

        /// <summary>
        /// Field 0 is the sound name. With four fields, fields 1 and 2 are the silence bounds in
        /// milliseconds; with two fields, field 1 is the loop flag. A failed parse, or a field that
        /// is not a string, leaves 0 or false in place of the defaults.
        /// </summary>
        private bool SoundAddHandler(Logic.Event evt)
        {
            var he = evt as HeroEvent;
            var fields = he.Data;

            SoundData sd;
            if (fields.Length > 0 && fields[0] is string)
            {
                sd = new SoundData((string)fields[0]);
            }
            else
            {
                sd = new SoundData(string.Empty);
            }

            if (fields.Length == 4)
            {
                int.TryParse(fields[1] as string, out sd.minSilenceTime);
                int.TryParse(fields[2] as string, out sd.maxSilenceTime);
            }
            else if (fields.Length == 2)
            {
                bool.TryParse(fields[1] as string, out sd.loop);
            }
            else
            {
            }

            // Only one looping sound is kept; a later looping entry stops and replaces the earlier
            // one.
            if (sd.loop)
            {
                loopSound.Play(false);
                loopSound = sd;
                if (playSound)
                {
                    loopSound.Play(true);
                }
            }
            else
            {
                // Non-looping entries join the random pool, and duplicates are kept.
                sounds.Add(sd);
            }

            string dbs = string.Empty;

            foreach (var field in fields)
            {
                dbs += " " + field;
            }

            return false;
        }

        private bool SoundPlayHandler(Logic.Event evt)
        {
            Log.e("SoundPlayHandler");
            return false;
        }

        /// <summary>
        /// Stops the loop through PlaySound and stops each one-shot, but keeps the list, so sounds
        /// can resume when PlaySound is set again.
        /// </summary>
        internal void StopAllSounds()
        {
            PlaySound = false;
            if (sounds != null && sounds.Count > 0)
            {
                foreach (var sd in sounds)
                {
                    sd.Play(false);
                }
            }
        }

        /// <summary>
        /// Ticks per second: the conversions in SoundTick treat one second as 24 Update calls.
        /// </summary>
        private const int TICK_COUNT_BAR_SOUND = 24;

        private string mArenaName = string.Empty;
        private bool playSound = false;
        private int mLeftFrame = -1;
        private int mCenterFrame = -1;
        private int mRightFrame = -1;
        private Geom2d.Size mSize = default(Geom2d.Size);

        private SoundData loopSound = new SoundData(string.Empty);
        private List<SoundData> sounds = new List<SoundData>();
        private SoundData currentSound;
        private bool isSilenceStage = true;
        private int tickTimer = ParalaxBack.TICK_COUNT_BAR_SOUND;

        /// <summary>
        /// One sound entry: the name is relative to the "sounds/" folder, and the silence bounds
        /// are in milliseconds, defaulting to 500 to 1500.
        /// </summary>
        private class SoundData
        {
            public AudioSource sound;
            private string name;
            public bool loop;
            public int minSilenceTime;
            public int maxSilenceTime;

            public SoundData(string soundName)
            {
                sound = null;
                name = soundName;
                loop = false;
                minSilenceTime = 500;
                maxSilenceTime = 1500;
            }

            /// <summary>
            /// Does nothing for an empty name. Playing stores the AudioSource returned by the sound
            /// manager, and stopping passes that source and then clears it.
            /// </summary>
            public void Play(bool isPlay)
            {
                if (name != string.Empty)
                {
                    if (isPlay)
                    {
                        sound = Audio.SoundManager.PlaySound("sounds/" + name, loop, false);
                    }
                    else
                    {
                        Audio.SoundManager.StopSound(sound);
                        sound = null;
                    }

                }
            }

        }
    }
}
