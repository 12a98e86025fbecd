/*
 * Runs logic tasks in a poll loop driven by proceedTasks, with addTask queuing each task into
 * _newTasks. Each call first applies removals queued through the removing callback, then admits
 * the new tasks. For every idle task that can be handled, it calls handleTask and removes the task
 * if that returns true or throws. It then calls update on each running task. Removals reported
 * during the loop are applied only at the start of the next call.
 */
using System;
using System.Collections.Generic;

namespace Logic
{
	public class TaskManager
	{
		private List<LogicTask>  _tasks           = new List<LogicTask>();
		private List<LogicTask>  _newTasks        = new List<LogicTask>();
		private List<LogicTask>  _tasksToRemove   = new List<LogicTask>();

		private object _taskLock = new object();
		private object _removeTaskLock = new object();


		public TaskManager()
			: this(null)
		{}
		public TaskManager(LogicSession session)
		{
			this.session = session;
		}
		public LogicSession session {get; set;}

		public void clearTasks()
		{
			// removeTask runs on every admitted task before all three lists are emptied, which
			// also discards any removals those calls queued.
			for(int i = 0; i < _tasks.Count; ++i)
			{
				LogicTask task = _tasks[i];
				task.removeTask();
			}
			_tasks.Clear();
			_newTasks.Clear();
			_tasksToRemove.Clear();
		}

		public int activeTasksCount {
			get {
				// Counts tasks still waiting in _newTasks as well as admitted ones.
				return (_tasks != null ? _tasks.Count : 0) +
					(_newTasks != null ? _newTasks.Count : 0);
			}
		}

		private void _proceedRemovingTasks()
		{
			lock (_removeTaskLock) {
				foreach (LogicTask task in _tasksToRemove) {
					_tasks.Remove(task);
				}
				_tasksToRemove.Clear();
			}
		}

		public void proceedTasks()
		{
			_proceedRemovingTasks();
			
			lock(_taskLock)
			{
				foreach(LogicTask task in _newTasks)
				{
					_tasks.Add(task);
				}
				_newTasks.Clear();

				for(int i = 0; i<_tasks.Count; ++i)
				{
					LogicTask task = _tasks[i];
					if(!task.isRuning && task.canHandle())
					{
						bool removeTask = false;
						try {
							removeTask = task.handleTask();
						} catch (Exception e) {
							// A throwing task is logged and removed instead of being tried again
							// on the next pass.
							removeTask = true;
							Log.wtf("Error executing task", e);
						}
						if ( removeTask ) {
							task.removeTask();
						}
					}
					
					// A task that handleTask has just started is updated in the same pass.
					if(task.isRuning) {
						task.update();
					}
				}
			}
		}

		public bool hasExecutingTask(uint flags)
		{
			foreach(LogicTask task in _tasks) {
				if (task.isTypeTaskExecuting && task.hasFlags(flags)) {
					return true;
				}
			}
			return false;
		}

		public bool hasTaskOfType<T, ignored>(bool findExecutingOnly) where T:class where ignored:class
		{
			// Passing false also searches tasks that are not yet admitted; admitted tasks still
			// awaiting removal count as found.
			bool found = (null != _tasks.Find(task => task is T && !(task is ignored)));
			if (!findExecutingOnly) {
				found |= (null != _newTasks.Find(task => task is T && !(task is ignored)));
			}
			return found;
		}
		public bool hasTaskOfType<T>(bool findExecutingOnly) where T:class
		{
			bool found = (null != _tasks.Find(task => task is T));
			if (!findExecutingOnly) {
				found |= (null != _newTasks.Find(task => task is T));
			}
			return found;
		}

		internal void addTask(LogicTask task)
		{
			if (task == null) {
				Log.e("Task is null");
				return;
			}
			lock(_taskLock)
			{
				task.owner = this;
				task.setRemovingCallback(_taskRemoving);
				_newTasks.Add(task);
			}
		}
		internal void removeTasks(Predicate<LogicTask> func)
		{
			lock (_taskLock) {
				List<LogicTask> tasksFromMainList = _tasks.FindAll( func );
				// Matches in the main list leave on the next proceedTasks, while pending matches
				// are dropped at once.
				if (tasksFromMainList != null) {
					foreach (var task in tasksFromMainList) {
						task.removeTask();
					}
				}
				_newTasks.RemoveAll( func );
			}
		}

		private void _taskRemoving(LogicTask task)
		{
			lock(_removeTaskLock)
			{
				_tasksToRemove.Add(task);
			}
		}
	}
}
