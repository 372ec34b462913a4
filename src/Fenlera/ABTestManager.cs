using UnityEngine;

namespace Fenlera
{
    /// <summary>
    /// The component MasterCommanderBase keeps for A/B tests; the tests themselves are the
    /// ClientABTestConfig entries of the client settings.
    /// </summary>
    public class ABTestManager : MonoBehaviour
    {
    }
}
