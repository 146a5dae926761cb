// Stand-in for SolidWorks (host): the objects of an open part or assembly, implementing the
// interop interfaces the add-in uses. As with COM, one object answers every cast its SolidWorks
// counterpart answers: a part document is a ModelDoc2 and an IPartDoc, an assembly document a
// ModelDoc2 and an IAssemblyDoc. VARIANT results have the exact types SolidWorks returns
// (object[], double[], float[], byte[], string[]) or null.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SolidWorks.Interop.sldworks;
using SolidWorks.Interop.swconst;

namespace SolidWorks.Host
{
    internal abstract class SwDocument : ModelDoc2
    {
        private readonly string _Title;
        private readonly SwConfiguration _Configuration;
        private readonly SwConfigurationManager _ConfigurationManager;
        private readonly SwExtension _Extension;

        protected SwDocument(string Title, SwPropertyManager General, SwPropertyManager Specific)
        {
            _Title = Title;
            _Configuration = new SwConfiguration(this, Specific);
            _ConfigurationManager = new SwConfigurationManager(_Configuration);
            _Extension = new SwExtension(General);
        }

        public ConfigurationManager ConfigurationManager => _ConfigurationManager;

        public ModelDocExtension Extension => _Extension;

        public string GetTitle() => _Title;

        public virtual object FirstFeature() => null;

        public object GetActiveConfiguration() => _Configuration;
    }

    internal sealed class SwPartDocument : SwDocument, IPartDoc
    {
        private readonly SwFeature _FirstFeature;

        public SwPartDocument(string Title, SwPropertyManager General, SwPropertyManager Specific, int? RenderColour, double[] MaterialValues, SwFeature FirstFeature)
            : base(Title, General, Specific)
        {
            this.RenderColour = RenderColour;
            this.MaterialValues = MaterialValues;
            _FirstFeature = FirstFeature;
        }

        // COLORREF of the part's render material, if it has one.
        public int? RenderColour { get; }

        // The nine material property values, -1 where unset.
        public double[] MaterialValues { get; }

        public override object FirstFeature() => _FirstFeature;
    }

    internal sealed class SwAssemblyDocument : SwDocument, IAssemblyDoc
    {
        public SwAssemblyDocument(string Title, SwPropertyManager General, SwPropertyManager Specific, IReadOnlyList<(SwDocument Document, double[] Transform)> Components)
            : base(Title, General, Specific)
        {
            this.Components = Components;
        }

        // The documents this assembly places, each with its 16-value transform relative to this assembly.
        public IReadOnlyList<(SwDocument Document, double[] Transform)> Components { get; }
    }

    internal sealed class SwConfigurationManager : ConfigurationManager
    {
        public SwConfigurationManager(Configuration Active)
        {
            ActiveConfiguration = Active;
        }

        public Configuration ActiveConfiguration { get; }
    }

    internal sealed class SwConfiguration : Configuration
    {
        private readonly SwDocument _Document;
        private SwComponent _Root;

        public SwConfiguration(SwDocument Document, SwPropertyManager Properties)
        {
            _Document = Document;
            CustomPropertyManager = Properties;
        }

        public CustomPropertyManager CustomPropertyManager { get; }

        // The configuration is always the active one, so Resolve makes no difference.
        public Component2 GetRootComponent3(bool Resolve) => _Root ??= new SwComponent(_Document, null);
    }

    internal sealed class SwExtension : ModelDocExtension, ICustomPropertyManagerIndexer
    {
        private readonly SwPropertyManager _General;

        public SwExtension(SwPropertyManager General)
        {
            _General = General;
        }

        public ICustomPropertyManagerIndexer CustomPropertyManager => this;

        // The add-in asks only for "", the document-level properties.
        public CustomPropertyManager this[string ConfigName] => _General;

        public dynamic GetPersistReference3(object DispObj) =>
            DispObj is SwBody body ? Encoding.UTF8.GetBytes(body.PersistId) : null;
    }

    internal sealed class SwComponent : Component2
    {
        private readonly SwDocument _Document;
        private readonly object[] _Children;

        // Transform is relative to the root component, as SolidWorks gives it: null for the root.
        public SwComponent(SwDocument Document, double[] Transform)
        {
            _Document = Document;
            Transform2 = Transform == null ? null : new SwMathTransform(Transform);
            _Children = Document is SwAssemblyDocument assembly
                ? assembly.Components.Select(c => (object)new SwComponent(c.Document, Combine(c.Transform, Transform))).ToArray()
                : new object[0];
        }

        public MathTransform Transform2 { get; set; }

        public dynamic GetModelDoc2() => _Document;

        public object GetChildren() => _Children.Clone();

        public object GetRenderMaterials() =>
            _Document is SwPartDocument part && part.RenderColour.HasValue ? new object[] { new SwRenderMaterial(part.RenderColour.Value) } : null;

        public object GetMaterialPropertyValues2(int Config_opt, object Config_names) =>
            (_Document as SwPartDocument)?.MaterialValues?.Clone() ?? Enumerable.Repeat(-1.0, 9).ToArray();

        // Places a child given relative to its assembly (Local) into the root's frame, given the
        // assembly's own placement there (Parent, null for the root). A transform moves a point
        // as the add-in reads it: p' = (p·R + t)·s, with rows of R in [0..8], t in [9..11], s in [12].
        private static double[] Combine(double[] Local, double[] Parent)
        {
            if (Parent == null)
                return (double[])Local.Clone();

            var result = new double[16];
            for (int row = 0; row < 3; row++)
                for (int column = 0; column < 3; column++)
                    for (int k = 0; k < 3; k++)
                        result[row * 3 + column] += Local[row * 3 + k] * Parent[k * 3 + column];

            double localScale = Local[12], parentScale = Parent[12];
            for (int column = 0; column < 3; column++)
            {
                double moved = 0.0;
                for (int k = 0; k < 3; k++)
                    moved += Local[9 + k] * Parent[k * 3 + column];
                result[9 + column] = moved + Parent[9 + column] / localScale;
            }
            result[12] = localScale * parentScale;
            return result;
        }
    }

    internal sealed class SwMathTransform : MathTransform
    {
        public SwMathTransform(double[] Data)
        {
            ArrayData = Data;
        }

        public object ArrayData { get; set; }
    }

    internal sealed class SwRenderMaterial : RenderMaterial
    {
        public SwRenderMaterial(int PrimaryColor)
        {
            this.PrimaryColor = PrimaryColor;
        }

        public int PrimaryColor { get; set; }
    }

    // A feature of a part's tree: the "SolidBodyFolder" with its "CutListFolder" sub-features.
    // Top-level features and sub-features are each chained through Next.
    internal sealed class SwFeature : Feature
    {
        private readonly string _TypeName;
        private readonly SwBodyFolder _Folder;

        public SwFeature(string TypeName, SwBodyFolder Folder, SwPropertyManager Properties)
        {
            _TypeName = TypeName;
            _Folder = Folder;
            CustomPropertyManager = Properties;
        }

        public SwFeature FirstSubFeature { get; set; }

        public SwFeature Next { get; set; }

        public CustomPropertyManager CustomPropertyManager { get; }

        public dynamic GetFirstSubFeature() => FirstSubFeature;

        public dynamic GetNextSubFeature() => Next;

        public dynamic GetNextFeature() => Next;

        public string GetTypeName2() => _TypeName;

        public dynamic GetSpecificFeature2() => _Folder;
    }

    internal sealed class SwBodyFolder : BodyFolder
    {
        private readonly SwBody[] _Bodies;

        public SwBodyFolder(IEnumerable<SwBody> Bodies)
        {
            _Bodies = Bodies.ToArray();
        }

        // Like SolidWorks: null for an empty folder.
        public dynamic GetBodies() => _Bodies.Length == 0 ? null : _Bodies.Cast<object>().ToArray();
    }

    // A solid body with one face holding all its triangles.
    internal sealed class SwBody : IBody2
    {
        private readonly SwFace _Face;

        public SwBody(string PersistId, float[] Triangles)
        {
            this.PersistId = PersistId;
            _Face = new SwFace(Triangles);
        }

        public string PersistId { get; }

        public string GetMaterialIdName2() => "";

        public dynamic GetFaces() => new object[] { _Face };

        // The B-rep and tessellation objects are not represented.
        public object GetTessellation(object FaceList) => null;
    }

    internal sealed class SwFace : IFace2
    {
        private readonly float[] _Triangles;

        public SwFace(float[] Triangles)
        {
            _Triangles = Triangles;
        }

        // Like SolidWorks: DBNull for a face without triangles.
        public object GetTessTriangles(bool NoConversion) => _Triangles.Length == 0 ? (object)DBNull.Value : _Triangles.Clone();

        public EnumLoops2 EnumLoops() => throw new NotSupportedException("The SolidWorks stand-in has no B-rep topology.");

        public object GetSurface() => throw new NotSupportedException("The SolidWorks stand-in has no B-rep surfaces.");

        public bool FaceInSurfaceSense() => throw new NotSupportedException("The SolidWorks stand-in has no B-rep surfaces.");
    }

    internal sealed class SwProperty
    {
        public SwProperty(string Name, swCustomInfoType_e Type, string Value, string Resolved)
        {
            this.Name = Name;
            this.Type = Type;
            this.Value = Value;
            this.Resolved = Resolved;
        }

        public string Name { get; }

        public swCustomInfoType_e Type { get; }

        // The text as typed, e.g. an expression such as "SW-Mass@Part1.SLDPRT".
        public string Value { get; }

        // The evaluated value.
        public string Resolved { get; }
    }

    internal sealed class SwPropertyManager : CustomPropertyManager
    {
        private readonly SwProperty[] _Properties;

        public SwPropertyManager(IEnumerable<SwProperty> Properties)
        {
            _Properties = Properties.ToArray();
        }

        public int Count => _Properties.Length;

        // Like SolidWorks: null when there are no properties.
        public object GetNames() => _Properties.Length == 0 ? null : _Properties.Select(p => p.Name).ToArray();

        public void Get2(string FieldName, out string ValOut, out string ResolvedValOut) =>
            Get4(FieldName, false, out ValOut, out ResolvedValOut);

        public bool Get4(string FieldName, bool UseCached, out string ValOut, out string ResolvedValOut)
        {
            SwProperty property = Find(FieldName);
            ValOut = property?.Value ?? "";
            ResolvedValOut = property?.Resolved ?? "";
            return property != null;
        }

        public int GetType2(string FieldName) => (int)(Find(FieldName)?.Type ?? swCustomInfoType_e.swCustomInfoUnknown);

        private SwProperty Find(string Name) => _Properties.FirstOrDefault(p => p.Name == Name);
    }
}
