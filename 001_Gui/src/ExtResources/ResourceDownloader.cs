/*
 * Brings the local cache of external resources in line with a version list on the server by
 * running a queue of tasks, advancing at most one step per tick call. Each task's complete()
 * enqueues its successor. The chain downloads the version list, scans the cache folder, builds a
 * ResourceList from the files, and deletes entries that lack a data or .crc file. It then compares
 * the list with the version data, queuing a StoreTask download for each new or changed file,
 * deletes cached resources the version data no longer selects, and finally hands the list to
 * GameCore.ExtResources. Download tasks are started through GameCore.Instance.downloadExtRes, and
 * the queue waits until their state leaves Job. When the queue runs empty the downloader reports
 * completion and sets canRemove; an error clears the queue and reports failure instead.
 */
using UnityEngine;
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Collections.Generic;

namespace ExtResources
{

	public class ResourceDownloader
	{

		/// <summary>
		/// Base for every download URL: the version file and each StoreTask path are resolved
		/// against it with Uri relative resolution.
		/// </summary>
		public readonly Uri serverUrl;

		/// <summary>
		/// Only one task is active at a time; tasks wait here in the order they were added.
		/// </summary>
		private Queue<TaskBase> _taskQueue = new Queue<TaskBase>();
		private TaskBase _currTask = null;

		/// <summary>
		/// Raw bytes of the version file, set by LoadVersionListTask and read by every
		/// CompareResourcesTask.
		/// </summary>
		public byte[] extResVer = null;

		/// <summary>
		/// Built by GetSavedResourcesTask and edited by the later tasks until InitExtResManager
		/// hands it over.
		/// </summary>
		public ResourceList resList = null;

		/// <summary>
		/// Passed back unchanged to GameCore.Instance.extResDownloadComplete when the queue runs
		/// empty.
		/// </summary>
		private Logic.LoadResourcesTask _loadResourceTask = null;


		public ResourceDownloader(string serverAddress, Logic.LoadResourcesTask loadResourceTask)
		{
			_loadResourceTask = loadResourceTask;
			// Locks the manager before any cached file is scanned, deleted or rewritten, so
			// lookups fail while the cache is changing.
			GameCore.ExtResources.setLock();
			serverUrl = new Uri(serverAddress);   // Must end with '/'
			// A non-empty PlayerPrefs value under this key replaces the default relative path of
			// the version file.
			string urlToVerFile = PlayerPrefs.GetString("extres_override", null);

			if (string.IsNullOrEmpty(urlToVerFile))
				urlToVerFile = "extres/extresver.txt";

			// Uri(base, relative) appends the relative path only when the base ends with '/';
			// otherwise the last segment of the base is replaced.
			addTask(new LoadVersionListTask(new Uri(serverUrl, urlToVerFile)));
		}

		#region Members

		/// <summary>
		/// Once set it stays set: tick does nothing and addTask refuses new tasks.
		/// </summary>
		public bool canRemove
		{
			get;
			private set;
		}

		#endregion

		#region Service

		public void addTask(TaskBase task)
		{
			// A task added after the downloader has finished is logged and dropped.
			if (canRemove)
			{
				Log.e("Try add task when service should be removed.");
			}
			else
			{
				// Binds the task to this downloader so its complete() can reach resList, extResVer
				// and addTask.
				task.setManager(this);
				_taskQueue.Enqueue(task);
			}
		}

		/// <summary>
		/// Триггерит состояние. Вызывается в UnityCore обновлении
		/// </summary>
		public void tick()
		{
			// Each call does one thing: start the next task, finish the current one or advance it.
			// A task that reaches Complete is finished on a later call, and its successor is
			// dequeued on the call after that.
			if (canRemove)
				return;

			if (null == _currTask)
			{
				if (_taskQueue.Count == 0)
				{
					// Reached when the last task has been finished without error or break, so this
					// completion report is made once and canRemove ends all further ticks.
					GameCore.Instance.extResDownloadComplete(_loadResourceTask);
					canRemove = true;
				}
				else
				{
					_currTask = _taskQueue.Dequeue();
					// Download tasks are started externally; every other task does its work in its
					// own tick.
					if (_currTask is DownloadTask)
					{
						GameCore.Instance.downloadExtRes((DownloadTask)_currTask);
					}
				}
			}
			else
			{
				// Complete is checked before Error and Breaking, and complete() is what enqueues
				// the next task.
				if (_currTask.isComplete)
				{
					_currTask.complete();
                    _currTask = null;
				}
				else if (_currTask.isError)
				{
					// Dropping the queued tasks stops the chain, so nothing that remains is run.
					_taskQueue.Clear();
					_currTask = null;   //Самый безопасный способ отловить окончание обработки загруза и вагрузить уровень ровно 1 раз
					canRemove = true;
					GameCore.Instance.extResDownloadError();
				}
				else if (_currTask.isBreaking)
				{
					// A task that ends in Breaking closes the downloader with no completion or
					// error call.
					_currTask = null;
					canRemove = true;
				}
				else
				{
					_currTask.tick();
				}
			}
		}

		public void stop()
		{
			// The current task is marked Breaking but also detached. The next tick therefore finds
			// no current task and an empty queue, and takes the completion path.
			_taskQueue.Clear();
			if (_currTask != null)
			{
				_currTask.setBreaking();
				_currTask = null;
			}
		}

		#endregion

		#region Tasks

		/// <summary>
		/// Tasks start in Job and leave it through setComplete, setError or setBreaking; the
		/// downloader only observes these states through the properties.
		/// </summary>
		public abstract class TaskBase
		{
			protected enum State { Job, Breaking, Error, Complete };
			protected State _currState = State.Job;
			protected ResourceDownloader _manager;

			#region Properties
			public bool isBreaking
			{
				get
				{
					return State.Breaking == _currState;
				}
			}

			public bool isComplete
			{
				get
				{
					return State.Complete == _currState;
				}
			}

			public bool isError
			{
				get
				{
					return State.Error == _currState;
				}
			}
            public bool isJob
            {
                get
                {
                    return State.Job == _currState;
                }
            }


			#endregion

			public void setBreaking()
			{
				_currState = State.Breaking;
			}

			public void setError()
			{
				_currState = State.Error;
			}

			public void setComplete()
			{
				_currState = State.Complete;
			}

			public void setManager(ResourceDownloader manager)
			{
				_manager = manager;
			}

			public virtual void tick()
			{
			}

			/// <summary>
			/// Called exactly once by the downloader after the task reached Complete; tasks use it
			/// to enqueue their successor.
			/// </summary>
			public abstract void complete();

		}


		/// <summary>
		/// completeDownload reads data, so data must hold the downloaded bytes by the time the task
		/// reports Complete.
		/// </summary>
		public abstract class DownloadTask : TaskBase
		{
			public readonly Uri url;

			public byte[] data = null;

			protected DownloadTask(Uri url)
			{
				this.url = url;
			}

			public override void complete()
			{
				completeDownload();
			}

			public abstract void completeDownload();

		}


		private class LoadVersionListTask : DownloadTask
		{
   
			public LoadVersionListTask(Uri url) : base(url)
			{
                Log.d("Create LoadVersionListTask.");
			}

			/// <summary>
			/// Keeps the version bytes for the comparison step, which runs after the local cache
			/// has been scanned.
			/// </summary>
			public override void completeDownload()
			{
				_manager.extResVer = this.data;
				_manager.addTask(new GetSavedResourcesTask());
			}

		}


		/// <summary>
		/// Runs action() exactly once, on its first tick in Job. A true result means failure and
		/// moves the task to Error; false moves it to Complete.
		/// </summary>
		public abstract class SingleActionTask : TaskBase
		{
			private bool _needExecAction = true;

			protected SingleActionTask()
			{
			}

			public override void tick()
			{
				if (isJob && _needExecAction)
				{
					_needExecAction = false;
					if (action())
					{
						setError();
					}
					else
					{
						setComplete();
					}
				}
			}

			public abstract bool action();
		}


		/// <summary>
		/// Processes a list in time slices so that one tick never runs much past 10 ms. For
		/// example, with 100 items and the budget used up after item 39, _index becomes 40 and the
		/// next tick resumes there. nextAction returning true stops the task with Error.
		/// </summary>
		public abstract class EnumerateActionTask<T> : TaskBase
		{
			private List<T> _collection;
			private int _index;
			private Stopwatch _sw;

			public EnumerateActionTask(List<T> collection)
			{
				_collection = collection;
				_index = 0;
				_sw = new Stopwatch();
			}

			public override void tick()
			{
				if (isJob)
				{
					_sw.Reset();
					_sw.Start();
					for (int i = _index; i < _collection.Count; i++)
					{
						if (nextAction(_collection[i]))
						{
							_sw.Stop();
							setError();
							return;
						}
						if (_sw.ElapsedMilliseconds >= 10)
						{
							_sw.Stop();
							_index = i + 1;
                            // If the budget runs out on the final item, _index equals Count, so
                            // the loop ends and the task completes in the same tick.
                            if (_index < _collection.Count)
                            {
                                return;
                            }
						}
					}
					_sw.Stop();
					setComplete();
				}
			}

			public abstract bool nextAction(T nextItem);
		}


		/// <summary>
		/// Scans the cache folder and creates it first, so a fresh install yields an empty file
		/// list rather than an error.
		/// </summary>
		public class GetSavedResourcesTask : SingleActionTask
		{
			private string[] _founResources;

			public GetSavedResourcesTask()
			{
				Log.d("Create GetSavedResourcesTask.");
			}

			public override bool action()
			{
				string persistentPath = Path.Combine(Application.temporaryCachePath, "extres");
				if (!Directory.Exists(persistentPath))
				{
					Directory.CreateDirectory(persistentPath);
				}
				// The recursive listing returns data files and their .crc companions together.
				_founResources = Directory.GetFiles(persistentPath, "*", SearchOption.AllDirectories);
				if (null == _founResources)
				{
					Log.e("Can't get saved resources.");
				}
				return null == _founResources;
			}

			public override void complete()
			{
				// Half the file count is used as capacity because each resource normally has one
				// data file and one .crc file.
				_manager.resList = new ResourceList(Path.Combine(Application.temporaryCachePath, "extres"), _founResources.Length / 2);
				_manager.addTask(new CreateResourcesListTask(new List<string>(_founResources)));
			}
		}


		public class CreateResourcesListTask : EnumerateActionTask<string>
		{
			public CreateResourcesListTask(List<string> founResources) : base(founResources)
			{
                Log.d("Create CreateResourcesListTask.");
			}

			/// <summary>
			/// parseNextItem returns false on every path shown, so this enumeration never ends in
			/// Error.
			/// </summary>
			public override bool nextAction(string nextItem)
			{
				return _manager.resList.parseNextItem(nextItem);
			}

			public override void complete()
			{
				_manager.resList.setConstructed();
				_manager.addTask(new CheckResourcesListTask());
			}
		}


		/// <summary>
		/// Finds entries whose data file or .crc file is missing; removing them first means the
		/// comparison treats them as absent and downloads them again.
		/// </summary>
		public class CheckResourcesListTask : SingleActionTask
		{
			private List<ResourceList.Entry> _incorrectRes;

			public CheckResourcesListTask()
			{
                Log.d("Create CheckResourcesList.");
			}

			public override bool action()
			{
				_incorrectRes = _manager.resList.getIncorrectResources();
				return false;
			}

			public override void complete()
			{
				if (null == _incorrectRes || _incorrectRes.Count == 0)
				{
					_manager.addTask(new CompareResourcesTask(_manager.extResVer));
				}
				else
				{
					_manager.addTask(new RemoveResourcesTask(_incorrectRes));
				}
			}
		}


		/// <summary>
		/// Removes each entry from the list and deletes its data and .crc files; File.Delete does
		/// not throw when a file is already missing. Its successor is always a
		/// CompareResourcesTask. When it follows GetOldResourcesTask, the version data is compared
		/// a second time, and that pass finds the remaining entries unchanged.
		/// </summary>
		public class RemoveResourcesTask : EnumerateActionTask<ResourceList.Entry>
		{
			public RemoveResourcesTask(List<ResourceList.Entry> list) :
				base(list)
			{
				Log.d("Create RemoveResourcesTask.");
			}

			public override bool nextAction(ResourceList.Entry nextItem)
			{
                _manager.resList.remove(nextItem.resId);
				File.Delete(nextItem.resLocalPath);
				File.Delete(nextItem.resLocalPath + ".crc");
                return false;
			}

			public override void complete()
			{
				_manager.addTask(new CompareResourcesTask(_manager.extResVer));
			}
		}


		/// <summary>
		/// Reads the version data line by line. The first line is a folder prefix for download
		/// paths; each later line is "relativePath;crc".
		/// </summary>
		public class CompareResourcesTask : TaskBase
		{
			private Stopwatch _sw;
			private string _srvVerFolder;
			private StreamReader _reader;

			public CompareResourcesTask(byte[] data)
			{
                Log.d("Create CompareResourcesTask.");
				_reader = new StreamReader(new MemoryStream(data));
				_sw = new Stopwatch();
				_srvVerFolder = _reader.ReadLine();

				// A missing or blank first line puts the task into Error inside the constructor,
				// so the downloader aborts on the first tick that sees it.
				if (null == _srvVerFolder)
				{
					_reader.Close();
					setError();
					Log.e("Path to server versioned data not found.");
					return;
				}

				_srvVerFolder = _srvVerFolder.Trim();
				if (_srvVerFolder.Length == 0)
				{
					_reader.Close();
					setError();
					Log.e("Empty path to server versioned data.");
					return;
				}
			}

			/// <summary>
			/// The reader keeps its position between ticks, so each tick continues where the 10 ms
			/// budget stopped the previous one.
			/// </summary>
			public override void tick()
			{
				if (isJob)
				{
					_sw.Reset();
					_sw.Start();
					string line = _reader.ReadLine();
					while (line != null)
					{
						if (_parseNext(line))
						{
							_sw.Stop();
							setError();
                            _reader.Close();
							return;
						}
						if (_sw.ElapsedMilliseconds >= 10)
						{
							_sw.Stop();
							return;
						}
						line = _reader.ReadLine();
					}
					_sw.Stop();
					setComplete();
					_reader.Close();
				}
			}

			/// <summary>
			/// Worked example: "hd/ui/atlas.png;abc" on an HD screen gives id "ui/atlas", local
			/// file extres/ui/atlas.png and a Texture entry, downloaded from serverUrl + folder
			/// prefix + "hd/ui/atlas.png". A malformed line is logged and skipped without failing
			/// the task.
			/// </summary>
			private bool _parseNext(string nextLine)
			{
                string[] spl;
				if (nextLine.Trim().Equals(string.Empty))
				{
					return false;
				}

				spl = nextLine.Split(ResourceList.pathToCrcSeparator);
				if (spl.Length != 2)
				{
					Log.e("Incorrect data in server resource version file: Arguments count = {0}, line = {1}", spl.Length, nextLine);
					return false;
				}

                string serverRelativePathWithExt = spl[0].Trim();
                // The download path keeps the hd/, sd/ or localization/ prefix, while the local
                // path built below drops it.
                string serverRelativePathWithExtWithSpaces = _srvVerFolder + serverRelativePathWithExt;
				string newCrc = spl[1].Trim();

				bool lacalizedRes = false;
				bool hdRes = false;
                bool sdRes = false;
                bool commonRes = false;
                string localization = String.Empty;
                
                string serverRelativePath = serverRelativePathWithExt.Replace('\\', '/').ToLower();
				// An extPos below 1 rejects names with no dot and names whose only dot is the
				// first character.
				int extPos = serverRelativePath.LastIndexOf('.');
				if (extPos < 1)
				{
					Log.e("Incorrect data in server resource version file: File extension not found, line = {0}", nextLine);
					return false;
				}
				serverRelativePath = serverRelativePath.Substring(0, extPos);

                // Because the prefix is stripped, the hd and sd versions of a file share one id
                // and one local path; the screen check below picks which of them applies.
                if (serverRelativePath.StartsWith(ResourceList.hdFolder))
                {
                    hdRes = true;
                    serverRelativePath = serverRelativePath.Substring(ResourceList.hdFolder.Length);
                    serverRelativePathWithExt = serverRelativePathWithExt.Substring(ResourceList.hdFolder.Length);
				}
				else if (serverRelativePath.StartsWith(ResourceList.sdFolder))
				{
					sdRes = true;
					serverRelativePath = serverRelativePath.Substring(ResourceList.sdFolder.Length);
					serverRelativePathWithExt = serverRelativePathWithExt.Substring(ResourceList.sdFolder.Length);
				}
				else if (serverRelativePath.StartsWith(ResourceList.localizationFolder))
				{
					lacalizedRes = true;
					serverRelativePath = serverRelativePath.Substring(ResourceList.localizationFolder.Length);
					serverRelativePathWithExt = serverRelativePathWithExt.Substring(ResourceList.localizationFolder.Length);
					// The locale segment stays in the id and the local path; for example
					// "localization/en/strings.txt" gives id "en/strings" and local file
					// extres/en/strings.txt.
					int localizationFolderEndPos = serverRelativePath.IndexOf('/');
					if (localizationFolderEndPos < 1)
					{
						Log.e("Incorrect data in server resource version file: Localization folder not found, line = {0}", nextLine);
						return false;
					}
					localization = serverRelativePath.Substring(0, localizationFolderEndPos);
                }
                else
                {
                    commonRes = true;
                }

            // Lines rejected here mark no entry as checked, so any cached copy of those files is
            // later deleted by GetOldResourcesTask.
            if (commonRes || hdRes && GuiScreenInfo.IsHd() || sdRes && !GuiScreenInfo.IsHd() || lacalizedRes && localization.Equals(GameCore.getLocaleCompact().ToLower()))
            {
					ResourceList.Entry entry = _manager.resList.getRes(serverRelativePath);
					if (null == entry)
					{
						string rootPath = Path.Combine(Application.temporaryCachePath, "extres");
						string localPath = Path.Combine(rootPath, serverRelativePathWithExt);
						// Refuses paths that resolve outside the cache root, such as those built
						// from ".." segments.
						if (!_isInsideFolder(rootPath, localPath))
						{
							Log.e("Incorrect data in server resource version file: Path outside of resources folder, line = {0}", nextLine);
							return false;
						}
						entry = (hdRes || sdRes) ? new ResourceList.Texture(serverRelativePath, localPath) : new ResourceList.Entry(serverRelativePath, localPath);
					    // setData and then setCrc make the entry correct before its file exists.
					    // The entry only joins the list when its StoreTask completes.
					    entry.setData();
						entry.setCrc(newCrc);
						_manager.addTask(StoreTask.create(entry, serverRelativePathWithExtWithSpaces, _manager.serverUrl));
					}
					else
					{
						if (entry.crc.Equals(newCrc))
						{
							entry.setChecked();
						}
						else
						{
							// Removed first because StoreTask adds the entry with Dictionary.Add,
							// which throws on an existing key; until that download finishes, the
							// id cannot be found.
							_manager.resList.remove(serverRelativePath);
							entry.setCrc(newCrc);
							_manager.addTask(StoreTask.create(entry, serverRelativePathWithExtWithSpaces, _manager.serverUrl));
						}
					}
				}

				return false;
			}

			public override void complete()
			{
				_manager.addTask(new GetOldResourcesTask());
			}

			private static bool _isInsideFolder(string folder, string path)
			{
				// A separator is appended after trimming, so a root ".../extres" does not accept a
				// sibling such as ".../extres2/x".
				string fullFolder = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
				return Path.GetFullPath(path).StartsWith(fullFolder, StringComparison.Ordinal);
			}
		}


		/// <summary>
		/// Collects entries that no line of the version data marked as checked, meaning cached
		/// files the current device and locale no longer need.
		/// </summary>
		public class GetOldResourcesTask : SingleActionTask
		{
			private List<ResourceList.Entry> _oldResources;

			public GetOldResourcesTask()
			{
                Log.d("Create GetOldResourcesTask.");
			}

			public override bool action()
			{
				_oldResources = _manager.resList.getOldResources();
				return false;
			}

			public override void complete()
			{
				if (null == _oldResources || _oldResources.Count == 0)
				{
					_manager.addTask(new InitExtResManager());
				}
				else
				{
					_manager.addTask(new RemoveResourcesTask(_oldResources));
				}
			}
		}


		private class StoreTask : DownloadTask
		{
			private ResourceList.Entry _entry;

			public StoreTask(Uri url) :
				base(url)
			{
			}

			/// <summary>
			/// The data file is written before its .crc file; marking the entry checked keeps
			/// GetOldResourcesTask from deleting the new file.
			/// </summary>
			public override void completeDownload()
			{
				_writeToDisk(this.data, _entry.resLocalPath);
				byte[] crcData = new UTF8Encoding(true/*mark BOM for old Adobe Flash Player*/).GetBytes(_entry.crc);
				_writeToDisk(crcData, _entry.resLocalPath + ".crc");
				_entry.setChecked();
				_manager.resList.add(_entry);
			}

			public static StoreTask create(ResourceList.Entry entry, string downloadPath, Uri serverUrl)
			{
				// The constructor takes only the URL, so the entry is set through the object
				// initializer.
				return new StoreTask(new Uri(serverUrl, downloadPath))
				{
					_entry = entry
				};
			}

			/// <summary>
			/// Creates missing folders for nested resource paths; File.Create overwrites an
			/// existing file.
			/// </summary>
			private void _writeToDisk(byte[] data, string path)
			{
				string directory = Path.GetDirectoryName(path);
				if (!Directory.Exists(directory))
					Directory.CreateDirectory(directory);
				using (FileStream file = File.Create(path))
				{
					file.Write(data, 0, data.Length);
				}
			}

		}


		/// <summary>
		/// The last task: it unlocks the manager with the finished list, and its empty complete()
		/// adds no successor, so the next tick reports completion.
		/// </summary>
		public class InitExtResManager : SingleActionTask
		{
			public InitExtResManager()
			{
                Log.d("Create InitExtResManager.");
			}

			public override bool action()
			{
                GameCore.ExtResources.setResourcesList(_manager.resList);
				return false;
			}

			public override void complete()
			{
			}
		}
		#endregion

    }
}
