/*
 * Singleton whose Init keeps its object across scene loads and calls Loom.Initialize().
 */
using UnityEngine;
using UnityHelpers;

public class SocialStateMachine : MonoSingleton<SocialStateMachine>
{
    public override void Init()
    {
        DontDestroyOnLoad(gameObject);
        Loom.Initialize();
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
    }
}
