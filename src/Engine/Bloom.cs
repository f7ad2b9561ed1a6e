using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace BloomPostprocess
{
    /// <summary>
    /// The settings of the bloom: what is bright enough to glow, how much it is blurred and how strong it is.
    /// </summary>
    public class BloomSettings
    {
        public readonly string Name;
        public readonly float BloomThreshold;
        public readonly float BlurAmount;
        public readonly float BloomIntensity;
        public readonly float BaseIntensity;
        public readonly float BloomSaturation;
        public readonly float BaseSaturation;

        public BloomSettings(string name, float bloomThreshold, float blurAmount,
                             float bloomIntensity, float baseIntensity,
                             float bloomSaturation, float baseSaturation)
        {
            Name = name;
            BloomThreshold = bloomThreshold;
            BlurAmount = blurAmount;
            BloomIntensity = bloomIntensity;
            BaseIntensity = baseIntensity;
            BloomSaturation = bloomSaturation;
            BaseSaturation = baseSaturation;
        }

        /// <summary>
        /// The presets: the game plays with 6 and flashes to 8 on a bomb.
        /// </summary>
        public static BloomSettings[] PresetSettings =
        {
            //                Name           Thresh  Blur Bloom  Base  BloomSat BaseSat
            new BloomSettings("Default",     0.25f,  4,   1.25f, 1,    1,       1),
            new BloomSettings("Soft",        0,      3,   1,     1,    1,       1),
            new BloomSettings("Desaturated", 0.5f,   8,   2,     1,    0,       1),
            new BloomSettings("Saturated",   0.25f,  4,   2,     1,    2,       0),
            new BloomSettings("Blurry",      0,      2,   1,     0.1f, 1,       1),
            new BloomSettings("Subtle",      0.5f,   2,   1,     1,    1,       1),
            new BloomSettings("Orbitroid",   0.3f,   3,   1.2f,  1,    1.2f,    1),
            new BloomSettings("Glow",        0.1f,   6,   2,     1,    1.5f,    1),
            new BloomSettings("Flash",       0,      8,   4,     1.5f, 2,       1),
        };
    }

    /// <summary>
    /// The bloom post process: the bright parts of the scene glow. StartDynamic moves the settings
    /// to a preset, holds them, then brings them back: dynamicState is 0 when no such flash runs.
    /// </summary>
    public class BloomComponent : DrawableGameComponent
    {
        Effect bloomExtractEffect;
        Effect bloomCombineEffect;
        Effect gaussianBlurEffect;

        BloomSettings settings = BloomSettings.PresetSettings[0];
        BloomSettings dynamicTarget;
        float dynamicRise, dynamicFall;
        TimeSpan dynamicHold;
        bool dynamicRestore;
        float dynamicAmount;

        // 0 idle, 1 rising to the preset, 2 holding it, 3 falling back
        public int dynamicState;

        public BloomComponent(Game game)
            : base(game)
        {
        }

        public BloomSettings Settings
        {
            get { return settings; }
            set { settings = value; }
        }

        protected override void LoadContent()
        {
            ContentManager content = Game.Content;

            bloomExtractEffect = content.Load<Effect>("Effects/BloomExtract");
            bloomCombineEffect = content.Load<Effect>("Effects/BloomCombine");
            gaussianBlurEffect = content.Load<Effect>("Effects/GaussianBlur");
        }

        /// <summary>
        /// Flashes to a preset: rises at rise per ms, holds for hold ms, falls at fall per ms;
        /// with restore the settings come back to where they were.
        /// </summary>
        public void StartDynamic(int preset_index, float rise, float hold, float fall, bool restore)
        {
            dynamicTarget = BloomSettings.PresetSettings[preset_index];
            dynamicRise = rise;
            dynamicHold = TimeSpan.FromMilliseconds(hold);
            dynamicFall = fall;
            dynamicRestore = restore;
            dynamicAmount = 0;
            dynamicState = 1;
        }

        public override void Update(GameTime gameTime)
        {
            float ms = (float)gameTime.ElapsedGameTime.TotalMilliseconds;

            switch (dynamicState)
            {
                case 1:
                    dynamicAmount = Math.Min(1, dynamicAmount + dynamicRise * ms);
                    if (dynamicAmount >= 1)
                        dynamicState = 2;
                    break;
                case 2:
                    dynamicHold -= gameTime.ElapsedGameTime;
                    if (dynamicHold <= TimeSpan.Zero)
                        dynamicState = dynamicRestore ? 3 : 0;
                    if (!dynamicRestore && dynamicState == 0)
                        settings = dynamicTarget;
                    break;
                case 3:
                    dynamicAmount = Math.Max(0, dynamicAmount - dynamicFall * ms);
                    if (dynamicAmount <= 0)
                        dynamicState = 0;
                    break;
            }
        }

        /// <summary>
        /// The settings in use now: during a flash, between the settings and the flash preset.
        /// </summary>
        BloomSettings Current()
        {
            if (dynamicState == 0 || dynamicTarget == null)
                return settings;

            float a = dynamicAmount;
            return new BloomSettings(settings.Name,
                MathHelper.Lerp(settings.BloomThreshold, dynamicTarget.BloomThreshold, a),
                MathHelper.Lerp(settings.BlurAmount, dynamicTarget.BlurAmount, a),
                MathHelper.Lerp(settings.BloomIntensity, dynamicTarget.BloomIntensity, a),
                MathHelper.Lerp(settings.BaseIntensity, dynamicTarget.BaseIntensity, a),
                MathHelper.Lerp(settings.BloomSaturation, dynamicTarget.BloomSaturation, a),
                MathHelper.Lerp(settings.BaseSaturation, dynamicTarget.BaseSaturation, a));
        }

        /// <summary>
        /// Extracts the bright parts, blurs them and combines them with the scene.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            BloomSettings current = Current();

            bloomExtractEffect.Parameters["BloomThreshold"].SetValue(current.BloomThreshold);
            DrawPass(bloomExtractEffect);

            gaussianBlurEffect.Parameters["BlurAmount"].SetValue(current.BlurAmount);
            DrawPass(gaussianBlurEffect);

            EffectParameterCollection parameters = bloomCombineEffect.Parameters;
            parameters["BloomIntensity"].SetValue(current.BloomIntensity);
            parameters["BaseIntensity"].SetValue(current.BaseIntensity);
            parameters["BloomSaturation"].SetValue(current.BloomSaturation);
            parameters["BaseSaturation"].SetValue(current.BaseSaturation);
            DrawPass(bloomCombineEffect);
        }

        static void DrawPass(Effect effect)
        {
            effect.Begin();
            foreach (EffectPass pass in effect.CurrentTechnique.Passes)
            {
                pass.Begin();
                pass.End();
            }
            effect.End();
        }
    }
}
