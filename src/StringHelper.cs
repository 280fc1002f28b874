using System;

namespace Hyperbolic
{
    /// <summary>
    /// The savegame's encoding: a Caesar shift of every character by the matching character of
    /// HyperbolicGame.SavegameCipher, stored as two bytes per character.
    /// </summary>
    public static class StringHelper
    {
        public static string CesarEncrypt(string text)
        {
            return Shift(text, 1);
        }

        public static string CesarDecrypt(string text)
        {
            return Shift(text, -1);
        }

        /// <summary>
        /// Shifts forward for 1 and back for -1; char arithmetic wraps, so every shift is undone
        /// exactly.
        /// </summary>
        private static string Shift(string text, int direction)
        {
            string key = HyperbolicGame.SavegameCipher;
            char[] chars = text.ToCharArray();
            for (int i = 0; i < chars.Length; i++)
            {
                chars[i] = unchecked((char)(chars[i] + direction * key[i % key.Length]));
            }
            return new string(chars);
        }

        /// <summary>
        /// Copies the raw UTF-16 code units, so shifted text that is not valid Unicode still
        /// round-trips through GetString.
        /// </summary>
        public static byte[] GetBytes(string text)
        {
            byte[] bytes = new byte[text.Length * sizeof(char)];
            Buffer.BlockCopy(text.ToCharArray(), 0, bytes, 0, bytes.Length);
            return bytes;
        }

        public static string GetString(byte[] bytes)
        {
            char[] chars = new char[bytes.Length / sizeof(char)];
            Buffer.BlockCopy(bytes, 0, chars, 0, chars.Length * sizeof(char));
            return new string(chars);
        }
    }
}
