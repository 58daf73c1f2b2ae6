// Stand-in for the CAD program's SDK (RhinoCommon), namespace Rhino.PlugIns: plug-in and render plug-in base classes.
using System;
using System.Collections.Generic;
using Rhino.Commands;
using Rhino.Display;
using Rhino.FileIO;
using Rhino.Render;
using Rhino.UI;

namespace Rhino.PlugIns
{
    public enum LoadReturnCode { Success = 1 }

    public abstract class PlugIn
    {
        internal static PlugIn s_Loaded;

        /// <summary>
        /// These members are abstract here, so a subclass must override every one. In RhinoCommon
        /// they are virtual with default bodies, such as ShouldCallWriteDocument returning false.
        /// </summary>
        protected abstract LoadReturnCode OnLoad(ref string errorMessage);
        protected abstract void OnShutdown();
        protected abstract bool ShouldCallWriteDocument(FileWriteOptions options);
        protected abstract void WriteDocument(RhinoDoc doc, BinaryArchiveWriter archive, FileWriteOptions options);
        protected abstract void ReadDocument(RhinoDoc doc, BinaryArchiveReader archive, FileReadOptions options);
        protected abstract void OptionsDialogPages(List<OptionsDialogPage> pages);

        // Called by the host program.
        internal LoadReturnCode Load(ref string errorMessage)
        {
            s_Loaded = this;
            return OnLoad(ref errorMessage);
        }

        internal void Shutdown() { OnShutdown(); }

        /// <summary>The plug-in's document data, or null when it writes none.</summary>
        internal byte[] Write(RhinoDoc doc)
        {
            FileWriteOptions options = new FileWriteOptions();
            if (!ShouldCallWriteDocument(options))
                return null;
            BinaryArchiveWriter archive = new BinaryArchiveWriter();
            WriteDocument(doc, archive, options);
            byte[] data = archive.ToArray();
            return data.Length > 0 ? data : null;
        }

        internal void Read(RhinoDoc doc, byte[] data, bool importMode)
        {
            ReadDocument(doc, new BinaryArchiveReader(data), new FileReadOptions(importMode));
        }

        internal List<OptionsDialogPage> GetOptionsPages()
        {
            List<OptionsDialogPage> pages = new List<OptionsDialogPage>();
            OptionsDialogPages(pages);
            return pages;
        }
    }

    public abstract class RenderPlugIn : PlugIn
    {
        protected abstract Result Render(RhinoDoc doc, RunMode mode, bool fastPreview);
        protected abstract Result RenderWindow(RhinoDoc doc, RunMode modes, bool fastPreview, RhinoView view, System.Drawing.Rectangle rect, bool inWindow);
        protected abstract void CreatePreview(CreatePreviewEventArgs args);

        internal Result CallRender(RhinoDoc doc) { return Render(doc, RunMode.Interactive, false); }

        internal void CallCreatePreview(CreatePreviewEventArgs args) { CreatePreview(args); }
    }
}
