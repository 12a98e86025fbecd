using System;
using UnityEngine;

////////////////////////////////////////
namespace Animations
{
	////////////////////////////////////////
	public enum BlendMode
	{
		none         = 0,
		normal       = 1,
		multiply     = 2,
		add          = 3,
		_baked_blend = 4,

		/// <summary>
		/// Holds the number of modes, so it has to stay last.
		/// </summary>
		COUNT
	}
	////////////////////////////////////////

	////////////////////////////////////////
	//
	//  Interface of a single animation layer
	//
	public interface ILayer
	{
		int Position { get; }
		int Length { get; }
		
		bool IsMask { get; } 
		
		BlendMode Blending { get; }

		/// <summary>
		/// Whether this layer has content in the given frame.
		/// </summary>
		bool IsActiveFrame(int frameId);
	}
	
	////////////////////////////////////////
	//
	// Actual interface
	//
	public interface ISymbol : Logic.IEventDispatcher
	{
		// base data ----------------------------------------
		string Name { get; }
		string FullName { get; }

		bool Visible { get; set; } 
		
		
		
		// transform ----------------------------------------
		Matrix2D ExternalTransform { get; }		// initial transformation from Flash
		/// <summary>
		/// Current local transform; FullTransform combines it with the parent chain.
		/// </summary>
		Matrix2D Transform { get; }				// current transformation
		Matrix2D FullTransform { get; }			// current transformation merged with parent
		
		
		
		// tree ---------------------------------------------
		ISymbol Parent { get; }
		int NumChildren { get; }
		
		ISymbol GetChild(int id);
		ISymbol GetChild(string sName);
		
		
		
		// transformers -------------------------------------
		
		TransparencyModifier CurTransparencyModifier { get; set; }
		ColorModifier        CurColorModifier        { get; set; }
		TransformModifier    CurTransformModifier    { get; set; }



		// bounds recalculation
		Geom2d.Rect GetBounds(bool bLocal);
		/// <summary>
		/// Bounds in the space of the given parent after the transform, with the option to leave
		/// out mask layers.
		/// </summary>
		Geom2d.Rect GetBounds(ISymbol parent, Matrix2D transform, bool excludeMasks = false);
		
		
		
		// playback
		void Play(sbyte speed = 1, bool bRecursive = true);
		int Speed { get; }
		
		
		
		// frame system
		int CurrentFrame { get; set; }
		int TotalFrames { get; }
		void GoToFrame(int frameId);
		void GoToFrame(string label);
		string CurLabel { get; set; }
		LabelsList Labels { get; }
		ILayer GetLayer { get; }
		
		/// <summary>
		/// Rewrites the per-frame data through the given mapping; the bool reports whether it was
		/// applied.
		/// </summary>
		bool ModifyFramesData(Func<Symbol.BaseData, Symbol.BaseData> modifier);
		
		
		
		/// <summary>
		/// Text-specific accessors for a text symbol.
		/// </summary>
		ITextSymbol GetTextInterface { get; }
	}

	public interface ITextSymbol
	{
		string Text { get; }
		
		string FontName { get; }
		int    FontSize { get; }
		
		bool   Bold      { get; }
		bool   Italic    { get; }
		bool   Underline { get; }
		
		Color TextColor { get; }

		float TextBoxWidth  { get; }
		float TextBoxHeight { get; }
		
		string Align { get; }
	}
	////////////////////////////////////////
	
	////////////////////////////////////////
	public delegate bool SymbolAction(ISymbol symbol, int depth);
	
	public enum TraverseType
	{
		/// <summary>
		/// Values are ordered from narrowest to widest in how much of the mask content they take
		/// in.
		/// </summary>
		OnlyMainNodes = 0, // process only symbol main animation
		
		// a layer declared as mask is applied to symbols contained in parts: main_layer and non-empty keyframes in other layers
		AttachedOrMainNodes = 1, // process mask symbols in 'main_layer', a part of attached lower layer or a part of main layer
		AttachedAndMainNodes = 2  // process mask symbol it's part of main_layer and attached keyframes in lower layers
	}
	////////////////////////////////////////
} // namespace Animations

// ========================================================================== //

namespace Battle
{
	public interface IBattleProviderControl
	{
		event Action OnLastCommandFinish;
		event Action OnDecisionSend;
		event Action OnChoicesUpdate;
		event Action<IBattleProviderControl> OnCommandProcess;
		event Action OnBattleFail;

		bool Pause { get; set; }

		/// <summary>
		/// Управляем ли мы прямо сейчас этим боем (если false, то нужно принимать всякие блокирующие действия - например включать спиннер)
		/// </summary>
		bool IsControllable { get; }

		/// <summary>
		/// Представление боя находится в состоянии, когда его можно тревожить (можно ли вызывать Provider.Animate?)
		/// </summary>
		bool IsInteractive { get; }

		int CurCommandId { get; }

		int ChoiceTime { get; }
		int ChoiceManaAvailable { get; }
		int NumChoices { get; }
		int NextChoice { get; set; }

		/// <summary>
		/// Maps a choice to an ability proto id; the choice id passed by ref can be changed.
		/// </summary>
		int ChoiceId2AbilityProtoId(int choiceId, ref int refChoiceId);
		string ChoiceName(int choiceId);
		int ChoiceManaCost(int choiceId);
	}

	public interface ICommandStream
	{
		BattleCommand CurCommand { get; }
		bool IsCurCommandCompleted { get; }

		void SetStartCommand(StartCmd cmd);

		/// <summary>
		/// fastInit and the init callback control how the next command is started; false means none
		/// was applied.
		/// </summary>
		bool ApplyNextCommand(bool fastInit, Action onComandInit);
		bool CompleteCommand();
	}
}
