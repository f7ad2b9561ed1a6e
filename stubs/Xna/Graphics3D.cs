// Stand-in for the XNA Framework 3.1 3D graphics (render state, vertex and index buffers, effects, models), headless:
// the device keeps what is set on it, draw calls check their arguments and draw nothing, effects keep their
// parameter values (a parameter or technique asked for by name is made on first use: the shaders are missing art).
// Models are read from .obj files: each "o NAME" is a mesh of one part, vertices Position+Normal (stride 24).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace Microsoft.Xna.Framework.Graphics
{
    public enum Blend { Zero, One, SourceColor, InverseSourceColor, SourceAlpha, InverseSourceAlpha, DestinationAlpha, InverseDestinationAlpha, DestinationColor, InverseDestinationColor }
    public enum CullMode { None, CullClockwiseFace, CullCounterClockwiseFace }
    public enum CompareFunction { Never, Less, Equal, LessEqual, Greater, NotEqual, GreaterEqual, Always }
    public enum PrimitiveType { PointList, LineList, LineStrip, TriangleList, TriangleStrip, TriangleFan }
    [Flags]
    public enum BufferUsage { None = 0, WriteOnly = 8, Points = 64 }
    public enum SetDataOptions { None, Discard, NoOverwrite }
    public enum VertexElementFormat { Single, Vector2, Vector3, Vector4, Color }
    public enum VertexElementMethod { Default }
    public enum VertexElementUsage { Position, Color, TextureCoordinate, Normal, PointSize }
    public enum IndexElementSize { SixteenBits, ThirtyTwoBits }

    public class RenderState
    {
        public bool AlphaBlendEnable { get; set; }
        public bool AlphaTestEnable { get; set; }
        public Blend SourceBlend { get; set; }
        public Blend DestinationBlend { get; set; }
        public CompareFunction AlphaFunction { get; set; }
        public int ReferenceAlpha { get; set; }
        public bool DepthBufferEnable { get; set; }
        public bool DepthBufferWriteEnable { get; set; }
        public CullMode CullMode { get; set; }
        public bool PointSpriteEnable { get; set; }
        public float PointSizeMax { get; set; }
    }

    public struct VertexElement
    {
        public VertexElement(short stream, short offset, VertexElementFormat elementFormat, VertexElementMethod elementMethod,
            VertexElementUsage elementUsage, byte usageIndex)
        {
            // The element method and usage index are dropped, unlike XNA's VertexElement, which
            // keeps them as fields.
            Stream = stream;
            Offset = offset;
            VertexElementFormat = elementFormat;
            VertexElementUsage = elementUsage;
        }

        public short Stream;
        public short Offset;
        public VertexElementFormat VertexElementFormat;
        public VertexElementUsage VertexElementUsage;
    }

    public struct VertexPositionColor
    {
        public Vector3 Position;
        public Color Color;

        public VertexPositionColor(Vector3 position, Color color) { Position = position; Color = color; }

        public static readonly VertexElement[] VertexElements =
        {
            new VertexElement(0, 0, VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Position, 0),
            new VertexElement(0, 12, VertexElementFormat.Color, VertexElementMethod.Default, VertexElementUsage.Color, 0),
        };
    }

    public class VertexDeclaration : GraphicsResource
    {
        public VertexDeclaration(GraphicsDevice graphicsDevice, VertexElement[] elements)
        {
            // The elements are not kept, so nothing can read them back, where XNA's declaration
            // returns them from GetVertexElements.
            GraphicsDevice = graphicsDevice;
        }

    }

    /// <summary>A buffer of real bytes.</summary>
    public abstract class BufferBase : GraphicsResource
    {
        protected byte[] bytes;

        public int SizeInBytes { get { return bytes.Length; } }

        public void GetData<T>(T[] data) where T : struct
        {
            Span<byte> target = MemoryMarshal.AsBytes(data.AsSpan());
            bytes.AsSpan(0, Math.Min(bytes.Length, target.Length)).CopyTo(target);
        }

        public void SetData<T>(T[] data) where T : struct
        {
            SetData(0, data, 0, data.Length, Marshal.SizeOf(typeof(T)));
        }

        protected void SetData<T>(int offsetInBytes, T[] data, int startIndex, int elementCount, int stride) where T : struct
        {
            if (startIndex < 0 || elementCount < 0 || startIndex + elementCount > data.Length)
                throw new ArgumentOutOfRangeException("elementCount");
            ReadOnlySpan<byte> source = MemoryMarshal.AsBytes(data.AsSpan(startIndex, elementCount));
            int size = Marshal.SizeOf(typeof(T));
            if (stride < size)
                throw new ArgumentOutOfRangeException("vertexStride");
            if (offsetInBytes + elementCount * stride > bytes.Length)
                throw new ArgumentOutOfRangeException("offsetInBytes");
            for (int i = 0; i < elementCount; i++)
                source.Slice(i * size, size).CopyTo(bytes.AsSpan(offsetInBytes + i * stride));
        }
    }

    public class VertexBuffer : BufferBase
    {
        public VertexBuffer(GraphicsDevice graphicsDevice, int sizeInBytes, BufferUsage usage)
        {
            GraphicsDevice = graphicsDevice;
            bytes = new byte[sizeInBytes];
        }

        internal VertexBuffer(byte[] data) { bytes = data; }

        /// <summary>Reads elementCount elements, one every vertexStride bytes from offsetInBytes.</summary>
        public void GetData<T>(int offsetInBytes, T[] data, int startIndex, int elementCount, int vertexStride) where T : struct
        {
            int size = Marshal.SizeOf(typeof(T));
            Span<byte> target = MemoryMarshal.AsBytes(data.AsSpan(startIndex, elementCount));
            for (int i = 0; i < elementCount; i++)
                bytes.AsSpan(offsetInBytes + i * vertexStride, size).CopyTo(target.Slice(i * size));
        }
    }

    public class DynamicVertexBuffer : VertexBuffer
    {
        public DynamicVertexBuffer(GraphicsDevice graphicsDevice, int sizeInBytes, BufferUsage usage)
            : base(graphicsDevice, sizeInBytes, usage) { }

        public void SetData<T>(int offsetInBytes, T[] data, int startIndex, int elementCount, int vertexStride, SetDataOptions options) where T : struct
        {
            // The options are ignored: with Discard or NoOverwrite the bytes are still written in
            // place at once, as with None, while XNA uses them to avoid waiting on the GPU.
            base.SetData(offsetInBytes, data, startIndex, elementCount, vertexStride);
        }
    }

    public class IndexBuffer : BufferBase
    {
        internal IndexBuffer(byte[] data, IndexElementSize size)
        {
            bytes = data;
            IndexElementSize = size;
        }

        public IndexElementSize IndexElementSize { get; private set; }
    }

    public class VertexStream
    {
        public VertexBuffer VertexBuffer { get; private set; }
        public int OffsetInBytes { get; private set; }
        public int VertexStride { get; private set; }

        public void SetSource(VertexBuffer vertexBuffer, int offsetInBytes, int vertexStride)
        {
            VertexBuffer = vertexBuffer;
            OffsetInBytes = offsetInBytes;
            VertexStride = vertexStride;
        }
    }

    public class EffectParameter
    {
        /// <summary>
        /// Values are only stored, with no type check, so one parameter can take an int and later a
        /// Matrix, which XNA refuses for a parameter of a set type.
        /// </summary>
        object value;

        internal EffectParameter(string name) { Name = name; }

        public string Name { get; private set; }

        public void SetValue(int v) { value = v; }
        public void SetValue(float v) { value = v; }
        public void SetValue(Matrix v) { value = v; }
    }

    public class EffectParameterCollection
    {
        readonly Dictionary<string, EffectParameter> parameters = new Dictionary<string, EffectParameter>();

        public EffectParameter this[string name]
        {
            get
            {
                EffectParameter p;
                // An unknown name makes a new parameter, so every lookup succeeds; XNA returns
                // null for a name the effect does not have.
                if (!parameters.TryGetValue(name, out p))
                    parameters[name] = p = new EffectParameter(name);
                return p;
            }
        }
    }

    public class EffectPass
    {
        readonly Effect effect;
        bool begun;

        internal EffectPass(Effect effect, string name)
        {
            this.effect = effect;
            Name = name;
        }

        public string Name { get; private set; }

        public void Begin()
        {
            if (!effect.begun || begun)
                throw new InvalidOperationException("EffectPass.Begin needs Effect.Begin, once.");
            begun = true;
        }

        public void End()
        {
            if (!begun)
                throw new InvalidOperationException("EffectPass.End without Begin.");
            begun = false;
        }
    }

    public class EffectTechnique
    {
        internal EffectTechnique(Effect effect, string name)
        {
            Name = name;
            Passes = new ReadOnlyCollection<EffectPass>(new[] { new EffectPass(effect, "P0") });
        }

        public string Name { get; private set; }
        public ReadOnlyCollection<EffectPass> Passes { get; private set; }
    }

    public class EffectTechniqueCollection
    {
        readonly Effect effect;
        readonly List<EffectTechnique> techniques = new List<EffectTechnique>();

        internal EffectTechniqueCollection(Effect effect) { this.effect = effect; }

        public EffectTechnique this[int index]
        {
            get
            {
                while (techniques.Count <= index)
                    techniques.Add(new EffectTechnique(effect, "T" + techniques.Count));
                return techniques[index];
            }
        }

        public EffectTechnique this[string name]
        {
            get
            {
                EffectTechnique t = techniques.Find(x => x.Name == name);
                // An unknown name makes a new technique, with the single pass P0, where XNA
                // returns null.
                if (t == null)
                    techniques.Add(t = new EffectTechnique(effect, name));
                return t;
            }
        }
    }

    public class EffectPool { }

    public class Effect : GraphicsResource
    {
        internal bool begun;

        internal Effect(GraphicsDevice graphicsDevice, string name)
        {
            GraphicsDevice = graphicsDevice;
            Name = name;
            Parameters = new EffectParameterCollection();
            Techniques = new EffectTechniqueCollection(this);
            CurrentTechnique = Techniques[0];
        }

        public EffectParameterCollection Parameters { get; private set; }
        public EffectTechniqueCollection Techniques { get; private set; }
        public EffectTechnique CurrentTechnique { get; set; }

        public virtual Effect Clone(GraphicsDevice device)
        {
            // The clone gets the name, new empty parameters and a fresh first technique; values
            // set on this effect are not carried over, while XNA's Clone copies them.
            return new Effect(device, Name);
        }

        public void Begin()
        {
            if (begun)
                throw new InvalidOperationException("Effect.Begin called twice.");
            begun = true;
        }

        public void End()
        {
            if (!begun)
                throw new InvalidOperationException("Effect.End without Begin.");
            begun = false;
        }
    }

    public class BasicEffect : Effect
    {
        public BasicEffect(GraphicsDevice device, EffectPool effectPool)
            : base(device, "BasicEffect")
        {
            World = View = Projection = Matrix.Identity;
            Alpha = 1;
            DiffuseColor = Vector3.One;
        }

        public Matrix World { get; set; }
        public Matrix View { get; set; }
        public Matrix Projection { get; set; }
        public float Alpha { get; set; }
        public Vector3 DiffuseColor { get; set; }
        public Vector3 EmissiveColor { get; set; }
        public Vector3 AmbientLightColor { get; set; }
        public float SpecularPower { get; set; }
        public bool LightingEnabled { get; set; }
        public bool VertexColorEnabled { get; set; }


        public override Effect Clone(GraphicsDevice device)
        {
            // The clone starts from BasicEffect's defaults (identity matrices, Alpha 1, white
            // diffuse), so matrices, lighting and colours set on this one are lost, where XNA's
            // clone copies them.
            return new BasicEffect(device, null);
        }
    }

    public sealed class ModelBone
    {
        internal ModelBone(string name, int index, ModelBone parent, Matrix transform)
        {
            Name = name;
            Index = index;
            Parent = parent;
            Transform = transform;
        }

        public string Name { get; private set; }
        public int Index { get; private set; }
        public ModelBone Parent { get; private set; }
        public Matrix Transform { get; set; }
    }

    public sealed class ModelBoneCollection : ReadOnlyCollection<ModelBone>
    {
        internal ModelBoneCollection(IList<ModelBone> bones) : base(bones) { }

        public ModelBone this[string name]
        {
            get
            {
                ModelBone bone = this.FirstOrDefault(b => b.Name == name);
                if (bone == null)
                    throw new KeyNotFoundException("No bone named " + name);
                return bone;
            }
        }
    }

    public sealed class ModelMeshPart
    {
        internal ModelMesh mesh;
        Effect effect;

        public Effect Effect
        {
            get { return effect; }
            set
            {
                effect = value;
                mesh.Effects = new ReadOnlyCollection<Effect>(mesh.MeshParts.Select(p => p.effect).Where(e => e != null).Distinct().ToList());
            }
        }

        public int VertexStride { get; internal set; }
        public int NumVertices { get; internal set; }
        public int StreamOffset { get; internal set; }
        public int BaseVertex { get; internal set; }
        public VertexDeclaration VertexDeclaration { get; internal set; }
    }

    public sealed class ModelMesh
    {
        internal ModelMesh() { }

        public string Name { get; internal set; }
        public BoundingSphere BoundingSphere { get; internal set; }
        public ModelBone ParentBone { get; internal set; }
        public ReadOnlyCollection<ModelMeshPart> MeshParts { get; internal set; }
        public ReadOnlyCollection<Effect> Effects { get; internal set; }
        public VertexBuffer VertexBuffer { get; internal set; }
        public IndexBuffer IndexBuffer { get; internal set; }

        /// <summary>Draws each part with its effect: checks the effect and its passes, draws nothing.</summary>
        public void Draw()
        {
            foreach (ModelMeshPart part in MeshParts)
            {
                if (part.Effect == null)
                    throw new InvalidOperationException("The mesh part of " + Name + " has no effect.");
                part.Effect.Begin();
                foreach (EffectPass pass in part.Effect.CurrentTechnique.Passes)
                {
                    pass.Begin();
                    pass.End();
                }
                part.Effect.End();
            }
        }
    }

    public sealed class Model
    {
        internal Model() { }

        public ReadOnlyCollection<ModelMesh> Meshes { get; private set; }
        public ModelBoneCollection Bones { get; private set; }
        public object Tag { get; set; }

        public void CopyAbsoluteBoneTransformsTo(Matrix[] destinationBoneTransforms)
        {
            for (int i = 0; i < Bones.Count; i++)
            {
                ModelBone bone = Bones[i];
                destinationBoneTransforms[i] = bone.Parent == null ? bone.Transform : bone.Transform * destinationBoneTransforms[bone.Parent.Index];
            }
        }

        /// <summary>
        /// Reads an .obj file: "o NAME" starts a mesh, "v x y z" a vertex, "f a b c ..." a face (fanned into
        /// triangles). Bones: the root, then one bone per mesh with the mesh's name, identity transforms.
        /// </summary>
        internal static Model FromObj(GraphicsDevice device, string path)
        {
            List<Vector3> positions = new List<Vector3>();
            List<KeyValuePair<string, List<int[]>>> objects = new List<KeyValuePair<string, List<int[]>>>();
            foreach (string raw in File.ReadAllLines(path))
            {
                string[] w = raw.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (w.Length == 0)
                    continue;
                if (w[0] == "o")
                    objects.Add(new KeyValuePair<string, List<int[]>>(w[1], new List<int[]>()));
                else if (w[0] == "v")
                    positions.Add(new Vector3(F(w[1]), F(w[2]), F(w[3])));
                else if (w[0] == "f")
                {
                    if (objects.Count == 0)
                        objects.Add(new KeyValuePair<string, List<int[]>>("default", new List<int[]>()));
                    objects[objects.Count - 1].Value.Add(w.Skip(1).Select(x => int.Parse(x.Split('/')[0]) - 1).ToArray());
                }
            }

            Model model = new Model();
            List<ModelBone> bones = new List<ModelBone> { new ModelBone("RootNode", 0, null, Matrix.Identity) };
            List<ModelMesh> meshes = new List<ModelMesh>();
            VertexDeclaration declaration = new VertexDeclaration(device, new[]
            {
                new VertexElement(0, 0, VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Position, 0),
                new VertexElement(0, 12, VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Normal, 0),
            });
            foreach (KeyValuePair<string, List<int[]>> o in objects)
            {
                // Each mesh gets its own vertex list of only the positions its faces use, in
                // ascending file order: faces using global indices 4, 9 and 7 map them to local 0,
                // 2 and 1.
                List<int> used = o.Value.SelectMany(f => f).Distinct().OrderBy(i => i).ToList();
                Dictionary<int, int> local = used.Select((g, l) => new KeyValuePair<int, int>(g, l)).ToDictionary(p => p.Key, p => p.Value);
                Vector3[] normals = new Vector3[used.Count];
                List<short> indices = new List<short>();
                foreach (int[] face in o.Value)
                    for (int k = 1; k + 1 < face.Length; k++)
                    {
                        int a = local[face[0]], b = local[face[k]], c = local[face[k + 1]];
                        // Normals are not read from the file: each vertex sums the unnormalized
                        // cross products of the triangles using it, so larger triangles weigh
                        // more, and the sum is normalized below.
                        Vector3 n = Vector3.Cross(positions[face[k]] - positions[face[0]], positions[face[k + 1]] - positions[face[0]]);
                        normals[a] += n; normals[b] += n; normals[c] += n;
                        indices.Add((short)a); indices.Add((short)b); indices.Add((short)c);
                    }
                float[] vertexData = new float[used.Count * 6];
                Vector3 min = new Vector3(float.MaxValue), max = new Vector3(float.MinValue);
                for (int i = 0; i < used.Count; i++)
                {
                    Vector3 p = positions[used[i]], n = Vector3.Normalize(normals[i]);
                    min = Vector3.Min(min, p);
                    max = Vector3.Max(max, p);
                    vertexData[i * 6] = p.X; vertexData[i * 6 + 1] = p.Y; vertexData[i * 6 + 2] = p.Z;
                    vertexData[i * 6 + 3] = n.X; vertexData[i * 6 + 4] = n.Y; vertexData[i * 6 + 5] = n.Z;
                }
                // The sphere is centred on the middle of the box around the mesh's vertices, with
                // the radius to the farthest vertex: vertices at (0,0,0) and (2,0,0) give centre
                // (1,0,0) and radius 1.
                Vector3 center = used.Count > 0 ? (min + max) / 2 : Vector3.Zero;
                float radius = used.Count > 0 ? used.Max(g => Vector3.Distance(positions[g], center)) : 0;

                // Each mesh's bone hangs directly off the root and starts at identity, unlike a
                // content-pipeline model, whose bones keep the file's hierarchy and transforms.
                ModelBone bone = new ModelBone(o.Key, bones.Count, bones[0], Matrix.Identity);
                bones.Add(bone);
                ModelMesh mesh = new ModelMesh
                {
                    Name = o.Key,
                    ParentBone = bone,
                    BoundingSphere = new BoundingSphere(center, radius),
                    VertexBuffer = new VertexBuffer(MemoryMarshal.AsBytes(vertexData.AsSpan()).ToArray()),
                    IndexBuffer = new IndexBuffer(MemoryMarshal.AsBytes(indices.ToArray().AsSpan()).ToArray(), IndexElementSize.SixteenBits),
                };
                ModelMeshPart part = new ModelMeshPart
                {
                    mesh = mesh,
                    VertexStride = 24,
                    NumVertices = used.Count,
                    VertexDeclaration = declaration,
                };
                mesh.MeshParts = new ReadOnlyCollection<ModelMeshPart>(new[] { part });
                part.Effect = new BasicEffect(device, null);
                meshes.Add(mesh);
            }
            model.Meshes = new ReadOnlyCollection<ModelMesh>(meshes);
            model.Bones = new ModelBoneCollection(bones);
            return model;
        }

        static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }
    }
}
