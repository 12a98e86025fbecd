/*
 * Plays one audio stream at a time through the native BASS library and reports changes to
 * listeners through a static event. The public static methods all drive one shared instance. Init
 * and Free load and unload the library on new threads, and Play stops the current stream and then
 * opens the station's stream on a worker thread. Results come back as actions queued under a lock,
 * which Service runs one per call, so _isInit changes only there and the attached stream changes
 * only there or in StopStream. A request counter discards streams that finish opening after a
 * newer Play or Stop, and a metadata sync keeps the station's track title current.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading;
using Logic;
using UnityEngine;
 
namespace Radio
{
    public class Manager
    {
 
        /// <summary>
        /// Integer values of BASS flags, error codes and sample, config, attribute, tag, sync and
        /// 3D-mode options, passed straight to the native calls below, so each must equal the
        /// library's own value.
        /// </summary>
        const int BASS_DEVICE_8BITS = 1;
        const int BASS_DEVICE_MONO = 2;
        const int BASS_DEVICE_3D = 4;
        const int BASS_DEVICE_LATENCY = 256;
        const int BASS_DEVICE_CPSPEAKERS = 1024;
        const int BASS_DEVICE_SPEAKERS = 2048;
        const int BASS_DEVICE_NOSPEAKER = 4096;
        const int BASS_DEVICE_DMIX = 8192;
        const int BASS_DEVICE_FREQ = 16384;
 
        const int BASS_OK = 0;
        const int BASS_ERROR_MEM = 1;
        const int BASS_ERROR_FILEOPEN = 2;
        const int BASS_ERROR_DRIVER = 3;
        const int BASS_ERROR_BUFLOST = 4;
        const int BASS_ERROR_HANDLE = 5;
        const int BASS_ERROR_FORMAT = 6;
        const int BASS_ERROR_POSITION = 7;
        const int BASS_ERROR_INIT = 8;
        const int BASS_ERROR_START = 9;
        const int BASS_ERROR_ALREADY = 14;
        const int BASS_ERROR_NOCHAN = 18;
        const int BASS_ERROR_ILLTYPE = 19;
        const int BASS_ERROR_ILLPARAM = 20;
        const int BASS_ERROR_NO3D = 21;
        const int BASS_ERROR_NOEAX = 22;
        const int BASS_ERROR_DEVICE = 23;
        const int BASS_ERROR_NOPLAY = 24;
        const int BASS_ERROR_FREQ = 25;
        const int BASS_ERROR_NOTFILE = 27;
        const int BASS_ERROR_NOHW = 29;
        const int BASS_ERROR_EMPTY = 31;
        const int BASS_ERROR_NONET = 32;
        const int BASS_ERROR_CREATE = 33;
        const int BASS_ERROR_NOFX = 34;
        const int BASS_ERROR_NOTAVAIL = 37;
        const int BASS_ERROR_DECODE = 38;
        const int BASS_ERROR_DX = 39;
        const int BASS_ERROR_TIMEOUT = 40;
        const int BASS_ERROR_FILEFORM = 41;
        const int BASS_ERROR_SPEAKER = 42;
        const int BASS_ERROR_VERSION = 43;
        const int BASS_ERROR_CODEC = 44;
        const int BASS_ERROR_ENDED = 45;
        const int BASS_ERROR_BUSY = 46;
        const int BASS_ERROR_UNKNOWN = -1;
 
        const int BASS_DEFAULT = 0;
 
        const int BASS_SAMPLE_8BITS = 1;
        const int BASS_SAMPLE_FLOAT = 256;
        const int BASS_SAMPLE_MONO = 2;
        const int BASS_SAMPLE_LOOP = 4;
        const int BASS_SAMPLE_3D = 8;
        const int BASS_SAMPLE_SOFTWARE = 16;
        const int BASS_SAMPLE_MUTEMAX = 32;
        const int BASS_SAMPLE_VAM = 64;
        const int BASS_SAMPLE_FX = 128;
        const int BASS_SAMPLE_OVER_VOL = 65536;
        const int BASS_SAMPLE_OVER_POS = 131072;
        const int ASS_SAMPLE_OVER_DIST = 196608;
 
        const int BASS_CONFIG_BUFFER = 0;
        const int BASS_CONFIG_UPDATEPERIOD = 1;
        const int BASS_CONFIG_GVOL_SAMPLE = 4;
        const int BASS_CONFIG_GVOL_STREAM = 5;
        const int BASS_CONFIG_GVOL_MUSIC = 6;
        const int BASS_CONFIG_CURVE_VOL = 7;
        const int BASS_CONFIG_CURVE_PAN = 8;
        const int BASS_CONFIG_FLOATDSP = 9;
        const int BASS_CONFIG_3DALGORITHM = 10;
        const int BASS_CONFIG_NET_TIMEOUT = 11;
        const int BASS_CONFIG_NET_BUFFER = 12;
        const int BASS_CONFIG_PAUSE_NOPLAY = 13;
        const int BASS_CONFIG_NET_PREBUF = 15;
        const int BASS_CONFIG_NET_PASSIVE = 18;
        const int BASS_CONFIG_REC_BUFFER = 19;
        const int BASS_CONFIG_NET_PLAYLIST = 21;
        const int BASS_CONFIG_MUSIC_VIRTUAL = 22;
        const int BASS_CONFIG_VERIFY = 23;
        const int BASS_CONFIG_UPDATETHREADS = 24;
        const int BASS_CONFIG_DEV_BUFFER = 27;
        const int BASS_CONFIG_VISTA_TRUEPOS = 30;
        const int BASS_CONFIG_IOS_MIXAUDIO = 34;
        const int BASS_CONFIG_DEV_DEFAULT = 36;
        const int BASS_CONFIG_NET_READTIMEOUT = 37;
        const int BASS_CONFIG_VISTA_SPEAKERS = 38;
        const int BASS_CONFIG_IOS_SPEAKER = 39;
        const int BASS_CONFIG_HANDLES = 41;
        const int BASS_CONFIG_UNICODE = 42;
        const int BASS_CONFIG_SRC = 43;
        const int BASS_CONFIG_SRC_SAMPLE = 44;
        const int BASS_CONFIG_ASYNCFILE_BUFFER = 45;
        const int BASS_CONFIG_OGG_PRESCAN = 47;
 
        const int BASS_ATTRIB_FREQ = 1;
        const int BASS_ATTRIB_VOL = 2;
        const int BASS_ATTRIB_PAN = 3;
        const int BASS_ATTRIB_EAXMIX = 4;
        const int BASS_ATTRIB_NOBUFFER = 5;
        const int BASS_ATTRIB_CPU = 7;
        const int BASS_ATTRIB_SRC = 8;
        const int BASS_ATTRIB_MUSIC_AMPLIFY = 256;
        const int BASS_ATTRIB_MUSIC_PANSEP = 257;
        const int BASS_ATTRIB_MUSIC_PSCALER = 258;
        const int BASS_ATTRIB_MUSIC_BPM = 259;
        const int BASS_ATTRIB_MUSIC_SPEED = 260;
        const int BASS_ATTRIB_MUSIC_VOL_GLOBAL = 261;
        const int BASS_ATTRIB_MUSIC_VOL_CHAN = 512;
        const int BASS_ATTRIB_MUSIC_VOL_INST = 768;
 
        const int BASS_TAG_ID3 = 0;
        const int BASS_TAG_ID3V2 = 1;
        const int BASS_TAG_OGG = 2;
        const int BASS_TAG_HTTP = 3;
        const int BASS_TAG_ICY = 4;
        const int BASS_TAG_META = 5;
        const int BASS_TAG_APE = 6;
        const int BASS_TAG_MP4 = 7;
        const int BASS_TAG_VENDOR = 9;
        const int BASS_TAG_LYRICS3 = 10;
        const int BASS_TAG_CA_CODEC = 11;
        const int BASS_TAG_MF = 13;
        const int BASS_TAG_WAVEFORMAT = 14;
        const int BASS_TAG_RIFF_INFO = 0x100;
        const int BASS_TAG_RIFF_BEXT = 0x101;
        const int BASS_TAG_RIFF_CART = 0x102;
        const int BASS_TAG_RIFF_DISP = 0x103;
        const int BASS_TAG_APE_BINARY = 0x1000;
        const int BASS_TAG_MUSIC_NAME = 0x10000;
        const int BASS_TAG_MUSIC_MESSAGE = 0x10001;
        const int BASS_TAG_MUSIC_ORDERS = 0x10002;
        const int BASS_TAG_MUSIC_INST = 0x10100;
        const int BASS_TAG_MUSIC_SAMPLE = 0x10300;
 
        const int BASS_SYNC_POS = 0;
        const int BASS_SYNC_END = 2;
        const int BASS_SYNC_META = 4;
        const int BASS_SYNC_SLIDE = 5;
        const int BASS_SYNC_STALL = 6;
        const int BASS_SYNC_DOWNLOAD = 7;
        const int BASS_SYNC_FREE = 8;
        const int BASS_SYNC_SETPOS = 11;
        const int BASS_SYNC_MUSICPOS = 10;
        const int BASS_SYNC_MUSICINST = 1;
        const int BASS_SYNC_MUSICFX = 3;
        const int BASS_SYNC_OGG_CHANGE = 12;
        const int BASS_SYNC_MIXTIME = 0x40000000;
 
        const int BASS_3DMODE_NORMAL = 0;
        const int BASS_3DMODE_RELATIVE = 1;
        const int BASS_3DMODE_OFF = 2;
 
        /// <summary>
        /// Each import binds by entry-point name to the native "bass" library; stream, channel and
        /// sync handles come back as ints, and this class treats 0 as none or failure.
        /// </summary>
        [DllImportAttribute("bass", EntryPoint = "BASS_Init")]
        public static extern bool BASS_Init(int device, int freq, int flag);
 
        [DllImportAttribute("bass", EntryPoint = "BASS_SetConfig")]
        public static extern bool BASS_SetConfig(int config, int valuer);
        
        /// <summary>
        /// With mem set to true, file is a pointer to a memory block of length bytes rather than a
        /// path, which is how PlayStation calls it.
        /// </summary>
        [DllImportAttribute("bass", EntryPoint = "BASS_StreamCreateFile")]
        public static extern int BASS_StreamCreateFile(bool mem, IntPtr file, long offset, long length, int flags);
 
        [DllImport("bass", EntryPoint = "BASS_StreamCreateURL")]
        public static extern int BASS_StreamCreateURL(string url, int offset, int flag, IntPtr dwnload, IntPtr buser);
 
        [DllImport("bass", EntryPoint = "BASS_ChannelPlay")]
        public static extern bool BASS_ChannelPlay(int hstream, bool restart);
 
        [DllImport("bass", EntryPoint = "BASS_ChannelStop")]
        public static extern bool BASS_ChannelStop(int hstream);
 
        [DllImport("bass", EntryPoint = "BASS_ChannelSetAttribute")]
        public static extern bool BASS_ChannelSetAttribute(int hstream, int attrib, float value);
 
        [DllImport("bass", EntryPoint = "BASS_ChannelGetTags")]
        public static extern IntPtr BASS_ChannelGetTags(int handle, int tags);
 
        [DllImportAttribute("bass", EntryPoint = "BASS_StreamFree")]
        public static extern bool BASS_StreamFree(int hstream);
 
        [DllImportAttribute("bass", EntryPoint = "BASS_Free")]
        public static extern bool BASS_Free();
 
        [DllImportAttribute("bass", EntryPoint = "BASS_ErrorGetCode")]
        public static extern int BASS_ErrorGetCode();
 
        [DllImportAttribute("bass", EntryPoint = "BASS_ChannelGetAttribute")]
        public static extern bool BASS_ChannelGetAttribute(int hstream, int attrib, ref float data);
 
        [DllImport("bass", EntryPoint = "BASS_ChannelGetInfo")]
        public static extern bool BASS_ChannelGetInfo(int hstream, ref BASS_CHANNELINFO data);
 
        [DllImport("bass", EntryPoint = "BASS_ChannelGetData")]
        public static extern int BASS_ChannelGetData(int hstream, IntPtr buffer, int length);
 
        [DllImport("bass", EntryPoint = "BASS_GetConfig")]
        public static extern int BASS_GetConfig(int flag);
 
        [DllImport("bass", EntryPoint = "BASS_ChannelSetSync")]
        public static extern int BASS_ChannelSetSync(int handle, int type, long param, SYNCPROC proc, IntPtr ruser);
 
        [DllImport("bass", EntryPoint = "BASS_ChannelRemoveSync")]
        public static extern bool BASS_ChannelRemoveSync(int handle, int sync);
 
        [DllImport("bass", EntryPoint = "BASS_ChannelSet3DPosition")]
        public static extern bool BASS_ChannelSet3DPosition(int handle, ref Vector3 pos, IntPtr rot, IntPtr vel);
 
        [DllImport("bass", EntryPoint = "BASS_ChannelSet3DAttributes")]
        public static extern bool BASS_ChannelSet3DAttributes(int handle, int mode, float min, float max, int iangle,
            int oangle, float outvol);
 
        [DllImport("bass", EntryPoint = "BASS_ChannelGet3DAttributes")]
        public static extern bool BASS_ChannelGet3DAttributes(int handle, ref int mode, ref float min, ref float max,
            ref int iangle, ref int oangle, ref float outvol);
 
        [DllImport("bass", EntryPoint = "BASS_Apply3D")]
        public static extern void BASS_Apply3D();
 
        /// <summary>
        /// Mirrors the native channel info record; field order and types must match the native
        /// layout because it is passed by ref to BASS_ChannelGetInfo.
        /// </summary>
        public struct BASS_CHANNELINFO
        {
            public int freq;
            public int chans;
            public int flags;
            public int ctype;
            public int origres;
            public int plugin;
            public int sample;
            public IntPtr hsample;
        }
 
        /// <summary>
        /// Callback signature for BASS_ChannelSetSync; OnMetaSync is the one registered here, and
        /// it only queues work for Service instead of touching state directly.
        /// </summary>
        public delegate void SYNCPROC(int handle, int channel, int data, IntPtr user);
 
        /// <summary>
        /// Single shared instance created when the type loads; every public static method works
        /// through it.
        /// </summary>
        private static Manager _instance = new Manager();
 
        /// <summary>
        /// Set and cleared only inside queued actions, so IsInit turns true only on the first
        /// Service call after BASS_Init succeeds.
        /// </summary>
        private bool _isInit;
        
        /// <summary>
        /// Station of the attached stream; StopStream raises Stop with it and then clears it.
        /// </summary>
        private Station _station;
        
        /// <summary>
        /// Written by the worker thread only while the blocking stream open runs, and read by
        /// StationBeingLoaded from another thread; null at other times.
        /// </summary>
        private Station _preStartedStation;
        
        /// <summary>
        /// Set true when a stream attaches; Played checks it together with _station.
        /// </summary>
        private bool _isPlay;
        
        /// <summary>
        /// Handle of the attached stream, 0 when none; the attach step in PlayStation accepts a new
        /// stream only while this is 0.
        /// </summary>
        private int _radioStream;
        
        /// <summary>
        /// Handle of the metadata sync on _radioStream, 0 when none; OnMetaSync compares it with
        /// the handle it receives to ignore callbacks from a stream that has since been replaced.
        /// </summary>
        private int _radioSync;
        
        /// <summary>
        /// Counts play and stop requests; a stream opened for an older request is not attached.
        /// </summary>
        private int _playRequest;
        
        /// <summary>
        /// Kept in a field so the delegate handed to native code stays alive.
        /// </summary>
        private static readonly SYNCPROC _metaSyncProc = OnMetaSync;
        
        /// <summary> Список действий, выполняемых методах Unity-цикла. Доступ только через lock! </summary>
        private List<Action> _unityActions = new List<Action>();
        
        /// <summary> Для доступа к _unityActions из разных тредов. </summary>
        private readonly object _unityLock = new object();
 
        public Manager()
        {
        }
 
        /// <summary>
        /// Raised with BeforePlay, Play, Track, Error, NextAfterError and Stop; Free sets it to
        /// null, which drops every listener at once.
        /// </summary>
        private static event Action<Station, StationChanged> _changed;
 
        /// <summary>
        /// Captures the title from a stream metadata string: for "StreamTitle='Band -
        /// Song';StreamUrl='';" group 1 is "Band - Song". Singleline lets both groups span line
        /// breaks.
        /// </summary>
        private static Regex regTrack = new Regex("StreamTitle='(.*)';StreamUrl='(.*)';", RegexOptions.Multiline | RegexOptions.Singleline);
 
        public static bool IsInit()
        {
            return _instance != null && _instance._isInit;
        }
 
        public static void Init()
        {
            if (_instance != null && !_instance._isInit)
            {
                // The library loads on a new thread, and _isInit flips only when Service later
                // runs the action _InitLibrary queues, so Play is ignored until then.
                _instance._RunInThread(_instance._InitLibrary);
            }
        }
 
        public static void Free()
        {
            if (_instance != null)
            {
                // Stopping first frees the stream and raises Stop to the current listeners before
                // they are dropped on the next line.
                Stop();
                _changed = null;
                // BASS_Free runs on a new thread, and the flag is cleared by a Service call made
                // after that thread queues its action.
                _instance._RunInThread(_instance._FreeLibrary);
            }
        }
 
        public static List<Station> GetStations(HeroStyle style)
        {
            // Builds fresh Station objects on every call, numbered from 1 in playlist order;
            // PlayNext and PlayPrev rely on these numbers to find the current station. The result
            // is empty when the cache holds nothing for the style.
            List<Station> stations = new List<Station>();
            List<string> list = StationCache.instance.getStations(style);
            if (list != null && list.Count > 0)
            {
                for (int i = 0; i < list.Count; ++i)
                {
                    stations.Add(new Station(style, i + 1, list[i]));
                }
            }
            return stations;
        }
 
        public static void Play(Station station)
        {
            if (IsInit())
            {
                // The old stream is stopped synchronously on the caller's thread, which also
                // increments _playRequest so an open still in flight is discarded when it
                // completes.
                _instance.StopStream();
                _instance.PlayStation(station);
                // Set on every call made after init, whether or not the stream later opens.
                Logic.GameData.hero.setConversionFlag(38, true);
            }
        }
 
        public static Station Played()
        {
            if (IsInit() && _instance._isPlay)
            {
                return _instance._station;
            }
            return null;
        }
 
        public static Station StationBeingLoaded()
        {
            // Non-null only while a worker thread is blocked opening a stream.
            return !IsInit() ? null : _instance._preStartedStation;
        }
 
        public static void Stop()
        {
            if (IsInit())
            {
                _instance.StopStream();
            }
        }
 
        public static Station PlayNext(Station current)
        {
            // A null argument means the station now playing; if nothing plays, null is returned
            // and nothing starts.
            if (current == null)
                current = Played();
            if (current != null)
            {
                List<Station> list = GetStations(current.style);
                if (list != null && list.Count > 0)
                {
                    // Stations are matched by their 1-based index within the style, not by
                    // reference, because GetStations creates new objects on each call.
                    int index = list.FindIndex((s) => { return s.index == current.index; });
                    if (index != -1)
                    {
                        // Wraps around: with three stations, the last one (position 2) is followed
                        // by position 0.
                        Station next = list[index == list.Count - 1 ? 0 : index + 1];
                        Play(next);
                        return next;
                    }
                }
            }
            return null;
        }
        public static Station PlayPrev(Station current)
        {
            if (current == null)
                current = Played();
            if (current != null)
            {
                List<Station> list = GetStations(current.style);
                if (list != null && list.Count > 0)
                {
                    int index = list.FindIndex((s) => { return s.index == current.index; });
                    if (index != -1)
                    {
                        // Wraps the other way: from position 0 of three stations it moves to
                        // position 2.
                        Station prev = list[index == 0 ? list.Count - 1 : index - 1];
                        Play(prev);
                        return prev;
                    }
                }
            }
            return null;
        }
 
        /// <summary>
        /// Runs at most one queued action per call, oldest first, so a burst of queued actions
        /// takes that many calls to drain.
        /// </summary>
        public static void Service(float deltaTime, float time)
        {
            if (_instance != null)
            {
                _instance._UnityAction();
            }
        }
 
        public static void AddEventListener(Action<Station, StationChanged> listener)
        {
            _changed += listener;
        }
 
        public static void RemoveEventListener(Action<Station, StationChanged> listener)
        {
            _changed -= listener;
        }
 
        /// <summary>
        /// Reads a BASS tag block, which is a run of zero-terminated strings ending with an extra
        /// zero. ReadInt16 at each byte offset stops at the first pair of zero bytes, so for
        /// "ab\0cd\0\0" length becomes 5. Then 6 bytes are copied and split at each zero into
        /// "ab\0" and "cd\0", each keeping its terminating zero character. A null pointer, or a
        /// block that starts with two zero bytes, gives null.
        /// </summary>
        private static List<string> IntPtrToStringList(IntPtr pointer)
        {
            if (pointer != IntPtr.Zero)
            {
                int length = 0;
                while (Marshal.ReadInt16(pointer, length) != 0)
                {
                    length++;
                }
 
                if (length != 0)
                {
                    length += 1; // + \0
                    var buffer = new byte[length];
                    Marshal.Copy(pointer, buffer, 0, length);
 
                    var list = new List<string>();
                    var s = -1;
                    for (int i = 0; i < length; i++)
                    {
                        if (buffer[i] == 0)
                        {
                            // The count i - s covers the bytes from just after the previous zero
                            // through this zero inclusive, decoded with the platform default
                            // encoding.
                            var str = System.Text.Encoding.Default.GetString(buffer, s + 1, i - s);
                            list.Add(str);
                            s = i;
                        }
                    }
                    return list;
                }
            }
            return null;
        }
 
        /// <summary>
        /// Uses only the first metadata entry; when it matches regTrack, the station's track
        /// becomes the captured title and Track is raised. Nothing changes when no stream is
        /// attached, no station is set or the text does not match.
        /// </summary>
        private void _GetChannelMeta()
        {
            List<string> tags = GetChannelMeta(_radioStream);
            if (tags != null && tags.Count > 0)
            {
                string track = tags[0];
                if (_station != null && !string.IsNullOrEmpty(track))
                {
                    Match match = regTrack.Match(track);
                    if (match.Success && match.Groups.Count > 2)
                    {
                        _station.track = match.Groups[1].Value;
                        if (_changed != null)
                        {
                            _changed(_station, StationChanged.Track);
                        }
                    }
                }
            }
        }
 
        /// <summary>
        /// Must run after StopStream so the captured request number is the current one; a later
        /// Play or Stop increments _playRequest, and the attach step then frees this stream instead
        /// of attaching it. For example, starting from 0, Play(A) then Play(B) capture 1 and 2, and
        /// whenever A's stream opens, its action sees 1 != 2 and frees it.
        /// </summary>
        private void PlayStation(Station station)
        {
            int request = _playRequest;
            _RunInThread(() =>
                        {
                            // Queued before the open starts, so BeforePlay reaches listeners on a
                            // Service call ahead of this request's Play or Error event.
                            _AddUnityAction(() =>
                            {
                                if (_changed != null)
                                {
                                    _changed(station, StationChanged.BeforePlay);
                                }
                            });
                            _preStartedStation = station;
                            // Blocks this worker thread until the stream opens or fails; the text
                            // is copied to unmanaged memory as ANSI and passed as an in-memory
                            // block whose length is station.text.Length.
                            var stream = BASS_StreamCreateFile(true, Marshal.StringToHGlobalAnsi(station.text), 0, station.text.Length, 0);
                            _preStartedStation = null;
                            if (stream != 0)
                            {
                                _AddUnityAction(() =>
                                            {
                                                // Attaches only when no stream is attached and no
                                                // Play or Stop came after this request; otherwise
                                                // the newly opened stream is freed here so it does
                                                // not stay open unreferenced.
                                                if (_radioStream == 0 && request == _playRequest)
                                                {
                                                    _radioStream = stream;
                                                    _station = station;
                                                    _isPlay = true;
                                                    BASS_ChannelSetAttribute(_radioStream, BASS_ATTRIB_VOL, 0.3f);
                                                    BASS_ChannelPlay(_radioStream, false);
                                                    if (_changed != null)
                                                    {
                                                        _changed(_station, StationChanged.Play);
                                                    }
                                                    // Reads the metadata present when the stream opens;
                                                    // the sync registered next reports later metadata
                                                    // changes.
                                                    _GetChannelMeta();
                                                    // Passes the static _metaSyncProc so the delegate
                                                    // outlives this call; the returned handle lets
                                                    // StopStream remove the sync and lets OnMetaSync
                                                    // reject stale callbacks.
                                                    _radioSync = BASS_ChannelSetSync(_radioStream, BASS_SYNC_META, 0L, _metaSyncProc, IntPtr.Zero);
                                                }
                                                else
                                                {
                                                    BASS_StreamFree(stream);
                                                }
                                            });
                            }
                            else
                            {
                                // The listener check also encloses the skip, so with no listener
                                // registered a failed open neither notifies nor moves on. With a
                                // listener, PlayNext starts the next station of the same style,
                                // wrapping around, so each failed open advances one station.
                                _AddUnityAction(() => {
                                    if (_changed != null)
                                    {
                                        _changed(station, StationChanged.Error);
                                        PlayNext(station);
                                        _changed(station, StationChanged.NextAfterError);
                                    }
                                });
                            }
                        });
        }
 
        private void StopStream()
        {
            // Incremented even when nothing is attached, so an open still in progress is discarded
            // when it finishes.
            _playRequest++;
            if (_radioStream != 0)
            {
                if (_radioSync != 0)
                {
                    // Removed before the stream is stopped and freed, while both handles are still
                    // valid.
                    BASS_ChannelRemoveSync(_radioStream, _radioSync);
                }
                BASS_ChannelStop(_radioStream);
                BASS_StreamFree(_radioStream);
                if (_changed != null)
                {
                    // Raised synchronously on the caller's thread while the station is still set,
                    // before the fields are cleared.
                    _changed(_station, StationChanged.Stop);
                }
                _station = null;
                _radioSync = 0;
                _radioStream = 0;
            }
        }
 
        /// <summary>
        /// Returns null for a zero handle, the same as for an empty tag block.
        /// </summary>
        private List<string> GetChannelIcy(int stream)
        {
            return stream != 0 ? IntPtrToStringList(BASS_ChannelGetTags(stream, BASS_TAG_ICY)) : null;
        }
 
        private List<string> GetChannelMeta(int stream)
        {
            return stream != 0 ? IntPtrToStringList(BASS_ChannelGetTags(stream, BASS_TAG_META)) : null;
        }
 
        /// <summary>
        /// Called from worker threads and from the native sync callback, so every access to the
        /// list goes through _unityLock.
        /// </summary>
        private void _AddUnityAction(Action action)
        {
            lock (_unityLock)
            {
                _unityActions.Add(action);
            }
        }
 
        /// <summary>
        /// Takes the oldest action under the lock and runs it after releasing the lock, so threads
        /// queuing new actions are not held up while listener code runs.
        /// </summary>
        private void _UnityAction()
        {
            bool hasAction = false;
            Action action = null;
            lock (_unityLock)
            {
                if (_unityActions.Count > 0)
                {
                    hasAction = true;
                    action = _unityActions[0];
                    _unityActions.RemoveAt(0);
                }
            }
            if (hasAction && action != null)
            {
                action();
            }
        }
 
        /// <summary>
        /// Starts a new thread on every call and returns without waiting for it.
        /// </summary>
        private void _RunInThread(Action action)
        {
            Thread thread = new Thread(() =>
            {
                action();
            });
            thread.Start();
        }
 
        /// <summary>
        /// Only queues work; the check runs later on Service, where a sync handle or stream that no
        /// longer matches the current ones means the stream was stopped or replaced, and the
        /// callback is ignored.
        /// </summary>
        private static void OnMetaSync(int handle, int channel, int data, IntPtr user)
        {
            if (_instance != null)
            {
                _instance._AddUnityAction(() =>
                {
                    if (_instance != null && _instance._radioSync == handle && _instance._radioStream == channel)
                    {
                        _instance._GetChannelMeta();
                    }
                });
            }
        }
 
        private void _InitLibrary()
        {
            bool done = false;
            // On failure nothing is queued, so _isInit stays false and Init can be called again.
            done = BASS_Init(-1, 44100, BASS_DEVICE_MONO);
            if (done)
            {
                // Applied once per successful init, before the flag is published, so streams
                // opened after IsInit turns true see it.
                BASS_SetConfig(BASS_CONFIG_NET_PLAYLIST, 2);
                _AddUnityAction(() =>
                {
                    _isInit = true;
                });
            }
        }
 
        /// <summary>
        /// BASS_Free is called unconditionally, and the flag is cleared afterwards through the
        /// queue, so it stays true until the next Service call after this thread finishes.
        /// </summary>
        private void _FreeLibrary()
        {
            BASS_Free();
            _AddUnityAction(() =>
            {
                _isInit = false;
            });
        }
    }
}
