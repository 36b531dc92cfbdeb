/*
 * Flag sets that Layer tests with HasFlag to update sprites and collect their input behaviors.
 */
namespace VellaVia.Core
{
    [System.Flags]
    public enum SpriteState
    {
        Enabled = 0x01,
        Visible = 0x02,
        Expired = 0x0FFFFFFF
    }

    [System.Flags]
    public enum BehaviorType
    {
        Updateable = 0x01,
        Drawable = 0x02,
        Input = 0x04,
    }
}
