// Stand-in for Unity's UnityEngine.EventSystems.UIBehaviour (the engine can't be had here): the base of the UI
// components, whose script messages are virtual so that each component can extend them.
namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Unity's IsDestroyed and layout callbacks such as OnRectTransformDimensionsChange do not
    /// exist here.
    /// </summary>
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake()
        {
        }

        protected virtual void OnEnable()
        {
        }

        protected virtual void Start()
        {
        }

        protected virtual void OnDisable()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        public virtual bool IsActive()
        {
            return isActiveAndEnabled;
        }
    }
}
