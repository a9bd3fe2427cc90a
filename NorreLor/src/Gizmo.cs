/*
 * Builds a three-axis transform handle in the scene. Two flat meshes, an arrow and a quarter ring,
 * are registered with the native mesh manager under fixed names. Six child nodes of one parent
 * node then show these meshes in red, green and blue. Each of the three slots pairs one arrow node
 * with one arc node, and the slot's orientation turns the shared mesh onto its axis. Moving or
 * hiding GizmoNode carries all six parts with it.
 */
using System;

namespace NorreLor
{
    class Gizmo
    {
        private Engine Engine { get; set; }
        private Scene SceneManager { get; set; }

        public SceneNode GizmoNode {get; private set;}

        /// <summary>
        /// Slots 0, 1 and 2 hold the red, green and blue parts, and the same index is used across
        /// all four arrays.
        /// </summary>
        SceneNode[] translateNodes = new SceneNode[3];
        SceneNode[] rotateNodes = new SceneNode[3];
        Model[] translateModels = new Model[3];
        Model[] rotateModels = new Model[3];

        public Gizmo(Engine engine)
        {
            Engine = engine;
            SceneManager = engine.Scene;

            // The meshes must be registered before the models below refer to them by name.
            CreateArrowMesh();
            CreateRotationArcMesh();

            GizmoNode = SceneManager.RootNode.CreateChild();

            for (int i = 0; i < 3; i++)
            {
                translateNodes[i] = GizmoNode.CreateChild();
                rotateNodes[i] = GizmoNode.CreateChild();
                translateModels[i] = translateNodes[i].CreateComponent<Model>();
                rotateModels[i] = rotateNodes[i].CreateComponent<Model>();
                translateModels[i].Mesh = "GizmoTranslationArrow";
                rotateModels[i].Mesh = "GizmoRotationArc";
            }

            // Red arrow and arc
            translateNodes[0].Orientation = Quaternion.Identity;
            rotateNodes[0].Orientation = Quaternion.Identity;
            translateModels[0].Material = "GizmoRed";
            rotateModels[0].Material = "GizmoRed";

            // Green arrow and arc
            translateNodes[1].Orientation = Quaternion.RotationAxis(Vector3.UnitZ, (float)System.Math.PI / 2.0f);
            rotateNodes[1].Orientation = Quaternion.RotationAxis(Vector3.UnitZ, -(float)System.Math.PI / 2.0f);
            translateModels[1].Material = "GizmoGreen";
            rotateModels[1].Material = "GizmoGreen";

            // Blue arrow and arc
            translateNodes[2].Orientation = Quaternion.RotationAxis(Vector3.UnitY, -(float)System.Math.PI / 2.0f);
            rotateNodes[2].Orientation = Quaternion.RotationAxis(Vector3.UnitY, (float)System.Math.PI / 2.0f);
            translateModels[2].Material = "GizmoBlue";
            rotateModels[2].Material = "GizmoBlue";
        }

        unsafe private void CreateArrowMesh()
        {
            // Square shaft with a triangular head
            Vector3[] arrowVerts = new Vector3[]
            {
                new Vector3(0.05f, -0.05f, 0.0f),
                new Vector3(2.0f, -0.05f, 0.0f),
                new Vector3(2.0f, 0.05f, 0.0f),
                new Vector3(0.05f, 0.05f, 0.0f),

                new Vector3(2.0f, -0.15f, 0.0f),
                new Vector3(2.3f, 0.0f, 0.0f),
                new Vector3(2.0f, 0.15f, 0.0f)
            };

            // Two triangles form the shaft quad from vertices 0 to 3, and one triangle forms the
            // head from vertices 4 to 6. The arrow runs along X from 0.05 to 2.3, with z at zero.
            ushort[] arrowInds = new ushort[] { 0, 1, 2, 0, 2, 3, 4, 5, 6 };

            // Pinning keeps the arrays from moving while the native call reads them, so the
            // pointers are only valid inside this block.
            fixed (void* arrowVertsPtr = arrowVerts, arrowIndsPtr = arrowInds)
            {
                Native.MeshManager_CreateManual(Engine._native, "GizmoTranslationArrow", (uint)arrowVerts.Length, arrowVertsPtr, (uint)arrowInds.Length, arrowIndsPtr, false, false, false, false, false);
            }
        }

        unsafe private void CreateRotationArcMesh()
        {
            // There are 33 angle samples, and each gives an inner and an outer vertex, so index 2i
            // is inner and 2i+1 is outer.
            Vector3[] arcVerts = new Vector3[66];
            // Thirty-two steps of pi/64 span pi/2, a quarter turn.
            float step = ((float)System.Math.PI / 64.0f);

            int index = 0;
            for (int i = 0; i < 33; i++)
            {
                // The angle runs from -pi/2 to 0, with radii of 0.5 inside and 1.0 outside. At i =
                // 0 the outer vertex lands at (0, 1, 0), and at i = 32 it lands at (0, 0, 1), so
                // the band lies in the YZ plane.
                float innerX = (float)System.Math.Cos(i * step - (float)System.Math.PI / 2.0f) * 0.5f;
                float innerZ = (float)System.Math.Sin(i * step - (float)System.Math.PI / 2.0f) * 0.5f;
                float outerX = (float)System.Math.Cos(i * step - (float)System.Math.PI / 2.0f) * 1.0f;
                float outerZ = (float)System.Math.Sin(i * step - (float)System.Math.PI / 2.0f) * 1.0f;

                arcVerts[index++] = new Vector3(0.0f, -innerZ, innerX);
                arcVerts[index++] = new Vector3(0.0f, -outerZ, outerX);
            }

            // There are 32 segments between neighbouring samples, with two triangles each, giving
            // 192 indices.
            ushort[] arcInds = new ushort[32 * 2 * 3];
            index = 0;
            for (int i = 0; i < 32; i++)
            {
                // Segment i joins samples i and i+1, which are vertices 2i to 2i+3. The last
                // segment reaches vertex 65, the final one.
                arcInds[index++] = (ushort)(i * 2 + 0);
                arcInds[index++] = (ushort)(i * 2 + 1);
                arcInds[index++] = (ushort)(i * 2 + 2);

                arcInds[index++] = (ushort)(i * 2 + 1);
                arcInds[index++] = (ushort)(i * 2 + 3);
                arcInds[index++] = (ushort)(i * 2 + 2);
            }

            fixed(void* arcVertsPtr = arcVerts, arcIndsPtr = arcInds)
            {
                Native.MeshManager_CreateManual(Engine._native, "GizmoRotationArc", (uint)arcVerts.Length, arcVertsPtr, (uint)arcInds.Length, arcIndsPtr, false, false, false, false, false);
            }
        }
    }
}
