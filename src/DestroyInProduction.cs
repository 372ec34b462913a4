/*
 * Removes its own GameObject at Start when the Environment asset marks the build as Production, so
 * the object only survives in other environments.
 */
using UnityEngine;

public class DestroyInProduction : MonoBehaviour
{
    private void Start()
    {
        if (Syreza.Environment.CurrentEnvironmentType == Syreza.EnvironmentType.Production)
        {
            DestroyImmediate(gameObject);
        }
    }
}
