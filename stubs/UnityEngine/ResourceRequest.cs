// Stand-in for the Unity engine: UnityEngine.ResourceRequest, what Resources.LoadAsync returns.
namespace UnityEngine
{
    public class ResourceRequest : AsyncOperation
    {
        readonly Object loaded;

        internal ResourceRequest(Object loaded)
        {
            this.loaded = loaded;
        }

        /// <summary>The loaded asset once the request is done, null before.</summary>
        public Object asset
        {
            get { return isDone ? loaded : null; }
        }
    }
}
