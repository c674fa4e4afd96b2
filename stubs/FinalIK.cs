// Stand-in for the FinalIK asset (RootMotion.FinalIK): a limb solver that keeps its target. The
// limb solve itself is animation and is not rebuilt.
using UnityEngine;

namespace RootMotion.FinalIK
{
    public class IKSolverLimb
    {
        public Transform target;
    }

    public class LimbIK : MonoBehaviour
    {
        public IKSolverLimb solver = new IKSolverLimb();
    }
}
