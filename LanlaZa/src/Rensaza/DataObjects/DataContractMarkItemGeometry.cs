/*
 * Defers loading of a contract mark item's geometry: every member forwards to a composite geometry
 * that the component provider hands over, by this element's ID, the first time any member is used.
 * The provider is held only until that first load and is then released, so the pop happens once.
 */
using RensazaDocument.Abstracts;
using RensazaDocument.Interfaces;
using RensazaGeometry.Interfaces;
using RensazaGeometry.Collections.Interfaces;
using RensazaGLTF.Version2.Specification.Interfaces;
using LanlaZa.Rensaza.Interfaces;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;

namespace LanlaZa.Rensaza.DataObjects
{
    internal sealed class DataContractMarkItemGeometry : AElementComponent<IContractMarkItem>,
        IContractMarkItemGeometry
    {
        /// <summary>
        /// Created in the constructor but not evaluated there, so building this object costs no
        /// provider call.
        /// </summary>
        private readonly Lazy<IContractMarkItemGeometry> _LazyGeometryComposite;
        private IComponentProvider _ComponentProvider;

        public DataContractMarkItemGeometry(Guid ID,
            IComponentProvider ComponentProvider, IContractMarkItem Owner) : base(Owner, ID)
        {
            // ExecutionAndPublication lets only one thread run _LoadComposite while the others
            // wait for its result, and an exception thrown by the load is cached and rethrown on
            // later accesses.
            _LazyGeometryComposite = new Lazy<IContractMarkItemGeometry>(
                _LoadComposite, LazyThreadSafetyMode.ExecutionAndPublication);
            _ComponentProvider = ComponentProvider;
        }

        /* -------------------- API ----------------------- */

        public override string Name => _LazyGeometryComposite.Value.Name;

        public IReadOnlyTriangleCollection<IReadOnlyCoordinate3D> Mesh => _LazyGeometryComposite.Value.Mesh;

        public IMaterial Material => _LazyGeometryComposite.Value.Material;

        /// <summary>
        /// Equality is decided by the loaded composite, so comparing this object forces the load.
        /// </summary>
        public bool Equals(IContractMarkItemGeometry other) => 
            _LazyGeometryComposite.Value.Equals(other);

        /* -------------------- Write API ----------------------- */
        
        public void SetMaterial([NotNull] IMaterial Material) => _LazyGeometryComposite.Value.SetMaterial(Material);
        public void SetMesh([NotNull] IReadOnlyTriangleCollection<IReadOnlyCoordinate3D> Mesh) => 
            _LazyGeometryComposite.Value.SetMesh(Mesh);

        /* -------------------- Helpers ----------------------- */

        private IContractMarkItemGeometry _LoadComposite()
        {
            var item = _ComponentProvider.PopComponent<IContractMarkItemGeometry>(ID);

            // The provider is no longer needed once the composite has been popped, and Lazy does
            // not call this factory again after it returns.
            _ComponentProvider = null;

            return item;
        }
    }
}
