/*
 * Scene component that exposes a level set asset, so a loader can reach the set by finding this
 * object by name.
 */
using UnityEngine;
 
public class LevelSetHolder : MonoBehaviour
{
    [SerializeField]
    private LevelSet m_levelSet;

    public LevelSet LevelSet
    {
        get
        {
            return m_levelSet;
        }
    }
}
