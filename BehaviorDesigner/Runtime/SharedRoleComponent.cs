/*
 * Wraps a RoleComponent as a behavior-tree shared variable and adds two flags: one records that
 * the role is seeking a prop, the other that it is seeking a role target. Tasks set a flag when
 * they start a path and clear it when a target is lost. CheckSeek re-validates both targets
 * against the role's retreat radius. It clears the matching flag when a target is null, disposed
 * or too far, and drops the target only in the too-far case. Reset clears both flags and leaves
 * the targets alone.
 */
using Mono;

namespace BehaviorDesigner.Runtime
{
    [System.Serializable]
    public class SharedRoleComponent : SharedVariable<RoleComponent>
    {
        [UnityEngine.HideInInspector]
        public bool inSeekingProp = false;
        [UnityEngine.HideInInspector]
        public bool inSeekingRole = false;

        /// <summary>
        /// True while either flag is set; FollowEnemy and Patrol skip issuing new orders while it
        /// is true.
        /// </summary>
        public bool InSeeking
        {
            get { return inSeekingProp || inSeekingRole; }
        }

        /// <summary>
        /// Lets a RoleComponent be assigned where a SharedRoleComponent is expected, with both
        /// flags starting false.
        /// </summary>
        public static implicit operator SharedRoleComponent(RoleComponent value)
        {
            return new SharedRoleComponent { mValue = value };
        }

        public void Reset()
        {
            inSeekingProp = false;
            inSeekingRole = false;
        }

        public void CheckSeek()
        {
            try
            {

                if (Value.currentPropTarget == null || Value.currentPropTarget.IsDisposed)
                {
                    // A disposed prop target only clears the flag; the reference stays in
                    // currentPropTarget.
                    inSeekingProp = false;
                }
                else if (UnityEngine.Vector3.Distance(Value.currentPropTarget.transform.localPosition,
                             Value.transform.localPosition) > Value.GetRetreatRadius())
                {
                    // Strictly beyond the retreat radius the target is dropped too; e.g. radius 5
                    // and distance 6 clears it, while distance exactly 5 keeps it.
                    Value.currentPropTarget = null;
                    inSeekingProp = false;
                }


                if (Value.currentRoleTarget == null || Value.currentRoleTarget.IsDisposed)
                {
                    inSeekingRole = false;
                }
                else if (UnityEngine.Vector3.Distance(Value.currentRoleTarget.transform.localPosition,
                             Value.transform.localPosition) > Value.GetRetreatRadius())
                {
                    Value.currentRoleTarget = null;
                    inSeekingRole = false;
                }
            }
            catch (System.Exception e)
            {
                // The exception is logged and rethrown, so the calling task still sees it.
                System.Console.WriteLine(e);
                throw;
            }
        }

    }
}
