/*
 * Wraps an existing IDocument and passes every element, collection, name, count and SetDocument
 * member on to it. It also owns a disposable component provider and holds a component map.
 * Replacing either the provider or the map disposes the current provider, and a flag makes sure
 * disposal runs only once.
 */
using RensazaCommon.ObjectModel.Abstacts;
using RensazaDocument.Interfaces;
using LanlaZa.Rensaza.DataObjects.Interfaces;
using LanlaZa.Rensaza.Interfaces;
using System;
using System.Collections;
using System.Collections.Generic;

namespace LanlaZa.Rensaza.DataObjects
{
    /// <summary>
    /// The ID comes from the wrapped document, so both share the same identity.
    /// </summary>
    internal sealed class DataDocument<TComponentProvider> : ADistinct<Guid>, IDataDocument<TComponentProvider>
        where TComponentProvider : IComponentProvider, IDisposable
    {
        private readonly IDocument _Composite;
        private TComponentProvider _ComponentProvider;
        private IRensazaComponentMap _ComponentMap;
        private bool _IsDisposed;

        public DataDocument(IDocument Composite)
            : base(Composite.ID)
        {
            _Composite = Composite;
        }

        /// <summary>
        /// Runs only when Dispose was never called, because Dispose suppresses finalization.
        /// </summary>
        ~DataDocument()
        {
            if (!_IsDisposed)
            {
                Dispose();
            }
        }

        /// <summary>
        /// The setter disposes the old provider before storing the new value, so the old one cannot
        /// be used after it is replaced.
        /// </summary>
        public TComponentProvider ComponentProvider
        {
            get => _ComponentProvider;
            set
            {
                _ComponentProvider?.Dispose();

                _ComponentProvider = value;
            }
        }

        public IRensazaComponentMap ComponentMap
        {
            get => _ComponentMap;
            set
            {
                // Setting the map disposes the current provider and drops it, so ComponentProvider
                // never gives a disposed object.
                _ComponentProvider?.Dispose();
                _ComponentProvider = default;

                _ComponentMap = value;
            }
        }

        public IDocumentElement this[Guid ID] => _Composite[ID];

        public IReadOnlyDocumentElementCollection<IModel, Guid> Models => _Composite.Models;

        public IReadOnlyDocumentElementCollection<IContractMark, Guid> ContractMarks => _Composite.ContractMarks;

        public IReadOnlyDocumentElementCollection<IContractMarkItem, Guid> ContractMarkItems => _Composite.ContractMarkItems;

        public int Count => _Composite.Count;

        public string Name => _Composite.Name;

        public bool Add(IDocumentElement Element, bool Link = true) => _Composite.Add(Element, Link);

        /// <summary>
        /// Disposes only the provider and leaves the wrapped document untouched. _IsDisposed stops
        /// a second call from disposing the provider again.
        /// </summary>
        public void Dispose()
        {
            if (!_IsDisposed)
            {
                _ComponentProvider?.Dispose();

                GC.SuppressFinalize(this);

                _IsDisposed = true;
            }
        }

        public IEnumerator<IDocumentElement> GetEnumerator() => _Composite.GetEnumerator();

        public bool Remove(IDocumentElement Element, bool Link = true) => _Composite.Remove(Element, Link);

        public bool SetDocument(IDocument Document) => _Composite.SetDocument(Document);

        public IDocumentElement TryGetValue(Guid ID) => _Composite.TryGetValue(ID);
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
