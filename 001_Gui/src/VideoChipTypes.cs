/// <summary>
/// Chip identifiers with bit-like values; MALI_400 and ADRENO_320 share 0x04.
/// </summary>
public enum VideoChipTypes : int
{
	UNDEFINED		= 0x00,
	NVIDIA_TEGRA_2	= 0x01,
	NVIDIA_TEGRA_3	= 0x02,
	MALI_400		= 0x04,
	ADRENO_320		= 0x04,
	IPAD_2			= 0x08,
	IPAD_3			= 0x10
}
