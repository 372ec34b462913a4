using UnityEngine;

namespace Fenlera
{
    public static class SpawningHelper
    {
        /// <summary>
        /// A copy of the prefab under the parent with an identity local transform.
        /// </summary>
        public static GameObject InstantiateUnderWithIdentityTransforms(this GameObject prefab, Transform parent)
        {
            GameObject instance = Object.Instantiate(prefab, parent, false);
            instance.transform.localPosition = Vector3.zero;
            instance.transform.localRotation = Quaternion.identity;
            instance.transform.localScale = Vector3.one;
            return instance;
        }

        /// <summary>
        /// A copy of the prefab under the parent keeping the prefab's own local transform.
        /// </summary>
        public static GameObject InstantiateUnderWithPrefabTransforms(GameObject prefab, Transform parent)
        {
            GameObject instance = Object.Instantiate(prefab, parent, false);
            instance.transform.localPosition = prefab.transform.localPosition;
            instance.transform.localRotation = prefab.transform.localRotation;
            instance.transform.localScale = prefab.transform.localScale;
            return instance;
        }
    }
}
