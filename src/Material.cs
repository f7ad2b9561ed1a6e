/*
 * Wraps a shader effect, cloned from the content-loaded one, with the parameters callers register
 * by name: every one goes into a searchable list, and those given a draw-parameter kind also fill
 * a fixed slot. Techniques can be chosen by index or by name.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Orbitroid
{
    public class Material
    {
        public Effect effect;
        public string contentPath;
        public string assetName;
        public EffectParameter[] drawParam;

        public List<EffectParameter> listParameters = new List<EffectParameter>();

        public string ContentPath { get { return contentPath; } set { contentPath = value; } }


        public Material(ContentManager contentManager, GraphicsDevice graphicsDevice, string AssetName)
        {
            contentPath = "Effects\\";
            assetName = AssetName;

            effect = contentManager.Load<Effect>(contentPath + assetName);
            // ContentManager returns one shared instance per asset name; cloning keeps parameter
            // values set on this material from reaching other users of that effect.
            effect = effect.Clone(graphicsDevice);
            
            drawParam = new EffectParameter[8];
        }

        public EffectParameter AddParameter(string name)
        {
            EffectParameter param = effect.Parameters[name];
            listParameters.Add(param);

            return param;
        }

        public EffectParameter AddParameter(string name, MaterialDrawParam drawParamType)
        {
            EffectParameter param = effect.Parameters[name];
            listParameters.Add(param);
            // The enum value indexes the eight slots directly, so it must be below 8; a later call
            // with the same kind replaces that slot.
            drawParam[(int)drawParamType] = param;

            return param;

        }

        public EffectParameter GetParameter(string name)
        {
            // Returns null when no registered parameter has that name; null entries in the list
            // are skipped.
            return listParameters.Find(p => p != null && p.Name == name);
        }

        public void SetTechnique(int index)
        {
            effect.CurrentTechnique = effect.Techniques[index];
        }

        public void SetTechnique(string name)
        {
            effect.CurrentTechnique = effect.Techniques[name];
        }
    }

}
