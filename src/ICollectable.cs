/*
 * Lets collectible sprites report whether the player has collected them.
 */
namespace Hyperbolic
{
    public interface ICollectable
    {
        bool Collected
        {
            get;
        }
    }
}
