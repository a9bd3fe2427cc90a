/*
 * Collects vertices of any struct type in a growable array and uploads them to an OpenGL array
 * buffer; after adding vertices, call Prepare, Bind, then BufferData, which writes to the buffer
 * currently bound.
 */
using System;
using OpenTK.Graphics.OpenGL;

namespace NorreLor
{
    public class VertexBuffer<TVertex> where TVertex : struct
    {
        private TVertex[] _vertices = new TVertex[4];

        public int VertexSize
        {
            get; private set;
        }

        public TVertex[] Vertices
        {
            get { return _vertices; }
        }

        public int Count
        {
            get; private set;
        }

        public int Handle
        {
            get; private set;
        }

        public VertexBuffer(int vertexSize)
        {
            // Used as the byte size of one vertex when BufferData computes the upload size.
            VertexSize = vertexSize;
        }

        public void AddVertex(TVertex v)
        {
            // Capacity doubles when full, from 4 to 8 to 16, so only the first Count entries hold
            // vertices.
            if (Count == Vertices.Length)
                Array.Resize(ref _vertices, Count * 2);

            Vertices[Count] = v;
            Count++;
        }

        public void Prepare()
        {
            Handle = GL.GenBuffer();
        }

        public void Bind()
        {
            GL.BindBuffer(BufferTarget.ArrayBuffer, Handle);
        }

        public void BufferData()
        {
            GL.BufferData(BufferTarget.ArrayBuffer, (IntPtr)(VertexSize * Count), _vertices, BufferUsageHint.StaticDraw);
        }
    }
}
