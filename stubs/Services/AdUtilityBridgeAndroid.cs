// Stand-in for the Audience Network SDK's utility bridge interface and Android bridge; keeps the base's fixed sizes.
namespace AudienceNetwork.Utility
{
    internal interface IAdUtilityBridge
    {
        double DeviceWidth();
        double DeviceHeight();
        double Width();
        double Height();
        double Convert(double deviceSize);
        void Prepare();
    }

    internal class AdUtilityBridgeAndroid : AdUtilityBridge
    {
    }
}
