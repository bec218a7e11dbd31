// Stand-in for UnityEngine.SceneManagement: one active scene by name; loading keeps DontDestroyOnLoad objects.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal string m_Name;
        public string name { get { return m_Name; } }
    }

    public class SceneManager
    {
        internal static string s_Active = "Main";

        public static Scene GetActiveScene() { return new Scene { m_Name = s_Active }; }

        // 下一帧换场景：销毁非 DontDestroyOnLoad 的根物体，然后完成
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation();
            // Unlike Unity, no scene is loaded: non-kept root objects are destroyed and the name
            // switched.
            Engine.Post(() =>
            {
                foreach (var go in Engine.s_All.ToArray())
                    if (!go.destroyed && go.transform.m_Parent == null && !go.m_DontDestroy && !go.m_IsPrefab)
                        Engine.DestroyGameObject(go);
                s_Active = sceneName;
                op.CompleteNow();
            });
            return op;
        }
    }
}
