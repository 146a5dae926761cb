namespace LanlaZa.Rensaza.DataObjects.Interfaces
{
    using System;
    using RensazaCommon.ObjectModel.Interfaces;
    using RensazaCommon.ObjectModel.Memory.Interfaces;
    using RensazaDocument.Interfaces;
    using LanlaZa.Rensaza.Implementations;
    using LanlaZa.Rensaza.Interfaces;
    using LanlaZa.Rensaza.ObjectModel;

    /// <summary>
    /// Instance of <see cref="IDocument"/> backed by a component provider.
    /// </summary>
    /// <typeparam name="TComponentProvider"><see cref="IComponentProvider"/> instance</typeparam>
    internal interface IDataDocument<TComponentProvider> : IDocument
        where TComponentProvider : IComponentProvider, IDisposable
    {
        /// <summary>
        /// Object responsible for generating instances of <typeparamref name="TComponentProvider"/>.
        /// </summary>
        TComponentProvider ComponentProvider { get; set; }

        /// <summary>
        /// Index mapping for all elements stores in this colleciton.
        /// </summary>
        IRensazaComponentMap ComponentMap { get; set; }
    }
}
