using System.Collections;

// Internal AssetBundle loading operations. Can be queried for the current progress.
namespace AssetBundles
{
    public abstract class AssetBundleLoadOperation : IEnumerator
    {
        public float progress;

        public object Current
        {
            get { return null; }
        }

        /// <summary>
        /// Lets a coroutine yield on the operation, resuming each frame until IsDone returns true;
        /// Current is always null.
        /// </summary>
        public bool MoveNext()
        {
            return !IsDone();
        }

        public void Reset()
        {
        }

        // callback 方法，子类有不同实现
        public abstract bool Update();
        public abstract bool IsDone();
    }
}
