using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using AC.Applications.StruWalker.Controls;
using LorviVia.BIMReview.SolidWorks2024Addin;
using RensazaCommon.Events.Enums;
using RensazaDocument.Interfaces;
using SolidWorks.Host;
using SolidWorks.Interop.sldworks;
using Xunit;

namespace LorviViaBIMReviewSolidWorks2024A.Tests
{
    public sealed class ExportTests
    {
        private static readonly string _Samples = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Samples");

        // Walks a document with the add-in's exporter, in a culture whose decimal separator is a
        // comma. A failing walk would wait in the exporter's message box, so the walk runs aside
        // and a walk that does not end counts as a failure.
        private static StruWalkerDocument Create(string JsonPath)
        {
            IModelDoc2 document = ModelLoader.Load(JsonPath);
            var walk = Task.Run(() =>
            {
                CultureInfo.CurrentCulture = new CultureInfo("fr-FR");
                return new ModelExporter().CreateDocument(document);
            });
            Assert.True(walk.Wait(60000), "CreateDocument failed and showed a message box.");
            return walk.Result;
        }

        // Saves through the add-in and reads the file back with LanlaZa's reader, which reads
        // elements from its stream on demand, so the stream stays open.
        private static IDocument SaveAndRead(StruWalkerDocument Document)
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".bswx");
            var reader = LanlaZa.Factories.Reader.Get<Stream, IDocument>();
            IDocument read = null;
            EventType type = EventType.None;
            reader.OnProgressComplete += (_, e) => (read, type) = (e.Result, e.Type);
            try
            {
                Document.SerializeToFile(path, StruWalkerDocument.FileFormat.Binary, new AdditionalSerialisedData());
                reader.Read(new MemoryStream(File.ReadAllBytes(path)));
            }
            finally
            {
                File.Delete(path);
            }
            Assert.Equal(EventType.Success, type);
            return read;
        }

        private static object Value(IDecorated Element, string Name) => (object)Element.Attributes.Single(a => a.Name == Name).Value;

        // The first corners of an item's mesh as "x,y,z x,y,z ..." in mm (+ 0f turns -0 into 0).
        private static string Corners(IContractMarkItem Item, int Count) => string.Join(" ", Item.Geometry.Mesh.DistinctVertices.Take(Count)
            .Select(v => FormattableString.Invariant($"{v.Position.X + 0f},{v.Position.Y + 0f},{v.Position.Z + 0f}")));

        private static float[] BaseColour(IContractMarkItem Item)
        {
            var colour = Item.Geometry.Material.PbrMetallicRoughness.BaseColorFactor;
            return new[] { colour.Red, colour.Green, colour.Blue, colour.Alpha };
        }

        [Fact]
        public void ConnectToSW_AddsThePartAndAssemblyCommands_DisconnectRemovesThem()
        {
            var app = new SldWorksApp();
            var addin = new BIMReviewAddin();

            Assert.True(addin.ConnectToSW(app, 1));
            Assert.Same(addin, app.CallbackObject);
            Assert.Equal(new[] { 1, 2 }, app.MenuItems.Select(i => i.DocumentType));
            Assert.All(app.MenuItems, i => Assert.Equal(nameof(BIMReviewAddin.OnExport), i.Callback));

            Assert.True(addin.DisconnectFromSW());
            Assert.Empty(app.MenuItems);
        }

        [Fact]
        public void Part_ReadsBackAsOneModelWithTypedPropertiesAndRotatedBodiesInMm()
        {
            // The sample part with one more Number property, "3.7", and an empty Double and Number.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
            File.WriteAllText(path, File.ReadAllText(Path.Combine(_Samples, "Part.json"))
                .Replace(@"{ ""name"": ""QTE""", @"{ ""name"": ""Slots"", ""type"": ""Number"", ""value"": ""3.7"" }, { ""name"": ""Thickness"", ""type"": ""Double"", ""value"": """" }, "
                    + @"{ ""name"": ""Bolts"", ""type"": ""Number"", ""value"": """" }, { ""name"": ""QTE"""));
            StruWalkerDocument document;
            try
            {
                document = Create(path);
            }
            finally
            {
                File.Delete(path);
            }
            IDocument read = SaveAndRead(document);

            Assert.Equal("Bracket", read.Models.Single().Name);
            IContractMark part = read.ContractMarks.Single();
            Assert.True(part.IsTopLevelContractMark);
            Assert.Equal("Bracket, default configuration", Value(part, "Description"));
            Assert.Equal(new DateTime(2024, 3, 15), Value(part, "Drawn"));
            Assert.Equal(2.5f, Value(part, "Weight"));
            Assert.Equal(4, Value(part, "Holes"));
            // "3.7" is no integer: it is read as a double and truncated.
            Assert.Equal(3, Value(part, "Slots"));
            // Empty numbers give 0.
            Assert.Equal(0f, Value(part, "Thickness"));
            Assert.Equal(0, Value(part, "Bolts"));
            Assert.Equal(true, Value(part, "Galvanised"));
            Assert.Equal("2", Value(part, "QTE"));
            Assert.Equal("BR-100", Value(part, "PartNo"));
            // The model defines each property with its type, and QTE as text.
            var model = (StruWalkerModel)document.Models.Single();
            Assert.Equal(new[] { typeof(DateTime), typeof(float), typeof(int), typeof(bool), typeof(string) },
                new[] { "Drawn", "Weight", "Holes", "Galvanised", "QTE" }.Select(n => model.GetAttributeDefinition(n)?.ValueType));

            // The body folder gives all three bodies, once each; the cut list's body takes its properties as text.
            Assert.Equal(3, part.ContractMarkItems.Count);
            IContractMarkItem gusset = part.ContractMarkItems.Single(i => i.Attributes.Count > 0);
            Assert.Equal("50", Value(gusset, "LENGTH"));
            Assert.Equal("S355", Value(gusset, "MATERIAL"));

            // Y up becomes Z up: (x, y, z) m gives (x, -z, y) mm; one vertex per corner with the facet normal.
            IContractMarkItem plate = part.ContractMarkItems.Single(i => Corners(i, 3) == "0,0,0 0,0,125 125,0,0");
            Assert.Equal(Enumerable.Range(0, 12).Select(i => (uint)i), plate.Geometry.Mesh.Indices);
            Assert.All(plate.Geometry.Mesh.DistinctVertices.Take(3), v => Assert.Equal(1f, v.Normal.Y));
            // The render material's colour reference has no alpha, so the colour is opaque.
            Assert.Equal(new[] { 200 / 255f, 30 / 255f, 30 / 255f, 1f }, BaseColour(plate));
        }

        [Fact]
        public void Assembly_ReadsBackWithEveryComponentUnderItsAssemblyAndPlacedInMm()
        {
            IDocument read = SaveAndRead(Create(Path.Combine(_Samples, "Assembly.json")));

            Assert.Equal("Frame", read.Models.Single().Name);
            IContractMark frame = read.ContractMarks.Single(m => m.IsTopLevelContractMark);
            Assert.Equal(new object[] { "Demo", "1", "B" }, new[] { "Project", "QTE", "Revision" }.Select(n => Value(frame, n)));
            string Describe(IContractMark Mark) => (string)Value(Mark, Mark == frame ? "Project" : "Description");
            Assert.Equal(new[] { "Bracket, default configuration < Demo", "Post, 62.5 mm < Demo", "Post, 62.5 mm < Sub-assembly with one post", "Sub-assembly with one post < Demo" },
                read.ContractMarks.Where(m => m != frame).Select(m => Describe(m) + " < " + Describe(m.ContractMark)).OrderBy(s => s, StringComparer.Ordinal));
            Assert.Equal(5, read.ContractMarkItems.Count);

            // Bracket moved 0.5 m along X; post turned X to Y and moved (0, 0.25, 0.125) m; the
            // sub-assembly's post moved (0, 0.125, 1) m; then Y up became Z up.
            IContractMarkItem[] items = read.ContractMarkItems.ToArray();
            Assert.Contains(items, i => Corners(i, 3) == "500,0,0 500,0,125 625,0,0");
            Assert.Contains(items, i => Corners(i, 3) == "0,-1000,125 -62.5,-1000,125 0,-1000,187.5");
            IContractMarkItem post = items.Single(i => Corners(i, 3) == "0,-125,250 -62.5,-125,250 0,-125,312.5");
            Assert.Equal("Demo", Value(post.ContractMark.ContractMark, "Project"));
            // Material values 0.5, 0.25, 1 with transparency 0.25, each scaled to a byte and truncated.
            Assert.Equal(new[] { 127 / 255f, 63 / 255f, 1f, 191 / 255f }, BaseColour(post));
        }
    }
}
