/// <summary>
/// Classifies the device GPU from Unity's SystemInfo strings, lowercased so matches ignore case,
/// and offers yes-or-no checks for Tegra 3, Amazon devices, Tegra, PowerVR and Adreno.
/// </summary>
public class VideoChip {
	static bool defined = false;
	static VideoChipTypes VideoChipType = 0;
	public static VideoChipTypes getType
	{
		get
		{
			if(defined == false)
			{
				// Tests run in order and the first match wins. The Tegra tests read
				// graphicsDeviceName plus processorCount, so a Tegra with 2 processors is
				// NVIDIA_TEGRA_2 and one with 4 is NVIDIA_TEGRA_3, while the later tests read
				// graphicsDeviceVersion.
				if( UnityEngine.SystemInfo.graphicsDeviceName.ToLower().Contains("tegra") && UnityEngine.SystemInfo.processorCount == 2)
					VideoChipType = VideoChipTypes.NVIDIA_TEGRA_2;
				else if( UnityEngine.SystemInfo.graphicsDeviceName.ToLower().Contains("tegra") && UnityEngine.SystemInfo.processorCount == 4)
					VideoChipType = VideoChipTypes.NVIDIA_TEGRA_3;
				else if( UnityEngine.SystemInfo.graphicsDeviceVersion.ToLower().Contains("mali-400"))
					VideoChipType = VideoChipTypes.MALI_400;
				else if( UnityEngine.SystemInfo.graphicsDeviceVersion.ToLower().Contains("adreno") && UnityEngine.SystemInfo.graphicsDeviceVersion.ToLower().Contains("320"))  
					VideoChipType = VideoChipTypes.MALI_400;
				else if (UnityEngine.SystemInfo.graphicsDeviceVersion.ToLower().Contains("imgsgx543-58.6")) 
				{
					VideoChipType = VideoChipTypes.IPAD_2;
				}
				else if (UnityEngine.SystemInfo.graphicsDeviceVersion.ToLower().Contains("imgsgx543-63.24")) 
				{
					VideoChipType = VideoChipTypes.IPAD_3;
				}
				else
					VideoChipType = VideoChipTypes.UNDEFINED;
			}
			return VideoChipType;
		}
	}

	public static bool isTegra3
	{
		get
		{
			// Goes through getType, so it needs both the Tegra name and 4 processors, unlike
			// isTegra, which checks the name alone.
			return VideoChipTypes.NVIDIA_TEGRA_3 == getType;
		}
	}

	public static bool isAmazon
	{
		get
		{
			return UnityEngine.SystemInfo.deviceModel.ToLower().Contains("amazon");
		}
	}

	public static bool isTegra
	{
		get
		{
			return UnityEngine.SystemInfo.graphicsDeviceName.ToLower().Contains("tegra");
		}
	}

	public static bool isPowerVR
	{
		get
		{
			return UnityEngine.SystemInfo.graphicsDeviceName.ToLower().Contains("powervr");
		}
	}

	public static bool isAdreno
	{
		get
		{
			return UnityEngine.SystemInfo.graphicsDeviceName.ToLower().Contains("adreno");
		}
	}

}
