using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.IO;
using OpenTK;
using OpenTK.Graphics.OpenGL;

namespace NorreLor
{
    /// <summary>
    /// Vertex and index buffers drawn through one vertex array. Attribute locations are fixed:
    /// 0 position, 1 normal, 2 texture coordinates. The factories only fill the buffers; the GL
    /// objects are made on the first BindVAO, or by PrepareBuffers and PrepareVAO.
    /// </summary>
    public class Mesh
    {
        private int _vao;

        public VertexBuffer<Vector3> PositionBuffer { get; private set; }
        public VertexBuffer<Vector3> NormalBuffer { get; private set; }
        public VertexBuffer<Vector2> TexCoordBuffer { get; private set; }
        public IndexBuffer IndexBuffer { get; private set; }

        public PrimitiveType PrimitiveType { get; set; } = PrimitiveType.Triangles;

        public void EnablePositionBuffer()
        {
            PositionBuffer = new VertexBuffer<Vector3>(Vector3.SizeInBytes);
        }

        private static Mesh Create()
        {
            Mesh mesh = new Mesh();
            mesh.EnablePositionBuffer();
            mesh.NormalBuffer = new VertexBuffer<Vector3>(Vector3.SizeInBytes);
            mesh.TexCoordBuffer = new VertexBuffer<Vector2>(Vector2.SizeInBytes);
            mesh.IndexBuffer = new IndexBuffer();
            return mesh;
        }

        private void AddVertex(Vector3 position, Vector3 normal, Vector2 texCoord)
        {
            PositionBuffer.AddVertex(position);
            NormalBuffer.AddVertex(normal);
            TexCoordBuffer.AddVertex(texCoord);
        }

        public void PrepareBuffers()
        {
            // Binding the element buffer would change the bound vertex array's, so none is bound.
            GL.BindVertexArray(0);
            if (PositionBuffer != null) { PositionBuffer.Prepare(); PositionBuffer.Bind(); PositionBuffer.BufferData(); }
            if (NormalBuffer != null) { NormalBuffer.Prepare(); NormalBuffer.Bind(); NormalBuffer.BufferData(); }
            if (TexCoordBuffer != null) { TexCoordBuffer.Prepare(); TexCoordBuffer.Bind(); TexCoordBuffer.BufferData(); }
            if (IndexBuffer != null) { IndexBuffer.Prepare(); IndexBuffer.Bind(); IndexBuffer.BufferData(); }
        }

        public void PrepareVAO()
        {
            _vao = GL.GenVertexArray();
            GL.BindVertexArray(_vao);
            if (PositionBuffer != null) { PositionBuffer.Bind(); Attribute(0, 3); }
            if (NormalBuffer != null) { NormalBuffer.Bind(); Attribute(1, 3); }
            if (TexCoordBuffer != null) { TexCoordBuffer.Bind(); Attribute(2, 2); }
            // The element buffer binding is part of the vertex array's state.
            if (IndexBuffer != null) IndexBuffer.Bind();
        }

        private static void Attribute(int location, int size)
        {
            GL.EnableVertexAttribArray(location);
            GL.VertexAttribPointer(location, size, VertexAttribPointerType.Float, false, 0, 0);
        }

        public void BindVAO()
        {
            if (_vao == 0)
            {
                PrepareBuffers();
                PrepareVAO();
            }
            GL.BindVertexArray(_vao);
        }

        public void Draw()
        {
            if (IndexBuffer != null)
                GL.DrawElements(PrimitiveType, IndexBuffer.Count, DrawElementsType.UnsignedInt, 0);
            else
                GL.DrawArrays(PrimitiveType, 0, PositionBuffer.Count);
        }

        /// <summary>
        /// A box of the given full extents centred on the origin: four vertices per face with the
        /// face's normal, counter-clockwise seen from outside.
        /// </summary>
        public static Mesh Box(float width, float height, float depth)
        {
            Mesh mesh = Create();
            Vector3 half = new Vector3(width, height, depth) * 0.5f;
            Vector3[] normals = { Vector3.UnitX, -Vector3.UnitX, Vector3.UnitY, -Vector3.UnitY, Vector3.UnitZ, -Vector3.UnitZ };
            Vector2[] corners = { new Vector2(-1, -1), new Vector2(1, -1), new Vector2(1, 1), new Vector2(-1, 1) };
            foreach (Vector3 n in normals)
            {
                // u and v span the face with u x v = n.
                Vector3 u = new Vector3(n.Y, n.Z, n.X);
                Vector3 v = Vector3.Cross(n, u);
                int start = mesh.PositionBuffer.Count;
                foreach (Vector2 c in corners)
                    mesh.AddVertex((n + c.X * u + c.Y * v) * half, n, (c + Vector2.One) * 0.5f);
                mesh.IndexBuffer.AddTriangle(start, start + 1, start + 2);
                mesh.IndexBuffer.AddTriangle(start, start + 2, start + 3);
            }
            return mesh;
        }

        /// <summary>
        /// The round shapes follow Newton's shapes: their axis is X, centred on the origin.
        /// </summary>
        public static Mesh Sphere(float radius)
        {
            var profile = new List<Vector4>();
            Arc(profile, 0, 0, radius, -90, 90);
            return Revolve(profile);
        }

        public static Mesh Cone(float radius, float height)
        {
            Vector2 side = new Vector2(radius, height).Normalized();
            return Revolve(new List<Vector4>
            {
                new Vector4(-height / 2, 0, -1, 0), new Vector4(-height / 2, radius, -1, 0),
                new Vector4(-height / 2, radius, side.X, side.Y), new Vector4(height / 2, 0, side.X, side.Y)
            });
        }

        public static Mesh Cylinder(float radius0, float radius1, float height)
        {
            Vector2 side = new Vector2(radius0 - radius1, height).Normalized();
            return Revolve(new List<Vector4>
            {
                new Vector4(-height / 2, 0, -1, 0), new Vector4(-height / 2, radius0, -1, 0),
                new Vector4(-height / 2, radius0, side.X, side.Y), new Vector4(height / 2, radius1, side.X, side.Y),
                new Vector4(height / 2, radius1, 1, 0), new Vector4(height / 2, 0, 1, 0)
            });
        }

        /// <summary>
        /// Height is the distance between the centres of the two half spheres.
        /// </summary>
        public static Mesh Capsule(float radius0, float radius1, float height)
        {
            var profile = new List<Vector4>();
            Arc(profile, -height / 2, 0, radius0, -90, 0);
            Arc(profile, height / 2, 0, radius1, 0, 90);
            return Revolve(profile);
        }

        /// <summary>
        /// A disc of the given radius rounded by a half circle of half the height around its rim.
        /// </summary>
        public static Mesh ChamferCylinder(float radius, float height)
        {
            var profile = new List<Vector4> { new Vector4(-height / 2, 0, -1, 0) };
            Arc(profile, 0, radius, height / 2, -90, 90);
            profile.Add(new Vector4(height / 2, 0, 1, 0));
            return Revolve(profile);
        }

        /// <summary>
        /// Adds profile points (axial, radial, normal axial, normal radial) on a circle arc from
        /// angle a0 to a1 in degrees, 0 pointing away from the axis.
        /// </summary>
        private static void Arc(List<Vector4> profile, float axial, float radial, float radius, float a0, float a1)
        {
            const int steps = 8;
            for (int i = 0; i <= steps; i++)
            {
                float a = MathHelper.DegreesToRadians(a0 + (a1 - a0) * i / steps);
                profile.Add(new Vector4(axial + radius * (float)Math.Sin(a), radial + radius * (float)Math.Cos(a), (float)Math.Sin(a), (float)Math.Cos(a)));
            }
        }

        /// <summary>
        /// Turns a profile, ordered from the -X end to the +X end, around the X axis.
        /// </summary>
        private static Mesh Revolve(List<Vector4> profile)
        {
            const int segments = 24;
            Mesh mesh = Create();
            for (int i = 0; i < profile.Count; i++)
            {
                Vector4 p = profile[i];
                for (int j = 0; j <= segments; j++)
                {
                    float a = MathHelper.TwoPi * j / segments;
                    float cos = (float)Math.Cos(a), sin = (float)Math.Sin(a);
                    mesh.AddVertex(new Vector3(p.X, p.Y * cos, p.Y * sin), new Vector3(p.Z, p.W * cos, p.W * sin).Normalized(),
                        new Vector2((float)j / segments, (float)i / (profile.Count - 1)));
                    if (i > 0 && j > 0)
                    {
                        int current = i * (segments + 1) + j;
                        int previous = current - (segments + 1);
                        mesh.IndexBuffer.AddTriangle(previous - 1, previous, current);
                        mesh.IndexBuffer.AddTriangle(previous - 1, current, current - 1);
                    }
                }
            }
            return mesh;
        }

        /// <summary>
        /// The quad that covers the viewport in normalized device coordinates.
        /// </summary>
        public static Mesh CreateQuad()
        {
            Mesh mesh = Create();
            mesh.AddVertex(new Vector3(-1, -1, 0), Vector3.UnitZ, new Vector2(0, 0));
            mesh.AddVertex(new Vector3(1, -1, 0), Vector3.UnitZ, new Vector2(1, 0));
            mesh.AddVertex(new Vector3(1, 1, 0), Vector3.UnitZ, new Vector2(1, 1));
            mesh.AddVertex(new Vector3(-1, 1, 0), Vector3.UnitZ, new Vector2(0, 1));
            mesh.IndexBuffer.AddTriangle(0, 1, 2);
            mesh.IndexBuffer.AddTriangle(0, 2, 3);
            return mesh;
        }

        /// <summary>
        /// A 2-unit cube seen from inside: the box with each triangle turned around.
        /// </summary>
        public static Mesh CreateSkyBoxData()
        {
            Mesh mesh = Box(2, 2, 2);
            int[] indices = mesh.IndexBuffer.Indices;
            for (int i = 0; i < mesh.IndexBuffer.Count; i += 3)
            {
                int t = indices[i + 1];
                indices[i + 1] = indices[i + 2];
                indices[i + 2] = t;
            }
            return mesh;
        }

        /// <summary>
        /// Reads a Wavefront OBJ file from the models folder under AssetsPath: v, vt and vn lines,
        /// and faces of three or more corners, split into a fan of triangles. A face without
        /// normals gets its plane's normal.
        /// </summary>
        public static Mesh FromFile(string file)
        {
            var positions = new List<Vector3>();
            var normals = new List<Vector3>();
            var texCoords = new List<Vector2>();
            Mesh mesh = Create();

            foreach (string line in File.ReadAllLines(ConfigurationManager.AppSettings["AssetsPath"] + "models/" + file))
            {
                string[] parts = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length == 0)
                    continue;

                switch (parts[0])
                {
                    case "v":
                        positions.Add(new Vector3(Float(parts[1]), Float(parts[2]), Float(parts[3])));
                        break;
                    case "vn":
                        normals.Add(new Vector3(Float(parts[1]), Float(parts[2]), Float(parts[3])));
                        break;
                    case "vt":
                        texCoords.Add(new Vector2(Float(parts[1]), Float(parts[2])));
                        break;
                    case "f":
                        int start = mesh.PositionBuffer.Count;
                        for (int i = 1; i < parts.Length; i++)
                        {
                            // v, v/vt, v//vn or v/vt/vn, counted from 1.
                            string[] ids = parts[i].Split('/');
                            Vector3 position = positions[int.Parse(ids[0]) - 1];
                            Vector2 texCoord = ids.Length > 1 && ids[1] != "" ? texCoords[int.Parse(ids[1]) - 1] : Vector2.Zero;
                            Vector3 normal = ids.Length > 2 ? normals[int.Parse(ids[2]) - 1] : Vector3.Zero;
                            mesh.AddVertex(position, normal, texCoord);
                            if (i > 2)
                                mesh.IndexBuffer.AddTriangle(start, start + i - 2, start + i - 1);
                        }
                        if (parts[1].Split('/').Length < 3)
                        {
                            Vector3[] p = mesh.PositionBuffer.Vertices;
                            Vector3 faceNormal = Vector3.Cross(p[start + 1] - p[start], p[start + 2] - p[start]).Normalized();
                            for (int i = start; i < mesh.PositionBuffer.Count; i++)
                                mesh.NormalBuffer.Vertices[i] = faceNormal;
                        }
                        break;
                }
            }
            return mesh;
        }

        private static float Float(string text)
        {
            return float.Parse(text, CultureInfo.InvariantCulture);
        }
    }
}
