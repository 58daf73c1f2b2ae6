// Stand-in for the CAD program's document file: an XML file with the host's objects, materials, views, lights and the plug-in's own data.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Rhino;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.PlugIns;
using Rhino.Render;
using Rhino.Render.Fields;

namespace RhinoHost
{
    /// <summary>
    /// Saves and loads the document as one XML file, unlike Rhino's binary .3dm format. The file
    /// holds materials, render materials, the first layer, objects, views, the sun, render settings
    /// and the plug-in's data as Base64 bytes.
    /// </summary>
    static class DocumentFile
    {
        static string F(double d) { return d.ToString("R", CultureInfo.InvariantCulture); }
        static string Fs(params double[] d) { return string.Join(" ", d.Select(F)); }
        static double[] Ds(XAttribute a) { return ((string)a).Split((char[])null, StringSplitOptions.RemoveEmptyEntries).Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToArray(); }
        static string P(Point3d p) { return Fs(p.X, p.Y, p.Z); }
        static string V(Vector3d v) { return Fs(v.X, v.Y, v.Z); }
        static Point3d P(XAttribute a) { double[] d = Ds(a); return new Point3d(d[0], d[1], d[2]); }
        static Vector3d V(XAttribute a) { double[] d = Ds(a); return new Vector3d(d[0], d[1], d[2]); }

        /// <summary>Closes the document and starts an empty one.</summary>
        internal static RhinoDoc New()
        {
            if (RhinoDoc.ActiveDoc != null)
                RhinoDoc.ActiveDoc.OnCloseDocument();
            RhinoDoc doc = new RhinoDoc();
            RhinoDoc.ActiveDoc = doc;
            doc.OnNewDocument();
            return doc;
        }

        /// <summary>
        /// Rhino asks a plug-in for its document data through ShouldCallWriteDocument and
        /// WriteDocument with a BinaryArchiveWriter. This stub takes a byte array from plugin.Write
        /// instead and leaves the data out when that returns null.
        /// </summary>
        internal static void Save(string fileName, PlugIn plugin)
        {
            RhinoDoc doc = RhinoDoc.ActiveDoc;
            XElement root = new XElement("document", new XAttribute("units", doc.ModelUnitSystem));
            foreach (Material m in doc.Materials)
                root.Add(new XElement("material", new XAttribute("id", m.Id), new XAttribute("name", m.Name),
                    new XAttribute("diffuse", m.DiffuseColor.ToArgb()), new XAttribute("emission", m.EmissionColor.ToArgb()),
                    new XAttribute("transparency", F(m.Transparency)), new XAttribute("reflectivity", F(m.Reflectivity)), new XAttribute("shine", F(m.Shine))));
            foreach (RenderMaterial rm in doc.RenderMaterials)
            {
                XElement e = new XElement("rendermaterial", new XAttribute("type", rm.GetType().FullName), new XAttribute("id", rm.Id), new XAttribute("name", rm.Name));
                foreach (KeyValuePair<string, StringField> field in rm.Fields.m_Fields)
                    e.Add(new XElement("field", new XAttribute("key", field.Key), field.Value.Value ?? ""));
                root.Add(e);
            }
            // Only layer 0 is written and restored here, whereas a .3dm file keeps every layer of
            // the document.
            Layer layer = doc.Layers[0];
            root.Add(new XElement("layer", new XAttribute("materialindex", layer.RenderMaterialIndex),
                new XAttribute("rendermaterial", layer.RenderMaterial != null ? layer.RenderMaterial.Id : Guid.Empty)));
            foreach (RhinoObject o in doc.Objects)
                root.Add(WriteObject(o));
            foreach (RhinoView view in doc.Views.m_Views)
            {
                RhinoViewport vp = view.ActiveViewport;
                root.Add(new XElement("view", new XAttribute("name", vp.Name), new XAttribute("active", view == doc.Views.ActiveView),
                    new XAttribute("location", P(vp.CameraLocation)), new XAttribute("target", P(vp.CameraTarget)),
                    new XAttribute("lens", F(vp.Camera35mmLensLength)), new XAttribute("perspective", vp.IsPerspectiveProjection)));
            }
            root.Add(new XElement("sun", new XAttribute("enabled", doc.Lights.Sun.Enabled), new XAttribute("vector", V(doc.Lights.Sun.Vector))));
            root.Add(new XElement("rendersettings", new XAttribute("viewportsize", doc.RenderSettings.UseViewportSize),
                new XAttribute("width", doc.RenderSettings.ImageSize.Width), new XAttribute("height", doc.RenderSettings.ImageSize.Height)));
            byte[] data = plugin != null ? plugin.Write(doc) : null;
            if (data != null)
                root.Add(new XElement("plugin", new XAttribute("type", plugin.GetType().FullName), Convert.ToBase64String(data)));
            root.Save(fileName);
            doc.m_Path = fileName;
        }

        static XElement WriteObject(RhinoObject o)
        {
            XElement e = new XElement("object", new XAttribute("id", o.Id), new XAttribute("name", o.Attributes.Name ?? ""),
                new XAttribute("materialsource", o.Attributes.MaterialSource), new XAttribute("materialindex", o.Attributes.m_MaterialIndex),
                new XAttribute("rendermaterial", o.RenderMaterial != null ? o.RenderMaterial.Id : Guid.Empty));
            foreach (string key in o.Geometry.UserStrings.AllKeys)
                e.Add(new XElement("userstring", new XAttribute("key", key), o.Geometry.UserStrings[key]));
            Mesh mesh = o.Geometry as Mesh;
            PlaneSurface surface = o.Geometry as PlaneSurface;
            Light light = o.Geometry as Light;
            InstanceObject instance = o as InstanceObject;
            // Geometry is written only for meshes, plane surfaces, lights and block instances;
            // other geometry keeps just its attributes and user strings. A .3dm file stores every
            // geometry type.
            if (mesh != null)
                e.Add(new XElement("mesh",
                    new XAttribute("v", string.Join(" ", mesh.Vertices.Select(p => P((Point3d)p)))),
                    new XAttribute("n", string.Join(" ", mesh.Normals.Select(n => V((Vector3d)n)))),
                    new XAttribute("t", string.Join(" ", mesh.TextureCoordinates.Select(t => Fs(t.X, t.Y)))),
                    new XAttribute("f", string.Join(" ", mesh.Faces.m_List.Select(f => f.A + " " + f.B + " " + f.C + " " + f.D)))));
            else if (surface != null)
                e.Add(new XElement("planesurface", new XAttribute("origin", P(surface.m_Plane.Origin)), new XAttribute("x", V(surface.m_Plane.XAxis)),
                    new XAttribute("y", V(surface.m_Plane.YAxis)), new XAttribute("u", Fs(surface.m_U.T0, surface.m_U.T1)), new XAttribute("v", Fs(surface.m_V.T0, surface.m_V.T1))));
            else if (light != null)
                e.Add(new XElement("light", new XAttribute("kind", light.IsRectangularLight ? "rectangular" : light.IsDirectionalLight ? "directional" : "point"),
                    new XAttribute("location", P(light.Location)), new XAttribute("direction", V(light.Direction)), new XAttribute("length", V(light.Length)),
                    new XAttribute("width", V(light.Width)), new XAttribute("color", light.Diffuse.ToArgb()), new XAttribute("intensity", F(light.Intensity))));
            else if (instance != null)
            {
                Transform t = instance.InstanceXform;
                XElement block = new XElement("instance", new XAttribute("definition", instance.InstanceDefinition.Id), new XAttribute("definitionname", instance.InstanceDefinition.m_Name),
                    new XAttribute("xform", Fs(Enumerable.Range(0, 16).Select(i => t[i / 4, i % 4]).ToArray())));
                foreach (RhinoObject member in instance.InstanceDefinition.GetObjects())
                    block.Add(WriteObject(member));
                e.Add(block);
            }
            return e;
        }

        /// <summary>Open replaces the document; Import adds the file's objects and materials to it (the plug-in reads with ImportMode).</summary>
        internal static void Open(string fileName, PlugIn plugin, bool import)
        {
            XElement root = XElement.Load(fileName);
            RhinoDoc doc = import ? RhinoDoc.ActiveDoc : New();
            if (!import)
            {
                doc.m_Path = fileName;
                doc.ModelUnitSystem = (UnitSystem)Enum.Parse(typeof(UnitSystem), (string)root.Attribute("units"));
            }
            int materialBase = doc.Materials.Count;
            foreach (XElement e in root.Elements("material"))
            {
                Material m = new Material();
                if (!import)
                    m.Id = (Guid)e.Attribute("id");
                m.Name = (string)e.Attribute("name");
                m.DiffuseColor = Color.FromArgb((int)e.Attribute("diffuse"));
                m.EmissionColor = Color.FromArgb((int)e.Attribute("emission"));
                m.Transparency = (double)e.Attribute("transparency");
                m.Reflectivity = (double)e.Attribute("reflectivity");
                m.Shine = (double)e.Attribute("shine");
                doc.Materials.Add(m);
            }
            Dictionary<Guid, RenderMaterial> renderMaterials = new Dictionary<Guid, RenderMaterial>();
            foreach (XElement e in root.Elements("rendermaterial"))
            {
                Type type = RenderContent.s_Types.Keys.FirstOrDefault(t => t.FullName == (string)e.Attribute("type"));
                if (type == null)
                    continue;
                RenderMaterial rm = (RenderMaterial)RenderContent.Create(type, RenderContent.ShowContentChooserFlags.None, doc);
                if (!import)
                    rm.Id = (Guid)e.Attribute("id");
                rm.Name = (string)e.Attribute("name");
                foreach (XElement f in e.Elements("field"))
                {
                    if (rm.Fields.GetField((string)f.Attribute("key")) == null)
                        rm.Fields.Add((string)f.Attribute("key"), f.Value);
                    else
                        rm.Fields.m_Fields[(string)f.Attribute("key")].Value = f.Value;
                }
                renderMaterials[(Guid)e.Attribute("id")] = rm;
                RenderContent.AddPersistentRenderContent(rm);
            }
            XElement layer = root.Element("layer");
            if (!import && layer != null)
            {
                doc.Layers[0].RenderMaterialIndex = (int)layer.Attribute("materialindex");
                doc.Layers[0].RenderMaterial = renderMaterials.ContainsKey((Guid)layer.Attribute("rendermaterial")) ? renderMaterials[(Guid)layer.Attribute("rendermaterial")] : null;
            }
            Dictionary<Guid, InstanceDefinition> definitions = new Dictionary<Guid, InstanceDefinition>();
            foreach (XElement e in root.Elements("object"))
                doc.Objects.Add(ReadObject(doc, e, renderMaterials, definitions, materialBase, import));
            if (!import)
            {
                foreach (XElement e in root.Elements("view"))
                {
                    RhinoView view = doc.Views.m_Views.FirstOrDefault(v => v.ActiveViewport.Name == (string)e.Attribute("name"));
                    if (view == null)
                        continue;
                    view.ActiveViewport.Camera35mmLensLength = (double)e.Attribute("lens");
                    view.ActiveViewport.SetCamera(P(e.Attribute("location")), P(e.Attribute("target")), (bool)e.Attribute("perspective"));
                    if ((bool)e.Attribute("active"))
                        doc.Views.ActiveView = view;
                }
                XElement sun = root.Element("sun");
                doc.Lights.SetSun((bool)sun.Attribute("enabled"), V(sun.Attribute("vector")));
                XElement rs = root.Element("rendersettings");
                doc.RenderSettings.UseViewportSize = (bool)rs.Attribute("viewportsize");
                doc.RenderSettings.ImageSize = new Size((int)rs.Attribute("width"), (int)rs.Attribute("height"));
            }
            XElement data = root.Element("plugin");
            // On import the plug-in is read even when the file has no plugin element, and it then
            // gets an empty array. Rhino calls a plug-in's ReadDocument only for files that hold
            // that plug-in's data.
            if (plugin != null && (import || (data != null && (string)data.Attribute("type") == plugin.GetType().FullName)))
                plugin.Read(doc, data != null ? Convert.FromBase64String(data.Value) : new byte[0], import);
        }

        static RhinoObject ReadObject(RhinoDoc doc, XElement e, Dictionary<Guid, RenderMaterial> renderMaterials, Dictionary<Guid, InstanceDefinition> definitions, int materialBase, bool import)
        {
            ObjectAttributes attributes = new ObjectAttributes();
            attributes.Name = (string)e.Attribute("name");
            attributes.MaterialSource = (ObjectMaterialSource)Enum.Parse(typeof(ObjectMaterialSource), (string)e.Attribute("materialsource"));
            int materialIndex = (int)e.Attribute("materialindex");
            attributes.MaterialIndex = materialIndex >= 0 ? materialIndex + materialBase : -1;
            RhinoObject o;
            XElement g;
            if ((g = e.Element("mesh")) != null)
            {
                Mesh mesh = new Mesh();
                double[] v = Ds(g.Attribute("v")), n = Ds(g.Attribute("n")), t = Ds(g.Attribute("t")), f = Ds(g.Attribute("f"));
                for (int i = 0; i + 2 < v.Length; i += 3) mesh.Vertices.Add(new Point3d(v[i], v[i + 1], v[i + 2]));
                for (int i = 0; i + 2 < n.Length; i += 3) mesh.Normals.Add(new Vector3d(n[i], n[i + 1], n[i + 2]));
                for (int i = 0; i + 1 < t.Length; i += 2) mesh.TextureCoordinates.Add(t[i], t[i + 1]);
                for (int i = 0; i + 3 < f.Length; i += 4) mesh.Faces.Add((int)f[i], (int)f[i + 1], (int)f[i + 2], (int)f[i + 3]);
                o = new RhinoObject(doc, mesh, attributes);
            }
            else if ((g = e.Element("planesurface")) != null)
            {
                double[] u = Ds(g.Attribute("u")), v = Ds(g.Attribute("v"));
                o = new RhinoObject(doc, new PlaneSurface(new Plane(P(g.Attribute("origin")), V(g.Attribute("x")), V(g.Attribute("y"))), new Interval(u[0], u[1]), new Interval(v[0], v[1])), attributes);
            }
            else if ((g = e.Element("light")) != null)
            {
                Light light = new Light();
                string kind = (string)g.Attribute("kind");
                light.IsRectangularLight = kind == "rectangular";
                light.IsDirectionalLight = kind == "directional";
                light.IsPointLight = kind == "point";
                light.Location = P(g.Attribute("location"));
                light.Direction = V(g.Attribute("direction"));
                light.Length = V(g.Attribute("length"));
                light.Width = V(g.Attribute("width"));
                light.Diffuse = Color.FromArgb((int)g.Attribute("color"));
                light.Intensity = (double)g.Attribute("intensity");
                o = new LightObject(doc, light);
                o.Attributes = attributes;
            }
            else
            {
                g = e.Element("instance");
                Guid id = (Guid)g.Attribute("definition");
                InstanceDefinition definition;
                if (!definitions.TryGetValue(id, out definition))
                {
                    definition = new InstanceDefinition((string)g.Attribute("definitionname"));
                    if (!import)
                        definition.Id = id;
                    foreach (XElement member in g.Elements("object"))
                        definition.m_Objects.Add(ReadObject(doc, member, renderMaterials, definitions, materialBase, import));
                    definitions[id] = definition;
                }
                double[] m = Ds(g.Attribute("xform"));
                Transform xform = new Transform(0.0);
                for (int i = 0; i < 16; i++)
                    xform[i / 4, i % 4] = m[i];
                o = new InstanceObject(doc, definition, xform, attributes);
            }
            if (!import)
                o.Id = (Guid)e.Attribute("id");
            Guid rm = (Guid)e.Attribute("rendermaterial");
            if (renderMaterials.ContainsKey(rm))
                o.RenderMaterial = renderMaterials[rm];
            foreach (XElement s in e.Elements("userstring"))
                o.Geometry.SetUserString((string)s.Attribute("key"), s.Value);
            return o;
        }
    }
}
