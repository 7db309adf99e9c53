// Stand-in for CorelDRAW's interop assembly Corel.Interop.VGCore, which ships with CorelDRAW itself.
// It holds only the two types that the SDK names, so the SDK builds without the host program.
namespace Corel.Interop.VGCore
{
    /// <summary>CorelDRAW's application object, handed to the add-on by the host.</summary>
    public interface Application
    {
    }

    /// <summary>A group of shapes in a CorelDRAW document.</summary>
    public interface Group
    {
    }
}
