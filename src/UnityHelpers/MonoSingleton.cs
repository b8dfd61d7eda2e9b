using UnityEngine;
using System;
using Object = UnityEngine.Object;

namespace UnityHelpers
{
    /// <summary>
    /// Extend MonoBehaviour with a lazily created singleton instance
    /// </summary>
    public abstract class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T> {
       	/// <summary>
       	/// Holds the one shared instance per concrete T, since each closed generic type has its own
       	/// static field.
       	/// </summary>
       	protected static T self;
		
		static MonoSingleton() { }
		protected MonoSingleton() { }
		
		public static T instance {
			get {
				ProvideInstance();
				return self;
			}
		}

		/// <summary>
		/// Creates instance of class, if it wasn't created earlier.
		/// </summary>
		public static void ProvideInstance()
		{
			if (self == null)
			{
				//во первых, может мы уже где то созданы заранее
				self = FindObjectOfType(typeof(T)) as T;
				
				if (self == null) 
				{
					// Adding T through the constructor runs its Awake, which assigns self and
					// calls Init.
					var go = new GameObject(typeof(T).ToString(), typeof(T));
					self = go.GetComponent<T>();

                    if (self == null)
                        DDebug.LogError("Problem during the creation of " + typeof(T).ToString(), LogTags.Sys);
				}
			}
		}
		protected virtual void Awake() 
		{
			if (self == null)
			{
				// A second instance never replaces self, and Init runs only on the instance held in
				// self.
				self = this as T;
			}
			if (self == this)
				self.Init();
		}

        /// <summary>
        /// Вызывается только из Awake() 
        /// </summary>
        public virtual void Init()
        {
            //nothing I'm abstract class 
        }

        public virtual void OnApplicationQuit()
		{
			// Cleared on quit so a late access creates a fresh instance instead of reusing a
			// destroyed one.
			self = null;
		}

		public static void DestroyInstance() 
        {
			self = null;
		}

		public static bool exists
		{
			get { return self != null; }
		}

        public virtual void OnDestroy()
        {

        }
    }
}
