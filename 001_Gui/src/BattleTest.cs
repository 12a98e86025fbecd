/*
 * Unity component that boots a standalone battle viewer. Start creates the shared LogicSession and
 * queues resource-loading tasks, then a task that calls StartBattle; FixedUpdate advances the
 * session on each physics step. StartBattle downloads a recorded battle by id through the scene's
 * WwwDownloader, deserializes it into ManagedBattleData and passes it to BattleController for
 * display. Static accessors find the scene's BattleTest and WwwDownloader on first use and cache
 * them, and quitting stops coroutines and clears the session.
 */
using System;

using UnityEngine;

using Battle;


public class BattleTest : MonoBehaviour
{
  static Logic.LogicSession _session;
  static WwwDownloader _WwwLoader;

  static private BattleTest _instance = null;
  static public bool  Init
  {
    get
    {
      return _bInit;
    }
  }

  /// <summary>
  /// Searches the scene on first access and caches the result; if none is found it logs an error
  /// and returns null.
  /// </summary>
  static public BattleTest instance
  {
    get
    {
      if (_instance == null)
      {
        _instance = FindObjectOfType(typeof(BattleTest)) as BattleTest;
        if (_instance == null)
        {
          Log.e("BattleTest - Could not find the BattleTest instance!", null);
        }
      }
      return _instance;
    }
  }

  public static BattleTest getInstance()
  {
    return instance;
  }

  public static Logic.LogicSession getSession()
  {
    return _session;
  }

  /// <summary>
  /// Same lazy lookup as instance. Start overwrites this cache with the downloader on its own
  /// GameObject.
  /// </summary>
  public static WwwDownloader getWwwLoader()
  {
    if (_WwwLoader == null)
    {
      _WwwLoader = FindObjectOfType(typeof(WwwDownloader)) as WwwDownloader;
      if (_WwwLoader == null)
      {
        Log.e("BattleTest - Could not find the WwwLoader instance!", null);
      }
    }
    return _WwwLoader;
  }
  
  void FixedUpdate()
  {
    // In FixedUpdate, Unity's Time.deltaTime returns the fixed timestep, so the session advances
    // in equal steps.
    float dt = Time.deltaTime;
    float time = Time.time;
    _session.proceedLogic(dt, time);
  }
  
  
  void OnApplicationQuit()
  {
    instance.StopAllCoroutines();
    
    // Clears the session's data and drops both static references.
    if (_session != null)
    {
      _session.clearAll();
      _session = null;
    }
    
    _instance = null;
  }
  
  void Start()
  {
    // _bInit guards against a second setup; it is set once Start has queued its tasks.
    if (_bInit) return;
    
    Input.imeCompositionMode = IMECompositionMode.On;
    _WwwLoader = GetComponent<WwwDownloader>();

    gameObject.AddComponent<DebugPanel>();
    
    Application.backgroundLoadingPriority = ThreadPriority.Low;
    Application.runInBackground = true;
    
    // The session must exist before LoadResources, because its tasks are added to this session.
    _session = new Logic.LogicSession(null);
    // The loading tasks are queued before the StartBattle task, so they sit ahead of it in the
    // session's queue.
    LoadResources();
    _session.addTask(
      new Logic.CustomTask(
        () => _bInit,
        () => StartBattle(), "StartBattle"
      )
    );
    _bInit = true;
  }
  
  static private bool _bInit = false;
  
  public void StartBattle () 
  {
    string _url = "http://demo.example/battle/data/";
    int battleId = 40279252;
    testExistingBattle(_url, battleId, false);
  }
  
  /// <summary>
  /// Queues two LoadResourcesTask wrappers. The first starts the initGameData coroutine and
  /// completes once LogicSession.bInited is set; the second loads animations.
  /// </summary>
  public void LoadResources () 
  {
    Logic.LoadResourcesTask initTask = new Logic.LoadResourcesTask(_session);
    _session.addTask(initTask);
    
    initTask.taskManager.addTask(
      new Logic.CustomTask(()=> true,  ()=> StartCoroutine(_session.initGameData()), false, ()=> Logic.LogicSession.bInited, "Resource Loader")
    );
    
    initTask = new Logic.LoadResourcesTask(_session);
    _session.addTask(initTask);
    
    initTask.taskManager.addTask(new Logic.LoadAnimationsTask());
  }
  
  public void testExistingBattle (string _url, int battleId, bool useCompression)
  {
    // The battle id is appended to the base string as-is, so the base must end with its own
    // separator.
    string url = _url + battleId;
    
    getWwwLoader().download(url, true,
      (byte[] data) =>
    {
        try
        {
          // An empty or missing download is dropped silently, and any exception from parsing or
          // display is logged rather than rethrown.
          if (data == null || data.Length == 0)
          {
            return;
          }
          onBattleLoad(data, useCompression, battleId);
        }
        catch (Exception ex)
        {
          Log.wtf("Exception while start battle", ex);
        }
    });
  }
  
  /// <summary>
  /// Returns without showing anything if the data is null or the input cannot be initialised. The
  /// battle is marked as started, finished and unmanaged, with no split command, so it is shown as
  /// a complete recording.
  /// </summary>
  public static void onBattleLoad(byte[] data, bool useCompression, int battleId)
  {
    if (data == null)
    {
      return;
    }

    BattleSerializer.ObjectInput inp = new BattleSerializer.ObjectInput();
    if (!inp.init(data, useCompression, 0))
    {
      return;
    }

    Logic.ManagedBattleData mData = new Logic.ManagedBattleData();

    mData.isBattleStart = true;
    mData.isBattleFinished = true;
    mData.isBattleManaged = false;
    mData.splitCommandNum = -1;

    mData.battleData = new BattleSerializer.BattleSerializer();
    mData.battleData.readExternal(inp);

    BattleDataProvider data1 = new BattleDataProvider(BattleController.instance, mData, false);
    // The battle is handed to BattleController only when the provider accepts the data.
    if (data1.IsValid)
    {
      BattleController.showBattle(data1, battleId, false, false, null, 0, false);
    }
  }
  
  /// <summary>
  /// Reads a compressed battle from the "battle_sample" resource and overrides its version. It
  /// builds several sample commands, appends the hit command, and re-serializes the whole battle.
  /// The raw bytes then go to BattleHandler.onBattleLoad with compression off.
  /// </summary>
  private void _testBattleFromSample ()
  {
    bool useCompression = true;
    
    byte[] data = null;
    
    // The using block disposes the resource handle once the bytes are copied out.
    using (Resource<TextAsset> res = Resource.Get<TextAsset>("battle_sample"))
    {
      TextAsset asset = res.Value();
      if (asset != null)
        data = asset.bytes;
    }
    
    if (data == null)
    {
      return;
    }

    BattleSerializer.ObjectInput inp = new BattleSerializer.ObjectInput();
    if (!inp.init(data, useCompression, 0))
    {
      return;
    }

    BattleSerializer.BattleSerializer battleData = new BattleSerializer.BattleSerializer();
    battleData.readExternal(inp);

    // Stops if the deserialized battle fails its own validity check.
    if (!battleData.isValid())
    {
      return;
    }
    
    battleData.ver.majorVersion = 1;
    battleData.ver.minorVersion = 37;

    //1)
    BattleSerializer.AbilitySerializer ability0 = new BattleSerializer.AbilitySerializer(37);
    ability0.owner = 0;
    ability0.target = 0;

    ability0.changes = new System.Collections.Generic.List<BattleSerializer.ChangesSerializer>();
    BattleSerializer.ChangesSerializer ch0 = new BattleSerializer.ChangesSerializer();
    ch0.id = 0;
    ch0.hp = 10;
    ch0.hpMax = 0;
    ch0.mana = 0;
    ch0.manaMax = 0;
    ch0.str = 0;
    ch0.dex = 0;
    ch0.vit = 0;
    ch0.tal = 0;

    ability0.changes.Add(ch0);

    //2)
    BattleSerializer.TakeWeaponSerializer takeWeapon0 = new BattleSerializer.TakeWeaponSerializer();
    takeWeapon0.owner = 0;
    takeWeapon0.target = 0;
    takeWeapon0.wpn = 151; //TAKE_WEAPON_ID

    BattleSerializer.TakeWeaponSerializer takeWeapon1 = new BattleSerializer.TakeWeaponSerializer();
    takeWeapon1.owner = 1;
    takeWeapon1.target = 1;
    takeWeapon1.wpn = 164;

    //3)
    BattleSerializer.AbilitySerializer ability1 = new BattleSerializer.AbilitySerializer(37);
    ability1.owner = 1;
    ability1.target = 1;

    ability1.changes = new System.Collections.Generic.List<BattleSerializer.ChangesSerializer>();
    BattleSerializer.ChangesSerializer ch1 = new BattleSerializer.ChangesSerializer();
    ch1.id = 0;
    ch1.hp = -10;
    ch1.hpMax = 0;
    ch1.mana = 0;
    ch1.manaMax = 0;
    ch1.str = 0;
    ch1.dex = 0;
    ch1.vit = 0;
    ch1.tal = 0;

    ability1.changes.Add(ch1);

    //4)
    BattleSerializer.HitSerializer hit0 = new BattleSerializer.HitSerializer(31);
    hit0.owner = 1;
    hit0.target = 0;
    hit0.abilityId = 33;//ABILITY_ATTACK
    hit0.mana = 71;
    hit0.damage = 73;
    hit0.flags = 40;//FLAG_HIT
    // Only hit0 is appended to the battle's command list.
    battleData.commands.Add(hit0);

    //5)
    
    BattleSerializer.AbilitySerializer ability4 = new BattleSerializer.AbilitySerializer(49);
    ability4.owner = 0;
    ability4.target = 1;

    BattleSerializer.CommandSerializer chainCommand0 = new BattleSerializer.CommandSerializer(BattleSerializer.SerializeHelper.CMD_HIT_BACK);
    chainCommand0.owner = 1;
    chainCommand0.target = 1;

    BattleSerializer.CommandSerializer chainCommand1 = new BattleSerializer.CommandSerializer(BattleSerializer.SerializeHelper.CMD_TAKE_WEAPON);
    chainCommand1.owner = 0;
    chainCommand1.target = 0;
    
    BattleSerializer.ObjectOutput outp = new BattleSerializer.ObjectOutput();
    battleData.writeExternal(outp);
    
    // The output is passed with compression false, matching how ObjectOutput produced it here.
    Logic.BattleHandler.onBattleLoad(outp.getRawData(), false, 22681707, false, false, null, 0);
  }
}
