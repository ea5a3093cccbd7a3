/*
 * Holds hardware details (CPU, GPUs, RAM, free disk, DirectX major version) that CfgHandler reads
 * from and writes to the compatibility JSON files.
 */
using System.Collections.Generic;

public class CompatibilityInfo
{
	public string cpuInfo;

	public List<string> gpuInfo;

	public float ram;

	public long diskFreeMem;

	public int dxVersion;

	private List<string> cpuLimit;

	private List<string> gpuLimit;

	public bool HasPassTheTest(CompatibilityInfo limit)
	{
		return true;
	}

	public void InitLimitInfos()
	{
		cpuLimit = new List<string>();
		cpuLimit.AddRange(cpuInfo.Split(','));
	}

	/// <summary>
	/// Picks the first GPU whose name contains NVIDIA or AMD, case-sensitively, else the first
	/// entry; an empty list throws.
	/// </summary>
	public string GetBestGPU()
	{
		for (int i = 0; i < gpuInfo.Count; i++)
		{
			if (gpuInfo[i].Contains("NVIDIA") || gpuInfo[i].Contains("AMD"))
			{
				return gpuInfo[i];
			}
		}
		return gpuInfo[0];
	}
}
