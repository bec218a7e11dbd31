/*
 * Declares the ad size and banner position enums, and a static class whose Build property always
 * returns the same fixed version string.
 */
using AudienceNetwork;
using UnityEngine;
using System.Runtime.CompilerServices;

namespace AudienceNetwork
{
    /// <summary>
    /// An enum to contain different ad sizes.
    /// </summary>
    public enum AdSize
    {
        /// <summary>
        /// Values are explicit, so reordering members leaves their integer values unchanged.
        /// </summary>
        BANNER_HEIGHT_50 = 0,
        BANNER_HEIGHT_90 = 1,
        RECTANGLE_HEIGHT_250 = 2,
    }

    /// <summary>
    /// An enum to contain different banner position.
    /// </summary>
    public enum AdPosition
    {
        CUSTOM = 0,
        TOP = 1,
        BOTTOM = 2,
    }
    /// <summary>
    ///  A class to contain the SDK version.
    /// </summary>
    public static class SdkVersion
    {
        public static string Build { get { return "5.2.0"; } }
    }
}
