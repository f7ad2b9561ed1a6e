/*
 * Draws the gameplay heads-up display and the continue and combo-ready overlays as 2D sprites and
 * text on top of the rendered scene. Every position and size is designed for a 1280-wide screen
 * and multiplied by a scale factor taken from the current viewport width. Score, high score,
 * multiplier, lives and timer strings are cached in fields and reformatted only when their source
 * number changes. When a notify object is active, its value is drawn a second time, enlarged by
 * that object's scaleAdd. The combo-ready button blink keeps its timer in a field that this method
 * itself counts down each call.
 */
#region Using Statements

using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;

#endregion

namespace Orbitroid
{
	partial class GameplayScreen : GameScreen
	{
		/// <summary>
		/// Uses two SpriteBatch passes: an additive HUD pass drawn only when drawUserInterface is
		/// set, then an alpha-blended overlay pass for the continue countdown and the combo-ready
		/// prompt.
		/// </summary>
		public void DrawInterface(float aspect_ratio, Matrix view, Matrix projection, GameTime gameTime)
		{
			Viewport viewport = graphicsDevice.Viewport;

			// Reference width is 1280, so a 1920-wide viewport gives 1.5 and a 1280-wide one gives
			// 1.
			float gui_scale = viewport.Width / 1280f;

			if (this.drawUserInterface)
			{
				Color colorScore = new Color(225, 200, 50, 200);
				Color colorHiScore = new Color(99, 233, 255, 200);
				Color colorMultiplyLife = new Color(225, 210, 40, 250);

				// Gap in reference pixels between the top of the safe area and the time box; it is
				// multiplied by gui_scale wherever it is used.
				float margem = 14;

				// Additive blending makes overlapping glyphs brighter, which the notify pulses
				// below rely on; SaveState restores the device state at End so later 3D drawing is
				// not affected.
				spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Immediate, SaveStateMode.SaveState);

				// Time Box
				spriteBatch.Draw(texIfTime, new Vector2(safeArea.Center.X, safeArea.Top + margem * gui_scale), null,
								Color.White, 0, new Vector2(texIfTime.Width / 2, 0), gui_scale, SpriteEffects.None, 0);

				// Player Score
				spriteBatch.DrawString(fontCalibriMed, "PLAYER SCORE",
									   new Vector2(safeArea.Left + UIborderFactor.X * gui_scale,
												   safeArea.Top + UIborderFactor.Y * gui_scale), colorHiScore, 0,
									   Vector2.Zero, gui_scale, SpriteEffects.None, 0);
				// The string is rebuilt only when the score differs from the cached value,
				// avoiding a new string allocation every frame; D15 pads with zeros, so 1234
				// becomes 000000000001234.
				if (numUIScore != Player.Score)
				{
					numUIScore = Player.Score;
					textUIScore = Player.Score.ToString("D15");
				}
				// The value sits one measured line height below its label, with both scaled by
				// gui_scale.
				spriteBatch.DrawString(fontCalibriMed, textUIScore,
									   new Vector2(safeArea.Left + UIborderFactor.X * gui_scale,
												   safeArea.Top + UIborderFactor.Y * gui_scale +
												   fontCalibriMed.MeasureString(textUIScore).Y * gui_scale), colorScore,
									   0, Vector2.Zero, gui_scale, SpriteEffects.None, 0);

				//Overtop Score
				text = "OVERTOP SCORE";
				// Right-aligned by subtracting the scaled measured width from the safe area's
				// right edge.
				spriteBatch.DrawString(fontCalibriMed, text,
									   new Vector2(safeArea.Right - fontCalibriMed.MeasureString(text).X * gui_scale -
												   UIborderFactor.X * gui_scale,
												   safeArea.Top + UIborderFactor.Y * gui_scale), colorHiScore, 0,
									   Vector2.Zero, gui_scale, SpriteEffects.None, 0);
				// Uses the same caching as the player score, keyed on HiScore.
				if (numUIHiScore != HiScore)
				{
					numUIHiScore = HiScore;
					textUIHiScore = HiScore.ToString("D15");
				}
				spriteBatch.DrawString(fontCalibriMed, textUIHiScore,
									   new Vector2(safeArea.Right - fontCalibriMed.MeasureString(textUIHiScore).X * gui_scale -
												   UIborderFactor.X * gui_scale,
												   safeArea.Top + UIborderFactor.Y * gui_scale +
												   fontCalibriMed.MeasureString(textUIHiScore).Y * gui_scale), colorScore, 0,
									   Vector2.Zero, gui_scale, SpriteEffects.None, 0);

				// Multiplier
				spriteBatch.Draw(texIfMultiply, new Vector2((safeArea.Center.X), safeArea.Bottom - UIborderFactor.Height * gui_scale), null,
								Color.White, 0, new Vector2(texIfMultiply.Width / 2, texIfMultiply.Height), gui_scale,
								SpriteEffects.None, 0);
				// D2 pads to two digits, so 5 shows as 05; values of 100 or more show all their
				// digits.
				if (numUIMultiplier != Player.Multiplier)
				{
					numUIMultiplier = Player.Multiplier;
					textUIMultiplier = Player.Multiplier.ToString("D2");
				}
				// The origin is half the measured string, so the computed position is the text's
				// centre.
				spriteBatch.DrawString(fontCalibriSmall, textUIMultiplier,
									   new Vector2(safeArea.Center.X + 20 * gui_scale,
												   safeArea.Bottom -
												   ((UIborderFactor.Height + 15) * gui_scale +
													fontCalibriSmall.MeasureString(textUIMultiplier).Y * (gui_scale * 1))),
									   colorMultiplyLife, 0, fontCalibriSmall.MeasureString(textUIMultiplier) / 2,
									   gui_scale, SpriteEffects.None, 0);

				// The enlarged copy shares the same centre, so it grows outward around the normal
				// text as a pulse.
				if(interfaceNotifyMultiplier.active)
				{
					spriteBatch.DrawString(fontCalibriSmall, textUIMultiplier,
									   new Vector2(safeArea.Center.X + 20 * gui_scale,
												   safeArea.Bottom -
												    ((UIborderFactor.Height + 15) * gui_scale +
													 fontCalibriSmall.MeasureString(textUIMultiplier).Y * (gui_scale * 1))),
									   colorMultiplyLife, 0, fontCalibriSmall.MeasureString(textUIMultiplier) / 2,
									   gui_scale * (interfaceNotifyMultiplier.scaleAdd), SpriteEffects.None, 0);
				}

				// Bomb
				spriteBatch.Draw(texIfBomb[Player.Bomb], new Vector2(safeArea.Left + 20 * gui_scale, safeArea.Bottom - 20 * gui_scale), null,
								Color.White, 0, new Vector2(0, texIfBomb[Player.Bomb].Height), gui_scale, SpriteEffects.None, 0);

				// Life
				spriteBatch.Draw(texIfLife, new Vector2(safeArea.Right - UIborderFactor.X * gui_scale,
														safeArea.Bottom - UIborderFactor.Height * gui_scale), null, Color.White,
								0,
								new Vector2(texIfLife.Width, texIfLife.Height), gui_scale, SpriteEffects.None, 0);
				// Lives are cached and formatted like the multiplier.
				if (numUILives != Player.Life)
				{
					numUILives = Player.Life;
					textUILives = Player.Life.ToString("D2");
				}
				// Centred 65 reference pixels left of the life icon's right edge and one text
				// height above its bottom.
				spriteBatch.DrawString(fontCalibriSmall, textUILives,
									   new Vector2(safeArea.Right - (UIborderFactor.X + 65) * gui_scale,
												   safeArea.Bottom - UIborderFactor.Height * gui_scale -
												   fontCalibriSmall.MeasureString(textUILives).Y * (gui_scale)),
									   colorScore, 0, fontCalibriSmall.MeasureString(textUILives) / 2, gui_scale,
									   SpriteEffects.None, 0);

				// Draws the same enlarged overlay pulse as the multiplier, scaled by this notify's
				// scaleAdd.
				if (interfaceNotifyLives.active)
				{
					spriteBatch.DrawString(fontCalibriSmall, textUILives,
									   new Vector2(safeArea.Right - (UIborderFactor.X + 65) * gui_scale,
												   safeArea.Bottom - UIborderFactor.Height * gui_scale -
													fontCalibriSmall.MeasureString(textUILives).Y * (gui_scale)),
									   colorScore, 0, fontCalibriSmall.MeasureString(textUILives) / 2, (gui_scale * interfaceNotifyLives.scaleAdd),
									   SpriteEffects.None, 0);
				}

				// Combo 
				spriteBatch.Draw(texIfCombo[Player.comboCounter], new Vector2(safeArea.Left + 20 * gui_scale, safeArea.Center.Y), null,
								Color.White, 0, new Vector2(0, texIfCombo[Player.comboCounter].Height) / (2), gui_scale,
								SpriteEffects.None, 0);

				// Timer
				if (numUITimer != levelParameters.Timer.Seconds)
				{
					// The cache is keyed on the seconds component only; a minute change always
					// coincides with a seconds change, so the text stays correct. Two minutes five
					// seconds gives 02:05.
					numUITimer = levelParameters.Timer.Seconds;
					textUITimer = levelParameters.Timer.Minutes.ToString("D2") + ":" +
								  levelParameters.Timer.Seconds.ToString("D2");
				}
				// Drawn below the time box, horizontally centred on the safe area, using the
				// stored origin originUITextTimer.
				spriteBatch.DrawString(fontCalibriBig, textUITimer,
									   new Vector2(safeArea.Center.X, safeArea.Top + (margem + 60) * gui_scale),
									   colorMultiplyLife, 0, originUITextTimer, gui_scale, SpriteEffects.None, 0);

				// Same enlarged overlay pulse as the other values, scaled by this notify's
				// scaleAdd.
				if (interfaceNotifyTimer.active)
				{
					spriteBatch.DrawString(fontCalibriBig, textUITimer,
									   new Vector2(safeArea.Center.X, safeArea.Top + (margem + 60) * gui_scale),
									   colorMultiplyLife, 0, originUITextTimer,
									   gui_scale * (interfaceNotifyTimer.scaleAdd), SpriteEffects.None, 0);
				}

				spriteBatch.End();
			}

			// This pass runs even when the HUD is hidden.
			if (GameState == eGameState.Continue || comboState == eComboState.Ready)
			{
				spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.SaveState);

				// The countdown is hidden once the remaining time goes negative.
				if(GameState == eGameState.Continue && timerContinueCountDown >= TimeSpan.Zero)
				{
					Color color = levelMsgColorHiLight;
					Vector2 shadowOffset = new Vector2(1,1);

					text = "CONTINUE";
					Vector2 origin = fontMed.MeasureString(text) / 2;
					Vector2 pos = new Vector2(0, -300);
					// pos is in 1280x720 reference units; X of 0 keeps the text centred, and Y of
					// -300 puts it one text height plus 300 pixels down at 720 high, or 450 pixels
					// down at 1080 high.
					Vector2 textPos = new Vector2(safeArea.Center.X - graphicsDevice.Viewport.Width * pos.X / 1280,
												  fontMed.MeasureString(text).Y * 1 -
												  graphicsDevice.Viewport.Height * pos.Y / 720);
					// A black copy drawn one pixel down and to the right acts as a drop shadow
					// under the coloured text.
					spriteBatch.DrawString(fontMed, text, textPos + shadowOffset, Color.Black, 0, origin, 1, SpriteEffects.None,
										   0);
					spriteBatch.DrawString(fontMed, text, textPos, color, 0, origin, 1, SpriteEffects.None, 0);

					// Shows the seconds component of the countdown with two digits.
					text = timerContinueCountDown.Seconds.ToString("D2");
					origin = fontMed.MeasureString(text) / 2;
					pos = new Vector2(0, -350);
					textPos = new Vector2(safeArea.Center.X - graphicsDevice.Viewport.Width * pos.X / 1280,
										   fontMed.MeasureString(text).Y * 1 - graphicsDevice.Viewport.Height * pos.Y / 720);
					spriteBatch.DrawString(fontMed, text, textPos + shadowOffset, Color.Black, 0, origin, 1, SpriteEffects.None,
										   0);
					spriteBatch.DrawString(fontMed, text, textPos, color, 0, origin, 1, SpriteEffects.None, 0);
				}

				if(comboState == eComboState.Ready)
				{
					double timeMax = 1000;

					// The blink timer is decremented here in the draw path, so it advances only
					// when this method is called.
					comboReadyBlinkTimer -= gameTime.ElapsedGameTime;
					double blinkTime = (timeMax / 3);

					// The button shows while between 333.3 and 1000 ms remain, so over each
					// one-second cycle it is visible for about two thirds and hidden for the last
					// third.
					if(comboReadyBlinkTimer.TotalMilliseconds > blinkTime && comboReadyBlinkTimer.TotalMilliseconds < timeMax)
					{
						float margem = 0;
						if(this.drawUserInterface)
						{
							// With the HUD visible, the button moves 85 reference pixels further
							// down so that it clears the score text.
							margem = (UIborderFactor.Y + 85) * gui_scale;
						}
						else
						{
							margem = UIborderFactor.Y * gui_scale;
						}

						// The Y coordinate is margem alone and is not offset by the safe area's
						// top.
						spriteBatch.Draw(texButtonA, new Vector2(safeArea.Left + 40 * gui_scale,margem ), null,
								Color.White, 0, new Vector2(texButtonA.Width / 2, 0), gui_scale, SpriteEffects.None, 0);
					}

					if(comboReadyBlinkTimer.TotalMilliseconds <= 0)
					{
						// The timer resets to the full period, and any time it had gone below zero
						// is discarded.
						comboReadyBlinkTimer = TimeSpan.FromMilliseconds(timeMax);
					}
				}

				spriteBatch.End();
			}
		}
	}

}
