/*
 * Exposes memory figures through static getters. UsedManaged returns the stored managed-memory
 * value, and UsedExt and FreeExt return the external used and free values, all read from static
 * fields.
 */
using UnityEngine;

namespace DBG
{
    internal class MemoryInfo
    {
        static float fManagedMemory;

    	// отладочная информация, полученная от native-части
	    static float fExtUsed = 0;
	    static float fExtFree = 0;
        public static float UsedManaged(bool forceFullCollection) {
		    return fManagedMemory;
	    }

	    public static float UsedExt() {
		    return fExtUsed;
	    }

	    public static float FreeExt() {
		    return fExtFree;
	    }
        public static void ProcessExternalMemoryInfo(string sMemoryInfo)
        {
        }

    }
}
