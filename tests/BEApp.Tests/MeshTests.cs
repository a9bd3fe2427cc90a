/*
 * Checks the engine's generated and loaded meshes by their geometry. Each built-in shape goes
 * through one theory that rebuilds every triangle from the index buffer and compares its winding
 * with its centre and the stored normals. A box's counts and extents are checked directly, and the
 * sky box must face inward. A small OBJ text written to the assets folder must load into triangles
 * with the right positions, texture coordinates and normals.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using NorreLor;
using OpenTK;
using Xunit;

namespace BEApp.Tests
{
    public class MeshTests
    {
        /// <summary>
        /// Each row is the shape's name, used in failure messages, and a freshly built mesh.
        /// </summary>
        public static IEnumerable<object[]> Shapes()
        {
            yield return new object[] { "Box", Mesh.Box(1, 2, 3) };
            yield return new object[] { "Sphere", Mesh.Sphere(0.5f) };
            yield return new object[] { "Cone", Mesh.Cone(0.5f, 1) };
            yield return new object[] { "Cylinder", Mesh.Cylinder(0.25f, 0.5f, 1) };
            yield return new object[] { "Capsule", Mesh.Capsule(0.25f, 0.25f, 0.5f) };
            yield return new object[] { "ChamferCylinder", Mesh.ChamferCylinder(0.3f, 0.3f) };
        }

        // Each triangle's own normal from its winding (counter-clockwise is the front).
        static IEnumerable<(Vector3 centre, Vector3 normal, Vector3 vertexNormal)> Triangles(Mesh mesh)
        {
            Vector3[] p = mesh.PositionBuffer.Vertices;
            int[] index = mesh.IndexBuffer.Indices;
            for (int i = 0; i < mesh.IndexBuffer.Count; i += 3)
            {
                Vector3 a = p[index[i]], b = p[index[i + 1]], c = p[index[i + 2]];
                // The cross product of the two edges points out of the front of a
                // counter-clockwise triangle; its length is twice the area, so slivers under 1e-6
                // are skipped as degenerate.
                Vector3 n = Vector3.Cross(b - a, c - a);
                if (n.Length > 1e-6f)
                    yield return ((a + b + c) / 3, n.Normalized(), mesh.NormalBuffer.Vertices[index[i]]);
            }
        }

        [Theory]
        [MemberData(nameof(Shapes))]
        public void TrianglesFaceOutwardAlongTheirUnitVertexNormals(string shape, Mesh mesh)
        {
            Assert.Equal(mesh.PositionBuffer.Count, mesh.NormalBuffer.Count);
            Assert.Equal(mesh.PositionBuffer.Count, mesh.TexCoordBuffer.Count);
            // Without this check, a mesh with no usable triangles would pass the loop below
            // without testing anything.
            Assert.NotEmpty(Triangles(mesh));
            foreach (var t in Triangles(mesh))
            {
                Assert.True(Math.Abs(t.vertexNormal.Length - 1) < 1e-4f, shape);
                // With the shape around the origin, an outward face has a positive dot product
                // with its own centroid.
                Assert.True(Vector3.Dot(t.normal, t.centre) > 0, shape + " triangle at " + t.centre + " faces inward");
                Assert.True(Vector3.Dot(t.normal, t.vertexNormal) > 0.3f, shape + " winding disagrees with normal at " + t.centre);
            }
        }

        [Fact]
        public void BoxHasFourVerticesAndTwoTrianglesPerFaceWithinItsExtents()
        {
            Mesh box = Mesh.Box(1, 2, 3);
            // Four unshared vertices per face for six faces gives 24, and two triangles of three
            // indices per face gives 36; Take(24) limits the extent check to the counted vertices.
            Assert.Equal(24, box.PositionBuffer.Count);
            Assert.Equal(36, box.IndexBuffer.Count);
            foreach (Vector3 v in box.PositionBuffer.Vertices.Take(24))
                Assert.Equal(new Vector3(0.5f, 1, 1.5f), new Vector3(Math.Abs(v.X), Math.Abs(v.Y), Math.Abs(v.Z)));
        }

        [Fact]
        public void SkyboxIsSeenFromInside()
        {
            Mesh sky = Mesh.CreateSkyBoxData();
            foreach (var t in Triangles(sky))
                Assert.True(Vector3.Dot(t.normal, t.centre) < 0);
        }

        [Fact]
        public void ObjFileFacesBecomeTrianglesWithTheirNormalsAndTexCoords()
        {
            string folder = ConfigurationManager.AppSettings["AssetsPath"] + "models/";
            Directory.CreateDirectory(folder);
            File.WriteAllText(folder + "test.obj",
                "# a quad with normals and a triangle without\n" +
                "v 0 0 0\nv 1 0 0\nv 1 1 0\nv 0 1 0\nv 0 0 1\n" +
                "vt 0 0\nvt 1 0\nvt 1 1\nvt 0 1\n" +
                "vn 0 0 1\n" +
                "f 1/1/1 2/2/1 3/3/1 4/4/1\n" +
                "f 1 5 2\n");

            Mesh mesh = Mesh.FromFile("test.obj");

            // Vertices are not shared between faces: the quad keeps its four and the triangle adds
            // three, 7 in all. The quad is split as a fan from its first corner.
            Assert.Equal(7, mesh.PositionBuffer.Count);
            Assert.Equal(new[] { 0, 1, 2, 0, 2, 3, 4, 5, 6 }, mesh.IndexBuffer.Indices.Take(mesh.IndexBuffer.Count));
            Assert.Equal(new Vector3(1, 1, 0), mesh.PositionBuffer.Vertices[2]);
            Assert.Equal(new Vector2(1, 1), mesh.TexCoordBuffer.Vertices[2]);
            Assert.Equal(Vector3.UnitZ, mesh.NormalBuffer.Vertices[3]);
            // The face 1 5 2 has no normals: it gets its plane's, (0,0,1) x (1,0,0) = (0,1,0).
            Assert.Equal(Vector3.UnitY, mesh.NormalBuffer.Vertices[5]);
        }
    }
}
