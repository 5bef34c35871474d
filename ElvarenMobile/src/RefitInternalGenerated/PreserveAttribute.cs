/*
 * A marker attribute with two flags that may be applied to any kind of target.
 */
namespace Elvaren.Mobile.RefitInternalGenerated
{
    [System.AttributeUsage(System.AttributeTargets.All)]
    internal sealed class PreserveAttribute : System.Attribute
    {
        public bool AllMembers;
        public bool Conditional;
    }
}
