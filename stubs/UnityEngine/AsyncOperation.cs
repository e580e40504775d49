// Stand-in for the engine's AsyncOperation and AssetBundleRequest: background work that is finished (or finishes at the level load).
namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        private bool _isDone;

        public bool isDone => _isDone;
        public float progress => _isDone ? 1f : 0f;

        internal void Complete() { _isDone = true; }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        internal AssetBundleRequest(Object asset) { this.asset = asset; Complete(); }

        public Object asset { get; }
    }
}
