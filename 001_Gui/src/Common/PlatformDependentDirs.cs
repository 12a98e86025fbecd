using UnityEngine;


namespace Common
{
	/// <summary>
	/// Класс отвечает за формирование путей папок с платформо-зависимыми файлами.
	/// </summary>
	public static class PlatformDependentDirs
	{		
		/// <summary>
		/// Варианты оптимизированных билдов под Андроид
		/// </summary>
		public enum AndroidTarget
		{
			AT_ANDROID,
			AT_TEGRA,
			AT_ADRENO,
			AT_POWER_VR,
		
			/// <summary>
			/// AT_ALL is an alias of AT_ANDROID and takes the default folder prefix.
			/// </summary>
			AT_ALL = AT_ANDROID,
		}
		
		/// <summary>
		/// Текущий билд под Андроид
		/// </summary>
		public static AndroidTarget androidTarget = AndroidTarget.AT_ANDROID;
		
		/// <summary>
		/// Папка с файлами приложения
		/// </summary>
		public static string AppDir
		{
			// Uses the androidTarget setting, while BundlesDir detects the chip at runtime, so the
			// two can name different prefixes.
			get { 
				switch(androidTarget) 
				{
					case AndroidTarget.AT_TEGRA:
					return prefTegra + AppDirBase;
					
					case AndroidTarget.AT_ADRENO:
					return prefAdreno + AppDirBase;
					
					case AndroidTarget.AT_POWER_VR:
					return prefPowerVR + AppDirBase;
					
					default:
					return prefAndroid + AppDirBase;
				}
		        }
		}
	
		private const string AppDirBase = @"Application";
		private const string BundlesDirBase = @"AssetBundles";
		
		/// <summary>
		/// Папка с ассетбандлами
		/// </summary>
		public static string BundlesDir
		{
			// Checked in order Tegra, Adreno, PowerVR, so a device matching several gets the first
			// one.
			get { return VideoChip.isTegra ? prefTegra + BundlesDirBase : (VideoChip.isAdreno ? prefAdreno + BundlesDirBase : (VideoChip.isPowerVR ? prefPowerVR + BundlesDirBase : prefAndroid + BundlesDirBase)); }
		}
	
		public const string subPathAtlases = @"Atlases";
		public const string subPathSounds = @"Sounds";
		
		private const string prefAndroid = @"Android";
		private const string prefTegra = @"Tegra";
		private const string prefAdreno = @"Adreno";
		private const string prefPowerVR = @"PowerVR";
	}
}
