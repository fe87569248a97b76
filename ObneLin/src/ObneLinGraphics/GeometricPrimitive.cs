/*
 * Collects a shape's vertices and triangle indices in lists while a subclass builds it, then
 * copies both lists into a vertex buffer and a sixteen-bit index buffer on the graphics device. A
 * subclass calls AddVertex and AddIndex, reading CurrentVertex first to learn the index the next
 * vertex will get, and calls InitializePrimitive once the lists are complete.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ObneLinGraphics
{
    /// <summary>
    /// Base of shapes built from vertices and triangle indices, which InitializePrimitive puts
    /// into buffers on the graphics device.
    /// </summary>
    public abstract class GeometricPrimitive
    {
        List<VertexPositionNormal> vertices = new List<VertexPositionNormal>();
        List<ushort> indices = new List<ushort>();
        internal VertexBuffer vertexBuffer;
        internal IndexBuffer indexBuffer;

        protected void AddVertex(Vector3 position, Vector3 normal)
        {
            vertices.Add(new VertexPositionNormal(position, normal));
        }

        protected void AddIndex(int index)
        {
            // Each index must stay below 65536, since the cast keeps only sixteen bits to match
            // the index buffer's element size.
            indices.Add((ushort)index);
        }

        protected int CurrentVertex
        {
            get { return vertices.Count; }
        }

        protected void InitializePrimitive(GraphicsDevice graphicsDevice)
        {
            vertexBuffer = new VertexBuffer(graphicsDevice, typeof(VertexPositionNormal), vertices.Count, BufferUsage.None);
            vertexBuffer.SetData(vertices.ToArray());
            indexBuffer = new IndexBuffer(graphicsDevice, IndexElementSize.SixteenBits, indices.Count, BufferUsage.None);
            indexBuffer.SetData(indices.ToArray());
        }
    }
}
