using System;
using System.Linq;
using RensazaDocument.Abstracts;
using RensazaDocument.Interfaces;

namespace RensazaDocument
{
    /// <summary>
    /// The elements of a model of one kind; linking an element makes the model its model.
    /// </summary>
    public class ModelElementCollection<T> : ADocumentElementCollection<T>, IModelElementCollection<T>
        where T : IModelElement
    {
        private readonly IModel _Model;

        public ModelElementCollection(IModel Model)
        {
            _Model = Model;
        }

        public bool Add(T Element, bool Link = true)
        {
            Register(Element);
            return !Link || Element.SetModel(_Model);
        }

        public bool Remove(T Element, bool Link = true)
        {
            Unregister(Element);
            return !Link || !Equals(Element.Model, _Model) || Element.SetModel(null);
        }

        public bool SetDocument(IDocument Document)
            => Snapshot().Aggregate(true, (Succeeded, Element) => Element.SetDocument(Document) & Succeeded);
    }

    /// <summary>
    /// The elements of a contract mark of one kind; linking an element makes the mark its parent.
    /// </summary>
    public class ContractMarkElementCollection<T> : ADocumentElementCollection<T>, IContractMarkElementCollection<T>
        where T : IContractMarkElement
    {
        private readonly IContractMark _ContractMark;

        public ContractMarkElementCollection(IContractMark ContractMark)
        {
            _ContractMark = ContractMark;
        }

        public bool Add(T Element, bool Link = true)
        {
            Register(Element);
            return !Link || Element.SetContractMark(_ContractMark);
        }

        public bool Remove(T Element, bool Link = true)
        {
            Unregister(Element);
            return !Link || !Equals(Element.ContractMark, _ContractMark) || Element.SetContractMark(null);
        }

        public bool SetDocument(IDocument Document)
            => Snapshot().Aggregate(true, (Succeeded, Element) => Element.SetDocument(Document) & Succeeded);

        public bool SetModel(IModel Model)
            => Snapshot().Aggregate(true, (Succeeded, Element) => Element.SetModel(Model) & Succeeded);
    }

    /// <summary>
    /// A registry of a document's elements of one kind.
    /// </summary>
    internal sealed class DocumentElementRegistry<T> : ADocumentElementCollection<T>
        where T : IDocumentElement
    {
        internal void Add(T Element) => Register(Element);

        internal void Remove(T Element) => Unregister(Element);

        internal T[] Elements => Snapshot();
    }
}
