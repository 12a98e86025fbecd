/*
 * Shows the frame rate and LOD level in a UI Text on the same object, plus the thread count when
 * multithreading is on. It refreshes on Start and on every FixedUpdate, but rebuilds the string
 * only when FPS or LOD has changed. Awake hides the object, so it appears only once something
 * activates it.
 */
using System.Text;

using UnityEngine;

using UnityEngine.UI;

public sealed class FpsCounter : MonoBehaviour
{
	private Text Label;
	private StringBuilder LabelBuilder;
	
	private Graphics.IFpsProvider FpsProvider;

	private float Fps;
	private float Lod;

	#region MonoBehaviour
	private void Awake()
	{
		Label = GetComponent<Text>();
		LabelBuilder = new StringBuilder();
		
		FpsProvider = new Graphics.FpsProvider();

		// The -1 starting values make the first UpdateLabel see a change and build the label.
		Fps = -1.0f;
		Lod = -1.0f;
		
		gameObject.SetActive(false);
	}

	private void Start()
	{
		UpdateLabel();
	}
	
	private void FixedUpdate()
	{
		UpdateLabel();
	}
	#endregion
	
	private void UpdateLabel()
	{
		if (Label)
		{
			bool dirty = false;
			
			float currentFps = FpsProvider.FPS;
			if (Fps != currentFps)
			{
				Fps = currentFps;
				dirty = true;
			}

			float currentLod = LODManager.Level;
			if (Lod != currentLod)
			{
				Lod = currentLod;
				dirty = true;
			}
			
			if (dirty)
			{
				// Resetting Length reuses the same builder on every rebuild.
				LabelBuilder.Length = 0;

				LabelBuilder.Append("FPS: ");
				LabelBuilder.Append(Mathf.RoundToInt(Fps));
				LabelBuilder.Append(", LOD: ");
				// Rounds LOD to two decimals, so 0.456 becomes 45.6, then 46, then 0.46.
				LabelBuilder.Append(Mathf.Round(Lod * 100.0f) / 100.0f);

				if (CustomThreadPool.Instance.UseMultithreading)
				{
					LabelBuilder.Append(", THR: ");
					LabelBuilder.Append(CustomThreadPool.Instance.ThreadsNumber);
				}

				Label.text = LabelBuilder.ToString();
			}
		}
	}
}
