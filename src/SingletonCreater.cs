/*
 * Builds the game's core managers: MainSystem, purchasing, save data, shop, in-game
 * initialization, UI, animation loading, hardware buttons and cloud storage. It does this in
 * Awake, in a fixed order, passing each type with this object's transform to Instantiator.
 */
using UnityEngine;

/// <summary>
/// シングルトンを生成するためのMono
/// Unityエディタ上で配置するのは、このスクリプトだけでよい
/// </summary>
public class SingletonCreater : MonoBehaviour
{
    private void Awake()
    {
        Transform _transform = transform;

        Instantiator.CreateInstance(typeof(MainSystem), _transform);
        Instantiator.CreateInstance(typeof(Purchase.Purchaser), _transform);
        Instantiator.CreateInstance(typeof(SaveDataManager), _transform);
        Instantiator.CreateInstance(typeof(ShopItemMan), _transform);
        Instantiator.CreateInstance(typeof(InGameInitializer), _transform);
        Instantiator.CreateInstance(typeof(UIMan), _transform);
        Instantiator.CreateInstance(typeof(AnimationLoader), _transform);
        Instantiator.CreateInstance(typeof(OverrideHardwareButton), _transform);
        Instantiator.CreateInstance(typeof(CloudStorageInitializer), _transform);
    }
}
