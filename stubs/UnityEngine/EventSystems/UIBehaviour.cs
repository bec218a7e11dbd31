// Stand-in for Unity's UnityEngine.EventSystems.UIBehaviour: base of the UI components.
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }

        public virtual bool IsActive()
        {
            return isActiveAndEnabled;
        }

        // 替身内部用：按需建一个带组件的子物体（预制体里本应有的 Label、Placeholder 等）
        internal T CreateChild<T>(string childName) where T : Component
        {
            // Unity's UIBehaviour has no such helper; only this stub builds children itself.
            var go = new GameObject(childName);
            go.transform.SetParent(transform);
            return go.AddComponent<T>();
        }
    }
}
