/*
 * Static SpriteBatch helpers for text. DrawStringWithOutline fakes an outline: it draws the text
 * four times in backColor, offset by stroke to the left, up, right and down, then draws it once in
 * foreColor. DrawStringInBox wraps words greedily at spaces into lines no wider than lineWidth. It
 * then draws each line centred within that width, one line height below the last.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Hyperbolic
{
    public class FontHelper
    {
        public static void DrawStringWithOutline(SpriteBatch spriteBatch, SpriteFont font, string text, Vector2 position, Color backColor, Color foreColor, float rotation, Vector2 origin, float scale, SpriteEffects effects, float stroke)
        {
            spriteBatch.DrawString(font, text, new Vector2(position.X - stroke, position.Y), backColor, rotation, origin, scale, effects, 0);
            spriteBatch.DrawString(font, text, new Vector2(position.X, position.Y - stroke), backColor, rotation, origin, scale, effects, 0);
            spriteBatch.DrawString(font, text, new Vector2(position.X + stroke, position.Y), backColor, rotation, origin, scale, effects, 0);
            spriteBatch.DrawString(font, text, new Vector2(position.X, position.Y + stroke), backColor, rotation, origin, scale, effects, 0);
            // Drawn last so the foreground text sits over the four offset copies.
            spriteBatch.DrawString(font, text, position, foreColor, rotation, origin, scale, effects, 0);
        }

        public static void DrawStringInBox(SpriteBatch spriteBatch, SpriteFont font, string text, Vector2 position, int lineWidth, float scale, Color color)
        {
            string[] words = text.Split(' ');
            List<string> strings = new List<string>();
            int lineCount = 0;
            strings.Add("");
            foreach (string word in words)
            {
                float wordLength = font.MeasureString(word).X * scale;
                float lineLength = font.MeasureString(strings[lineCount]).X * scale;
                // The lineLength > 0 check lets a word wider than lineWidth go onto an empty line
                // instead of creating empty lines. Example: with lineWidth 200, a line measuring
                // 150 and a 60-wide word give 210 > 200, so a new line starts.
                if (lineLength > 0 && lineLength + wordLength > lineWidth)
                {
                    lineCount++;
                    strings.Add("");
                }
                // Each word keeps a trailing space, which is included in later width measurements
                // and in centring.
                strings[lineCount] += word + " "; 
            }
            // The height of "A" is used as a uniform line spacing for every line.
            float lineHeight = font.MeasureString("A").Y * scale;
            for (int i = 0; i < strings.Count; i++)
            {
                float length = font.MeasureString(strings[i]).X * scale;
                float offset = (lineWidth - length) / 2;
                spriteBatch.DrawString(font, strings[i], new Vector2(position.X + offset,position.Y + lineHeight*i), color, 0f, Vector2.Zero, scale, SpriteEffects.None, 1f);
            }
        }
    }
}
