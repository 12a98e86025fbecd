/*
 * Plays one animation-driven battle action for a unit and reports its progress through events. A
 * static registry maps animation types to action subclasses. The factory picks a subclass from
 * that registry and builds it by reflection. An action's life runs in this order: onStart
 * subscribes to the owner's animation changes; Update is called per frame and fires _doAction once
 * the act frame is reached; the animation-change handler sees the unit leave this animation and
 * ends it; onEnd makes sure _doAction has fired. An action can also track other dispatchers it
 * waits on until they raise a chosen event, and clear releases everything it holds.
 */
using System;
using System.Collections.Generic;

using Animations;
using GameUtils;

namespace Battle
{
  using Logic;
  using Logic.ProtocolModels;
  
  public class UnitAction : EventDispatcher
  {
    public const string ACTION_LABEL = "act";
    /// <summary>
    /// Filled once by the static constructor, with one entry per animation type; several animation
    /// types can share one class.
    /// </summary>
    private static Dictionary<GameEnum.eAnims,Type> _actionClasses;
    
    public BattleCommand command;
    public BattleUnit owner;
    public GameEnum.eAnims animType;
    public double timeSeconds;
    public IDataParams actionParams;
    public long startTime;
    public bool flip;
    /// <summary>
    /// The frame at which _doAction fires; -1 makes it fire on the first Update. onStart reads it
    /// from the clip's "act" label.
    /// </summary>
    public int  actFrame = -1;
    
    /// <summary>
    /// Guards _doAction so that it runs at most once, whether Update or onEnd reaches it first.
    /// </summary>
    protected bool bDoAction;
    
    public bool continueAnimation;
    public bool completed;
    protected bool bUseShift = true;
    
    /// <summary>
    /// Maps each awaited dispatcher to the event expected from it; listenerCount tracks the entries
    /// that have not yet completed.
    /// </summary>
    private Dictionary<object,GameEvent> listeners;
    private int listenerCount;
    
    protected float shiftDist;
    
    /// <summary>
    /// Taken from a static counter at construction, so actions are numbered in creation order for
    /// the log lines; clearInstanceNum restarts the count.
    /// </summary>
    public int instanceNum = _instanceNum++;
    private static int _instanceNum = 0;
    
    //para
    public static Type[] constructorParams = new Type[]{typeof(BattleCommand),typeof(BattleUnit),typeof(GameEnum.eAnims),typeof(double),typeof(IDataParams)};

    //ctor
    public UnitAction ( BattleCommand command, BattleUnit owner, GameEnum.eAnims animType, double timeSeconds, IDataParams actionParams )
    {
      this.command = command;
      this.owner  = owner;
      this.animType = animType;
      this.timeSeconds = timeSeconds;
      this.actionParams = actionParams;
      
      if (owner == null && command != null)
      {
        owner = command.owner;
      }
      // Long timeouts are only logged, not rejected or clamped.
      if (timeSeconds > 50)
      {
        Log.e("Warning!!! Potentially incorrect timeout = "+timeSeconds +", "+this.GetType()+" "+GameEnum.eAnims_Name(this.animType)+" "+owner);
      }
    }
    
    /// <summary>
    /// Builds the registry before any factory call can use it.
    /// </summary>
    static UnitAction()
    {
      _registerActions();
    }
    
    /// <summary>
    /// Shorthand overloads: timeSeconds defaults to 0, and params and class to null.
    /// </summary>
    public static UnitAction createAction ( BattleUnit owner, BattleCommand command, GameEnum.eAnims animType )
    {
      return createAction(owner, command, animType, 0);
    }


    public static UnitAction createAction(BattleUnit owner, BattleCommand command, GameEnum.eAnims animType, double timeSeconds)
    {
      return createAction(owner, command, animType, timeSeconds, null, null);
    }

    /// <summary>
    /// A null owner yields null before any lookup. An explicit actionClass wins, then the registry,
    /// then plain UnitAction; for example HURT2 resolves to HurtAction, and an unregistered
    /// animation gets a base UnitAction.
    /// </summary>
    public static UnitAction createAction ( BattleUnit owner, BattleCommand command, GameEnum.eAnims animType, double timeSeconds, IDataParams actionParams, Type actionClass = null )
    {
      if (owner == null) 
        return null;
      if (actionClass == null)
        actionClass = getActionClass(animType);
      if (actionClass == null)
        actionClass = typeof (UnitAction);
      
      UnitAction action = _createActionClass(actionClass, command, owner, animType, timeSeconds, actionParams);
      return action;
    }
    
    private static UnitAction _createActionClass ( Type actionClass, BattleCommand command, BattleUnit owner, GameEnum.eAnims animType, double timeSeconds, IDataParams actionParams )
    {
      if (actionClass == null)
        return null;
      
      // Rejects any type that does not derive from UnitAction, logging it and returning null.
      if (!typeof(UnitAction).IsAssignableFrom(actionClass))
      {
        Log.e("Trying to create incorrect unit action type {0}", actionClass.Name);
        return null;
      }

      // Arguments follow constructorParams order, so every registered class needs a public
      // constructor taking (command, owner, animType, timeSeconds, actionParams).
      UnitAction action = (UnitAction)Activator.CreateInstance ( actionClass, new object[]{command, owner, animType, timeSeconds, actionParams} );

      if (action == null)
      {
        Log.e("Unit action type {0} not instantiated", actionClass.Name);
        return null;
      }
    
      return action;
    }
    
    private static void _registerActions()
    {
      // Dictionary.Add throws on a repeated key, so this guard and the one-entry-per-animation
      // rule keep registration from failing.
      if (_actionClasses != null) 
        return;
      
      _actionClasses = new Dictionary<GameEnum.eAnims, Type>();
      
      _actionClasses.Add ( GameEnum.eAnims.RUN,   typeof(MoveAction) );
      _actionClasses.Add ( GameEnum.eAnims.IDLE,  typeof(UnitAction) );
      _actionClasses.Add ( GameEnum.eAnims.DEATH, typeof(DeadAction) );
      _actionClasses.Add ( GameEnum.eAnims.DODGE, typeof(UnitAction) );
      _actionClasses.Add ( GameEnum.eAnims.SHOW,  typeof(ShowAction) );
      _actionClasses.Add ( GameEnum.eAnims.TRASH, typeof(TrashAction) );
      _actionClasses.Add ( GameEnum.eAnims.DISARM_HURT, typeof(DisarmHurtAction) );
      
      _actionClasses.Add ( GameEnum.eAnims.HURT,  typeof(HurtAction) );
      _actionClasses.Add ( GameEnum.eAnims.HURT2, typeof(HurtAction) );
      _actionClasses.Add ( GameEnum.eAnims.HURT3, typeof(HurtAction) );
      _actionClasses.Add ( GameEnum.eAnims.HURT_ELECTRO, typeof(HurtShockAction) );

      _actionClasses.Add ( GameEnum.eAnims.BLOCK, typeof(HurtAction) );
      _actionClasses.Add ( GameEnum.eAnims.SUMMON,typeof(SummonAction) );
      
      _actionClasses.Add ( GameEnum.eAnims.FIST,  typeof(HitAction) );
      _actionClasses.Add ( GameEnum.eAnims.HEAD,  typeof(HitAction) );
      _actionClasses.Add ( GameEnum.eAnims.SLASH, typeof(HitAction) );
      _actionClasses.Add ( GameEnum.eAnims.POKE,   typeof(HitAction) );
      _actionClasses.Add ( GameEnum.eAnims.SHOOT,  typeof(HitAction) );
      _actionClasses.Add ( GameEnum.eAnims.SHOOT2, typeof(HitAction) );
      _actionClasses.Add ( GameEnum.eAnims.KICK,   typeof(HitAction) );
      _actionClasses.Add ( GameEnum.eAnims.THROW,  typeof(ThrowAction) );
    }
    
    /// <summary>
    /// Returns null for an unregistered animation, which createAction turns into the base class.
    /// </summary>
    public static Type getActionClass ( GameEnum.eAnims anim )
    {
      Type actionClass = null;
      if (_actionClasses != null)
      {
        _actionClasses.TryGetValue(anim, out actionClass); 
      }
      return actionClass;
    }

    public bool useShift
    {
      get
      {
        return bUseShift;
      }
      set
      {
        bUseShift = value;
      }
    }

    //==================================================
    

    public static void clearInstanceNum()
    {
      _instanceNum = 0;
    }
    
    /// <summary>
    /// The ANIM_CHANGE listener is removed before owner is nulled because the owner reference is
    /// needed to unsubscribe; the params object goes back to its pool.
    /// </summary>
    public virtual void clear()
    {
      _clearWaiters();
      clearHandlers();
      command = null;
      if (owner != null)
        owner.removeEventListener(GameEvent.ANIM_CHANGE, _onAnimChange);
      owner = null;
      
      ObjectsPool<IDataParams>.Instance.Free(actionParams);
      actionParams = null;
    }
    
    /// <summary>
    /// Raises ACTION_START, records the shift distance and sets the clip's flip. It reads actFrame
    /// from the "act" label and subscribes to the owner's animation changes. It always returns
    /// true.
    /// </summary>
    public virtual bool onStart()
    {
      if (Log.IsActive) Log.d("+++ UA#{0} {1} {2} {3}", instanceNum, this.GetType(), GameEnum.eAnims_Name(this.animType), owner);
      dispatchEvent(new Event(GameEvent.ACTION_START));
      
      if (bUseShift) 
        shiftDist = UnitUtils.getShiftOffset(owner);
 
      if ((owner != null) && (owner.clip != null))
      {
        object oFlip = false;
        // flip keeps its current value unless the params hold a "flip" entry.
        if ((actionParams != null) && (actionParams.TryGet("flip", out oFlip)))
        {
          flip = (bool) oFlip;
        } 
        
        owner.clip.TempFlip = flip;

        LabelsList labelsList = owner.HeroObject.Labels;
        // If the label is absent, actFrame falls back to -1 (act immediately); if there is no
        // label list at all, actFrame is left unchanged.
        if ((labelsList != null) && !labelsList.TryToFind(ACTION_LABEL, out actFrame))
        {
          actFrame = -1;
        }
      }

      if (owner != null)
      {
        owner.addEventListener(GameEvent.ANIM_CHANGE, _onAnimChange);
      }
      return true;
    }

    public virtual bool Update ( int curFrame, double Progress )
    {
      // With actFrame 5, calls on frames 0 to 4 do nothing and frame 5 fires _doAction; later
      // frames skip it because bDoAction is set.
      if (!bDoAction && (actFrame < 0 || curFrame >= actFrame))
      {
        bDoAction = true;
        _doAction();
      }
      
      return true;
    }

    /// <summary>
    /// The event must be a BattleUnitEvent whose value is an IDataParams holding "old". When that
    /// previous animation equals this action's animation, the unit has left it, so the handler
    /// unsubscribes, raises ACTION_END and applies the end shift. Other changes return false.
    /// </summary>
    protected virtual bool _onAnimChange(Event evt)
    {
      BattleUnitEvent e = evt as BattleUnitEvent;
      if (e == null)
      {
        return false;
      }
      IDataParams parms = e.value as IDataParams;
      if (parms == null)
      {
        return false;
      }
      GameEnum.eAnims oldAnim = (GameEnum.eAnims)parms.Get("old");
      if (oldAnim == animType)
      {
        if (owner != null)
          owner.removeEventListener(GameEvent.ANIM_CHANGE, _onAnimChange);
        dispatchEvent(new Event(GameEvent.ACTION_END));
        _onAnimEnd();
        return true;
      }
      return false;
    }

    public bool onEnded;
    
    /// <summary>
    /// Restores the clip flip, raises UNIT_ACTION_COMPLETE and drops all waiters. It also fires
    /// _doAction if the act frame was never reached, so the action's effect is not lost.
    /// </summary>
    public virtual bool onEnd()
    {
      if (Log.IsActive) Log.d("--- UA#"+instanceNum+" "+this.GetType()+" "+GameEnum.eAnims_Name(this.animType)+" "+owner);
      
      if ((owner != null) && (owner.clip != null))
      {
        owner.clip.TempFlip = false;
      }
      
      dispatchEvent(new Event(GameEvent.UNIT_ACTION_COMPLETE));
      
      _clearWaiters();
      
      if (!bDoAction)
      {
        bDoAction = true;
        _doAction();
      }
      
      onEnded = true;

      return true;
    }
    

    protected virtual void _onAnimEnd()
    {
      // Applies the distance measured in onStart, and only when it is nonzero.
      if (bUseShift && shiftDist != 0f)
        owner.Shift(shiftDist);
    }
    
    protected virtual void _doAction()
    {
      // Subclasses override this to perform their effect; the base only raises ACTION_ACT.
      dispatchEvent(new Event(GameEvent.ACTION_ACT));
    }
    
    /// <summary>
    /// Removes a dispatcher's entry only when the incoming event is the one registered for it;
    /// other events from the same dispatcher leave the entry in place.
    /// </summary>
    private bool _onWaitComplete(Event evt)
    {
      if (listeners == null) 
        return true;
      
      GameEvent gEvent;
      
      if (listeners.TryGetValue(evt.owner, out gEvent))
      {
        if (gEvent == evt.gameEvent)
        {
          listeners.Remove(evt.owner);
          --listenerCount;
        }
      }
      return true;
    }
    
    public void waitComplete (IEventDispatcher dispatcher) 
    {
      waitComplete(dispatcher, GameEvent.UNIT_ACTION_COMPLETE);
    }
    
    /// <summary>
    /// A null dispatcher is ignored. A dispatcher already being awaited keeps its first event, so
    /// neither the count nor the subscriptions grow twice.
    /// </summary>
    public void waitComplete (IEventDispatcher dispatcher, GameEvent evt)
    {
      if (dispatcher == null)
        return;
      
      if (listeners == null)
        listeners = new Dictionary<object, GameEvent>();
      
      if (!listeners.ContainsKey(dispatcher))
      {
        listeners.Add(dispatcher, evt);
        dispatcher.addEventListener(evt, _onWaitComplete);
        ++listenerCount;
      }
    }
    
    public bool hasWaiters ()
    {
      return (listeners != null && listenerCount > 0);
    }
    
    /// <summary>
    /// Unsubscribes from every awaited dispatcher and resets the map and the count, so hasWaiters
    /// reports false afterwards.
    /// </summary>
    private void _clearWaiters ()
    {
      if (listeners == null)
        return;
      
      foreach (var kvp in listeners)
      {
        if (kvp.Key is IEventDispatcher)
        {
          (kvp.Key as IEventDispatcher).removeEventListener(kvp.Value, _onWaitComplete);
        }
      }
      
      listeners = null;
      listenerCount = 0;
    }
    
    public override string ToString ()
    {
      return "UA#"+instanceNum+" "+this.animType+" "+this.owner;
    }
    
  }
}
