/*
 * Draws a BaseModel mesh by mesh through each mesh's BasicEffects, lit from a
 * NormalMapEffectParam, and hands back a world matrix. Each mesh's world matrix comes from its
 * bone, the model's rotation, scale and position, and an optional mesh offset. It goes to
 * UpdateBounding before anything is drawn, so the bounds move even for meshes that are not drawn.
 * Alpha blending is turned on around the drawing only when the combined alpha is below 1.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Orbitroid
{
    /// <summary>
    /// The parameters of the normal map drawing: camera, one point light, specular and alpha.
    /// </summary>
    public struct NormalMapEffectParam
    {
        public Matrix view;
        public Matrix projection;
        public Vector4 lightColor;
        public Vector4 ambientLightColor;
        public Vector3 lightPosition;
        public float shininess;
        public float specularPower;
        public float outAlpha;
    }

    /// <summary>
    /// Draws models lit by a light, with specular and alpha, through their own effects (the normal map
    /// shader is missing art);
    /// the world matrix of each mesh is built as BaseModel.Draw builds it, and its bounding spheres follow.
    /// </summary>
    public static class NormalMap
    {
        /// <summary>
        /// Picks one blend setting for the whole model from its most transparent mesh. With
        /// outAlpha 0.8 and mesh alphas 1 and 0.5, the value is 0.4, so blending covers every mesh.
        /// Min throws when Meshes is empty. World matrices and bounds are still computed when the
        /// model is invisible. world ends as the last mesh's matrix, or as Identity if the model
        /// has no meshes.
        /// </summary>
        public static void Draw(BaseModel m, NormalMapEffectParam p, out Matrix world, GraphicsDevice gd, BoundingSphereRenderer bsr)
        {
            world = Matrix.Identity;
            float alpha = p.outAlpha * m.Meshes.Min(mesh => mesh.Alpha);

            if (m.Visible)
                BeginAlpha(alpha, gd);

            for (int i = 0; i < m.GetModel().Meshes.Count; i++)
            {
                world = MeshWorld(m, i);

                if (m.Visible)
                    DrawMesh(m, i, p, world);
            }

            if (m.Visible)
                EndAlpha(alpha, gd);
        }

        /// <summary>
        /// Uses only this mesh's alpha and checks only the mesh's Visible flag, not the model's.
        /// The device is taken from the mesh's first effect.
        /// </summary>
        public static void DrawMesh(BaseModel m, int mesh_index, NormalMapEffectParam p, out Matrix world, BoundingSphereRenderer bsr)
        {
            world = MeshWorld(m, mesh_index);

            GraphicsDevice gd = m.GetModel().Meshes[mesh_index].Effects[0].GraphicsDevice;
            float alpha = p.outAlpha * m.Meshes[mesh_index].Alpha;
            BeginAlpha(alpha, gd);
            DrawMesh(m, mesh_index, p, world);
            EndAlpha(alpha, gd);
        }

        /// <summary>
        /// The world matrix of a mesh; its bounding sphere is refreshed with it.
        /// </summary>
        static Matrix MeshWorld(BaseModel m, int i)
        {
            Matrix w = m.transforms[m.GetModel().Meshes[i].ParentBone.Index] *
                       m.RotationMatrix * Matrix.CreateScale(m.Scale) *
                       Matrix.CreateTranslation(m.Position);

            // This translation comes after the model's, so the offset is in world axes and is
            // neither rotated nor scaled. An offset of (0,2,0) adds exactly 2 to world Y whatever
            // the rotation.
            if (m.Meshes[i].Position.Length() > 0)
            {
                w *= Matrix.CreateTranslation(m.Meshes[i].Position);
            }

            // w is passed by reference, and whatever it holds afterwards is what gets returned.
            m.UpdateBounding(ref w, i);
            return w;
        }

        static void DrawMesh(BaseModel m, int i, NormalMapEffectParam p, Matrix w)
        {
            if (!m.Meshes[i].Visible)
                return;

            ModelMesh mesh = m.GetModel().Meshes[i];

            foreach (Effect effect in mesh.Effects)
            {
                // Only BasicEffects are set up; any other effect is drawn with the settings it
                // already holds.
                BasicEffect basicEffect = effect as BasicEffect;
                if (basicEffect != null)
                {
                    basicEffect.View = p.view;
                    basicEffect.Projection = p.projection;
                    basicEffect.World = w;
                    basicEffect.Alpha = p.outAlpha * m.Meshes[i].Alpha;
                    // Only the xyz parts of the light colours are used; their w is dropped.
                    basicEffect.DiffuseColor = new Vector3(p.lightColor.X, p.lightColor.Y, p.lightColor.Z);
                    basicEffect.AmbientLightColor = new Vector3(p.ambientLightColor.X, p.ambientLightColor.Y, p.ambientLightColor.Z);
                    basicEffect.SpecularPower = p.specularPower;
                    basicEffect.LightingEnabled = true;
                }
            }

            mesh.Draw();
        }

        static void BeginAlpha(float alpha, GraphicsDevice gd)
        {
            // When alpha is 1 or more the device state is left untouched, and EndAlpha makes the
            // same test, so the two calls always pair up.
            if (alpha < 1)
            {
                gd.RenderState.AlphaBlendEnable = true;
                gd.RenderState.SourceBlend = Blend.SourceAlpha;
                gd.RenderState.DestinationBlend = Blend.InverseSourceAlpha;
            }
        }

        static void EndAlpha(float alpha, GraphicsDevice gd)
        {
            if (alpha < 1)
            {
                // Resets to opaque values rather than to whatever was set before BeginAlpha.
                gd.RenderState.AlphaBlendEnable = false;
                gd.RenderState.SourceBlend = Blend.One;
                gd.RenderState.DestinationBlend = Blend.Zero;
            }
        }
    }
}
