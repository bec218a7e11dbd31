// 请求号（与 GameNetwork 注册的 id 一致）
public enum ReqType
{
    UpdateAddress = 112,    // /shop/exchangeShop/address
    ExchangeItem = 114,     // /shop/exchangeShop/buy
    UpdateStep = 126,       // /role/step/
}

public static class RequestCode
{
    public const int GuideGo = 126;     // /role/step/
}
