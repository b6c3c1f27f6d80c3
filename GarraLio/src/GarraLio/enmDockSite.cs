/*
 * Where a docked control sits: unset, floating, or one of four sides.
 */
namespace GarraLio
{
    public enum enmDockSite
    {
        Unknown, Float, Left, Top, Right, Bottom
    }
}
