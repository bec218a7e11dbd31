/*
 * Replaces Conf with the JSON fetched from the current entry's remoteConf address; Conf stays null
 * until this completes.
 */
using System.Threading.Tasks;
using CustomLitJson;

// 远程配置：地址为清单中当前环境的 remoteConf（如 "production.remoteConf"）
public class RemoteConfManager : StuffObject<RemoteConfManager>
{
    public JsonData Conf;

    public async Task LoadRemoteConfAsync()
    {
        Conf = await HttpUtil.RequestJson(EntraceManager.GetConfigOfCurrentEntrace("remoteConf"));
    }
}
