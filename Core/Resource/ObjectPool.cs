namespace Core
{
    /// <summary>
    /// Assets by bundle and name: the loaded asset itself, shared by every caller, not a copy.
    /// </summary>
    public class ObjectPool : Entity
    {
        public static ObjectPool Instance { get; set; }

        [CustomMethod(CustomMethodType.Awake)]
        public void Awake()
        {
            Instance = this;
        }

        public async CTask<UnityEngine.Object> FetchObjectAsync(string bundleName, string assetName)
        {
            await ResourcesComponent.Instance.LoadBundleAsync(bundleName);
            return ResourcesComponent.Instance.GetAsset(bundleName, assetName);
        }
    }
}
