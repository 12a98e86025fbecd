// scratch (j6): game log to a file while J6_LOG is set; removed before the report
static class J6Debug
{
	[System.Runtime.CompilerServices.ModuleInitializer]
	internal static void Init()
	{
		string file = System.Environment.GetEnvironmentVariable("J6_LOG");
		if (file != null) System.Console.SetError(new System.IO.StreamWriter(file, true) { AutoFlush = true });
	}
}
