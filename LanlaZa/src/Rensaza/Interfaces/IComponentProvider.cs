using System;
using System.Collections.Generic;
using RensazaDocument.Interfaces;
using LanlaZa.Rensaza.DataObjects.Implementations;
using LanlaZa.IO.Interfaces;
using LanlaZa.Rensaza.DataObjects.Interfaces;
using LanlaZa.Rensaza.Enums;

namespace LanlaZa.Rensaza.Interfaces
{
    /// <summary>
    /// Abstraction for supplying components of a rensaza binary file.
    /// </summary>
    public interface IComponentProvider
    {
        /// <summary>
        /// Gets a UTF8 encoded buffer of serialized component data.
        /// </summary>
        /// <typeparam name="TRensazaComponent">Component type</typeparam>
        /// <param name="ID"><see cref="IRensazaComponent.ID"/> of the desired component.</param>
        TRensazaComponent PopComponent<TRensazaComponent>(Guid ID)
            where TRensazaComponent : IReadOnlyDocumentElement;

        /// <summary>
        /// Invokes the provided predicate once the specified <seealso cref="IReadOnlyDocumentElement"/> has been serialized to UTF8 encoding.
        /// </summary>
        /// <typeparam name="TRensazaComponent">Component type.</typeparam>
        /// <param name="ID"><see cref="IRensazaComponent.ID"/> of the desired component.</param>
        /// <param name="Predicate">The predicate to be invoked once the specified component has been encoded to UTF8 byte data.</param>
        void PopComponentData<TRensazaComponent>(Guid ID, Action<byte[]> Predicate)
            where TRensazaComponent : IReadOnlyDocumentElement;

        /// <summary>
        /// Gets a buffer of serialized component data, along with the <see cref="Guid"/> ID related to the <seealso cref="ValueTuple{Guid, byte[]}"/>.
        /// </summary>
        /// <typeparam name="TRensazaComponent">Component type.</typeparam>
        IEnumerable<(Guid ID, byte[] ComponentData)> PeakComponentsData<TRensazaComponent>()
            where TRensazaComponent : IReadOnlyDocumentElement;

        /// <summary>
        /// Pops the <typeparamref name="TComponentKey"/> of the specified component <paramref name="ID"/>.
        /// </summary>
        /// <typeparam name="TComponentKey">Type of key requested.</typeparam>
        /// <param name="ID">ID of the <see cref="IComponentKey"/> requested.</param>
        TComponentKey PopComponentKey<TComponentKey>(Guid ID)
            where TComponentKey : IComponentKey;

        /// <summary>
        /// Gets all keys of type <typeparamref name="TComponentKey"/> in the current file.
        /// </summary>
        /// <typeparam name="TComponentKey">Type of key requested.</typeparam>
        IEnumerable<(Guid ID, TComponentKey Key)> PopComponentKeys<TComponentKey>()
            where TComponentKey : IComponentKey;

        /// <summary>
        /// Gets all keys with ID in <paramref name="IDs"/>.
        /// </summary>
        /// <typeparam name="TComponentKey">Type of key requested.</typeparam>
        IEnumerable<(Guid ID, TComponentKey Key)> PopComponentKeysFor<TComponentKey>(IEnumerable<Guid> IDs)
            where TComponentKey : IComponentKey;
    }
}
