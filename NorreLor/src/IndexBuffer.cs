/*
 * Collects vertex indices in a growable int array and uploads them to an OpenGL element array
 * buffer; Prepare, Bind and BufferData must run in that order, because BufferData fills whichever
 * element buffer is bound.
 */
using System;
using OpenTK.Graphics.OpenGL;

namespace NorreLor
{
    public class IndexBuffer
    {
        private int[] _indices = new int[3];

        public int[] Indices
        {
            get { return _indices; }
        }

        public int Count
        {
            get; private set;
        }

        public int Handle
        {
            get; private set;
        }

        public IndexBuffer()
        {
        }

        public void AddIndex(int a)
        {
            if (Count + 1 > Indices.Length)
                Array.Resize(ref _indices, Count * 2);

            Indices[Count] = a;
            Count++;
        }

        public void AddIndices(int a, int b)
        {
            if (Count + 2 > Indices.Length)
                Array.Resize(ref _indices, Count *  2);

            Indices[Count] = a;
            Indices[Count + 1] = b;
            Count += 2;
        }

        public void AddIndices(int a, int b, int c)
        {
            if (Count + 3 > Indices.Length)
                Array.Resize(ref _indices, Math.Max(Count * 2, Count + 3));

            Indices[Count] = a;
            Indices[Count + 1] = b;
            Indices[Count + 2] = c;
            Count += 3;
        }

        public void AddTriangle(int a, int b, int c)
        {
            AddIndices(a, b, c);
        }

        public void Prepare()
        {
            Handle = GL.GenBuffer();
        }

        public void Bind()
        {
            GL.BindBuffer(BufferTarget.ElementArrayBuffer, Handle);
        }

        public void BufferData()
        {
            // Sends only the first Count indices, sizeof(int)*Count bytes, so any spare capacity
            // at the end of the array is not uploaded.
            GL.BufferData(BufferTarget.ElementArrayBuffer, (IntPtr)(sizeof(int) * Count), _indices, BufferUsageHint.StaticDraw);
        }
    }
}
