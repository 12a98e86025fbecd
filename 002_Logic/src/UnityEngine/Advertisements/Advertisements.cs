/*
 * Enumerations for ad image orientation, image roles, local or remote image URLs, and the result
 * of showing an ad.
 */
using System.Runtime.CompilerServices;
using UnityEngine;
namespace UnityEngine.Advertisements
{
    public enum ImageOrientation
    {
        Landscape,
        Portrait
    }
    public enum ImageType
    {
        Frame,
        Base,
        Close,
        CloseActiveArea
    }
    public enum ImageURLType
    {
        Local,
        Remote
    }
    public enum ShowResult
    {
        /// <summary>
        /// Failed is 0, so a default ShowResult reads as Failed.
        /// </summary>
        Failed,
        Skipped,
        Finished
    }
}
