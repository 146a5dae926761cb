// Stand-in for SolidWorks (host): opens the document described in a JSON file, loads the add-in
// as SolidWorks loads a registered one, makes the document active and runs the add-in's menu
// command for that document type, then unloads the add-in.
// Usage: dotnet run --project stubs/SolidWorks/Host -- <model.json>   (under xvfb-run -a without a display)
using System;
using System.Linq;
using LorviVia.BIMReview.SolidWorks2024Addin;
using SolidWorks.Interop.sldworks;
using SolidWorks.Interop.swconst;
using SolidWorks.Interop.swpublished;

namespace SolidWorks.Host
{
    internal static class Program
    {
        [STAThread]
        private static int Main(string[] Args)
        {
            if (Args.Length != 1)
            {
                Console.Error.WriteLine("Usage: SolidWorks.Host <model.json>");
                return 2;
            }

            try
            {
                IModelDoc2 document = ModelLoader.Load(Args[0]);
                int documentType = (int)(document is IAssemblyDoc ? swDocumentTypes_e.swDocASSEMBLY : swDocumentTypes_e.swDocPART);

                // SolidWorks creates the registered add-in class; the host references the add-in
                // project and creates it directly.
                ISwAddin addin = new BIMReviewAddin();
                Type addinType = addin.GetType();
                var swApp = new SldWorksApp();
                const int cookie = 1;
                if (!addin.ConnectToSW(swApp, cookie))
                    throw new InvalidOperationException($"{addinType.FullName}.ConnectToSW returned false.");

                swApp.ActiveDoc = document;
                AddinMenuItem item = swApp.MenuItems.FirstOrDefault(i => i.DocumentType == documentType)
                    ?? throw new InvalidOperationException($"{addinType.FullName} added no menu item for document type {documentType}.");
                swApp.RunCommand(item);

                addin.DisconnectFromSW();
                Console.WriteLine($"SolidWorks.Host: opened {(documentType == 1 ? "part" : "assembly")} '{document.GetTitle()}', " +
                    $"connected {addinType.FullName}, ran '{item.Text}' ({item.Callback}), disconnected with {swApp.MenuItems.Count} menu items left.");
                return swApp.MenuItems.Count == 0 ? 0 : 3;
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine($"SolidWorks.Host: {ex}");
                return 1;
            }
        }
    }
}
