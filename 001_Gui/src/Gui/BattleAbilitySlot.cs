/*
 * Holds one battle ability for a slot in an actions grid and reports its state, mana progress and
 * placement to that grid. setData calls Clear, which drops both the ability and the grid, so
 * mActionGrid has to be assigned after setData. SetState forwards the new state to the grid,
 * stores it, then raises onChangeState. Wiggle gives Ready slots a pulsing scale, with the phase
 * offset by the ability id.
 */
using System;
using UnityEngine;
using Animations;

namespace Gui
{
  public class BattleAbilitySlot: BattleActionsGrid.ISlotHandler
  {
    public BattleActionsGrid.IBattleActionsGrid mActionGrid;
    private Logic.Ability _ability;
    private BattleActionsGrid.SlotState mSlotState;

    public Action<BattleAbilitySlot> onChangeState;

    public string SlotTypeName
    {
      get
      {
        // An empty slot reports "skip" as its type name.
        if(_ability != null)
          return Logic.GameData.abilityProto(_ability.protoId).shortName;
        return "skip";
      }
    }

    static float WiggleFunction(float fTime)
    {
      double dTime = (double)fTime;

      // The inner term makes the phase advance at an uneven rate, so the wave is skewed rather
      // than a plain sine; t = 0 gives 0.
      return (float)System.Math.Sin(dTime - System.Math.Sin(dTime)/2.0);
    }

    public static Animations.Matrix2D WiggleImpl(BattleActionsGrid.SlotState slotState, float time, Geom2d.Vector centerPos)
    {
      if(slotState == BattleActionsGrid.SlotState.Ready)
      {
        const float amplitude = 0.05f;

        // Since the function stays within [-1, 1], X scale stays in [0.9, 1.0] and Y scale in
        // [0.925, 0.975].
        float scaleX = 1.0f - amplitude*(1.0f + BattleAbilitySlot.WiggleFunction(time*2.0f + 1.2f));
        float scaleY = 1.0f - amplitude*(1.0f - BattleAbilitySlot.WiggleFunction(time*2.0f + 2.0f)*0.5f);

        return Matrix2D.PivotScale(centerPos.x, centerPos.y, scaleX, scaleY);
      }

      return Matrix2D.identity;
    }

    public Matrix2D Wiggle(BattleActionsGrid.SlotState slotState, Geom2d.Vector centerPos)
    {
      // Time is scaled by π and shifted by the ability id, so different abilities pulse out of
      // phase.
      float time = Time.realtimeSinceStartup*3.1415927f + AbilityProtoId;

      if(_ability == null)
        return Matrix2D.identity;

      return BattleAbilitySlot.WiggleImpl(slotState, time, centerPos);
    }

    public Logic.Ability getData()
    {
      return _ability;
    }

    public void SetState(BattleActionsGrid.SlotState state, float delay)
    {
      if(mActionGrid != null)
      {
        // A slot is active if it is the grid's active slot, or if no slot is active and it is
        // moving from Ready to Extinct.
        bool isActive = (mActionGrid.ActiveSlot == this) ||
          (mActionGrid.ActiveSlot == null && mSlotState == BattleActionsGrid.SlotState.Ready && state == BattleActionsGrid.SlotState.Extinct);

        mActionGrid.SetState(this, state, isActive, delay);
      }

      // The new state is stored only after the grid call, because isActive above reads the
      // previous state.
      mSlotState = state;
      if(onChangeState != null)
        onChangeState(this);
    }

    public BattleActionsGrid.SlotState SlotState
    {
      get{return mSlotState;}
    }

    public int AbilityProtoId
    {
      get{return _ability != null ? _ability.protoId : 0;}
    }

    public void setData(Logic.Ability data)
    {
      Clear();

      _ability = data;
    }

    public void Clear()
    {
      _ability = null;
      mActionGrid = null;
    }

    public int ManaCost
    {
      // An empty slot reports a cost of 100.
      get{return _ability != null ? _ability.amn : 100;}
    }

    public void RefreshProgress(int mana)
    {
      float progress = 0.0f;

      // Progress is mana divided by cost, with no clamping: 30 mana for a 60-cost ability gives
      // 0.5, and 90 gives 1.5. An empty slot gives 0, and mActionGrid must already be set.
      if(_ability != null)
        progress = (float)mana/_ability.amn;

      mActionGrid.SetProgress(this, progress);
    }

    /// <summary>
    /// Получить смещение позиции слота в гриде
    /// </summary>
    public Geom2d.RectIndent SlotRect
    {
      get
      {
        Geom2d.Rect parentRect = mActionGrid.GridRect;
        Geom2d.Rect slotRect = mActionGrid.GetSlotRect(this);

        // Left and top are the slot's minimum corner; right and bottom are the distances from its
        // maximum corner to the grid's width and height. A 40-wide slot at x 10 in a 100-wide grid
        // gives left 10 and right 50.
        return new Geom2d.RectIndent(slotRect.pt00.x, parentRect.Width - slotRect.pt11.x,
                                     slotRect.pt00.y, parentRect.Height - slotRect.pt11.y);
      }
    }
  }
}
