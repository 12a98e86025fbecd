/*
 * Hosts the zeppelin button and its ticket button, both of which open the concerts form. Every
 * late update the socket is moved along a Lissajous-style path around its place. On data updates
 * the ticket is shown only while the hero's cts value is above zero.
 */
using UnityEngine;
using Logic;

namespace Gui.Map
{
	[Gui.TypeName("ZeppelinButtonSocket")]
	public sealed class ZeppelinButtonSocket : CanvasWidget
	{
		[BindWidget("zeppelinButton")]
		private ButtonWidget zeppelinButton;

		[BindWidget("ticket")]
		private ButtonWidget ticket;

		private float timeZeppelin;
				
		public ZeppelinButtonSocket() : base()
		{
		}

		private static readonly float X_FREQUENCY = 1.0f / 11.0f;								//getting y and x for zepelin
		/// <summary>
		/// The Y period is six longer than the X period, which is 11. With X_FREQUENCY at 1/11,
		/// Y_FREQUENCY is 1/17.
		/// </summary>
		private static readonly float Y_FREQUENCY = 1.0f / ( 1.0f / X_FREQUENCY + 6.0f);
		private static readonly float X_AMPLITUDE = 20.0f;
		private static readonly float Y_AMPLITUDE = 20.0f;

		private void HandleZeppelinButtonPress(ButtonWidget button)
		{
			ConcertsForm.Spawn(false);
		}

		protected override void _ConstructHierarchy()
		{
			base._ConstructHierarchy();
			
			this.ApplyProto("Map/ZeppelinButtonSocket");
		}
		
		protected override void _OnConstructed()
		{
			base._OnConstructed();
			zeppelinButton.pressed += HandleZeppelinButtonPress;
			ticket.pressed += HandleZeppelinButtonPress;
		}
		
		public override void OnLateUpdate()
		{
			base.OnLateUpdate();
			
			_animateZeppelin();
		}

		private void _animateZeppelin()
		{
			// 1/(1/11 * 1/17) = 187, a whole number of periods on both axes (17 on X, 11 on Y), so
			// wrapping time at 187 makes no jump in position.
			float resetTime = 1.0f / (X_FREQUENCY * Y_FREQUENCY);
			timeZeppelin = Mathf.Repeat(timeZeppelin += Time.deltaTime, resetTime);
			
			Geom2d.Vector movement = Geom2d.Vector.Empty;
			movement.x = Mathf.Sin(timeZeppelin * X_FREQUENCY * 2.0f * Mathf.PI) * X_AMPLITUDE;
			movement.y = Mathf.Cos(timeZeppelin * Y_FREQUENCY * 2.0f * Mathf.PI) * Y_AMPLITUDE;
			
			// The transform is cleared before the new offset is applied, so offsets do not build
			// up. The socket stays within ±20 of its place on each axis.
			ClearTransform();
			ApplyTransform(Animations.Matrix2D.Translate(movement));
		}

		public override void OnUpdateData()
		{
			base.OnUpdateData();
			ticket.Visible = GameData.hero.cts > 0;
		}
	}
}
