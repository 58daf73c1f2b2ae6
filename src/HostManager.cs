/*
 * Connects the active Rhino document to an Octane node graph: it converts units and axes, turns
 * Rhino materials into Octane material nodes, switches the Octane render target when the Rhino
 * view changes, turns selected rectangular lights into emissive surfaces, and converts the
 * materials of every layer and object in bulk. The one piece of shared numeric state is the static
 * unit scale. SetSceneUnits writes it and ConvertAxis reads it, so units must be set before any
 * geometry is converted. The bulk material pass sends each layer and object through
 * ConvertMaterial and reuses any Octane render material that already has the target name, so
 * running the pass again does not create duplicates.
 */
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Render;
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.IO;
using System.Windows.Forms;
using System.Drawing;


namespace MelveRo.OctaneRender.RhinoPlugin
{
    /// <summary>
    /// Every member is static, so the fields below are shared by the whole process and not by each
    /// document.
    /// </summary>
    public class HostManager
    {
        // Unit scaling
        public static double m_UnitScale = 1.0;                           //meters per model unit
        /// <summary>
        /// RenderAnimation sets this back to false each time it starts from the first frame with
        /// the viewport open.
        /// </summary>
        public static bool m_AnimationCancelled = false;

        public const string m_HostName = "Rhinoceros";
        public const string m_PluginId = "PLORRHNO";
        public const string m_WrapperDll = "Octane2WrapperRhinoDemo.dll";
        public const Single m_TexturemapScaleFactor = 125;
        /// <summary>
        /// Because this is 1, the division in ConvertAxis leaves coordinates unchanged and only the
        /// unit scale affects the result.
        /// </summary>
        public const Single m_GeometryDownscaleFactor = 1;


        // checks have scene changed.
        public static bool HasCurrentDocumentChanged()
        {
            return false;
        }

        /// <summary>
        /// RhinoMath.UnitScale gives the factor from the given unit system to meters. For example,
        /// millimeters give 0.001 and meters give 1.0.
        /// </summary>
        public static void SetSceneUnits(UnitSystem unitSystem)
        {
            m_UnitScale = RhinoMath.UnitScale(unitSystem, UnitSystem.Meters);
        }

        /// <summary>
        /// Maps a Rhino point into the renderer's axes: x stays x, Rhino z becomes y, and Rhino y
        /// becomes negative z, with each value scaled to meters. The mapping is a rotation about x,
        /// not a mirror, so handedness is kept. For example, with millimeter units (scale 0.001),
        /// the point (1000, 2000, 3000) becomes (1, 3, -2).
        /// </summary>
        public static ApiVector ConvertAxis(double x, double y, double z)
        {
            // ApiVector is used as a value type here, so each field has to be assigned before it
            // is returned.
            ApiVector convertedAxis;
            // Each component is cast to float before scaling, so the arithmetic runs in single
            // precision.
            convertedAxis.x = (float)x / m_GeometryDownscaleFactor * (float)m_UnitScale;
            convertedAxis.y = (float)z / m_GeometryDownscaleFactor * (float)m_UnitScale;
            convertedAxis.z = -(float)y / m_GeometryDownscaleFactor * (float)m_UnitScale;

            return convertedAxis;
        }

        const double _feet_to_mm = 304.79999999999995;
        

        // MAIN -------------------------------------------------------------------------
        // Material conversion function 
        public static Node ConvertMaterial(Rhino.DocObjects.Material material)
        {
            IntPtr octaneMaterialNode;

            // The three emission channels are summed, divided by 255, multiplied by 100 and
            // truncated, giving a value from 0 to 300. For example, emission (255, 128, 0) gives
            // 383 / 255 * 100 = 150.19, which becomes 150.
            double emission_value = (int)((material.EmissionColor.R + material.EmissionColor.G + material.EmissionColor.B) / 255.0 * 100);

            foreach (var individualUserString in material.GetUserStrings())
            {
            }

            // Each texture path is looked up first in the document bitmap table with createFile
            // set to false. Any texture that is still unresolved is then searched for with
            // RhinoDoc.FindFile further down.
            Rhino.DocObjects.Tables.BitmapTable bitmapTable = RhinoDoc.ActiveDoc.Bitmaps;
            Rhino.DocObjects.Texture diffuseTexture = material.GetBitmapTexture();
            // This stays empty when no file is resolved. The branches below test for that to
            // choose between an image node and a plain colour.
            string diffuseTextureFilename = "";
            if (diffuseTexture != null && diffuseTexture.FileName != "" && diffuseTexture.Enabled)
            {
                bitmapTable.Find(diffuseTexture.FileName, false, out diffuseTextureFilename);
            } // if texturing

            Rhino.DocObjects.Texture bumpTexture = material.GetBumpTexture();
            string bumpTextureFilename = "";
            if (bumpTexture != null && bumpTexture.FileName != "" && bumpTexture.Enabled)
            {
                bitmapTable.Find(bumpTexture.FileName, false, out bumpTextureFilename);
            } // if bump texturing

            Rhino.DocObjects.Texture opacityTexture = material.GetTransparencyTexture();
            string opacityTextureFilename = "";
            if (opacityTexture != null && opacityTexture.FileName != "" && opacityTexture.Enabled)
            {
                bitmapTable.Find(opacityTexture.FileName, false, out opacityTextureFilename);
            } // if opacity texturing

            // The fallback runs only when the bitmap-table lookup left the name empty, so a path
            // found in the table is never overwritten.
            if (diffuseTexture != null && diffuseTexture.FileName != "" && diffuseTextureFilename == "")
                diffuseTextureFilename = RhinoDoc.ActiveDoc.FindFile(diffuseTexture.FileName);

            if (bumpTexture != null && bumpTexture.FileName != "" && bumpTextureFilename == "")
                bumpTextureFilename = RhinoDoc.ActiveDoc.FindFile(bumpTexture.FileName);

            if (opacityTexture != null && opacityTexture.FileName != "" && opacityTextureFilename == "")
                opacityTextureFilename = RhinoDoc.ActiveDoc.FindFile(opacityTexture.FileName);

            // Emission is tested first, so an emissive material becomes an emitter even if it is
            // also transparent or reflective. The threshold is compared on the same 0 to 300
            // scale.
            if (emission_value > UiManager.GetConfiguration().m_ConfigurationData.EmissionThreshold)
            {
                // The emitter is a diffuse material node. The light comes from an "emission" child
                // node attached below it.
                octaneMaterialNode = OctaneWrapper.CreateNode((int)OctaneNodeType.NODETYPE_MATERIAL_DIFFUSE); // Octane Emissive Mat

                IntPtr emission_opacity_node = OctaneWrapper.GetPinNodeByName(octaneMaterialNode, "opacity");
                // Opacity is stored as 1 minus the Rhino transparency, so a transparency of 0.25
                // gives an opacity of 0.75.
                OctaneWrapper.SetFloat4Param(emission_opacity_node, 0, new Float4((Single)(1.0 - material.Transparency), 0, 0, 0));//alpha

                // An emission child node is created under the material. Its "power" pin and an RGB
                // spectrum "efficiency or texture" child are then set.
                IntPtr emessionNodeInternal = OctaneWrapper.CreateInternalNode(octaneMaterialNode, "emission", 54);
                IntPtr emission_power_node = OctaneWrapper.GetPinNodeByName(emessionNodeInternal, "power");
                // Power is the emission value divided by 5000, so an emission value of 150 gives a
                // power of 0.03.
                OctaneWrapper.SetFloat4Param(emission_power_node, 0, new Float4((float)emission_value / 5000, 0, 0, 0));//alpha
                IntPtr efficiencyNodeInternal = OctaneWrapper.CreateInternalNode(emessionNodeInternal, "efficiency or texture", (int)OctaneNodeType.NODETYPE_TEXTURE_RGBSPECTRUM);

                // Each emission channel is scaled from 0–255 to 0–1 and passed through
                // Node.ConvertRgbToLinear before it is written to the efficiency node.
                Float4 emissionColor = Node.ConvertRgbToLinear(new Float4((float)material.EmissionColor.R / 255, (float)material.EmissionColor.G / 255,
                    (float)material.EmissionColor.B / 255, 0));
                OctaneWrapper.SetFloat4Param(efficiencyNodeInternal, 0, emissionColor);
            }
            else if ((int)(material.Transparency * 100) > UiManager.GetConfiguration().m_ConfigurationData.SpecularThreshold)
            {
                // The specular branch sets reflection, index and flags only. It attaches no
                // diffuse or bump texture and sets no scalar opacity, although the opacity texture
                // step after the branches still applies to it.
                octaneMaterialNode = OctaneWrapper.CreateNode((int)OctaneNodeType.NODETYPE_MATERIAL_SPECULAR); // Octane Specular

                IntPtr spec_color_node = OctaneWrapper.GetPinNodeByName(octaneMaterialNode, "reflection");
                // The reflectivity value is written to the first three channels of the reflection
                // pin, with the fourth set to 0.
                OctaneWrapper.SetFloat4Param(spec_color_node, 0, new Float4((Single)material.Reflectivity, (Single)material.Reflectivity, (Single)material.Reflectivity, 0));

                IntPtr spec_index_node = OctaneWrapper.GetPinNodeByName(octaneMaterialNode, "index");
                OctaneWrapper.SetFloat4Param(spec_index_node, 0, new Float4((Single)material.IndexOfRefraction, 0, 0, 0));

                IntPtr spec_smooth_node = OctaneWrapper.GetPinNodeByName(octaneMaterialNode, "smooth");
                // Int3(1, 0, 0) sets the first component to 1, which switches on the "smooth" pin.
                // The same value is used for "fake_shadows" below.
                OctaneWrapper.SetInt3Param(spec_smooth_node, 0, new Int3(1, 0, 0));

                IntPtr spec_fakeshadow_node = OctaneWrapper.GetPinNodeByName(octaneMaterialNode, "fake_shadows");
                OctaneWrapper.SetInt3Param(spec_fakeshadow_node, 0, new Int3(1, 0, 0));
            }
            else if (material.Reflectivity < UiManager.Configuration.GlossyDiffuseThreshold / 100.0 && (int)material.Shine < UiManager.GetConfiguration().m_ConfigurationData.GlossyDiffuseThreshold)
            {
                // Diffuse material
                octaneMaterialNode = OctaneWrapper.CreateNode((int)OctaneNodeType.NODETYPE_MATERIAL_DIFFUSE); // Octane Diffuse Mat

                IntPtr opacity_node = OctaneWrapper.GetPinNodeByName(octaneMaterialNode, "opacity");
                OctaneWrapper.SetFloat4Param(opacity_node, 0, new Float4((Single)(1.0 - material.Transparency), 0, 0, 0));//alpha

                // A resolved diffuse file becomes an image texture node carrying the texture's UVW
                // transform. Otherwise the flat diffuse colour, scaled to 0–1, is used.
                if (diffuseTextureFilename != "")
                {
                    IntPtr diffuseBitmap = OctaneWrapper.CreateInternalNode(octaneMaterialNode, "diffuse", (int)OctaneNodeType.NODETYPE_TEXTURE_IMAGE);
                    OctaneWrapper.SetStringAttribute(diffuseBitmap, "filename", diffuseTextureFilename);
                    IntPtr inner_power_node = OctaneWrapper.GetPinNodeByName(diffuseBitmap, "power");
                    OctaneWrapper.SetFloat4Param(inner_power_node, 0, new Float4(1.0f, 0, 0, 0));//alpha
                    Transform uvwTransform = diffuseTexture.UvwTransform;
                    // The UVW transform is passed as its upper 3x3 block plus its translation
                    // column (M03, M13, M23).
                    OctaneWrapper.SetTransformMatrix(diffuseBitmap, "transform", (float)uvwTransform.M00, (float)uvwTransform.M01, (float)uvwTransform.M02, (float)uvwTransform.M10, (float)uvwTransform.M11, (float)uvwTransform.M12, (float)uvwTransform.M20, (float)uvwTransform.M21, (float)uvwTransform.M22, (float)uvwTransform.M03, (float)uvwTransform.M13, (float)uvwTransform.M23);
                }
                else
                {
                    IntPtr diffuseNodeInternal = OctaneWrapper.CreateInternalNode(octaneMaterialNode, "diffuse", (int)OctaneNodeType.NODETYPE_TEXTURE_RGBSPECTRUM);
                    Float4 diffuseColor = Node.ConvertRgbToLinear(new Float4((float)material.DiffuseColor.R / 255, (float)material.DiffuseColor.G / 255, (float)material.DiffuseColor.B / 255, 0));
                    OctaneWrapper.SetFloat4Param(diffuseNodeInternal, 0, diffuseColor);
                }
                // The bump map is a float image node with both power and gamma set to 1. Its UVW
                // transform is copied in the same way as the diffuse transform.
                if (bumpTextureFilename != "")
                {
                    IntPtr bumpBitmap = OctaneWrapper.CreateInternalNode(octaneMaterialNode, "bump", (int)OctaneNodeType.NODETYPE_TEXTURE_FLOATIMAGE);
                    OctaneWrapper.SetStringAttribute(bumpBitmap, "filename", bumpTextureFilename);
                    IntPtr bump_power_node = OctaneWrapper.GetPinNodeByName(bumpBitmap, "power");
                    OctaneWrapper.SetFloat4Param(bump_power_node, 0, new Float4(1.0f, 0, 0, 0));//alpha
                    IntPtr bump_gamma_node = OctaneWrapper.GetPinNodeByName(bumpBitmap, "gamma");
                    OctaneWrapper.SetFloat4Param(bump_gamma_node, 0, new Float4(1.0f, 0, 0, 0));//alpha
                    Transform uvwTransform = bumpTexture.UvwTransform;
                    OctaneWrapper.SetTransformMatrix(bumpBitmap, "transform", (float)uvwTransform.M00, (float)uvwTransform.M01, (float)uvwTransform.M02, (float)uvwTransform.M10, (float)uvwTransform.M11, (float)uvwTransform.M12, (float)uvwTransform.M20, (float)uvwTransform.M21, (float)uvwTransform.M22, (float)uvwTransform.M03, (float)uvwTransform.M13, (float)uvwTransform.M23);
                }
            }
            else
            {
                // Glossy is the fallback for materials that are not emissive, not transparent
                // enough for specular, and too reflective or too shiny for diffuse.
                octaneMaterialNode = OctaneWrapper.CreateNode((int)OctaneNodeType.NODETYPE_MATERIAL_GLOSSY); // Octane Glossy

                IntPtr opacity_node = OctaneWrapper.GetPinNodeByName(octaneMaterialNode, "opacity");
                OctaneWrapper.SetFloat4Param(opacity_node, 0, new Float4((Single)(1.0f - material.Transparency), 0, 0, 0));//alpha

                IntPtr glossy_specular = OctaneWrapper.GetPinNodeByName(octaneMaterialNode, "specular");
                // Shine is divided by 255, so shine 255 gives a specular value of 1.0 and shine
                // 128 gives about 0.502.
                OctaneWrapper.SetFloat4Param(glossy_specular, 0, new Float4((Single)material.Shine / 255.0f, 0, 0, 0));

                IntPtr glossy_roughness = OctaneWrapper.GetPinNodeByName(octaneMaterialNode, "roughness");
                // Roughness is written only when shine is 0, where it is set to 0. For any other
                // shine the pin keeps the node's own value.
                if (material.Shine == 0)
                    OctaneWrapper.SetFloat4Param(glossy_roughness, 0, new Float4(0, 0, 0, 0));

                IntPtr glossy_index = OctaneWrapper.GetPinNodeByName(octaneMaterialNode, "index");
                // The index runs linearly from 1 at reflectivity 0 to 8 at reflectivity 1. For
                // example, reflectivity 0.5 gives 4.5.
                OctaneWrapper.SetFloat4Param(glossy_index, 0, new Float4((float)material.Reflectivity * 7.0f + 1.0f, 0, 0, 0));

                // The texture wiring here is the same as in the diffuse branch: an image node when
                // a file was resolved, otherwise the flat colour, with a bump map when one was
                // resolved.
                if (diffuseTextureFilename != "")
                {
                    IntPtr diffuseBitmap = OctaneWrapper.CreateInternalNode(octaneMaterialNode, "diffuse", (int)OctaneNodeType.NODETYPE_TEXTURE_IMAGE);
                    OctaneWrapper.SetStringAttribute(diffuseBitmap, "filename", diffuseTextureFilename);
                    IntPtr inner_power_node = OctaneWrapper.GetPinNodeByName(diffuseBitmap, "power");
                    OctaneWrapper.SetFloat4Param(inner_power_node, 0, new Float4(1.0f, 0, 0, 0));//alpha
                    Transform uvwTransform = diffuseTexture.UvwTransform;
                    OctaneWrapper.SetTransformMatrix(diffuseBitmap, "transform", (float)uvwTransform.M00, (float)uvwTransform.M01, (float)uvwTransform.M02, (float)uvwTransform.M10, (float)uvwTransform.M11, (float)uvwTransform.M12, (float)uvwTransform.M20, (float)uvwTransform.M21, (float)uvwTransform.M22, (float)uvwTransform.M03, (float)uvwTransform.M13, (float)uvwTransform.M23);
                }
                else
                {
                    IntPtr diffuseNodeInternal = OctaneWrapper.CreateInternalNode(octaneMaterialNode, "diffuse", (int)OctaneNodeType.NODETYPE_TEXTURE_RGBSPECTRUM);
                    Float4 diffuseColor = Node.ConvertRgbToLinear(new Float4((float)material.DiffuseColor.R / 255, (float)material.DiffuseColor.G / 255, (float)material.DiffuseColor.B / 255, 0));
                    OctaneWrapper.SetFloat4Param(diffuseNodeInternal, 0, diffuseColor);
                }
                if (bumpTextureFilename != "")
                {
                    IntPtr bumpBitmap = OctaneWrapper.CreateInternalNode(octaneMaterialNode, "bump", (int)OctaneNodeType.NODETYPE_TEXTURE_FLOATIMAGE);
                    OctaneWrapper.SetStringAttribute(bumpBitmap, "filename", bumpTextureFilename);
                    IntPtr bump_power_node = OctaneWrapper.GetPinNodeByName(bumpBitmap, "power");
                    OctaneWrapper.SetFloat4Param(bump_power_node, 0, new Float4(1.0f, 0, 0, 0));//alpha
                    IntPtr bump_gamma_node = OctaneWrapper.GetPinNodeByName(bumpBitmap, "gamma");
                    OctaneWrapper.SetFloat4Param(bump_gamma_node, 0, new Float4(1.0f, 0, 0, 0));//alpha
                    Transform uvwTransform = bumpTexture.UvwTransform;
                    OctaneWrapper.SetTransformMatrix(bumpBitmap, "transform", (float)uvwTransform.M00, (float)uvwTransform.M01, (float)uvwTransform.M02, (float)uvwTransform.M10, (float)uvwTransform.M11, (float)uvwTransform.M12, (float)uvwTransform.M20, (float)uvwTransform.M21, (float)uvwTransform.M22, (float)uvwTransform.M03, (float)uvwTransform.M13, (float)uvwTransform.M23);
                }
            }
            // This step runs for all four material types, so an opacity texture is attached even
            // to the specular node, which got no scalar opacity.
            if (opacityTextureFilename != "")
            {
                // The opacity map is a float image node with power and gamma set to 1, matching
                // the bump map setup.
                IntPtr opacityBitmap = OctaneWrapper.CreateInternalNode(octaneMaterialNode, "opacity", (int)OctaneNodeType.NODETYPE_TEXTURE_FLOATIMAGE);
                OctaneWrapper.SetStringAttribute(opacityBitmap, "filename", opacityTextureFilename);
                IntPtr inner_power_node = OctaneWrapper.GetPinNodeByName(opacityBitmap, "power");
                OctaneWrapper.SetFloat4Param(inner_power_node, 0, new Float4(1.0f, 0, 0, 0));//alpha
                IntPtr gamma_node = OctaneWrapper.GetPinNodeByName(opacityBitmap, "gamma");
                OctaneWrapper.SetFloat4Param(gamma_node, 0, new Float4(1.0f, 0, 0, 0));//alpha
                Transform uvwTransform = opacityTexture.UvwTransform;
                OctaneWrapper.SetTransformMatrix(opacityBitmap, "transform", (float)uvwTransform.M00, (float)uvwTransform.M01, (float)uvwTransform.M02, (float)uvwTransform.M10, (float)uvwTransform.M11, (float)uvwTransform.M12, (float)uvwTransform.M20, (float)uvwTransform.M21, (float)uvwTransform.M22, (float)uvwTransform.M03, (float)uvwTransform.M13, (float)uvwTransform.M23);
            }

            // The Octane API node tree is wrapped into a Node named after the Rhino material.
            // ConvertMaterialsForRhinoObject and the bulk layer pass both use the returned
            // m_OctaneApiNode to build their render materials.
            return Node.CreateNodesFromOctaneApiNodes(octaneMaterialNode, material.Name, null);
        }

        public static void PopulateSelectionMaterialsComboBox()
        {
        }

        public static void PopulateSelectionMaterialsComboBox(RhinoObject rhinoObject)
        {
        }

        public static bool IsRenderingAnimation()
        {            
            return false;
        }

        public static void SetAnimationButtonsStatus()
        {           
        }

        /// <summary>
        /// Does nothing unless the viewport is open. Otherwise it runs the Rhino command that moves
        /// to the first frame, without echoing it, and clears the cancel flag.
        /// </summary>
        public static void RenderAnimation()
        {
            if (UiManager.IsViewportOpen() == true)
            {
                RhinoApp.RunScript("-_ViewFirstFrame", false);
                m_AnimationCancelled = false;
            }
        }

        /// <summary>
        /// Keeps the Octane render target in step with Rhino's active viewport. If ViewManager has
        /// a view node for that viewport, the target switches to it; if not, the target falls back
        /// to the default scene target unless it is already that target. With RefreshOnViewChange
        /// the switch is followed by a full refresh. Without it, the mesh pin is moved from the old
        /// target to the new one and the old target is deleted. Exceptions are reported through
        /// UiManager and not rethrown.
        /// </summary>
        public static void HandleViewChangeEvent()
        {
            try
            {
                ElementIndex viewElementIndex = GetActive3dView();
                if (viewElementIndex != null)
                {
                    Node viewNode = ViewManager.GetViewNode(viewElementIndex);
                    if (viewNode != null)
                    {
                        // This stays zero unless the viewport is open and the current target
                        // already has an Octane node. A zero value means no mesh is carried over.
                        IntPtr meshToUse = IntPtr.Zero;

                        if (UiManager.GetConfiguration().m_ConfigurationData.RefreshOnViewChange == true)
                        {
                            RenderManager.SetCurrentRenderTarget(viewNode);
                            if (UiManager.IsViewportOpen() == true)
                            {
                                RenderManager.MenuCommand_Refresh();
                            }
                        }
                        else
                        {
                            // The view node's Octane pins are created lazily here, so that the
                            // mesh pin exists before a mesh is assigned to it.
                            if (viewNode.m_OctaneApiNode == IntPtr.Zero)
                                viewNode.CreateOctaneApiNodesForAllPins();

                            if (UiManager.IsViewportOpen() == true && RenderManager.GetCurrentRenderTargetNode().m_OctaneApiNode != IntPtr.Zero)
                            {
                                // The mesh is read from the old target before
                                // SetCurrentRenderTarget runs. After that call,
                                // GetCurrentRenderTargetNode returns the new node.
                                meshToUse = OctaneWrapper.GetPinNodeByName(RenderManager.GetCurrentRenderTargetNode().m_OctaneApiNode, "mesh");
                            }

                            // The old target is kept so it can be deleted once its mesh has been
                            // moved to the new target.
                            Node oldRendertarget = RenderManager.GetCurrentRenderTargetNode();

                            RenderManager.SetCurrentRenderTarget(viewNode);

                            if (UiManager.IsViewportOpen() == true)
                            {
                                // The camera-lock checkbox is set to the lock state stored on the
                                // new target, so the UI shows the camera's own setting.
                                UiManager.GetViewportForm().cameraLockCheckBox.Checked = RenderManager.GetCurrentRenderTargetNode().m_IsCameraLocked;
                            }

                            // In this camera branch the remaining steps run only when a mesh was
                            // taken. Without one, the new target is set but the resolution, Octane
                            // render target and old-target deletion steps are skipped.
                            if (meshToUse != IntPtr.Zero)
                            {
                                OctaneWrapper.SetPinNodeByPinName(RenderManager.GetCurrentRenderTargetNode().m_OctaneApiNode, "mesh", meshToUse);
                                ViewManager.AdjustResolutionAfterLoadNewRendertarget();
                                OctaneWrapper.SetRenderTargetNode(RenderManager.GetCurrentRenderTargetNode().m_OctaneApiNode);

                                RenderManager.DeleteOldRendertarget(oldRendertarget);
                                RenderManager.UpdateChangeManager(false);
                            }       
                        }

                        // When the viewport is closed after a switch, rendering is paused in
                        // either mode.
                        if (UiManager.IsViewportOpen() == false)
                        {
                            OctaneWrapper.PauseRendering();
                        }

                        // The node tree is rebuilt after every switch, whichever refresh mode ran.
                        ViewManager.RecreateTree();
                    }
                    else
                    {
                        Node currentRenderTarget = RenderManager.GetCurrentRenderTargetNode();
                        // This is a reference comparison, so nothing happens when the current
                        // target is already the default scene node.
                        if (currentRenderTarget != ViewManager.GetDefaultSceneRenderTargetNode())
                        {
                            Node oldRendertarget = RenderManager.GetCurrentRenderTargetNode();
                            IntPtr meshToUse = IntPtr.Zero;

                            if (UiManager.GetConfiguration().m_ConfigurationData.RefreshOnViewChange == true)
                            {
                                RenderManager.SetCurrentRenderTarget(ViewManager.GetDefaultSceneRenderTargetNode());
                                if (UiManager.IsViewportOpen() == true)
                                {
                                    RenderManager.MenuCommand_Refresh();
                                }
                            }
                            else
                            {
                                if (ViewManager.GetDefaultSceneRenderTargetNode().m_OctaneApiNode == IntPtr.Zero)
                                    ViewManager.GetDefaultSceneRenderTargetNode().CreateOctaneApiNodesForAllPins();

                                if (UiManager.IsViewportOpen() == true && RenderManager.GetCurrentRenderTargetNode().m_OctaneApiNode != IntPtr.Zero)
                                {
                                    meshToUse = OctaneWrapper.GetPinNodeByName(RenderManager.GetCurrentRenderTargetNode().m_OctaneApiNode, "mesh");
                                }

                                RenderManager.SetCurrentRenderTarget(ViewManager.GetDefaultSceneRenderTargetNode());

                                // Unlike the camera branch, here the resolution, render-target and
                                // deletion steps run whenever the viewport is open. The mesh is
                                // reassigned only when one was taken.
                                if (UiManager.IsViewportOpen() == true)
                                {
                                    UiManager.GetViewportForm().cameraLockCheckBox.Checked = RenderManager.GetCurrentRenderTargetNode().m_IsCameraLocked;

                                    if (meshToUse != IntPtr.Zero)
                                    {
                                        OctaneWrapper.SetPinNodeByPinName(RenderManager.GetCurrentRenderTargetNode().m_OctaneApiNode, "mesh", meshToUse);
                                    }
                                    ViewManager.AdjustResolutionAfterLoadNewRendertarget();
                                    OctaneWrapper.SetRenderTargetNode(RenderManager.GetCurrentRenderTargetNode().m_OctaneApiNode);

                                    RenderManager.DeleteOldRendertarget(oldRendertarget);
                                    RenderManager.UpdateChangeManager(false);
                                }
                            }

                            if (UiManager.IsViewportOpen() == false)
                            {
                                OctaneWrapper.PauseRendering();
                            }

                            ViewManager.RecreateTree();
                        } // if switching from camera to default scene
                    }
                } // if active view index
                // This runs after every handled view change, including when no active view exists.
                SetAnimationButtonsStatus();
            }
            catch (Exception exception)
            {
                // The method name is passed along with the exception so the report shows where the
                // failure happened.
                UiManager.DisplayException("HandleViewChangeEvent", exception);
            }

        }


        /// <summary>
        /// Views are keyed by the active viewport's name. The method returns null when the document
        /// has no active view.
        /// </summary>
        public static ElementIndex GetActive3dView()
        {
            if (RhinoDoc.ActiveDoc.Views.ActiveView != null)
                return new ElementIndex(RhinoDoc.ActiveDoc.Views.ActiveView.ActiveViewport.Name);
            else
                return null;
        }

        /// <summary>
        /// The non-short-circuit | reads both projection properties before combining them.
        /// </summary>
        public static bool IsPerspectiveView()
        {
            // Returns true for perspective and two-point perspective viewports. It throws if there
            // is no active view.
            return RhinoDoc.ActiveDoc.Views.ActiveView.ActiveViewport.IsPerspectiveProjection |
                   RhinoDoc.ActiveDoc.Views.ActiveView.ActiveViewport.IsTwoPointPerspectiveProjection;
        }

        public static bool CheckInstallation()
        {
            var pluginFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetName().CodeBase);
            
            return true;
        }

        
        public static bool TransactionIsOpen()
        {
            return false;
        }



        /// <summary>
        /// Guid.Empty serves as the null id for elements.
        /// </summary>
        public static Guid NullElementId()
        {
            return Guid.Empty;
        }


        public static void LoadAllOctaneInfoFromSceneSaveData()
        {

        }


        public static void SaveAllOctaneInfoToSceneSaveData()
        {

        }


        public static void FillFavouritesComboBox(SetupForm setupForm)
        {

        }

        // using Rhino API
        public class UserData
        {
            public Rhino.DocObjects.Material Value { get; set; }
            public string Name { get; set; }
            public UserData(string name, Rhino.DocObjects.Material value) { Name = name; this.Value = value; }
            /// <summary>
            /// Returning the name lets Windows Forms list controls, which display items through
            /// ToString, show the material name.
            /// </summary>
            public override string ToString() { return Name; }
        }

        public static void PopulateSceneMaterialsComboBox()
        {
            
        }	

        public static string GetRenderEnvironment()
        {
            var rengen = Rhino.Render.RenderEnvironment.CurrentEnvironment;
            var rp = rengen.ParamNameFromChildSlotName("");

            return null;
        }

        #region Lights

        /// <summary>
        /// Converts the first selected rectangular light into a surface carrying a new emissive
        /// material. The break after the first emitter means at most one emitter is made per call.
        /// </summary>
        public static void MenuCommand_CreateEmitter()
        {
            // Lights are scanned in document order. Any nonzero selection state counts as
            // selected.
            foreach (var ro in RhinoDoc.ActiveDoc.Lights)
            {
                if (ro.IsSelected(false) > 0)
                {
                    // Entries that do not cast to LightObject are skipped.
                    var lightObject = ro as LightObject;
                    if (lightObject != null)
                    {
                        bool createEmitter = false;

                        // the object is a light, so convert
                        PlaneSurface lightObjectNewShape = null;
                        var lightObject_geometry = lightObject.LightGeometry;

                        // Only rectangular lights produce a surface. Any other selected light
                        // leaves createEmitter false, and the loop moves on to the next light.
                        if (lightObject_geometry.IsRectangularLight == true)
                        {
                            // The plane's origin is the light's location, and its X and Y axes are
                            // the Length and Width vectors, so its normal is Length crossed with
                            // Width. That normal is compared with the light's direction.
                            Plane lightObject_geometry_planar_plane = new Plane(lightObject_geometry.Location, lightObject_geometry.Length, lightObject_geometry.Width);

                            // do we get the correct plane? Check if the normal of lightObject_geometry is 
                            // the same as that of lightObject_geometry_planar_plane.
                            double lightObject_geometry_difference = Vector3d.VectorAngle(lightObject_geometry.Direction, lightObject_geometry_planar_plane.Normal);
                            // When the normal matches within the model angle tolerance, the
                            // surface spans Length along the plane's X axis and Width along its Y
                            // axis.
                            if (lightObject_geometry_difference < RhinoDoc.ActiveDoc.ModelAngleToleranceRadians)
                            {
                                // they are the same, but the length and width would be confused
                                // for a rectangular light.
                                lightObjectNewShape = new PlaneSurface(lightObject_geometry_planar_plane, new Interval(0, lightObject_geometry.Length.Length), new Interval(0, lightObject_geometry.Width.Length));
                            }
                            else
                            {
                                // they are not the same
                                lightObject_geometry_planar_plane.Flip();
                                // Plane.Flip swaps the X and Y axes and reverses the normal, so
                                // the two interval lengths are swapped as well. This keeps Width
                                // along the new X axis and Length along the new Y axis.
                                lightObjectNewShape = new PlaneSurface(lightObject_geometry_planar_plane, new Interval(0, lightObject_geometry.Width.Length), new Interval(0, lightObject_geometry.Length.Length));
                            }

                            createEmitter = true;
                        }

                        if (createEmitter == true)
                        {
                            // find if there's already an emitter material
                            int unusedEmitterIndex = 1;
                            // The next free number is one above the largest numeric "Emitter_"
                            // suffix, starting from 1. For example, Emitter_1 and Emitter_4 give
                            // 5. The length check of more than 8 skips a bare "Emitter_".
                            foreach (Material material in RhinoDoc.ActiveDoc.Materials)
                            {
                                if (material.Name.Length > 8 && material.Name.Substring(0, 8) == "Emitter_")
                                {
                                    string numberSubstring = material.Name.Substring(8);
                                    try
                                    {
                                        // int.Parse throws on non-numeric or overflowing suffixes,
                                        // and the empty catch ignores those names. A negative
                                        // suffix can never raise the index above 1.
                                        int emitterNumber = int.Parse(numberSubstring);
                                        unusedEmitterIndex = Math.Max(unusedEmitterIndex, emitterNumber + 1);
                                    }
                                    catch (Exception)
                                    {
                                    }
                                }
                            }

                            // copy the illumination settings for the emitter material
                            var lightObject_emitterMaterial = new Material();
                            lightObject_emitterMaterial.Name = "Emitter_" + unusedEmitterIndex;

                            System.Drawing.Color lightColor = lightObject_geometry.Diffuse;
                            // The diffuse colour is scaled by intensity and each channel is
                            // capped at 255, so for example R 200 at intensity 1.5 gives 255.
                            lightObject_emitterMaterial.EmissionColor = System.Drawing.Color.FromArgb(Math.Min(255, (int)(lightColor.R * lightObject_geometry.Intensity)), Math.Min(255, (int)(lightColor.G * lightObject_geometry.Intensity)), Math.Min(255, (int)(lightColor.B * lightObject_geometry.Intensity)));

                            // Materials.Add returns the new material's table index. Because the
                            // material source is MaterialFromObject, the surface uses this
                            // material whatever its layer has.
                            var lightObject_emitterMaterial_index = RhinoDoc.ActiveDoc.Materials.Add(lightObject_emitterMaterial);

                            ObjectAttributes emitterAttributes = new ObjectAttributes();
                            emitterAttributes.Name = lightObject_emitterMaterial.Name;
                            emitterAttributes.MaterialSource = ObjectMaterialSource.MaterialFromObject;
                            emitterAttributes.MaterialIndex = lightObject_emitterMaterial_index;

                          // AddSurface returns Guid.Empty on failure, so the view is redrawn only
                          // when a surface was actually added. The original light is left
                          // unchanged.
                          Guid lightObject_geometry_converted = RhinoDoc.ActiveDoc.Objects.AddSurface(lightObjectNewShape, emitterAttributes);

                            if (lightObject_geometry_converted != Guid.Empty)
                            {
                                RhinoObject lightObject_geometry_converted_rhinoObject = RhinoDoc.ActiveDoc.Objects.Find(lightObject_geometry_converted);
                                RhinoDoc.ActiveDoc.Views.Redraw();
                            }


                            // The break is reached as soon as the material has been added, whether
                            // or not the surface was created.
                            break;
                        }
                    }
                }
            } // foreach object
        }



        /// <summary>
        /// Returns true only when the light table and its sun both exist and the sun is enabled.
        /// </summary>
        public static bool HostSunTurnedOn()
        {
            var hostLightTable = RhinoDoc.ActiveDoc.Lights;

            if (hostLightTable != null)
            {
                var hostSun = hostLightTable.Sun;

                if (hostSun != null && hostSun.Enabled == true)
                {
                    return true;
                }
            }

            return false;
        }


        #endregion

        #region Material conversion

        /// <summary>
        /// Converts materials in two passes: first layers, then document objects excluding grips
        /// and lights. For both layers and objects, a name is built (with an optional " (Octane)"
        /// suffix) and looked up. An existing Octane render material with that name is reused;
        /// otherwise the material is converted and registered as a new persistent render material.
        /// The status form is hidden after either path, because exceptions are caught and reported.
        /// </summary>
        public static void MenuCommand_ConvertAllRhinoMaterialsToOctaneMaterials()
        {
            var statusForm = new StatusForm("Converting materials.  Please Wait...");

            try
            {
                if (UiManager.IsViewportOpen() == true)
                {
                    // The viewport is closed before any material is changed and is not reopened by
                    // this method.
                    UiManager.CloseViewport();
                }

                var hostDoc = RhinoDoc.ActiveDoc;

                var settings = new ObjectEnumeratorSettings();
                settings.IncludeGrips = false;
                settings.IncludeLights = false;

                // Update all layers to have material
                foreach (var layer in hostDoc.Layers)
                {
                    // First case: the layer has no render material but does have a plain material
                    // index, where -1 means none. That plain material is converted.
                    if (layer.RenderMaterial == null && layer.RenderMaterialIndex != -1)
                    {
                        var rhinoMaterial = RhinoDoc.ActiveDoc.Materials[layer.RenderMaterialIndex];
                        string materialName = rhinoMaterial.Name;

                        // The lookup uses the final name, so whether materials are reused depends
                        // on this setting matching the one used when they were created.
                        if (UiManager.Configuration.AppendOctaneToMaterialName == true)
                            materialName = materialName + " (Octane)";

                        var existingMaterial = OctaneRenderMaterial.FindOctaneRenderMaterialByName(materialName);
                        if (existingMaterial != null)
                        {
                            layer.RenderMaterial = existingMaterial;
                            layer.CommitChanges();
                        }
                        else
                        {
                            // The conversion result's Octane node is copied into a new
                            // OctaneRenderMaterial created without a chooser dialog. The material
                            // is registered with the document before it is assigned, and
                            // CommitChanges writes the layer change back to the document.
                            var convertedMaterial = HostManager.ConvertMaterial(rhinoMaterial);
                            OctaneRenderMaterial octaneRenderMaterial = RenderContent.Create(typeof(OctaneRenderMaterial), RenderContent.ShowContentChooserFlags.None, RhinoDoc.ActiveDoc) as OctaneRenderMaterial;
                            octaneRenderMaterial.Name = materialName;
                            octaneRenderMaterial.CreateNodesFromApiNodes(convertedMaterial.m_OctaneApiNode);
                            RenderContent.AddPersistentRenderContent(octaneRenderMaterial);

                            layer.RenderMaterial = octaneRenderMaterial;
                            layer.CommitChanges();
                        }
                    } // if layer material is null
                    else if (layer.RenderMaterial != null && layer.RenderMaterial.Name != "Default material")
                    {
                        var octaneRenderMaterial = layer.RenderMaterial as OctaneRenderMaterial;
                        if (octaneRenderMaterial == null)
                        {
                            Material simulatedMaterial = new Material();
                            // SimulateMaterial fills a plain Material from the render material, so
                            // the same converter can be used.
                            layer.RenderMaterial.SimulateMaterial(ref simulatedMaterial, true);
                            string materialName = simulatedMaterial.Name;

                            if (UiManager.Configuration.AppendOctaneToMaterialName == true)
                                materialName = materialName + " (Octane)";

                            var existingMaterial = OctaneRenderMaterial.FindOctaneRenderMaterialByName(materialName);
                            if (existingMaterial != null)
                            {
                                layer.RenderMaterial = existingMaterial;
                                layer.CommitChanges();
                            }
                            else
                            {
                                var convertedMaterial = HostManager.ConvertMaterial(simulatedMaterial);
                                octaneRenderMaterial = RenderContent.Create(typeof(OctaneRenderMaterial), RenderContent.ShowContentChooserFlags.None, RhinoDoc.ActiveDoc) as OctaneRenderMaterial;
                                octaneRenderMaterial.Name = materialName;
                                octaneRenderMaterial.CreateNodesFromApiNodes(convertedMaterial.m_OctaneApiNode);
                                RenderContent.AddPersistentRenderContent(octaneRenderMaterial);

                                layer.RenderMaterial = octaneRenderMaterial;
                                layer.CommitChanges();
                            }
                        }
                    }
                }

                // Update all objects to have material
                var rhinoObjectEnumerator = RhinoDoc.ActiveDoc.Objects.GetObjectList(settings);
                // Instance references are not converted themselves. The objects of their
                // definition are converted instead. Nested references inside a definition are
                // passed on directly and not expanded further.
                foreach (var rhinoObject in rhinoObjectEnumerator)
                {
                    var instanceObject = rhinoObject as InstanceObject;
                    if (instanceObject != null)
                    {
                        var instanceDefinition = instanceObject.InstanceDefinition;
                        var objects = instanceDefinition.GetObjects();
                        foreach (var obj in objects)
                        {
                            ConvertMaterialsForRhinoObject(obj);
                        }
                    }
                    else
                    {
                        ConvertMaterialsForRhinoObject(rhinoObject);
                    }
                }
            }
            catch (Exception exception)
            {
                UiManager.DisplayException("MenuCommand_ConvertAllRhinoMaterialsToOctaneMaterials", exception);
            }

            // The status form is hidden on both the normal path and the exception path.
            statusForm.Hide();
        }

        /// <summary>
        /// Handles only objects whose material comes from the object itself, not from its layer or
        /// parent. It first resolves a render material, either from the object or from render
        /// content that shares the plain material's Id. When none is found, the plain material is
        /// looked up in the material table. The result is then reused by name or converted and
        /// assigned.
        /// </summary>
        private static void ConvertMaterialsForRhinoObject(RhinoObject rhinoObject)
        {
            if (rhinoObject.Attributes.MaterialSource != ObjectMaterialSource.MaterialFromObject)
            {
                // only objects that carry their own material are converted here
                return;
            }

            // see if the document has a render material for this object, if so, change it
            Material rhinoObjectMaterial = rhinoObject.GetMaterial(false);
            Guid rhinoObjectMaterialGuid = rhinoObjectMaterial.Id;

            RenderMaterial rhinoObjectRenderMaterial = rhinoObject.RenderMaterial;
            if (rhinoObjectRenderMaterial == null)
                rhinoObjectRenderMaterial = RenderContent.FromId(RhinoDoc.ActiveDoc, rhinoObjectMaterialGuid) as RenderMaterial;

            if (rhinoObjectRenderMaterial == null)
            {
                // if we didn't find a render material, let's try to make one
                int materialIndex = RhinoDoc.ActiveDoc.Materials.Find(rhinoObjectMaterialGuid, true);
                if (materialIndex > -1)
                {
                    rhinoObjectMaterial = RhinoDoc.ActiveDoc.Materials[materialIndex];
                    string Name = rhinoObjectMaterial.Name;
                }
                else
                {
                    // A null material means nothing is converted and the object is left unchanged.
                    rhinoObjectMaterial = null;
                }
            }
            else
            {
                //create a normal material, thanks to the render material
                rhinoObjectMaterial = new Rhino.DocObjects.Material();
                // SimulateMaterial writes the render material's appearance into the new plain
                // material, which becomes the input to ConvertMaterial.
                rhinoObjectRenderMaterial.SimulateMaterial(ref rhinoObjectMaterial, true);
                string Name = rhinoObjectRenderMaterial.Name;
            }

            if (rhinoObjectMaterial != null)
            {
                string materialName = rhinoObjectMaterial.Name;

                if (UiManager.Configuration.AppendOctaneToMaterialName == true)
                    materialName = materialName + " (Octane)";

                var existingMaterial = OctaneRenderMaterial.FindOctaneRenderMaterialByName(materialName);
                if (existingMaterial != null)
                {
                    // Changing material for Geometry.
                    RhinoDoc.ActiveDoc.Objects.ModifyRenderMaterial(rhinoObject.Id, existingMaterial);
                }
                else
                {
                    var convertedMaterial = HostManager.ConvertMaterial(rhinoObjectMaterial);
                    var octaneRenderMaterial = rhinoObjectRenderMaterial as OctaneRenderMaterial;
                    // A new Octane material is created and assigned only when the object's render
                    // material was not already an Octane material.
                    if (octaneRenderMaterial == null)
                    {
                        // prior existing material was not from Octane, so we create a new one
                        octaneRenderMaterial = RenderContent.Create(typeof(OctaneRenderMaterial), RenderContent.ShowContentChooserFlags.None, RhinoDoc.ActiveDoc) as OctaneRenderMaterial;
                        octaneRenderMaterial.Name = materialName;

                        octaneRenderMaterial.DeleteMaterialNode();          // just in case there's an extraneous material node
                        octaneRenderMaterial.CreateNodesFromApiNodes(convertedMaterial.m_OctaneApiNode);

                        RenderContent.AddPersistentRenderContent(octaneRenderMaterial);

                        // ModifyRenderMaterial assigns the new render material to the object by
                        // its Id.
                        RhinoDoc.ActiveDoc.Objects.ModifyRenderMaterial(rhinoObject.Id, octaneRenderMaterial);
                    }
                }
            }
        }
        
        #endregion

        public static void DownloadLiveDb()
        {
        }
    }

    /// <summary>
    /// The values are numbered implicitly from 0 (UNKNOWN) to 18 (ARRAY_STRING) in declaration
    /// order, so inserting or reordering members changes the numbers of every later member.
    /// </summary>
    public enum DEPRECIATED_OctaneParamType
    {
        PARAMTYPE_UNKNOWN = 0,

        PARAMTYPE_BOOL,
        PARAMTYPE_INT,
        PARAMTYPE_INT2,
        PARAMTYPE_INT3,

        PARAMTYPE_FLOAT,
        PARAMTYPE_FLOAT2,
        PARAMTYPE_FLOAT3,
        PARAMTYPE_FLOAT4,

        PARAMTYPE_STRING,

        PARAMTYPE_ARRAY_BOOL,
        PARAMTYPE_ARRAY_INT,
        PARAMTYPE_ARRAY_INT2,
        PARAMTYPE_ARRAY_INT3,
        PARAMTYPE_ARRAY_FLOAT,
        PARAMTYPE_ARRAY_FLOAT2,
        PARAMTYPE_ARRAY_FLOAT3,
        PARAMTYPE_ARRAY_FLOAT4,
        PARAMTYPE_ARRAY_STRING
    };
}
