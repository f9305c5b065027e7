// Stand-in for the Unity engine: UnityEngine.Behaviour, a component that can be enabled or disabled.
namespace UnityEngine
{
    public class Behaviour : Component
    {
        internal bool isEnabled = true;

        /// <summary>Setting it sends OnEnable or OnDisable when the GameObject is active. A component not
        /// woken yet gets its messages when it wakes.</summary>
        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value)
                {
                    return;
                }
                isEnabled = value;
                if (awoken)
                {
                    Engine.RefreshComponent(this);
                }
            }
        }
    }
}
