/*
 * A contract-mark node that holds child contract marks and contract-mark items, and builds both
 * from component keys on first use. Reading either child collection takes the key's pending ID
 * list under that collection's lock, clears it, and turns the provider's keys for those IDs into
 * linked DataContractMark or DataContractMarkItem objects. The delegates set in the constructor
 * run after the base class sets model, document or parent mark, and pass the change on to the
 * children. When this node moves to another parent mark, its elements are removed unlinked from
 * the old parent and added unlinked to the new one. Attributes come from a decorated resolver.
 */
using RensazaCommon.Extensions.System.Collections.Generic;
using RensazaCommon.Utilities;
using RensazaCommon.Utilities.Enums;
using RensazaDocument;
using RensazaDocument.Abstracts;
using RensazaDocument.Interfaces;
using LanlaZa.Rensaza.Interfaces;
using System;
using System.Collections;
using System.Collections.Generic;

namespace LanlaZa.Rensaza.DataObjects
{
    internal class DataContractMark : ADecoratedContractMarkElement, IContractMark
    {
        private readonly DataObjects.Interfaces.IDecoratedResolver _DecoratedResolver;
        private readonly ContractMarkComponentKey _Key;
        private readonly IComponentProvider _ComponentProvider;
        private readonly IContractMarkElementCollection<IContractMark> _ContractMarks;
        private readonly IContractMarkElementCollection<IContractMarkItem> _ContractMarkItems;
        /// <summary>
        /// Each child collection has its own lock, so loading marks never blocks loading items.
        /// </summary>
        private readonly object _ContractMarksInitializationLock = new object();
        private readonly object _ContractMarkItemsInitializationLock = new object();

        public DataContractMark(Guid ID, ContractMarkComponentKey Key, IComponentProvider ComponentProvider)
            : base(ID, Key.AttributesID)
        {
            _Key = Key;
            _ComponentProvider = ComponentProvider;
            _ContractMarkItems = new ContractMarkElementCollection<IContractMarkItem>(this);
            _ContractMarks = new ContractMarkElementCollection<IContractMark>(this);

            // The base class's own set is handed to the resolver, which fills it on first read; the
            // overridden Attributes cannot be read before _DecoratedResolver is assigned.
            _DecoratedResolver = new DecoratedResolver(Key, ComponentProvider, base.Attributes);

            Name = Key.Name;

            // The base class calls these after its own set, passing whether that set succeeded;
            // each one returns false at once when it did not.
            OnSetModelDelegate = _OnSetModel;
            OnSetDocumentDelegate = _OnSetDocument;
            OnSetContractMarkDelegate = _OnSetContractMark;
        }

        /// <summary>
        /// Loads the children once: the ID list is set to null before the keys are popped, so later
        /// reads skip loading. For example, a key holding two IDs adds two new DataContractMark
        /// children on the first read, and every later read returns the same two. Link: true sets
        /// this node as each child's parent.
        /// </summary>
        private IContractMarkElementCollection<IContractMark> _ContractMarkCollection
        {
            get
            {
                lock (_ContractMarksInitializationLock)
                {
                    if (_Key.PrimaryContractMarkIDs != null)
                    {
                        var IDs = _Key.PrimaryContractMarkIDs;

                        _Key.PrimaryContractMarkIDs = null;

                        _ComponentProvider.PopComponentKeysFor<ContractMarkComponentKey>(IDs)
                            .ForEach(Info => _ContractMarks.Add(new DataContractMark(Info.ID, Info.Key, _ComponentProvider), Link: true));
                    }
                }

                return _ContractMarks;
            }
        }

        /// <summary>
        /// Works like _ContractMarkCollection, but builds DataContractMarkItem children from
        /// ContractMarkItemComponentKey entries.
        /// </summary>
        private IContractMarkElementCollection<IContractMarkItem> _ContractMarkItemCollection
        {
            get
            {
                lock (_ContractMarkItemsInitializationLock)
                {
                    if (_Key.PrimaryContractMarkItemIDs != null)
                    {
                        var IDs = _Key.PrimaryContractMarkItemIDs;

                        _Key.PrimaryContractMarkItemIDs = null;

                        _ComponentProvider.PopComponentKeysFor<ContractMarkItemComponentKey>(IDs)
                            .ForEach(Info => _ContractMarkItems.Add(new DataContractMarkItem(Info.ID, Info.Key, _ComponentProvider), Link: true));
                    }
                }

                return _ContractMarkItems;
            }
        }

        /// <summary>
        /// Because &amp;&amp; short-circuits, the shared elements are copied into the new parent
        /// only after the base set has succeeded.
        /// </summary>
        private bool _OnSetContractMark(bool SetContractMarkSucceeded, IContractMark ContractMark)
        {
            return SetContractMarkSucceeded
                && _AddSharedItems(ContractMark);
        }

        /// <summary>
        /// A null parent means this node is being detached, so there is nothing to add. Otherwise
        /// every element this node enumerates (items first, then marks) is added to the new parent
        /// with Link false, which leaves each element's own parent as it is. Any failed add throws
        /// InvalidOperationException.
        /// </summary>
        private bool _AddSharedItems(IContractMark ContractMark)
        {
            if (ContractMark == null)
            {
                return true;
            }

            this.ForEach(x =>
            {
                if (!ContractMark.Add(x, Link: false)) //shared items are one to many -> they are added without setting the element's ContractMark parent instead
                {
                    ThrowHelper.Throw(ExceptionTypeTarget.InvalidOperationException, ExceptionMessageTemplate.CollectionSetFailedException.GetMessage(ContractMark), nameof(IContractMark.Add));
                }
            });

            return true;
        }

        /// <summary>
        /// Reads ContractMark while it still holds the old parent, because SetContractMark calls
        /// this before the base set. Each element is removed unlinked, and any failed remove
        /// throws.
        /// </summary>
        private bool _RemoveSharedElements()
        {
            if (ContractMark == null)
            {
                return true;
            }

            this.ForEach(x =>
            {
                if (!ContractMark.Remove(x, Link: false)) //shared items are one to many -> they are removed without resetting the element's ContractMark parent instead
                {
                    ThrowHelper.Throw(ExceptionTypeTarget.InvalidOperationException, ExceptionMessageTemplate.CollectionSetFailedException.GetMessage(ContractMark), nameof(IContractMark.Remove));
                }
            });

            return true;
        }

        /// <summary>
        /// A top-level mark passes the document straight to both child collections. A nested mark
        /// whose parent belongs to another document is first detached, with its shared elements
        /// taken out of that parent, and then passes the document on. If the parent already has
        /// this document, the children are left unchanged and the result is true.
        /// </summary>
        private bool _SetForChildElements(IDocument Document)
        {
            if (IsTopLevelContractMark)
            {
                return _ContractMarkCollection.SetDocument(Document) && _ContractMarkItemCollection.SetDocument(Document);
            }
            else if (ContractMark.Document != Document)
            {
                SetContractMark(null);

                return _ContractMarkCollection.SetDocument(Document) && _ContractMarkItemCollection.SetDocument(Document);
            }

            else return true;
        }

        /// <summary>
        /// Follows the same three cases as the document overload, comparing the parent's Model
        /// instead.
        /// </summary>
        private bool _SetForChildElements(IModel Model)
        {
            if (IsTopLevelContractMark)
            {
                return _ContractMarkCollection.SetModel(Model) && _ContractMarkItemCollection.SetModel(Model);
            }
            else if (ContractMark.Model != Model)
            {
                SetContractMark(null);

                return _ContractMarkCollection.SetModel(Model) && _ContractMarkItemCollection.SetModel(Model);
            }

            else return true;
        }

        private bool _OnSetDocument(bool SetDocumentSucceeded, IDocument Document)
        {
            return SetDocumentSucceeded && _SetForChildElements(Document);
        }

        private bool _OnSetModel(bool SetModelSucceeded, IModel Model)
        {
            return SetModelSucceeded && _SetForChildElements(Model);
        }

        /// <summary>
        /// Acts as a guard at the start of an &amp;&amp; chain: it throws when asked to attach this
        /// node to itself, and otherwise returns true.
        /// </summary>
        private bool _IsNotThis(IContractMark ContractMark)
        {
            if (Equals(ContractMark))
            {
                ThrowHelper.Throw(ExceptionTypeTarget.InvalidOperationException, (ExceptionMessageTemplate.GenericWithMessage.GetMessage($"Add to Self for Element {nameof(IContractMark)} {{{ID}}},")), nameof(SetContractMark));
            }

            return true;
        }

        public override IAttributeSet Attributes => _DecoratedResolver.Resolve;

        /// <summary>
        /// The order matters: the self check runs first, then the shared elements leave the old
        /// parent while ContractMark still points to it, and only then does the base set run and
        /// call back to add them to the new parent.
        /// </summary>
        public override bool SetContractMark(IContractMark ContractMark)
        {
            return _IsNotThis(ContractMark) && _RemoveSharedElements() && base.SetContractMark(ContractMark);
        }

        public IReadOnlyDocumentElementCollection<IContractMark, Guid> ContractMarks => _ContractMarkCollection;

        public IReadOnlyDocumentElementCollection<IContractMarkItem, Guid> ContractMarkItems => _ContractMarkItemCollection;

        public bool IsTopLevelContractMark => ContractMark == null;

        /// <summary>
        /// An unknown ID throws KeyNotFoundException with the ID as its message instead of
        /// returning null.
        /// </summary>
        public IContractMarkElement this[Guid ID] => TryGetValue(ID) ?? throw new KeyNotFoundException(ID.ToString());

        /// <summary>
        /// Reading Count makes both collections load their children.
        /// </summary>
        public int Count => _ContractMarkCollection.Count + _ContractMarkItemCollection.Count;

        /// <summary>
        /// Items are matched first, so an element that implements both interfaces goes to the item
        /// collection. Any other element type throws NotSupportedException.
        /// </summary>
        public bool Add(IContractMarkElement Element, bool Link = true)
        {
            return Element switch
            {
                IContractMarkItem Item => _ContractMarkItemCollection.Add(Item, Link),
                IContractMark ContractMark => _ContractMarkCollection.Add(ContractMark, Link),

                _ => ThrowHelper.Throw(ExceptionTypeTarget.NotSupportedException, "", nameof(Add))
            };
        }

        public bool Remove(IContractMarkElement Element, bool Link = true)
        {
            return Element switch
            {
                IContractMarkItem Item => _ContractMarkItemCollection.Remove(Item, Link),
                IContractMark ContractMark => _ContractMarkCollection.Remove(ContractMark, Link),

                _ => ThrowHelper.Throw(ExceptionTypeTarget.NotSupportedException, "", nameof(Remove))
            };
        }

        /// <summary>
        /// Yields all items before all marks, and this order is also the one used to copy shared
        /// elements between parents.
        /// </summary>
        public IEnumerator<IContractMarkElement> GetEnumerator()
        {
            foreach (var ContractMarkItem in ContractMarkItems)
            {
                yield return ContractMarkItem;
            }

            foreach (var ContractMark in ContractMarks)
            {
                yield return ContractMark;
            }
        }

        /// <summary>
        /// Searches marks first and then items. The cast gives both sides of ?? one common type.
        /// </summary>
        public IContractMarkElement TryGetValue(Guid ID) => (IContractMarkElement)ContractMarks.TryGetValue(ID) ?? ContractMarkItems.TryGetValue(ID);

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
