/*
 * Queues render jobs from any thread in a single RenderManager and draws them later on the render
 * thread. Each scheduling overload fills a pooled Job. ScheduleRenderJob(Job) then puts it under
 * mJobsLocker into the offscreen list if it has a target texture, or into the onscreen list if
 * not. BeginRender hides every queued job from its outside handle. RenderOffscreenJobs sorts and
 * draws into textures, and RenderOnscreenJobs draws the rest; each drawn job is cleared and
 * returned to the pool. EndRender then ends the pass with the render-target manager and restarts
 * the scheduling counter.
 */
using UnityEngine;
using System.IO;
using System;
using System.Collections.Generic;
using Graphics;

namespace Animations {
public class RenderManager
{
	/// <summary>
	/// The constructor is private, so the instance comes from the _Instance field.
	/// </summary>
	[ThreadSafe]
	private RenderManager() {}
	public static RenderManager _Instance = new RenderManager();
	[ThreadSafe]
	public static RenderManager Instance {get{return _Instance;}}
	
	/// <summary>
	/// A second call before EndRender does nothing. After each queued job is hidden, its Target
	/// returns null and TakeControlOf and OnFinish are ignored, so outside code cannot touch jobs
	/// while they are drawn.
	/// </summary>
	public void BeginRender() 
	{
		if (mRenderInProgress) return;
		mRenderInProgress = true;
		lock (mJobsLocker) 
		{
			int count = mOnscreenJobs.Count;
			for (int i = 0; i < count; ++i) mOnscreenJobs[i].HideFromOutside();
			count = mOffscreenJobs.Count;
			for (int i = 0; i < count; ++i) mOffscreenJobs[i].HideFromOutside();
		}
	}
	/// <summary>
	/// Does nothing unless a pass is running. Resetting mSchedulerCounter makes indirection values
	/// for the RenderTextureRect and clear overloads start again at 0 in the next pass.
	/// </summary>
	public void EndRender()
	{
		if (!mRenderInProgress) return;
		mRenderInProgress = false;
		mRTManager.EndOfRendering();
		mSchedulerCounter = 0;
	}
	[ThreadSafe]
	public bool RenderInProgress {get {return mRenderInProgress;}}
	
	[ThreadSafe]
	public RenderTextureRect GetRenderTextureRect(RTClass stage, int width, int height, string name) 
	{
		return mRTManager.GetRenderTextureRect(stage, width, height, name);
	}
	[ThreadSafe]
	public void FreeRT(RenderTextureRect rtTexture)
	{
		// Null is ignored. Outside a pass, each queued job whose target has the same ImageId is
		// removed from both lists, cleared as not rendered (its OnFinish callbacks get false) and
		// pooled. During a pass the jobs stay queued and only the texture is freed.
		if (rtTexture != null) {
			if (!mRenderInProgress) {
				// Matching jobs are gathered under the lock but cleared after it is released, so
				// their callbacks run outside mJobsLocker.
				var list = ListPool<Job>.Instance.Allocate();
				lock (mJobsLocker) {
					// Both loops run backward, so RemoveAt never skips the element that shifts
					// into index i.
					for (int i = mOffscreenJobs.Count-1; i>=0; --i) { if (mOffscreenJobs[i].jobTarget != null && mOffscreenJobs[i].jobTarget.ImageId == rtTexture.ImageId) { list.Add(mOffscreenJobs[i]); mOffscreenJobs.RemoveAt(i); } }
					for (int i = mOnscreenJobs.Count-1; i>=0; --i) { if (mOnscreenJobs[i].jobTarget != null && mOnscreenJobs[i].jobTarget.ImageId == rtTexture.ImageId) { list.Add(mOnscreenJobs[i]); mOnscreenJobs.RemoveAt(i); } }
				}
				for (int i = 0; i < list.Count; ++i) { list[i].Clear(false); ObjectsPool<Job>.Instance.Free(list[i]); }
				ListPool<Job>.Instance.Free(ref list);
			}
			mRTManager.FreeRenderTexture(rtTexture);
		}
	}
	
	[ThreadSafe]
	public bool DiscardJob(IJobHandler job)
	{
		// Returns false without touching the job when it is null or a pass is running. Otherwise
		// each list is scanned from the end, and the scan stops at the first match.
		bool res = false;
		if (job != null && !mRenderInProgress) 
		{
			lock (mJobsLocker) {
				for (int i = mOffscreenJobs.Count-1; i>=0; --i) if (mOffscreenJobs[i] == job) { mOffscreenJobs.RemoveAt(i); res = true; break; }
				for (int i = mOnscreenJobs.Count-1; i>=0; --i) if (mOnscreenJobs[i] == job) { mOnscreenJobs.RemoveAt(i); res = true; break; }
			}
		}
		// Only a job actually found in a list is cleared with wasRendered false and pooled.
		// Handlers returned by this class are Job instances, so the cast holds for them.
		if (res) {(job as Job).Clear(false); ObjectsPool<Job>.Instance.Free(job as Job);}
		return res;
	}
	
	[ThreadSafe]
	public IJobHandler ScheduleRenderJob(BatchedGeometry geometry, RenderTextureRect dstTarget, bool clearRT, bool destroyGeometry, string jobName)
	{
		// Jobs from this overload get class Two and turnId -1, and take their indirection from
		// mSchedulerCounter in call order. Bounds stay empty. A null dstTarget sends the job to
		// the onscreen list. Otherwise the extra reference taken here is released in Job.Clear.
		var job = ObjectsPool<Job>.Instance.Allocate();
		job.jobName = jobName;
		job.targetClass = RTClass.Two;
		job.turnId = -1;
		job.indirection = mSchedulerCounter++;
		job.geometry = geometry;
		job.automaticDestroyGeometry = destroyGeometry;
		job.bounds = (Rect)Geom2d.Rect.Empty;
		job.jobTarget = dstTarget != null ? dstTarget.AddRef() as RenderTextureRect : null;
		job.clearRT = clearRT;
		return ScheduleRenderJob(job);
	}
	[ThreadSafe]
	public IJobHandler ScheduleRenderJob(BatchedGeometry geometry, Geom2d.Size targetRTSize, int indirection, bool destroyGeometry)
	{
		var job = ObjectsPool<Job>.Instance.Allocate();
		// An even indirection picks class Zero and an odd one picks One, and turnId is half of it.
		// Indirection 5 gives One with turnId 2, and 4 gives Zero with turnId 2.
		job.targetClass = ((indirection % 2) == 0) ? RTClass.Zero : RTClass.One;
		job.turnId = indirection/2;
		job.indirection = indirection;
		job.geometry = geometry;
		job.automaticDestroyGeometry = destroyGeometry;
		job.bounds = geometry.Bounds();
		// An empty size is taken from the geometry bounds plus one pixel, truncated, so bounds of
		// 10.4 by 3.9 give 11 by 4. A given size is rounded to the nearest int, so 11.5 becomes
		// 12.
		if (targetRTSize.IsEmpty) { targetRTSize.width = (int)(job.bounds.width+1); targetRTSize.height = (int)(job.bounds.height+1); }
		int w = (int)(targetRTSize.width+0.5f);
		int h = (int)(targetRTSize.height+0.5f);
		// The texture is requested for the chosen class, and a null jobName is passed as an empty
		// string. The AddRef is balanced by the Release in Job.Clear.
		job.jobTarget = mRTManager.GetRenderTextureRect(job.targetClass, w, h, job.jobName != null ? job.jobName : string.Empty).AddRef() as RenderTextureRect;
		job.clearRT = true;
		return ScheduleRenderJob(job);
	}
	[ThreadSafe]
	public IJobHandler ScheduleRenderJob(BatchedGeometry geometry, RenderTextureRect dstRT, int indirection, bool destroyGeometry)
	{
		// Class and turn are chosen as in the size overload, but the job draws into the caller's
		// texture, or onscreen when dstRT is null.
		var job = ObjectsPool<Job>.Instance.Allocate();
		job.targetClass = ((indirection % 2) == 0) ? RTClass.Zero : RTClass.One;
		job.turnId = indirection/2;
		job.indirection = indirection;
		job.geometry = geometry;
		job.automaticDestroyGeometry = destroyGeometry;
		job.bounds = geometry.Bounds();
		job.jobTarget = dstRT != null ? dstRT.AddRef() as RenderTextureRect : null;
		job.clearRT = true;
		return ScheduleRenderJob(job);
	}

	[ThreadSafe]
	public IJobHandler ScheduleClearRT(RenderTextureRect dstRT, Color color)
	{
		// A clear job has no geometry, so on a target it only fills the texture with color through
		// the clearRT path. It is ordered like the RenderTextureRect overload's jobs.
		var job = ObjectsPool<Job>.Instance.Allocate();
		job.targetClass = RTClass.Two;
		job.turnId = -1;
		job.indirection = mSchedulerCounter++;
		job.geometry = null;
		job.automaticDestroyGeometry = false;
		job.bounds = new Rect();
		job.jobTarget = dstRT != null ? dstRT.AddRef() as RenderTextureRect : null;
		job.clearRT = true;
		job.clearColor = color;
		return ScheduleRenderJob(job);
	}
	
	[ThreadSafe]
	public IJobHandler ScheduleImageEffect(ITextureRect src, RenderTextureRect dst, bool clearRT, BaseDrawTechnique drawTechnique, int indirection = 0)
	{
		BatchedGeometry bg = PrepareGeometryForImageEffect(src, drawTechnique);
		// The built geometry is marked for destruction, so Job.Clear clears it after drawing or
		// discarding.
		return ScheduleRenderJob(bg, dst, clearRT, true, "ImageEffect" );
	}
	
	private BatchedGeometry PrepareGeometryForImageEffect(ITextureRect src, BaseDrawTechnique drawTechnique)
	{
		// Builds a batch holding one rectangle of src drawn with the technique. BuildFinished
		// closes the batch before it is queued.
		var geometry =ObjectsPool<Geometry>.Instance.Allocate();
		geometry.MergeRect(src, drawTechnique);
		var batchedGeometry = new BatchedGeometry();
		batchedGeometry.MergeGeometry(ref geometry);
		batchedGeometry.BuildFinished();
		return batchedGeometry;
	}
	[ThreadSafe]
	private IJobHandler ScheduleRenderJob(Job job)
	{
		// Init makes the job valid and visible again to handler calls, because a pooled Job may
		// have been hidden and cleared in an earlier use.
		job.Init();
		
		lock (mJobsLocker) 
		{
			if (job.jobTarget != null) mOffscreenJobs.Add(job);
			else mOnscreenJobs.Add(job);
		}
		return job;
	}
	
	/// <summary>
	/// Holds mJobsLocker for the whole pass, so scheduling from other threads waits until drawing
	/// ends. Returns the number of jobs drawn.
	/// </summary>
	public int RenderOffscreenJobs()
	{
		lock (mJobsLocker) {
		mOffscreenJobs.Sort(delegate(Job l, Job r) 
		{
			// Class Two jobs go after all others. Otherwise jobs are ordered by ascending
			// indirection. For example, Zero at 0, One at 1 and Two at 0 sort in that order, with
			// the Two job last. Jobs that tie end up next to others sharing the same texture, so
			// the target switches less often.
			if ((l.targetClass == RTClass.Two) != (r.targetClass == RTClass.Two)) return l.targetClass == RTClass.Two ? +1 : -1;
			if (l.indirection < r.indirection) return -1;
			else if (l.indirection > r.indirection) return +1;
			// If indirections are equal, clear jobs are ordered by image id;
			// otherwise the RT instance is checked
			if ((l.targetClass == RTClass.Two) && (r.targetClass == RTClass.Two)) return l.jobTarget.ImageId.CompareTo(r.jobTarget.ImageId);
			var nL = l.jobTarget.Texture.GetNativeTexturePtr();
			var nR = r.jobTarget.Texture.GetNativeTexturePtr();
			if (nL == nR) return 0;
			return nL.ToInt64() < nR.ToInt64() ? -1 : +1;
		});
		int i = 0;
		for(int count = mOffscreenJobs.Count; i < count; ++i)
		{
			// The render target is set only when the texture changes. A clearing job on a class
			// Two target lets Unity discard the old contents. Otherwise MarkRestoreExpected tells
			// Unity that keeping the contents is intended.
			if (curRT != mOffscreenJobs[i].jobTarget.RTexture.TMPTexture) {
				curRT = mOffscreenJobs[i].jobTarget.RTexture.TMPTexture; 
				if (mOffscreenJobs[i].clearRT && mOffscreenJobs[i].jobTarget.RTClassType == RTClass.Two) curRT.DiscardContents();
				else curRT.MarkRestoreExpected();
				UnityEngine.Graphics.SetRenderTarget(curRT);
			}
			GL.PushMatrix();
			// The viewport is widened by the padding on every side so the clear also covers the
			// padding border; it is shrunk back before the geometry is drawn. With Padding 2, a
			// 100 by 50 rect is cleared as 104 by 54.
			int P = mOffscreenJobs[i].jobTarget.Padding;
			var viewport = mOffscreenJobs[i].jobTarget.EnginePixelRect;
			viewport.xMin -= P;
			viewport.yMin -= P;
			viewport.xMax += P;
			viewport.yMax += P;
			GL.Viewport(viewport);
			MaterialHolder.DeactivateCurrentShader();
			// Maps x from 0 to Width and y from 0 at the top to Height at the bottom.
			GL.LoadPixelMatrix(0, mOffscreenJobs[i].jobTarget.Width, mOffscreenJobs[i].jobTarget.Height, 0); 
			if (mOffscreenJobs[i].clearRT) {
				// The unit quad is built once and reused. Scaling it by the target's width and
				// height makes the fill cover the whole target.
				if (unitSquareRect == null) 
				{
					unitSquareRect = UnityMeshPool.Instance.AllocateMeshForNQuads(1);
					var _vertices = unitSquareRect.LockVertices();
					_vertices[0] = new Vector3(0,0,0);
					_vertices[1] = new Vector3(1,0,0);
					_vertices[2] = new Vector3(1,1,0);
					_vertices[3] = new Vector3(0,1,0);
					unitSquareRect.UnlockVertices(ref _vertices);
					unitSquareRect.Refresh();
				}
				var w = mOffscreenJobs[i].jobTarget.Width;
				var h = mOffscreenJobs[i].jobTarget.Height;
				new FillColorTechique(mOffscreenJobs[i].clearColor).Apply(null, unitSquareRect, Matrix2D.Scale(w, h), Color.white, mOffscreenJobs[i].jobTarget);
			}
			viewport.xMin += P;
			viewport.yMin += P;
			viewport.xMax -= P;
			viewport.yMax -= P;
			GL.Viewport(viewport);
			MaterialHolder.DeactivateCurrentShader();
			DrawJob(mOffscreenJobs[i]);
			GL.PopMatrix();
		}
		// Restoring the default target and resetting curRT means the next pass and SaveToFile
		// start with no cached target.
		if (curRT != null) {UnityEngine.Graphics.SetRenderTarget(null); curRT = null;}
		// The lists are reset; DrawJob has already returned every job, including clear jobs, to
		// the pool.
		ClearJobsList(mOffscreenJobs);
		return i;
		}
	}
	
	/// <summary>
	/// Returns how many onscreen jobs were drawn.
	/// </summary>
	public int RenderOnscreenJobs()
	{
		lock (mJobsLocker) {
		int count = mOnscreenJobs.Count;
		// Only runs on the render thread; the list is locked while it is drawn.
		if (count > 0) for(int i = 0; i < count; ++i) DrawJob(mOnscreenJobs[i]);
		ClearJobsList(mOnscreenJobs);
		return count;
		}
	}
	
	
	/// <summary>
	/// Draws at once with the given color, outside the queues and the lock.
	/// </summary>
	public void RenderNow(BatchedGeometry geometry, Color colorTransform)
	{
		geometry.Draw(colorTransform, null);
	}

	
	private void ClearJobsList(List<Job> list)
	{
		list.Clear();
	}
	
	/// <summary>
	/// Source of indirection for jobs from the RenderTextureRect and clear overloads; EndRender
	/// sets it back to 0.
	/// </summary>
	private int mSchedulerCounter;
	/// <summary>
	/// Geometry, if any, is drawn into the job's target, which is null for onscreen jobs. The job
	/// is then cleared as rendered, which calls OnFinish with true, and pooled.
	/// </summary>
	private void DrawJob(Job job)
	{
		if (job.geometry != null) {
			job.geometry.Draw(Color.white, job.jobTarget); 
		}
		job.Clear(true);
		ObjectsPool<Job>.Instance.Free(job);
	}
	
	
	/// <summary>
	/// save from current rt
	/// </summary>
	/// <param name="rt"></param>
	/// <param name="rect"></param>
	/// <param name="sFile"></param>
	public void SaveToFile(RenderTexture rt, Rect rect, string sFile)
	{
		// The target is switched only when needed and restored afterward, with curRT kept in step.
		// ReadPixels copies rect from the active target into a texture sized to rect rounded to
		// the nearest int. The PNG bytes are written from the start of sFile.
		RenderTexture old = curRT;
		if (curRT != rt) {
			UnityEngine.Graphics.SetRenderTarget(rt);
			curRT = rt;
		}
		Texture2D pTex = new Texture2D((int)(rect.width + 0.5f), (int)(rect.height + 0.5f));
		pTex.ReadPixels(rect, 0, 0);
		byte[] bytes = pTex.EncodeToPNG();
		FileStream fs = System.IO.File.OpenWrite(sFile);
		fs.Write(bytes, 0, bytes.Length);
		fs.Close();
		UnityEngine.Object.DestroyImmediate(pTex);
		if (curRT != old) {
			UnityEngine.Graphics.SetRenderTarget(old);
			curRT = old;
		}
	}
	
	/// <summary>
	/// save 
	/// </summary>
	/// <param name="pTexture"></param>
	/// <param name="bFullRect"></param>
	/// <param name="sFile"></param>
	public void SaveToFile(ITextureRect pTexture, bool bFullRect, string sFile)
	{
		// Without a RenderTexture behind pTexture, rt is null and the whole screen area is read.
		// With bFullRect the whole texture is saved; otherwise only pTexture's pixel rect is
		// saved.
		ITextureProvider provider = pTexture != null ? pTexture.Texture : null;
		Texture texture = (provider != null ? provider.Texture : null);
		RenderTexture rt = texture as RenderTexture;
		Rect rect;
		if (rt == null)
			rect = new Rect(0, 0, Screen.width, Screen.height);
		else if (bFullRect)
			rect = new Rect(0, 0, rt.width, rt.height);
		else
			rect = (Rect)pTexture.PixelRect;
		SaveToFile(rt, rect, sFile);
	}
	
	private RenderTexture curRT;
	private UnityMesh unitSquareRect;
// === Private data
	
	private Graphics.RenderTargetsManager mRTManager = new Graphics.RenderTargetsManager();
	
	/// <summary>
	/// Every add, remove, sort and draw of the two job lists happens inside this lock.
	/// </summary>
	private object mJobsLocker = new object();
	private List<Job> mOffscreenJobs = new List<Job>(); // Job list to be processed on framework side. Locked by mJobsLocker.
	private List<Job> mOnscreenJobs  = new List<Job>(); // Job list to be processed on Unity3D side. Locked by mJobsLocker.
	private bool      mRenderInProgress;                //If true, a client can't call BeginRender
	// Internal helper class
	
	public interface IJobHandler
	{
		RenderTextureRect Target {[ThreadSafe] get;}
		[ThreadSafe] void TakeControlOf(GeometryTree geometry);
		[ThreadSafe] void OnFinish(Action<bool> action);
	}
	/// <summary>
	/// Reused through ObjectsPool, where IsCollected marks it as pooled. Handler members act only
	/// while the job is not collected, is valid (from Init to Clear) and is visible (until
	/// BeginRender hides it).
	/// </summary>
	private class Job : IJobHandler, ObjectsPool<Job>.ICollectable
	{
		public RTClass targetClass;
		public int turnId;
		public int indirection;
		public BatchedGeometry geometry;
		public bool automaticDestroyGeometry;
		public Rect bounds;
		public RenderTextureRect jobTarget;
		public bool clearRT;
		public Color clearColor = new Color(0,0,0,0);

		private bool mIsValid;
		private bool mIsAccessibleFromOutside = true; // access all my fields from other threads unless locked
		public string jobName;
		public Job() {}
		public void RestoreAfterCollection()
		{
			mCollected = false;
		}
		public void PrepareForCollection()
		{
			mCollected = true;
		}
		public bool IsCollected {get {return mCollected;}}
		private bool mCollected;
		
		public void HideFromOutside() {mIsAccessibleFromOutside = false;}
		
		public void Init()
		{
			mIsValid = true;
			mIsAccessibleFromOutside = true;
		}
		[ThreadSafe]
		public void Clear(bool wasRendered)
		{
			// Drops the job's reference to the target and forgets the target only when the count
			// reaches zero. Owned geometry is cleared next, then the handed-over tree is released.
			// Callbacks receive wasRendered and are removed so they fire once.
			if (jobTarget != null) {if (jobTarget.Release() == 0) {jobTarget = null;}}
			if (automaticDestroyGeometry) geometry.Clear();
			if (mGeometryToKill != null) {mGeometryToKill.Release(); mGeometryToKill = null;}
			if (mOnFinish != null) {mOnFinish(wasRendered); mOnFinish = null;}
			clearColor = new Color(0,0,0,0);
			mIsValid = false;
		}
		
		public override string ToString()
		{
			return "RenderManger.Job[" + jobName + "]:" +
				"\nTargetClass = " + targetClass + 
					"\nTurnId = " + turnId + 
					"\nIndirection = " + indirection + 
					"\nGeometry.BatchCount = " + (geometry != null ? geometry.Count : 0) + 
					"\nAutomaticDestroy = " + automaticDestroyGeometry + 
					"\nBounds = " + bounds + 
					"\nJobTarget = " + (jobTarget != null ? jobTarget.ToString() : "null") + 
					"\nClearRT = " + clearRT
					;
		}
		
		public RenderTextureRect Target {get {return !mCollected && mIsValid && mIsAccessibleFromOutside ? jobTarget : null;}}
		/// <summary>
		/// A later call replaces the stored tree.
		/// </summary>
		public void TakeControlOf(GeometryTree geometry) {if (!mCollected && mIsValid && mIsAccessibleFromOutside) mGeometryToKill = geometry;}
		/// <summary>
		/// Callbacks are chained with +=, so every accepted OnFinish action fires on Clear. Null
		/// actions are ignored.
		/// </summary>
		public void OnFinish(Action<bool> action) {if (action != null && !mCollected && mIsValid && mIsAccessibleFromOutside) {if (mOnFinish == null) mOnFinish = action; else mOnFinish += action;}}
		private GeometryTree mGeometryToKill;
		private Action<bool> mOnFinish;
		
	}
}
}
