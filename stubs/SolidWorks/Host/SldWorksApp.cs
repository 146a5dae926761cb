// Stand-in for SolidWorks (host): the application object an add-in receives in ConnectToSW. It
// keeps the callback object and the menu items the add-in adds, and runs a menu item's callback
// by name, as SolidWorks does through IDispatch.
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using SolidWorks.Interop.sldworks;

namespace SolidWorks.Host
{
    /// <summary>A menu item an add-in added with AddMenuItem5.</summary>
    public sealed class AddinMenuItem
    {
        internal AddinMenuItem(int DocumentType, string Text, string Callback)
        {
            this.DocumentType = DocumentType;
            this.Text = Text;
            this.Callback = Callback;
        }

        /// <summary>The swDocumentTypes_e value: 1 part, 2 assembly.</summary>
        public int DocumentType { get; }

        /// <summary>The menu string, "item@menu".</summary>
        public string Text { get; }

        /// <summary>The name of the public method called on the callback object.</summary>
        public string Callback { get; }
    }

    /// <summary>The SolidWorks application (ISldWorks) as seen by an add-in.</summary>
    public sealed class SldWorksApp : ISldWorks
    {
        private readonly List<AddinMenuItem> _MenuItems = new List<AddinMenuItem>();

        /// <summary>The active document; the host sets it when it opens one.</summary>
        public object ActiveDoc { get; set; }

        /// <summary>The object given to SetAddinCallbackInfo2, on which callbacks are called by name.</summary>
        public object CallbackObject { get; private set; }

        /// <summary>The menu items added and not removed yet.</summary>
        public IReadOnlyList<AddinMenuItem> MenuItems => _MenuItems.AsReadOnly();

        public bool SetAddinCallbackInfo2(long ModuleHandle, object AddinCallbacks, int Cookie)
        {
            CallbackObject = AddinCallbacks;
            return AddinCallbacks != null;
        }

        public int AddMenuItem5(int DocumentType, int Cookie, string MenuItem, int Position, string MenuCallback, string MenuEnableMethod, string HintString, object ImageList)
        {
            _MenuItems.Add(new AddinMenuItem(DocumentType, MenuItem, MenuCallback));
            return _MenuItems.Count;
        }

        public bool RemoveMenu(int DocType, string MenuItemString, string CallbackFcnAndModule)
        {
            return _MenuItems.RemoveAll(i => i.DocumentType == DocType && i.Text == MenuItemString
                && (string.IsNullOrEmpty(CallbackFcnAndModule) || i.Callback == CallbackFcnAndModule)) > 0;
        }

        /// <summary>
        /// Runs a menu item as SolidWorks does: calls its callback by name on the callback object.
        /// Exceptions from the callback pass through.
        /// </summary>
        /// <param name="Item">The menu item.</param>
        public void RunCommand(AddinMenuItem Item)
        {
            try
            {
                CallbackObject.GetType().GetMethod(Item.Callback).Invoke(CallbackObject, null);
            }
            catch (TargetInvocationException ex)
            {
                ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
            }
        }
    }
}
