using System;
using System.Linq;
using System.Numerics;
using System.Runtime.InteropServices;
using System.Text.Json.Nodes;
using SharpGLTF.Schema2;
using SharpGLTF.Transforms;

namespace Tests
{
    /// <summary>
    /// A small model file as a modeller exports it, made with SharpGLTF: a binary glTF (GLB) with a
    /// root node and named parts, each a box of the size given (centred on its origin) with a
    /// material named after the part, placed and turned about y, its metadata as the node's extras.
    /// </summary>
    internal sealed class GlbModel
    {
        private static readonly int[] BoxTriangles = { 0, 2, 1, 1, 2, 3, 4, 5, 6, 5, 7, 6, 0, 1, 4, 1, 5, 4, 2, 6, 3, 3, 6, 7, 0, 4, 2, 2, 4, 6, 1, 3, 5, 3, 7, 5 };
        private readonly ModelRoot model = ModelRoot.CreateModel();
        private readonly Node root;

        public GlbModel(string rootName = "Hall")
        {
            root = model.UseScene("Scene").CreateNode(rootName);
        }

        public GlbModel Part(string path, UnityEngine.Vector3 position, UnityEngine.Vector3 size, params (string key, string value)[] metadata)
            => Part(path, position, 0f, size, metadata);

        /// <summary>A part at the path below the root ("Group/Part"; a missing group is an empty node).</summary>
        public GlbModel Part(string path, UnityEngine.Vector3 position, float turn, UnityEngine.Vector3 size, params (string key, string value)[] metadata)
        {
            Node node = root;
            foreach (string name in path.Split('/'))
            {
                node = node.VisualChildren.FirstOrDefault(n => n.Name == name) ?? node.CreateNode(name);
            }
            node.LocalTransform = new AffineTransform(Vector3.One, Quaternion.CreateFromAxisAngle(Vector3.UnitY, turn * MathF.PI / 180f), new Vector3(position.x, position.y, position.z));
            if (metadata.Length > 0)
            {
                var extras = new JsonObject();
                foreach (var (key, value) in metadata)
                {
                    extras[key] = value;
                }
                node.Extras = extras;
            }

            Vector3[] corners = Enumerable.Range(0, 8)
                .Select(i => new Vector3(((i & 1) - 0.5f) * size.x, (((i & 2) >> 1) - 0.5f) * size.y, (((i & 4) >> 2) - 0.5f) * size.z)).ToArray();
            Accessor positions = model.CreateAccessor();
            positions.SetVertexData(model.UseBufferView(MemoryMarshal.AsBytes(corners.AsSpan()).ToArray()), 0, corners.Length, SharpGLTF.Memory.AttributeFormat.Float3);
            Accessor indices = model.CreateAccessor();
            indices.SetIndexData(model.UseBufferView(MemoryMarshal.AsBytes(BoxTriangles.AsSpan()).ToArray(), 0, null, 0, BufferMode.ELEMENT_ARRAY_BUFFER),
                0, BoxTriangles.Length, IndexEncodingType.UNSIGNED_INT);
            MeshPrimitive box = model.CreateMesh(path).CreatePrimitive();
            box.SetVertexAccessor("POSITION", positions);
            box.SetIndexAccessor(indices);
            box.Material = model.CreateMaterial(node.Name);
            node.Mesh = box.LogicalParent;
            return this;
        }

        public byte[] Bytes => model.WriteGLB().ToArray();
    }
}
