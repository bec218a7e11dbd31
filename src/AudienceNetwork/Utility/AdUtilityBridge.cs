/*
 * Supplies ad screen metrics through one shared bridge that is chosen once, when the class is
 * first used. This base class returns fixed sizes and does not read them from the device.
 */
using UnityEngine;

namespace AudienceNetwork.Utility
{
    internal class AdUtilityBridge : IAdUtilityBridge
    {
        public static readonly IAdUtilityBridge Instance = CreateInstance();

        static IAdUtilityBridge CreateInstance()
        {
            // Only Android gets the Android bridge; every other platform uses these fixed values.
            return Application.platform == RuntimePlatform.Android ? new AdUtilityBridgeAndroid() : new AdUtilityBridge();
        }

        internal AdUtilityBridge()
        {
        }

        public virtual double DeviceWidth()
        {
            return 2208;
        }

        public virtual double DeviceHeight()
        {
            return 1242;
        }

        public virtual double Width()
        {
            return 1104;
        }

        public virtual double Height()
        {
            return 621;
        }

        public virtual double Convert(double deviceSize)
        {
            // Ignores deviceSize and always returns 2, which matches the fixed sizes: 2208 / 2 =
            // 1104 and 1242 / 2 = 621.
            return 2;
        }

        public virtual void Prepare()
        {
        }
    }
}
