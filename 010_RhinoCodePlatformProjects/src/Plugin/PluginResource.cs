/*
 * Collects string name and value pairs into an in-memory .resources image and hands that image
 * over as one compile resource named after the plugin data key.
 */
using System;
using System.IO;
using System.Resources;

using Rhino.Runtime.Code.Execution;

namespace RhinoCodePlatform.Projects.Plugin
{
    class PluginResource : IDisposable
    {
        protected const string PLUGIN_DATA_KEY = "Plugin.Data";

        protected readonly ResourceWriter m_writer;
        protected readonly MemoryStream m_stream;

        public PluginResource()
        {
            m_stream = new MemoryStream();
            m_writer = new ResourceWriter(m_stream);
        }
        public void Add(string name, string value)
        {
            m_writer.AddResource(name, value);
        }
        /// <summary>
        /// Generate finalizes the writer, so call this once, after every Add; a later Add fails.
        /// ToArray copies the whole buffered image.
        /// </summary>
        public CompileResource ToCompileResource()
        {

            m_writer.Generate();

            m_stream.Position = 0;
            return new CompileResource($"{PLUGIN_DATA_KEY}.resources", m_stream.ToArray());
        }

        public void Dispose()
        {
            // Subclass cleanup runs first, while the writer and stream are still open.
            Dispose(true);

            m_writer.Close();
            m_writer.Dispose();

            m_stream.Close();
            m_stream.Dispose();

            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        { }
    }
}
