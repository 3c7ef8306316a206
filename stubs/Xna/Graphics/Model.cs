// Stand-in of XNA 3.1: Model with its bones, meshes and mesh parts. A stand-in model (made by the content
// reader) holds no bones and no meshes, so rendering it draws nothing.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.Graphics
{
    public class Model
    {
        internal Model()
        {
            Bones = new ModelBoneCollection(new List<ModelBone>());
            Meshes = new ModelMeshCollection(new List<ModelMesh>());
        }

        public ModelBoneCollection Bones { get; private set; }
        public ModelMeshCollection Meshes { get; private set; }

        // Stand-in bones carry no transform of their own, so every absolute transform is the identity.
        public void CopyAbsoluteBoneTransformsTo(Matrix[] destinationBoneTransforms)
        {
            for (int i = 0; i < Bones.Count; i++)
                destinationBoneTransforms[i] = Matrix.Identity;
        }
    }

    public class ModelBone
    {
        internal ModelBone(int index) { Index = index; }

        public int Index { get; private set; }
    }

    public class ModelMesh
    {
        internal ModelMesh() { MeshParts = new ModelMeshPartCollection(new List<ModelMeshPart>()); }

        public ModelBone ParentBone { get; internal set; }
        public ModelMeshPartCollection MeshParts { get; private set; }
        public VertexBuffer VertexBuffer { get; internal set; }
        public IndexBuffer IndexBuffer { get; internal set; }
    }

    public class ModelMeshPart
    {
        internal ModelMeshPart() { }

        public VertexDeclaration VertexDeclaration { get; internal set; }
        public int StreamOffset { get; internal set; }
        public int VertexStride { get; internal set; }
        public int BaseVertex { get; internal set; }
        public int NumVertices { get; internal set; }
        public int StartIndex { get; internal set; }
        public int PrimitiveCount { get; internal set; }
    }

    public class ModelBoneCollection : ReadOnlyCollection<ModelBone>
    {
        internal ModelBoneCollection(IList<ModelBone> list) : base(list) { }
    }

    public class ModelMeshCollection : ReadOnlyCollection<ModelMesh>
    {
        internal ModelMeshCollection(IList<ModelMesh> list) : base(list) { }
    }

    public class ModelMeshPartCollection : ReadOnlyCollection<ModelMeshPart>
    {
        internal ModelMeshPartCollection(IList<ModelMeshPart> list) : base(list) { }
    }
}
