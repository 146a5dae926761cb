// Stand-in for the SolidWorks interop (SolidWorks.Interop.swpublished): the interface SolidWorks
// calls on an add-in's start class.
namespace SolidWorks.Interop.swpublished
{
    public interface ISwAddin
    {
        bool ConnectToSW(object ThisSW, int Cookie);

        bool DisconnectFromSW();
    }
}
