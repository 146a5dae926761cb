/*
 * Converts an open SolidWorks part or assembly into a StruWalker document and, on request, saves
 * it as a binary .bswx file. Export calls CreateDocument, which rotates the model, stores the root
 * component's document extension in _modelDocExt and then recurses: assemblies walk their child
 * components and turn each child's transform into a Matrix4, while parts walk their feature tree,
 * triangulate each solid body into an Entity and attach cut-list properties. Each part and
 * assembly becomes an Assembly in the model, linked to the assembly that contains it and carrying
 * its document's custom properties as typed attributes. Property types are fixed once per name by
 * AddAttributeDefinition, and CastRetrievedValue converts values to match. The class also holds
 * routines that rebuild a body as faces, loops and edges, and a second faceting routine driven by
 * the SolidWorks tessellation object.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Drawing;
using AC.Applications.StruWalker.Controls;
using AC.Shared.Geometry;
using AC.Shared.Geometry.SolidModel;
using SolidWorks.Interop.sldworks;
using SolidWorks.Interop.swconst;
using Body = AC.Applications.StruWalker.Controls.Body;
using Entity = AC.Applications.StruWalker.Controls.Entity;
using Edge = AC.Shared.Geometry.SolidModel.Edge;
using Vertex = AC.Shared.Geometry.SolidModel.Vertex;
using Curve = AC.Shared.Geometry.SolidModel.Curve;
using Surface = AC.Shared.Geometry.SolidModel.Surface;
using Face = AC.Shared.Geometry.SolidModel.Face;
using Loop = AC.Shared.Geometry.SolidModel.Loop;
using Plane = AC.Shared.Geometry.SolidModel.Plane;

namespace LorviVia.BIMReview.SolidWorks2024Addin
{
    /// <summary>
    /// Keeps one piece of state between calls, _modelDocExt, which each CreateDocument call
    /// overwrites before any part is processed.
    /// </summary>
    internal sealed class ModelExporter
    {
        /// <summary>
        /// Document extension of the root component's model, used to get persist references for
        /// bodies; part processing dereferences it, so it must be set before any part is handled.
        /// </summary>
        private ModelDocExtension _modelDocExt;

        public ModelExporter()
        {
        }

        /// <summary>
        /// Builds a document holding one model, or no model when the active configuration gives no
        /// root component. Any exception is shown in a message box and the document built so far is
        /// still returned, so callers always get a document back.
        /// </summary>
        public StruWalkerDocument CreateDocument(IModelDoc2 solidworksModel)
        {
            StruWalkerDocument document = new StruWalkerDocument(13);
            try
            {
                // Each export gets a fresh GUID as its identifier, so exporting the same file
                // twice gives two distinct models.
                StruWalkerModel model = new StruWalkerModel(StruWalkerModel.ModelSource.SolidWorks)
                {
                    Identifier = Guid.NewGuid().ToString()
                };

                // Rotation taking the Y axis onto the Z axis, applied to the whole model, so
                // geometry in SolidWorks' Y-up convention stands along Z in the viewer.
                model.ModelRotation = Vector3.YAxis.GetRotationTo(Vector3.ZAxis).GetRotationMatrix();

                // Every entity and assembly below is added between BeginModelUpdate and
                // EndModelUpdate.
                model.BeginModelUpdate();

                model.Name = solidworksModel.GetTitle();

                // The null-conditional chain leaves modelComponent null when the configuration
                // manager, active configuration or root component is missing, and the whole
                // conversion is then skipped.
                Component2 modelComponent = solidworksModel?.ConfigurationManager?.ActiveConfiguration?.GetRootComponent3(false);
                if (modelComponent != null)
                {
                    // The root's extension is kept for the whole run; persist references for
                    // bodies in nested parts are also taken through it.
                    _modelDocExt = ((ModelDoc2)modelComponent.GetModelDoc2()).Extension;

                    // Check if its a single part
                    if (solidworksModel is IPartDoc)
                        CreateEntityFromPartBrokenDown(modelComponent, ref model, null, Matrix4.Identity);
                    // Assembly
                    else if (solidworksModel is IAssemblyDoc)
                        CreateAssemblyFromAssemblyBrokenDown(modelComponent, ref model, null, Matrix4.Identity);

                    model.EndModelUpdate();

                    document.AddModel(model);
                }
            }
            catch (Exception ex)
            {
                // The full exception text is shown; processing stops at the failing component and
                // nothing is rethrown.
                MessageBox.Show(ex.ToString());
            }

            return document;
        }

        /// <summary>
        /// Turns one assembly component into an Assembly: each child part or sub-assembly is
        /// handled recursively with its own transform, then the new Assembly is linked to
        /// parentAssembly when there is one, given the assembly document's custom properties and
        /// added to the model after all of its children.
        /// </summary>
        private void CreateAssemblyFromAssemblyBrokenDown(IComponent2 modelComponent, ref StruWalkerModel model, Assembly parentAssembly, Matrix4 transform)
        {
            var assembly = new Assembly(model);

            // GetChildren returns direct children only; deeper levels are reached through the
            // recursive call for each sub-assembly.
            foreach (IComponent2 component in (object[])modelComponent.GetChildren())
            {
                MathTransform mt = component.Transform2;
                // ArrayData holds 16 doubles: elements 0 to 8 are the rotation, 9 to 11 the
                // translation in metres, 12 the scale, and the rest are not read here.
                double[] mtData = (double[])mt.ArrayData;

                Matrix4 transformMatrix = Matrix4.Identity;

                double[] rotationData = new double[9];
                Array.Copy(mtData, 0, rotationData, 0, 9);
                transformMatrix.Matrix3 = new Matrix3(rotationData);

                double[] translationData = new double[3];
                Array.Copy(mtData, 9, translationData, 0, 3);
                // Example: a translation of (0.25, 0, 0.1) m becomes (250, 0, 100) mm, matching
                // the mm vertex coordinates produced when bodies are faceted.
                transformMatrix.Translation = new Vector3(translationData) * 1000.0; // metres to mm

                // The scale from element 12 is multiplied in after rotation and translation are
                // set; a scale of 1.0 leaves the matrix unchanged.
                transformMatrix *= Matrix4.ScaleMatrix(mtData[12]); // scale

                // When GetModelDoc2 gives null, neither type test below matches and the child is
                // skipped.
                ModelDoc2 doc = (ModelDoc2)component.GetModelDoc2();

                // Check if its a part
                if (doc is IPartDoc)
                    CreateEntityFromPartBrokenDown(component, ref model, assembly, transformMatrix);
                // Check if it is an assembly
                else if (doc is IAssemblyDoc)
                    CreateAssemblyFromAssemblyBrokenDown(component, ref model, assembly, transformMatrix);
            }

            // Set the parent assembly for the sub assemblies
            if (parentAssembly != null)
                assembly.ParentAssembly = parentAssembly;

            // Properties are read after all children are built, so children register their
            // attribute definitions first, and a name shared with a child keeps the type the child
            // gave it.
            SetAttributesOnAssembly(modelComponent.GetModelDoc2(), model, assembly);

            // Add the complete assembly to the walker model
            model.AddAssembly(assembly);
        }

        /// <summary>
        /// Turns one part into an Assembly of Entities, one per solid body, all sharing the
        /// component's colour and the given transform. The colour comes from the first render
        /// material, else from the component's material property values, else stays white. The
        /// feature tree is then walked: bodies in a solid body folder become entities, and cut-list
        /// folders add their properties to those entities or create entities for bodies not seen
        /// yet.
        /// </summary>
        private void CreateEntityFromPartBrokenDown(IComponent2 modelComponent, ref StruWalkerModel model, Assembly parentAssembly, Matrix4 transform)
        {
            Color colour = Color.White;

            object[] renderMaterials = (object[])modelComponent.GetRenderMaterials();
            if (renderMaterials != null && renderMaterials.Length > 0)
            {
                // Only the first render material is used; an element that is not a RenderMaterial
                // leaves the colour white.
                RenderMaterial material = renderMaterials.First() as RenderMaterial;
                if (material != null)
                {
                    colour = Color.FromArgb(material.PrimaryColor);

                    // PrimaryColor holds red in the low byte and blue in the third byte, while
                    // FromArgb reads the low byte as blue. Swapping R and B corrects this. For
                    // example, 0x0000FF gives B=255, and after the swap it is pure red. The colour
                    // reference has no alpha byte, so the colour is made opaque.
                    var swap = colour.R;
                    colour = Color.FromArgb(255, colour.B, colour.G, swap);
                }
            }
            else
            {
                // Reached only when the component has no render materials; a null result keeps the
                // colour white.
                double[] mProps = (double[])modelComponent.GetMaterialPropertyValues2((int)swInConfigurationOpts_e.swThisConfiguration, null);
                if (mProps != null)
                {
                    byte alpha, red, green, blue;

                    // Values are fractions from 0 to 1, and -1 is treated as no value, mapping to
                    // full intensity or full opacity. Index 7 is transparency, so alpha is its
                    // complement: 0.25 gives (byte)(255 × 0.75) = 191. For red, 0.5 gives
                    // (byte)127.5 = 127.
                    if (mProps[7] != -1.0) alpha = (byte)(255.0 * (1.0 - mProps[7])); else alpha = 255;

                    if (mProps[0] == -1.0) red = 255; else red = (byte)(255.0 * mProps[0]);
                    if (mProps[1] == -1.0) green = 255; else green = (byte)(255.0 * mProps[1]);
                    if (mProps[2] == -1.0) blue = 255; else blue = (byte)(255.0 * mProps[2]);

                    colour = Color.FromArgb(alpha, red, green, blue);
                }
            }

            ModelDoc2 doc = (ModelDoc2)modelComponent.GetModelDoc2();

            // Walks the top-level features with GetNextFeature; cut-list folders are looked for
            // among each feature's sub-features, not at top level.
            Feature feature = (Feature)doc.FirstFeature();
            Feature subfeature = null;
            BodyFolder bodyFolder = null;
            BodyFolder cutListBodyFolder = null;

            // Collects this part's entities and becomes the part's node in the model's assembly
            // tree.
            Assembly localparentAssembly = new Assembly(model);

            // The entities made from the body folder, by their body's persist reference. A
            // cut-list folder lists those bodies again and puts its properties on these entities.
            var bodyEntities = new Dictionary<string, Entity>();

            // For each feature
            while (feature != null)
            {
                // Taken before the type check so the sub-features of every feature are scanned,
                // whatever its type.
                subfeature = feature.GetFirstSubFeature();

                // Get each body seperately instead of get bodies from part document
                if (feature.GetTypeName2() == "SolidBodyFolder")
                {
                    bodyFolder = feature.GetSpecificFeature2();
                    if (bodyFolder != null)
                    {
                        object[] bodies = bodyFolder.GetBodies();
                        if (bodies != null)
                        {
                            // Each body is faceted on its own so it gets its own Entity and can
                            // later be matched to a cut list.
                            foreach (IBody2 body in bodies.Cast<IBody2>().ToArray())
                            {
                                string materialId = body.GetMaterialIdName2();

                                // Coordinates come out in mm in the part's own space; placement in
                                // the assembly comes from the transform given to the Entity.
                                FacetedSolid solid = CreateFacetedFromIFace2TessTris(new IBody2[1] { body });

                                Body struWalkerBody = new Body(model, solid);
                                Entity walkerModelEntity = new Entity(model, struWalkerBody, transform, colour);

                                localparentAssembly.AddEntity(walkerModelEntity);
                                // The entity is added both to the part's Assembly and to the
                                // model's flat entity list.
                                model.AddEntity(walkerModelEntity);
                                // Persist references are byte arrays, which a Dictionary would
                                // compare by reference, so their Base64 text is used as the key;
                                // equal bytes give equal keys.
                                bodyEntities[Convert.ToBase64String(_modelDocExt.GetPersistReference3(body))] = walkerModelEntity;
                            }
                        }
                    }
                }

                // For each sub feature
                while (subfeature != null)
                {
                    // cutListBodyFolder is reset after each use, so only a sub-feature that is
                    // itself a cut-list folder passes the check below; the others go straight to
                    // the next sub-feature.
                    if (subfeature.GetTypeName2() == "CutListFolder")
                        cutListBodyFolder = subfeature.GetSpecificFeature2();

                    if (cutListBodyFolder != null)
                    {
                        var customPropertyManager = subfeature.CustomPropertyManager;
                        // When the manager is missing or the folder has no properties,
                        // propertyNames is null or empty and the folder's bodies still get
                        // entities, just without cut-list attributes.
                        dynamic propertyNames = customPropertyManager?.GetNames();
                        string rawValue, resolvedValue;
                        var cutListProperties = new Dictionary<string, string>();
                        if (propertyNames != null && propertyNames.Length > 0)
                        {
                            foreach (string name in propertyNames)
                            {
                                customPropertyManager.Get2(name, out rawValue, out resolvedValue);
                                // Cut-list values are always stored as strings; a definition is
                                // added only for a new name, so a definition made earlier with
                                // another type for the same name is kept.
                                if (model.GetAttributeDefinition(name) == null)
                                {
                                    model.AddAttributeDefinition(name, typeof(string));
                                }
                                // Resolved values are kept, so expressions and linked values
                                // arrive as their evaluated text.
                                cutListProperties.Add(name, resolvedValue);
                            }
                        }

                        // The same body can appear in the solid body folder and in a cut-list
                        // folder, and both paths share bodyEntities.
                        object[] bodies = cutListBodyFolder.GetBodies();
                        if (bodies != null)
                        {
                            foreach (IBody2 body in bodies.Cast<IBody2>().ToArray())
                            {
                                string materialId = body.GetMaterialIdName2();

                                // The key is built the same way as in the body-folder loop, so a
                                // body listed in both folders ends up as one Entity carrying the
                                // cut-list attributes, not two.
                                byte[] persistReference = _modelDocExt.GetPersistReference3(body);

                                // A body that the body folder gave already keeps its entity.
                                if (!bodyEntities.TryGetValue(Convert.ToBase64String(persistReference), out Entity walkerModelEntity))
                                {
                                    // Only bodies that no body folder gave earlier get new
                                    // geometry here, with the same colour and transform.
                                    FacetedSolid solid = CreateFacetedFromIFace2TessTris(new IBody2[1] { body });

                                    Body struWalkerBody = new Body(model, solid);
                                    walkerModelEntity = new Entity(model, struWalkerBody, transform, colour);

                                    localparentAssembly.AddEntity(walkerModelEntity);
                                    model.AddEntity(walkerModelEntity);
                                }
                                // Every body in the folder receives all of the folder's
                                // properties; if another cut list holds the same body,
                                // SetAttribute is called again for each shared name.
                                foreach (var property in cutListProperties)
                                {
                                    walkerModelEntity.SetAttribute(property.Key, property.Value);
                                }
                            }
                        }
                        cutListBodyFolder = null;
                    }

                    subfeature = subfeature.GetNextSubFeature();
                }
                feature = feature.GetNextFeature();
            }

            // If this part is part of a larger assembly then set the parent assembly
            if (parentAssembly != null)
                localparentAssembly.ParentAssembly = parentAssembly;

            // Part properties go onto the part's Assembly, not onto each Entity, so entities carry
            // only cut-list attributes.
            SetAttributesOnAssembly(modelComponent.GetModelDoc2(), model, localparentAssembly);

            // Add the complete assembly to the walker model
            model.AddAssembly(localparentAssembly);
        }

        /// <summary>
        /// The document is built before the file name is asked for, so cancelling the dialog
        /// discards the conversion; only OK writes a file, in binary format.
        /// </summary>
        public void Export(IModelDoc2 solidworksModel)
        {
            var document = CreateDocument(solidworksModel);

            using (var saveFileDialog = new SaveFileDialog())
            {
                // The filter lists only .bswx files, under the caption taken from
                // StruCadSystemStrings.
                saveFileDialog.Filter = $"{AC.Shared.StruCad.StruCadSystemStrings.StruWalkerFileCaption} (*.bswx)|*.bswx";
                if (saveFileDialog.ShowDialog() == DialogResult.OK)
                {
                    document.SerializeToFile(saveFileDialog.FileName, StruWalkerDocument.FileFormat.Binary, new AdditionalSerialisedData());
                }
            }
        }

        /// <summary>
        /// Reads properties the same way as SetAttributesOnAssembly, but writes the values onto an
        /// Entity.
        /// </summary>
        private void SetAttributesOnEntity(IModelDoc2 solidworksModel, StruWalkerModel model, Entity entity)
        {
            var customPropGeneral = solidworksModel.Extension.CustomPropertyManager[string.Empty];
            int attrGeneralCount = customPropGeneral.Count;
            object[] attrGeneralNames = (object[])customPropGeneral.GetNames();

            var customPropSpecific = ((IConfiguration)solidworksModel.GetActiveConfiguration()).CustomPropertyManager;
            int attrSpecificCount = customPropSpecific.Count;
            object[] attrSpecificNames = (object[])customPropSpecific.GetNames();

            string rawValue = null;
            string resolvedValue = null;

            for (int i = 0; i < attrGeneralCount; i++)
            {
                var attrGeneralName = attrGeneralNames[i].ToString();
                customPropGeneral.Get4(attrGeneralName, false, out rawValue, out resolvedValue);

                swCustomInfoType_e dataType = (swCustomInfoType_e)customPropGeneral.GetType2(attrGeneralName);
                AddAttributeDefinition(model, attrGeneralName, dataType);
                
                // Quantity must always be a string
                if (attrGeneralName == "QTE")
                    entity.SetAttribute(attrGeneralName, resolvedValue);
                else
                    entity.SetAttribute(attrGeneralName, CastRetrievedValue(dataType, resolvedValue));
            }

            for (int i = 0; i < attrSpecificCount; i++)
            {
                var attrSpecificName = attrSpecificNames[i].ToString();
                customPropSpecific.Get4(attrSpecificName, false, out rawValue, out resolvedValue);

                swCustomInfoType_e dataType = (swCustomInfoType_e)customPropSpecific.GetType2(attrSpecificName);
                AddAttributeDefinition(model, attrSpecificName, dataType);

                // Quantity must always be a string
                if (attrSpecificName == "QTE")
                    entity.SetAttribute(attrSpecificName, resolvedValue);
                else
                    entity.SetAttribute(attrSpecificName, CastRetrievedValue(dataType, resolvedValue));
            }
        }

        /// <summary>
        /// Copies custom properties onto the assembly in two passes: first the document-wide
        /// properties, then those of the active configuration. A name present in both is set twice,
        /// with the configuration value set last, while its attribute definition keeps the type met
        /// first. QTE is stored as its resolved text in both passes.
        /// </summary>
        private void SetAttributesOnAssembly(IModelDoc2 solidworksModel, StruWalkerModel model, Assembly assembly)
        {
            // An empty configuration name selects the document-level property manager.
            var customPropGeneral = solidworksModel.Extension.CustomPropertyManager[string.Empty];
            int attrGeneralCount = customPropGeneral.Count;
            object[] attrGeneralNames = (object[])customPropGeneral.GetNames();

            var customPropSpecific = ((IConfiguration)solidworksModel.GetActiveConfiguration()).CustomPropertyManager;
            int attrSpecificCount = customPropSpecific.Count;
            object[] attrSpecificNames = (object[])customPropSpecific.GetNames();

            string rawValue = null;
            string resolvedValue = null;

            for (int i = 0; i < attrGeneralCount; i++)
            {
                var attrGeneralName = attrGeneralNames[i].ToString();
                // The false argument asks for an evaluation that does not use cached values; only
                // the resolved value is used, and rawValue holds the unevaluated text.
                customPropGeneral.Get4(attrGeneralName, false, out rawValue, out resolvedValue);

                swCustomInfoType_e dataType = (swCustomInfoType_e)customPropGeneral.GetType2(attrGeneralName);
                // The definition is registered before the value is set, and CastRetrievedValue
                // converts the value to the same type the definition uses.
                AddAttributeDefinition(model, attrGeneralName, dataType);

                // Quantity must always be a string
                if (attrGeneralName == "QTE")
                    assembly.SetAttribute(attrGeneralName, resolvedValue);
                else
                    assembly.SetAttribute(attrGeneralName, CastRetrievedValue(dataType, resolvedValue));
            }

            for (int i = 0; i < attrSpecificCount; i++)
            {
                var attrSpecificName = attrSpecificNames[i].ToString();
                customPropSpecific.Get4(attrSpecificName, false, out rawValue, out resolvedValue);

                swCustomInfoType_e dataType = (swCustomInfoType_e)customPropSpecific.GetType2(attrSpecificName);
                AddAttributeDefinition(model, attrSpecificName, dataType);

                // Quantity must always be a string
                if (attrSpecificName == "QTE")
                    assembly.SetAttribute(attrSpecificName, resolvedValue);
                else
                    assembly.SetAttribute(attrSpecificName, CastRetrievedValue(dataType, resolvedValue));
            }
        }

        /// <summary>
        /// Registers a model attribute type for a SolidWorks property type, once per name: an
        /// existing definition is never replaced, so the first call for a name fixes its type.
        /// Dates map to DateTime, doubles to float, numbers to int, yes/no to bool and everything
        /// else to string, and QTE is always string. These types must stay in step with
        /// CastRetrievedValue.
        /// </summary>
        private void AddAttributeDefinition(StruWalkerModel model, string name, swCustomInfoType_e dataType)
        {
            // A null model or an empty name is ignored without any error.
            if (model == null || string.IsNullOrEmpty(name)) return;

            // If the attribute definition already exists then return
            if (model.GetAttributeDefinition(name) != null) return;

            Type attributeType = null;
            // QTE is checked before the type switch so it stays text even when SolidWorks types it
            // as a number.
            if (name == "QTE")
            {
                attributeType = typeof(string);
                model.AddAttributeDefinition(name, attributeType);
                return;
            }


            switch (dataType)
            {
                case swCustomInfoType_e.swCustomInfoDate:
                    attributeType = typeof(DateTime);
                    break;
                case swCustomInfoType_e.swCustomInfoDouble:
                    attributeType = typeof(float);
                    break;
                case swCustomInfoType_e.swCustomInfoNumber:
                    attributeType = typeof(int);
                    break;
                case swCustomInfoType_e.swCustomInfoYesOrNo:
                    attributeType = typeof(bool);
                    break;

                default:
                    attributeType = typeof(string);
                    break;
            }

            model.AddAttributeDefinition(name, attributeType);
        }

        /// <summary>
        /// Converts a resolved property string to the CLR type that AddAttributeDefinition picks
        /// for the same SolidWorks type; parses that fail give default values instead of errors.
        /// </summary>
        private object CastRetrievedValue(swCustomInfoType_e dataType, string value)
        {
            switch (dataType)
            {
                case swCustomInfoType_e.swCustomInfoDate:
                    // TryParse uses the current culture; text it cannot read leaves result at
                    // DateTime.MinValue, which is returned.
                    DateTime.TryParse(value, out DateTime result);

                    return result;

                case swCustomInfoType_e.swCustomInfoDouble:
                    // Text that the current culture cannot read, such as "2.5" where the decimal
                    // separator is a comma, is read with the invariant culture. Empty or
                    // non-numeric text gives 0 instead of an error.
                    if (!double.TryParse(value, out double number))
                        double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out number);
                    // The double is narrowed to float to match the float attribute definition, so
                    // digits beyond float precision are lost.
                    return (float)number;

                case swCustomInfoType_e.swCustomInfoNumber:
                    // Example: "12" returns 12 directly, without the double fallback.
                    if (Int32.TryParse(value, out var result1))
                        return result1;

                    // Text such as "3.7" fails the integer parse, and the double fallback
                    // truncates it to 3. Empty or non-numeric text gives 0.
                    if (!double.TryParse(value, out double fallback))
                        double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out fallback);
                    return (Int32)fallback;

                case swCustomInfoType_e.swCustomInfoYesOrNo:
                    // Only the exact text Yes gives true; "yes", "No", empty text or null all give
                    // false.
                    return value == "Yes";

                default:
                    // Text and any type not listed above are returned unchanged, and that value
                    // may be null.
                    return value;
            }
        }

        /// <summary>
        /// Maps a SolidWorks surface to the geometry library's surface: planes from PlaneParams,
        /// and cylinders and cones from their parameter arrays, both as Cone. Any other surface
        /// type gives null, and the calling face is then dropped.
        /// </summary>
        private Surface CreateSurfaceFromISurface(ISurface solidworksSurface)
        {
            switch (solidworksSurface.Identity())
            {
                case (int)swSurfaceTypes_e.PLANE_TYPE:
                    {
                        // PlaneParams lists the normal first and a point on the plane after it,
                        // while the Plane constructor takes the point first.
                        double[] p = (double[])solidworksSurface.PlaneParams;
                        var normalVector = new Vector3(p[0], p[1], p[2]);
                        return new Plane(new Vector3(p[3], p[4], p[5]), normalVector);
                    }
                case (int)swSurfaceTypes_e.CYLINDER_TYPE:
                    {
                        // CylinderParams gives the origin (0 to 2), axis direction (3 to 5) and
                        // radius (6).
                        double[] p = (double[])solidworksSurface.CylinderParams;

                        var origin = new Vector3(p[0], p[1], p[2]);
                        var axis = new Vector3(p[3], p[4], p[5]);

                        return new Cone(origin, axis, p[6], 90.0);
                    }
                case (int)swSurfaceTypes_e.CONE_TYPE:
                    {
                        // Elements 0 to 6 follow the cylinder layout, and element 7, the cone's
                        // half-angle, takes the place the cylinder fills with 90.0.
                        double[] p = (double[])solidworksSurface.ConeParams;

                        var origin = new Vector3(p[0], p[1], p[2]);
                        var axis = new Vector3(p[3], p[4], p[5]);

                        return new Cone(origin, axis, p[6], p[7]);
                    }
            }

            return null;
        }

        /// <summary>
        /// Builds one Edge with its curve and two shared vertices. Circles become Arcs, ellipses
        /// become Ellipses and lines get a null curve, making a straight edge between the vertices;
        /// any other curve type returns null, and the caller then leaves the edge out of its loop.
        /// vertexMap is shared across the body so edges meeting at a point use one Vertex.
        /// </summary>
        private Edge CreateEdgeFromIEdge(IEdge solidworksEdge, ref Dictionary<Vector3, Vertex> vertexMap)
        {
            // Retrieve the underlying curve of the edge
            Curve modelCurve = null;
            ICurve edgeCurve = solidworksEdge.GetCurve();
            switch (edgeCurve.Identity())
            {
                case (int)swCurveTypes_e.ELLIPSE_TYPE:
                    {
                        double[] edgeCurveParams = (double[])edgeCurve.GetEllipseParams();

                        var centre = new Vector3(edgeCurveParams[0], edgeCurveParams[1], edgeCurveParams[2]);
                        var normal = new Vector3(edgeCurveParams[4], edgeCurveParams[5], edgeCurveParams[6]);
                        var major = new Vector3(edgeCurveParams[8], edgeCurveParams[9], edgeCurveParams[10]);

                        modelCurve = new Ellipse(centre, normal, edgeCurveParams[3], major, edgeCurveParams[7]);
                        break;
                    }

                case (int)swCurveTypes_e.CIRCLE_TYPE:
                    {
                        // CircleParams gives the centre (0 to 2), axis (3 to 5) and radius (6).
                        double[] edgeCurveParams = (double[])edgeCurve.CircleParams;

                        var centre = new Vector3(edgeCurveParams[0], edgeCurveParams[1], edgeCurveParams[2]);
                        var normal = new Vector3(edgeCurveParams[3], edgeCurveParams[4], edgeCurveParams[5]);

                        modelCurve = new Arc(centre, normal, edgeCurveParams[6]);
                        break;
                    }

                case (int)swCurveTypes_e.LINE_TYPE:
                    {
                        modelCurve = null;
                        break;
                    }

                // Spiral and other curve types not currently handled
                default:
                    return null;
            }

            // Both points stay at the origin when a closed edge has a null curve, that is, a line
            // without distinct vertices.
            Vector3 startPoint = Vector3.Zero;
            Vector3 endPoint = Vector3.Zero;
            // A closed edge, such as a full circle, has one vertex used at both ends or no
            // vertices at all; a point on the curve then serves as both start and end.
            if (solidworksEdge.GetStartVertex() == solidworksEdge.GetEndVertex() || solidworksEdge.GetStartVertex() == null || solidworksEdge.GetEndVertex() == null)
            {
                // If we are a 1 edge loop then we need to set the end point depending on the edge type
                if (modelCurve is Arc)
                {
                    var modelArc = (Arc)modelCurve;
                    // The start point is taken from the centre along a direction perpendicular to
                    // the circle's normal, and the end point is set to that same point.
                    Vector3 anyPerpendicular = modelArc.Normal.GetAnyPerpendicular();

                    startPoint = modelArc.Centre + anyPerpendicular * modelArc.Radius;

                    endPoint = startPoint;
                }
                else if (modelCurve is Ellipse)
                {
                    var modelEllipse = (Ellipse)modelCurve;
                    startPoint = modelEllipse.Centre + modelEllipse.MajorAxisDirection * modelEllipse.MajorAxisRadius;

                    endPoint = startPoint;
                }
            }
            else
            {
                double[] startCoord = (double[])solidworksEdge.GetStartVertex().GetPoint();
                startPoint = new Vector3(startCoord);

                double[] endCoord = (double[])solidworksEdge.GetEndVertex().GetPoint();
                endPoint = new Vector3(endCoord);
            }

            // Each point is looked up in vertexMap before a Vertex is created, so each location
            // yields one Vertex reused by every edge ending there; a closed edge finds its start
            // Vertex again for its end.
            Vertex firstVertex = null;
            if (vertexMap.ContainsKey(startPoint))
            {
                firstVertex = vertexMap[startPoint];
            }
            else
            {
                firstVertex = new Vertex(new Vector3(startPoint));
                vertexMap.Add(startPoint, firstVertex);
            }

            Vertex secondVertex;
            if (vertexMap.ContainsKey(endPoint))
            {
                secondVertex = vertexMap[endPoint];
            }
            else
            {
                secondVertex = new Vertex(new Vector3(endPoint));
                vertexMap.Add(endPoint, secondVertex);
            }

            return new Edge(firstVertex, secondVertex, modelCurve);
        }

        /// <summary>
        /// Rebuilds a body as a boundary-representation solid: each face's loops become coedge
        /// loops over shared edges and vertices, its surface is converted, and the faces form one
        /// shell in one lump. The result is scaled from metres to mm, and it is null unless every
        /// face was converted, since an unsupported surface or a face without usable loops leaves
        /// the face count short.
        /// </summary>
        private BrepSolid CreateBRepFromIBody2(IBody2 solidworksBody)
        {
            // edgeMap is keyed by the IEdge object, so when the same IEdge comes back from a
            // neighbouring face its Edge is reused; edges that could not be built are not stored
            // and are tried again each time.
            Dictionary<IEdge, Edge> edgeMap = new Dictionary<IEdge, Edge>();
            // Vertices are matched through Vector3Comparer(0.001) while coordinates are still in
            // metres.
            var vertexMap = new Dictionary<Vector3, Vertex>(new Vector3Comparer(0.001));

            List<Edge> model_edges = new List<Edge>();
            List<Face> model_faces = new List<Face>();

            // For each face
            object[] faces = solidworksBody.GetFaces();
            foreach (IFace2 face in faces)
            {
                var model_loops = new List<Loop>();

                var swLoopEnum = face.EnumLoops();
                int numLoops = 0;
                Loop2 swLoop = null;
                // Next fetches one loop at a time and sets numLoops to the number fetched; 0 ends
                // the walk.
                swLoopEnum.Next(1, out swLoop, ref numLoops);
                while (numLoops > 0)
                {
                    // For each coedge
                    var model_coedges = new List<Coedge>();
                    object[] coedges = (object[])swLoop.GetCoEdges();
                    foreach (CoEdge swCoedge in coedges)
                    {
                        // Retrieve the loop edge's underlying edge
                        Edge model_edge = null;
                        IEdge swEdge = swCoedge.GetEdge();
                        if (edgeMap.ContainsKey(swEdge))
                            model_edge = edgeMap[swEdge];
                        else
                        {
                            model_edge = CreateEdgeFromIEdge(swEdge, ref vertexMap);
                            if (model_edge != null)
                                edgeMap.Add(swEdge, model_edge);
                        }

                        bool edgeDir = swEdge.EdgeInFaceSense(face);

                        // A coedge is Positive only when its own sense and the edge's sense in
                        // this face are both true; if either is false it is Negative. Coedges
                        // whose edge is null are skipped.
                        if (model_edge != null)
                            model_coedges.Add(new Coedge(null, model_edge, swCoedge.GetSense() & edgeDir ? Coedge.Direction.Positive : Coedge.Direction.Negative));
                    }

                    if (model_coedges.Count > 0)
                    {
                        // The outer loop is inserted at index 0 so each Face lists its boundary
                        // first and its holes after it.
                        if (swLoop.IsOuter())
                            model_loops.Insert(0, new Loop(model_coedges.ToArray()));
                        else
                            model_loops.Add(new Loop(model_coedges.ToArray()));
                    }

                    swLoopEnum.Next(1, out swLoop, ref numLoops);
                }

                // Retrieve the face's underlying surface
                ISurface face_surface = (ISurface)face.GetSurface();
                Surface model_surface = CreateSurfaceFromISurface(face_surface);

                if (model_surface != null && model_loops.Count > 0)
                {
                    // Reverse acts on a surface object made for this face alone, so no other face
                    // is affected.
                    if (face.FaceInSurfaceSense())
                        model_surface.Reverse();

                    model_faces.Add(new Face(model_surface, model_loops.ToArray()));
                }
            }

            // Example: a body of 6 faces where one is a torus gives 5 converted faces, so null is
            // returned rather than an open shell.
            if (model_faces.Count > 0 && model_faces.Count == faces.Count())
            {
                var shell = new Shell(model_faces.ToArray());
                var brep = new BrepSolid(new Lump(new Shell[] { shell }));

                // Scaling happens after the shell is built, so the vertex matching above worked on
                // metre values.
                brep.Transform(Matrix4.ScaleMatrix(1000.0)); // metres to mm

                return brep;
            }
            return null;
        }

        /// <summary>
        /// Facets several bodies into one FacetedSolid through the SolidWorks tessellation object,
        /// building each facet as a polygon from its fins. Vertices are scaled from metres to mm
        /// and are not shared between facets.
        /// </summary>
        private FacetedSolid CreateFacetedFromIBody2(IBody2[] solidworksBodies)
        {
            var vertexArray = new List<Vector3>();
            var facetArray = new List<List<int>>();

            // For each body
            foreach (var solidworksBody in solidworksBodies)
                // For each face
                foreach (IFace2 f in ((IEnumerable)solidworksBody.GetFaces()).Cast<IFace2>().ToArray())
                {
                    // The face-facet map and quality options are set before Tessellate is called,
                    // since they shape the tessellation it computes and GetFaceFacets relies on
                    // the face-facet map.
                    ITessellation tessellation = solidworksBody.GetTessellation(null) as ITessellation;

                    if (tessellation != null)
                    {
                        tessellation.NeedFaceFacetMap = true;
                        tessellation.ImprovedQuality = true;
                        tessellation.MatchType = 2;

                        if (tessellation.Tessellate())
                        {
                            var facets = (Array)tessellation.GetFaceFacets(f);

                            foreach (int facetIndex in facets)
                            {
                                var facet = new List<int>();

                                var fins = (Array)tessellation.GetFacetFins(facetIndex);

                                // Each fin adds its start point unless it equals the previous
                                // point, and its end point unless it closes the polygon on the
                                // facet's first point. For a triangle with fins (a,b), (b,c),
                                // (c,a): the first fin adds a and b, the second skips b and adds
                                // c, the third skips both, giving [a, b, c].
                                foreach (int finIndex in fins)
                                {
                                    if (fins.Length > 3)
                                        Debugger.Break();

                                    var finVertices = (Array)tessellation.GetFinVertices(finIndex);

                                    double[] vertex0 = (double[])tessellation.GetVertexPoint((int)finVertices.GetValue(0));
                                    double[] vertex1 = (double[])tessellation.GetVertexPoint((int)finVertices.GetValue(1));

                                    if (finVertices.Length > 2)
                                        Debugger.Break();

                                    var xyz = Matrix4.ScaleMatrix(1000.0) * new Vector3(vertex0);
                                    if (vertexArray.Count == 0 || facet.Count == 0 || vertexArray.Last() != xyz)
                                    {
                                        vertexArray.Add(xyz);
                                        facet.Add(vertexArray.Count - 1);
                                    }

                                    var xyz2 = Matrix4.ScaleMatrix(1000.0) * new Vector3(vertex1);
                                    if (vertexArray[facet.First()] != xyz2)
                                    {
                                        vertexArray.Add(xyz2);
                                        facet.Add(vertexArray.Count - 1);
                                    }
                                }
                                facetArray.Add(facet);
                            }
                        }
                    }
                }

            return new FacetedSolid(vertexArray, facetArray);
        }


        /// <summary>
        /// Facets bodies from each face's tessellation triangles; this is the routine
        /// CreateEntityFromPartBrokenDown uses for every exported body. Each triangle gets three
        /// new vertices, so no vertex is shared, and coordinates are scaled from metres to mm.
        /// </summary>
        private FacetedSolid CreateFacetedFromIFace2TessTris(IBody2[] solidworksBodies)
        {
            var vertexArray = new List<Vector3>();
            var facetArray = new List<List<int>>();

            // For each body
            foreach (var solidworksBody in solidworksBodies)
            {
                _modelDocExt.GetPersistReference3(solidworksBody);
                // For each face
                foreach (IFace2 f in ((IEnumerable)solidworksBody.GetFaces()).Cast<IFace2>().ToArray())
                {
                    // GetTessTriangles gives a flat array of 9 doubles per triangle, three xyz
                    // corners in turn; a face with no tessellation returns DBNull and adds
                    // nothing. Example: 18 values give vertices 0 to 5 and facets [0,1,2] and
                    // [3,4,5], offset by any vertices already added.
                    dynamic triangles = f.GetTessTriangles(true);

                    if (!(triangles is DBNull))
                    {
                        for (int i = 0; i < triangles.Length;)
                        {
                            var facet = new List<int>();

                            vertexArray.Add(Matrix4.ScaleMatrix(1000) * new Vector3((double)triangles[i + 0], (double)triangles[i + 1], (double)triangles[i + 2]));
                            facet.Add(vertexArray.Count - 1);

                            vertexArray.Add(Matrix4.ScaleMatrix(1000) * new Vector3((double)triangles[i + 3], (double)triangles[i + 4], (double)triangles[i + 5]));
                            facet.Add(vertexArray.Count - 1);

                            vertexArray.Add(Matrix4.ScaleMatrix(1000) * new Vector3((double)triangles[i + 6], (double)triangles[i + 7], (double)triangles[i + 8]));
                            facet.Add(vertexArray.Count - 1);

                            facetArray.Add(facet);

                            i = i + 9;
                        }
                    }
                }
            }

            // An empty body list, or faces without triangles, give a FacetedSolid with no vertices
            // or facets.
            return new FacetedSolid(vertexArray, facetArray);
        }
    }
}
