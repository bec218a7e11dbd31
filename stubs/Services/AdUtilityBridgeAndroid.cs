// Stand-in for the Audience Network SDK's utility bridge interface and Android bridge; keeps the base's fixed sizes.
namespace AudienceNetwork.Utility
{
    internal interface IAdUtilityBridge
    {
    }

    internal class AdUtilityBridgeAndroid : AdUtilityBridge
    {
    }
}
