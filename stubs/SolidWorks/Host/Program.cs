// Stand-in for SolidWorks (host): opens the document described in a JSON file, loads the add-in
// as SolidWorks loads a registered one, makes the document active and runs the add-in's menu
// command for that document type, then unloads the add-in.
// Usage: dotnet run --project stubs/SolidWorks/Host -- <model.json>   (under xvfb-run -a without a display)
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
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

                Type addinType = FindAddin();
                var addin = (ISwAddin)Activator.CreateInstance(addinType);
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

        // SolidWorks creates a registered add-in by its COM class: a public, COM-visible class with
        // a fixed Guid that implements ISwAddin. Here it is looked for among the assemblies beside
        // the host.
        private static Type FindAddin()
        {
            var found = new List<Type>();
            foreach (string file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll"))
            {
                string name = Path.GetFileNameWithoutExtension(file);
                if (name.StartsWith("System.") || name.StartsWith("Microsoft.") || name == typeof(ISwAddin).Assembly.GetName().Name)
                    continue;

                Type[] types;
                try
                {
                    types = Assembly.Load(AssemblyName.GetAssemblyName(file)).GetExportedTypes();
                }
                catch (Exception ex) when (ex is BadImageFormatException || ex is FileLoadException || ex is FileNotFoundException || ex is ReflectionTypeLoadException)
                {
                    continue;
                }

                found.AddRange(types.Where(t => t.IsClass && !t.IsAbstract && typeof(ISwAddin).IsAssignableFrom(t)
                    && t.GetCustomAttribute<ComVisibleAttribute>()?.Value == true && t.IsDefined(typeof(GuidAttribute), false)));
            }

            if (found.Count != 1)
                throw new InvalidOperationException($"Expected one COM-visible ISwAddin class with a Guid beside the host, found {found.Count}: {string.Join(", ", found.Select(t => t.FullName))}.");
            return found[0];
        }
    }
}
