// Stand-in for the Unity engine: UnityEngine.AsyncOperation. The stand-in's operations are done on
// the frame after the one they were started in.
namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        readonly int doneFrame;

        internal AsyncOperation()
        {
            doneFrame = Time.frameCount + 1;
        }

        public bool isDone
        {
            get { return Time.frameCount >= doneFrame; }
        }
    }
}
