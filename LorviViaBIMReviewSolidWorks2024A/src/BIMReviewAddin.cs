using System.Runtime.InteropServices;
using SolidWorks.Interop.sldworks;
using SolidWorks.Interop.swconst;
using SolidWorks.Interop.swpublished;

namespace LorviVia.BIMReview.SolidWorks2024Addin
{
    // The add-in's start class, which SolidWorks creates and connects. It adds one menu command,
    // for parts and for assemblies, that exports the active document for BIM review.
    [ComVisible(true)]
    [Guid("cd2db6f4-0099-401c-911f-c5f254934a9c")]
    public sealed class BIMReviewAddin : ISwAddin
    {
        private const string MenuItem = "Export to BIMReview (.bswx)@&Tools";
        private const string Hint = "Exports the active part or assembly to a BIM review file";

        private ISldWorks _swApp;

        // Called by SolidWorks when it loads the add-in: registers the callbacks and adds the
        // export command.
        public bool ConnectToSW(object ThisSW, int Cookie)
        {
            _swApp = (ISldWorks)ThisSW;
            _swApp.SetAddinCallbackInfo2(0, this, Cookie);
            _swApp.AddMenuItem5((int)swDocumentTypes_e.swDocPART, Cookie, MenuItem, -1, nameof(OnExport), "", Hint, null);
            _swApp.AddMenuItem5((int)swDocumentTypes_e.swDocASSEMBLY, Cookie, MenuItem, -1, nameof(OnExport), "", Hint, null);
            return true;
        }

        // Called by SolidWorks when it unloads the add-in: removes the export command.
        public bool DisconnectFromSW()
        {
            _swApp.RemoveMenu((int)swDocumentTypes_e.swDocPART, MenuItem, nameof(OnExport));
            _swApp.RemoveMenu((int)swDocumentTypes_e.swDocASSEMBLY, MenuItem, nameof(OnExport));
            _swApp = null;
            return true;
        }

        // The export command, which SolidWorks calls by name: exports the active document.
        public void OnExport()
        {
            if (_swApp?.ActiveDoc is IModelDoc2 doc)
                new ModelExporter().Export(doc);
        }
    }
}
