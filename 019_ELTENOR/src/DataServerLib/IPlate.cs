namespace DataServerLib
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Base interface of the server's plates. Its own members (DispIds 1 to 18) are not called
    /// here, so none is declared.
    /// </summary>
    [Guid("73E8D0E4-31D3-4D4F-8238-4B7115AC73B0"), TypeIdentifier, ComImport]
    public interface IPlate
    {
    }
}
