/*
 * Collects the animable direct children at construction and starts them either all at once (fork)
 * or one after another (queue). Each child's completion handler counts finished animations and can
 * hide the child that finished. In queue mode, the count is also used as the index of the next
 * child to show and start. Listeners are notified when the count reaches the number of children
 * collected.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Gui
{
	[TypeName("anim_group")]
	public class AnimationGroupWidget : AnchorWidget
	{

		public event Action<Gui.Animation.AnimableWidget> animationsComplete;
		private int _animsCount = 0;
		private int _finishedAnims = 0;
		private List<Gui.Animation.AnimableWidget> _listOfAnims = new List<Animation.AnimableWidget>();
		
		protected override void _OnConstructed()
		{
			base._OnConstructed();

			_animsCount = 0;
			_listOfAnims.Clear();
			
			// Only the children present at construction are collected, in ChildList order, which
			// is also the queue order.
			foreach(Widget widget in ChildList)
			{
				if (widget is Gui.Animation.AnimableWidget)
				{
					_animsCount += 1;
					Gui.Animation.AnimableWidget animablewidget = widget as Gui.Animation.AnimableWidget;
					_listOfAnims.Add(animablewidget);
					
					animablewidget.animationCompleted += _animComplete;	
				}				
			}
			
		}

		private void _animComplete(Gui.Animation.AnimableWidget w)
		{

			_finishedAnims += 1;

			if (_autoHide) 
			{
				w.Visible = false;
			}
			
			// The event passes the last widget to finish, not the group.
			if (_finishedAnims == _animsCount)
			{
				if (animationsComplete != null)
				{
					animationsComplete(w);
				}
			}
			else if (_isFork == false)
			{
				// After n completions, the child at index n is next: for example, the first
				// completion starts child 1.
				_listOfAnims[_finishedAnims].Visible = true;
				_listOfAnims[_finishedAnims].StartAnimation();
			}
			
		}

		protected override void _OnDestroy()
		{
			base._OnDestroy();
			animationsComplete = null;
		}
		
		
		private bool _isFork = true;   //    if fork then start all animations in group (true)  else  in queue
		
		[BindAttribute("auto_hide")]
		private bool _autoHide = true;  //    if true then each animation is hidden once it completes
		
		public void StartFork()
		{
			_finishedAnims = 0;
			_isFork = true;
			
			foreach(Gui.Animation.AnimableWidget animwidget in _listOfAnims)
			{
				animwidget.Visible = true;
				animwidget.StartAnimation();
			}
		}
		
		/// <summary>
		/// Resets the counter and starts only the first child. Each completion then starts the next
		/// one.
		/// </summary>
		public void StartQueue()
		{
			_finishedAnims = 0;
			_isFork = false;
			_listOfAnims[_finishedAnims].Visible = true;
			_listOfAnims[_finishedAnims].StartAnimation();
		}
	}
}
