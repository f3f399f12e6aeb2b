namespace Core
{
    public static class ResourcesHelper
    {
        /// <summary>
        /// path is "bundle/asset"; a path without '/' names a bundle holding an asset of the same
        /// name.
        /// </summary>
        public static async CTask<UnityEngine.Object> UnityLoadAssetAsync(string path)
        {
            int slash = path.LastIndexOf('/');
            string bundleName = slash < 0 ? path : path.Substring(0, slash);
            string assetName = slash < 0 ? path : path.Substring(slash + 1);
            return await ObjectPool.Instance.FetchObjectAsync(bundleName, assetName);
        }
    }
}
