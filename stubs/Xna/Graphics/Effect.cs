// Stand-in of XNA 3.1: Effect, its parameters, techniques and passes, and BasicEffect. Parameters and techniques
// are made on their first lookup by name and keep what is set on them; each technique has one pass.
// Begin/End of effects and passes run nothing.
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Graphics
{
    public class EffectPool { }

    public class Effect : GraphicsResource
    {
        internal Effect(GraphicsDevice graphicsDevice) : base(graphicsDevice)
        {
            Parameters = new EffectParameterCollection();
            Techniques = new EffectTechniqueCollection();
            // The "Default" technique exists only in this stub; the lookup makes it, so every
            // effect starts with a current technique.
            CurrentTechnique = Techniques["Default"];
        }

        public EffectParameterCollection Parameters { get; private set; }
        public EffectTechniqueCollection Techniques { get; private set; }
        public EffectTechnique CurrentTechnique { get; set; }

        public void Begin() { }
        public void End() { }
    }

    public class EffectParameterCollection
    {
        readonly Dictionary<string, EffectParameter> parameters = new Dictionary<string, EffectParameter>();

        internal EffectParameterCollection() { }

        public EffectParameter this[string name]
        {
            get
            {
                EffectParameter parameter;
                // An unknown name makes a new parameter, kept from then on, where XNA returns
                // null, so a misspelled name never fails here.
                if (!parameters.TryGetValue(name, out parameter))
                    parameters[name] = parameter = new EffectParameter(name);
                return parameter;
            }
        }
    }

    public class EffectParameter
    {
        internal EffectParameter(string name) { Name = name; }

        public string Name { get; private set; }
        internal object Value { get; private set; }

        public void SetValue(bool value) { Value = value; }
        public void SetValue(int value) { Value = value; }
        public void SetValue(float value) { Value = value; }
        public void SetValue(Vector2 value) { Value = value; }
        public void SetValue(Vector3 value) { Value = value; }
        public void SetValue(Vector4 value) { Value = value; }
        public void SetValue(Matrix value) { Value = value; }
        public void SetValue(Texture value) { Value = value; }
    }

    public class EffectTechniqueCollection
    {
        readonly Dictionary<string, EffectTechnique> techniques = new Dictionary<string, EffectTechnique>();

        internal EffectTechniqueCollection() { }

        public EffectTechnique this[string name]
        {
            get
            {
                EffectTechnique technique;
                // An unknown technique name likewise makes a new technique with one pass, where
                // XNA returns null.
                if (!techniques.TryGetValue(name, out technique))
                    techniques[name] = technique = new EffectTechnique(name);
                return technique;
            }
        }
    }

    public class EffectTechnique
    {
        internal EffectTechnique(string name)
        {
            Name = name;
            Passes = new EffectPassCollection(new EffectPass("P0"));
        }

        public string Name { get; private set; }
        public EffectPassCollection Passes { get; private set; }
    }

    public class EffectPassCollection : IEnumerable<EffectPass>
    {
        readonly List<EffectPass> passes;

        internal EffectPassCollection(params EffectPass[] passes) { this.passes = new List<EffectPass>(passes); }

        public IEnumerator<EffectPass> GetEnumerator() { return passes.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class EffectPass
    {
        internal EffectPass(string name) { Name = name; }

        public string Name { get; private set; }

        public void Begin() { }
        public void End() { }
    }

    public class BasicEffect : Effect
    {
        public BasicEffect(GraphicsDevice device, EffectPool effectPool) : base(device)
        {
            World = View = Projection = Matrix.Identity;
            DiffuseColor = Vector3.One;
        }

        public Matrix World { get; set; }
        public Matrix View { get; set; }
        public Matrix Projection { get; set; }
        public Vector3 DiffuseColor { get; set; }
        public bool LightingEnabled { get; set; }
        public bool VertexColorEnabled { get; set; }
    }
}
