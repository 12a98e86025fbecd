/*
 * Drives a private TaskManager of sub-tasks, marks itself with BLOCK_LOAD_RESOURCES while any are
 * active so other load tasks wait, and removes itself once none remain.
 */
using UnityEngine;

using Logic;

namespace Logic
{
	/// <summary>
	/// 等待资源已加载
	/// </summary>
	public class LoadResourcesTask : LogicTask
	{
		private bool _bIgnoreOthers;
		public LoadResourcesTask(LogicSession session) : this(session, false) { }
		public TaskManager taskManager = new TaskManager();

		public LoadResourcesTask(LogicSession session, bool ignore)
		{
			taskManager.session = session;
			_bIgnoreOthers = ignore;
		}

		/// <summary>
		/// Static, so this executing state is shared by every LoadResourcesTask instance.
		/// </summary>
		static bool _TypeTaskExecuting { get; set; }
		public override bool isTypeTaskExecuting
		{
			get { return _TypeTaskExecuting; }
			set { _TypeTaskExecuting = value; }
		}

		public override bool canHandle()
		{
			// With ignore set, only removal is checked, skipping the base checks and the block
			// test.
			if (_bIgnoreOthers)
				return !isRemoving;
			
			if (!base.canHandle())
				return false;

			if( owner.hasExecutingTask( BLOCK_LOAD_RESOURCES ) )
				return false;	// 有任务已经正在load资源

			return true;
		}

		public override bool handleTask()
		{
			if (base.handleTask())
				return true;

			if(_hasSubTasks()) {
				_flags.Init(BLOCK_LOAD_RESOURCES, true);
				return false;
			}

			return true;
		}

		public override void update()
		{
			base.update(); 
			taskManager.proceedTasks();

			// Checked after proceeding, so the task ends as soon as its last sub-task finishes.
			if(!_hasSubTasks())
				removeTask();
		}

		bool _hasSubTasks() {return taskManager.activeTasksCount > 0;}

		public override void removeTask()
		{
			base.removeTask();
			// Clearing the flags lifts the block that made other tasks' canHandle return false.
			_flags.Clear();
			taskManager.clearTasks();
		}
	}
}
