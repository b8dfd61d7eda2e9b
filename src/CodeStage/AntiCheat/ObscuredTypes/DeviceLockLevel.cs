/*
 * Three lock levels stored in a byte: None, Soft and Strict.
 */
namespace CodeStage.AntiCheat.ObscuredTypes
{
    public enum DeviceLockLevel : byte
    {
        None,
        Soft,
        Strict
    }
}
