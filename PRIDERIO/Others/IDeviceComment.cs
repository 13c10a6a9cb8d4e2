/*
 * Read-only view exposing a device's NameIO together with its comment and description strings.
 */
namespace PRIDERIO.Others
{
    public interface IDeviceComment
    {
        string NameIO { get; }
        string Comment { get; }
        string Description { get; }
    }
}
